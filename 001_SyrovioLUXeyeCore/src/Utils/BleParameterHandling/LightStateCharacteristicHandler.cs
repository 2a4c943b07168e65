/*
 * Reads, writes and subscribes to a light's state as a one-byte enum, on the light service chosen
 * by controller type.
 */
using System;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.Device;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Utils.BleParameterHandling
{
    public class LightStateCharacteristicHandler : GenericCharacteristicHandler<LightState>
    {
        public LightStateCharacteristicHandler(
            IDevice bleDevice,
            EsmxType controllerType,
            Action<LightState> notificationCallback = null)
            : base(bleDevice, UuidRegistry.Gatt.Service.GetLightServiceUuid(controllerType), UuidRegistry.Gatt.Characteristic.LightState, notificationCallback)
        {
        }

        public override LightState Getter(byte[] bytes)
        {
            // The cast does not check the value, so a byte matching no LightState member still
            // comes back as that number.
            return (LightState)bytes[0];
        }

        public override byte[] Setter(LightState value)
        {
            return new[] {(byte)value};
        }
    }
}
