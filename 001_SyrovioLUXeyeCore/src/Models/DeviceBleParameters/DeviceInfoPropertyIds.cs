namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    /// <summary>
    /// Property ids of the device info topic; the trailing comments give access rights and payload
    /// size.
    /// </summary>
    public enum DeviceInfoPropertyIds : byte
    {
        SerialNumber = 0x00,                // (R/W)                        30 Bytes
        GTIN = 0x01,                        // (R)                          20 Bytes
        HwVersion = 0x02,                   // (R)                          3 Bytes
        FwVersion = 0x03,                   // (R)                          3 Bytes
        Name = 0x04,                        // (R/W)                        30 Bytes
        UserPassword = 0x05,                // (R/W)                        8 Bytes
        AdminPassword = 0x06,               // (R/W)                        8 Bytes
        Description = 0x07,                 // (R/W)                        30 Bytes
        UserPasswordLockedState = 0x08,     // (Read-Only from Ble Rights)  1 Byte
        FactoryNewState = 0x09              // (R/W)                        1 Byte
    }
}
