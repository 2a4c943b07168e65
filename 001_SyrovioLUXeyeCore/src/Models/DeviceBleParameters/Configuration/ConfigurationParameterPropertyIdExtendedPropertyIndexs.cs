namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration
{
    /// <summary>
    /// Offsets of the extended configuration entries; the gaps leave room for the header bytes each
    /// entry carries before its ranges.
    /// </summary>
    public enum ConfigurationParameterPropertyIdExtendedPropertyIndexs : byte
    {
        SwitchOffDelayTime = 0x00, // byte 0 is the length of the time
        
        MotionDetection = 0x02, // byte 0 is the dynamic number of ranges in the placement, Followed by the array of ranges

        RegulationValue = 0x03, // byte 0 is the dynamic number of ranges, byte 1 regulation value mode,	Followed by the array of ranges
        
        DayLightRegulation = 0x05 // byte 0 is the dynamic number of ranges, byte 1 regulation properties,	Followed by the array of ranges
    }
}
