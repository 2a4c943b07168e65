/*
 * Location contract: an async lookup that can be cancelled but defaults to no cancellation, an
 * availability flag, and filling a Location's street address with a bool success result.
 */
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.Geolocator.Abstractions;
using Syrovio.LUXeye.Core.Models.App;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface ILocationService
    {
        Task<Location> GetLocationAsync(System.Threading.CancellationToken cancellationToken = new System.Threading.CancellationToken());

        bool IsLocationAvailable { get; }

        Task<bool> UpdateStreetAddressAsync(Location location);
    }
}
