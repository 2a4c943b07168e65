/*
 * Base for peripheral network parameters. The caller supplies the property id and the buffer size,
 * and bytes 0 and 1 hold ZIndex and GIndex. Every subclass reports the same metadata name,
 * PeripheralGenericData.
 */
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class PeripheralGenericData : PcsParameter<byte[]>
    {
        /// <summary>
        /// The propertyType byte goes where the other parameters pass their fixed id. packageSize
        /// must be at least 2, or setting ZIndex and GIndex throws IndexOutOfRangeException.
        /// </summary>
        public PeripheralGenericData(IPcsParameterHandler parameterHandler, byte propertyType, byte packageSize, byte zIndex = 0, byte gIndex = 0)
            : base(new ParameterMetaData(TopicIds.Network, 
                                        propertyType,
                                        PropertyType.Medium, 
                                        typeof(PeripheralGenericData).Name, 
                                        StopCondition.None), 
                             parameterHandler:parameterHandler,
                             initialData: new byte[packageSize])
        {
            ZIndex = zIndex;
            GIndex = gIndex;
        }

        public byte ZIndex
        {
            get { return Data[0];  }
            set { Data[0] = value; }
        }

        public byte GIndex
        {
            get { return Data[1]; }
            set { Data[1] = value; }
        }
    }
}
