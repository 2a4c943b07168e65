namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    /// <summary>
    /// Topic ids form the first byte of the property header, so these values are wire values.
    /// </summary>
    public enum TopicIds : byte
    {
        Reserved0 = 0x00,
        DeviceInfo = 0x01,
        DeviceAction = 0x02,
        ConfigurationInfo = 0x03,
        ConfigurationParameter= 0x04,
        ConfigurationParameterExtended= 0x05,
        ConfigurationParameterInternal = 0x06, // The Configuration parameters referring to the hardware potentiometers of the luminaire
        LiveData = 0x07,
        FirmwareUpdater = 0x08,
        NotUsed9 = 0x09,
        Production = 0x0A,
        Network = 0x0B
    }
}
