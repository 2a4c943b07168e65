namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    /// <summary>
    /// Property ids of the network topic; the trailing comments give access rights and payload
    /// size.
    /// </summary>
    public enum NetworkPropertyIds : byte
    {
        NetworData = 0x00,              // (Read-Only from Ble Rights)  15 Bytes
        NetworkId = 0x01,               // (Read-Only from Ble Rights)  4 Bytes
        NetworkName = 0x02,             // (R/W)                        25 Bytes
        NetworkDescription = 0x03,      // (R/W)                        25 Bytes
        NetworkPassword = 0x04,         // (Write-Only from Ble Rights) 8 Bytes
        ControllerName = 0x05,          // (R/W)                        25 Bytes
        ControllerDescription = 0x06,   // (R/W)                        25 Bytes
        ControllersDataBlock = 0x07,    // (R/W)                        4 Bytes
        ControllerSynch = 0x08,         // (R/W)                        2 Bytes
        GroupData = 0x09,               // (R/W)                        2 Bytes
        PeripheralInfo = 0x0A,          // (Read-Only from Ble Rights)  26 Bytes
        PeripheralName = 0x0B,          // (R/W)                        25 Bytes
        PeripheralData = 0x0C,          // (Read-Only from Ble Rights)  10 Bytes
        PeripheralModelId = 0x0D,       // (Read-Only from Ble Rights)  8 Bytes
        CreateNetwork = 0x0E,           // (Write-Only from Ble Rights) 10 Bytes
        JoiningState = 0x0F,            // (Write-Only from Ble Rights) 3 Bytes
        JoinNetwork = 0x10,             // (Read-Only from Ble Rights)  3 Bytes
        NetworkNodesChanged = 0x11,     // (Read-Only from Ble Rights)  3 Bytes
        RemoveNode = 0x12,              // (Read-Only from Ble Rights)  3 Bytes
    }
}
