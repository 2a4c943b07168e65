/*
 * Wraps a geolocator to report whether a position can be read and to fetch the current latitude
 * and longitude, leaving the street address lookup to subclasses.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Plugin.Geolocator.Abstractions;

namespace Syrovio.LUXeye.Core.Services
{
    public abstract class LocationServiceBase : ILocationService
    {
        private readonly IGeolocator _geolocator;

        protected LocationServiceBase(IGeolocator geolocator)
        {
            _geolocator = geolocator;
        }

        public bool IsLocationAvailable
        {
            get
            {
                // True only when the device has geolocation and it is switched on, the same two
                // conditions GetLocationAsync checks before it reads a position.
                return _geolocator.IsGeolocationAvailable && _geolocator.IsGeolocationEnabled;
            }
        }

        public async Task<Location> GetLocationAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // Each failed check throws a plain Exception with its own message, before the
            // geolocator is asked for a position.
            if (!_geolocator.IsGeolocationAvailable)
            {
                throw new Exception("Location not available on this device.");
            }
            if (!_geolocator.IsGeolocationEnabled)
            {
                throw new Exception("Location not enabled");
            }

            var result = await _geolocator.GetPositionAsync(-1, cancellationToken, false);

            // Only latitude and longitude are copied from the position; any other data it carries
            // is dropped.
            return new Location
                   {
                       Latitude = result.Latitude,
                       Longitude = result.Longitude
                   };
        }

        public abstract Task<bool> UpdateStreetAddressAsync(Location location);
    }
}
