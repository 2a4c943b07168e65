/*
 * State options after a failure that can be serialized as a data contract; Off, On and LastState
 * are 0, 1 and 2, which fit the one-byte StateAfterPowerFailure property.
 */
using System.Runtime.Serialization;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration
{
    [DataContract(Name = "StatesAfterFailure", Namespace = "http://schemas.vendor.example/2017/03/LUXeye")]
    public enum StatesAfterFailure
    {
        [EnumMember]
        Off = 0x00,
        [EnumMember]
        On = 0x01,
        [EnumMember]
        LastState = 0x02
    }
}
