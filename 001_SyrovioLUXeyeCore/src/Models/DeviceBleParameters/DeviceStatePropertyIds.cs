namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    /// <summary>
    /// Property ids used to trigger device actions such as reboot, calibration and the PIR test.
    /// </summary>
    public enum DeviceStatePropertyIds : byte
    {
        Reboot = 0x00,              // (Read-Only from Ble Rights)      1 BYTE
        CheckLampError = 0x01,      // (Read-Only from Ble Rights)      1 BYTE
        StartCalibration = 0x02,    // (R/W)                            1 BYTE
        StartPirTest = 0x03,        // (R/W)                            1 BYTE
        StopPirTest = 0x04,         // (R/W)                            1 BYTE
    }
}
