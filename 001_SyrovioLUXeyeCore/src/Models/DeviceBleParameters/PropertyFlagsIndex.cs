/*
 * Bit positions inside the property header's Flags byte, which sits at offset 2.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    public enum PropertyFlagsIndex
    {
        ReadOnly_Select_Write = 0,
        ContentValidity = 1,
        PropertyImplementated = 2,
        LastPacketIndicator = 3,
    }
}
