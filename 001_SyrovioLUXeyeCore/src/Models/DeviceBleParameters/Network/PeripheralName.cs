/*
 * Peripheral parameter with id 11 in a 14-byte buffer. ZIndex and GIndex occupy bytes 0 and 1, and
 * the name fills bytes 2 to 13.
 */
using System.Linq;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public class PeripheralName : PeripheralGenericData
    {
        public const int PackageSize = 14; //maximum size, could be even smaller than this.
        public const int PeripheralNameSize = 12;

        public PeripheralName(IPcsParameterHandler parameterHandler, byte zIndex = 0, byte gIndex = 0) : 
            base(parameterHandler, 11 , PackageSize, zIndex,gIndex)
        {
        }
        
        private byte[] NameData
        {
            get { return Data.Skip(2).Take(PeripheralNameSize).ToArray(); }
        }
       
        public string Name
        {
            get { return NameData.BytesToString(); }
            // Rebuilds Data from the current indexes plus the encoded text, so the buffer length
            // then follows the text, not PackageSize.
            set { Data = new byte[] { ZIndex,GIndex }.Concat(value.StringToBytes()).ToArray(); }
        }
    }
}
