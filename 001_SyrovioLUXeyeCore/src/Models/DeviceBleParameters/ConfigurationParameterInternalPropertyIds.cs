namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    /// <summary>
    /// Property ids of the internal configuration topic; each value is the byte sent as the
    /// property id, so existing values must not be renumbered.
    /// </summary>
    public enum ConfigurationParameterInternalPropertyIds : byte
    {
        PirDelayMode = 0x00,            // (Read-Only from Ble Rights)        1 Byte
        LightLevelMode = 0x01,          // (Read-Only from Ble Rights)        1 Byte
        LightLevelAppValue = 0x02,      // (R/W)                              1 Byte
        PirSensitivity = 0x03,          // (Read-Only from Ble Rights)        1 Byte
        PirDelayPotiPosition = 0x04,    // (Read-Only from Ble Rights)        1 Byte
        PirDelayAppValue = 0x05,        // (R/W)                              1 Byte
        LightLevelPotiPosition = 0x06   // (Read-Only from Ble Rights)        1 Byte
    }
}
