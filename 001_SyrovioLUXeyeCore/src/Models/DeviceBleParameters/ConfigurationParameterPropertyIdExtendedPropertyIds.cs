namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    /// <summary>
    /// Property ids of the extended configuration topic, whose payloads vary in length.
    /// </summary>
    public enum ConfigurationParameterPropertyIdExtendedPropertyIds : byte
    {
        SwitchOffDelayTime = 0x00,  // dynamic number of bytes
        MotionDetection = 0x01,     // dynamic number of bytes
        RegulationValue = 0x02,     // dynamic number of bytes
        DayLightRegulation = 0x03   // dynamic number of bytes
    }
}
