/*
 * Handler for PcsParameter values that adds parameter-specific reads and writes on top of the
 * generic characteristic contract. A read either fills the given parameter or returns its typed
 * value. The forceUpdate flag defaults to false, and a typed write reports success as a bool. Two
 * events are raised for each long-characteristic package, one when it is sent and one when it is
 * received.
 */
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using System;
using System.Threading.Tasks;

namespace Syrovio.LUXeye.Core.Utils.BleParameterHandling
{
    public interface IPcsParameterHandler : ICharacteristicHandler<PcsParameter>
    {
        Task GetAsync(PcsParameter parameter, bool forceUpdate = false);
        Task<T> GetAsync<T>(PcsParameter<T> parameter, bool forceUpdate = false);
        Task<bool> SetAsync<T>(PcsParameter<T> parameter, T value);

        event EventHandler<PackageTransmissionEventArgs> LongCharacteristicPackageSent;
        event EventHandler<PackageTransmissionEventArgs> LongCharacteristicPackageReceived;
    }
}
