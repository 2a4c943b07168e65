/*
 * Byte-sized ids for configuration parameters, one for each setting, with the payload size of each
 * written beside it.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    public enum ConfigurationParameterPropertyIds : byte
    {
        LsAutomaticSwitchOff = 0x00,                        // 1 byte
        LsAutomaticSwitchOn = 0x01,                         // 1 byte
        MdAutomaticSwitchOn = 0x02,                         // 1 byte
        StandByLevelState = 0x03,                           // 1 byte
        StandByLevel = 0x04,                                // 1 byte
        StateAfterPowerFailure = 0x05,                      // 1 byte
        PushButtonBehaviour = 0x06,                         // 1 byte
        MaxLightLevel = 0x07,                               // 1 byte
        MinLightLevel = 0x08,                               // 1 byte
        SwitchOnMode = 0x09,                                // 1 byte
        SwitchOnLevel = 0x0A,                               // 1 byte
        ErrorFilter = 0x0B,                                 // 1 byte
        PotiDisable = 0x0C,                                 // 1 byte
        PresentationMode = 0x0D,                            // 1 byte
        Tolerance = 0x0E,                                   // 1 byte
        /// <summary>
        /// StandByTime breaks the 0x00 to 0x0E run by jumping to 0x80; it is the only id here with
        /// the high bit set and the only one with a two-byte value.
        /// </summary>
        StandByTime = 0x80                            // 2 byte
    }
}
