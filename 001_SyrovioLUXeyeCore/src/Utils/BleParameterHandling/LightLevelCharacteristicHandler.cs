/*
 * Reads, writes and subscribes to a light's one-byte level, on the light service chosen by
 * controller type.
 */
using System;
using Syrovio.LUXeye.Core.Models.Device;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Utils.BleParameterHandling
{
    public class LightLevelCharacteristicHandler : GenericCharacteristicHandler<byte>
    {
        public LightLevelCharacteristicHandler(
            IDevice bleDevice,
            EsmxType controllerType,
            Action<byte> notificationCallback)
            : base(bleDevice, UuidRegistry.Gatt.Service.GetLightServiceUuid(controllerType), UuidRegistry.Gatt.Characteristic.LightLevel, notificationCallback)
        {
        }

        public override byte Getter(byte[] bytes)
        {
            // Only the first byte counts; extra bytes are ignored and an empty array throws.
            return bytes[0];
        }

        public override byte[] Setter(byte value)
        {
            // A level of 128 is sent as {0x80}.
            return new[] { value };
        }
    }
}
