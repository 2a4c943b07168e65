/*
 * Controller types with fixed numbers. Through EnumMember, both data contract and
 * StringEnumConverter JSON write the display string, e.g. Dali as "LUXeye Sense DALI BT". Changing
 * those strings breaks reading earlier output.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Syrovio.LUXeye.Core.Models.Device
{
    [DataContract(Namespace = "http://schemas.syrovio.com/2017/03/LUXeye", Name = "ControllerType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EsmxType
    {
        [EnumMember(Value = "Unknown")]
        Unknown = 0,

        [EnumMember(Value = "LUXeye Sense 10A BT")]
        Switch = 1,

        [EnumMember(Value = "LUXeye Sense DALI BT")]
        Dali = 2,
    }
}
