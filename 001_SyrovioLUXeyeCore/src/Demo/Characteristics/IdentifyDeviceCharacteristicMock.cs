/*
 * Simulates the identify characteristic, which can be read and written but not subscribed to. It
 * stores written bytes as they are and tracks blinking from the first byte.
 */
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.Demo.Characteristics
{
    /// <summary>
    /// Writing 1 starts the device's identify blinking and writing 0 stops it.
    /// </summary>
    public class IdentifyDeviceCharacteristicMock : CharacteristicMock
    {
        public IdentifyDeviceCharacteristicMock() :
            base(UuidRegistry.Gatt.Characteristic.IdentifyDevice, "IdentifyDeviceCharacteristic", true, true, false)
        {
            // The value starts at 0, so a read before any write reports no blinking.
            Value = new byte[] { 0 };
        }

        public bool IsBlinking { get; private set; }

        public override void Write(byte[] data)
        {
            base.Write(data);
            // Only the first byte decides, and any nonzero value counts as blinking, not just 1.
            IsBlinking = data[0] != 0;
        }
    }
}
