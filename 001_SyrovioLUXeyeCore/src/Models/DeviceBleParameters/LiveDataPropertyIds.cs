namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    /// <summary>
    /// Property ids of the live data topic; all are read-only over BLE.
    /// </summary>
    public enum LiveDataPropertyIds : byte
    {
        ActualLightSensorValue = 0x00,              // (Read-Only from Ble Rights)              1 Byte
        DeviceErrors = 0x01,                        // (Read-Only from Ble Rights)              1 Byte
        PhysMinLevel = 0x02,                        // (Read-Only from Ble Rights)              1 Byte
        LightRegulationStatus = 0x03,               // (Read-Only from Ble Rights)              1 Byte
        ReferenceValue = 0x04,                      // (Read-Only from Ble Rights)              1 Byte
        OperationTimerPower = 0x05,                 // (Read-Only from Ble Rights)              1 Byte
        SensorReferenceValue = 0x06,                // (Read-Only from Ble Rights)              1 Byte
        SensorBackgroundLight = 0x07,               // (Read-Only from Ble Rights)              3 Bytes
        CalculatedRegulationValue = 0x08,           // (Read-Only from Ble Rights)              2 Bytes
        PirTestMode = 0x09,                         // (Read-Only from Ble Rights)              1 Byte
    }
}
