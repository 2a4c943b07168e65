/*
 * Flag values in which ReadRights, Validity and Implementation each hold one bit, bits 0 to 2.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    [System.Flags]
    public enum PropertyReadFlags
    {
        ReadRights = 1,    
        Validity = 2,    
        Implementation = 4,
        LastPacketIndicator = 5
    }
}
