/*
 * Push button behaviour options that can be serialized as a data contract; their values 0 to 2 fit
 * the one-byte PushButtonBehaviour property.
 */
using System.Runtime.Serialization;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration
{
    [DataContract(Name = "PushButtonBehaviour", Namespace = "http://schemas.vendor.example/2017/03/LUXeye")]
    public enum PushButtonBehaviours
    {
        [EnumMember]
        OnOff = 0x00,
        [EnumMember]
        OnOffDimming = 0x01,
        [EnumMember]
        On = 0x02
    }
}
