namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    /// <summary>
    /// Property ids of the production topic; DefaultConfig is written with an empty payload.
    /// </summary>
    public enum ProductionPropertyIds : byte
    {
        Code = 0x00,                // (R/W)                6 Bytes
        SerialNumber = 0x01,        // (R/W)                30 Bytes
        DefaultConfig = 0x02        // (Write-Only from Ble Rights) 0 bytes.
    }
}
