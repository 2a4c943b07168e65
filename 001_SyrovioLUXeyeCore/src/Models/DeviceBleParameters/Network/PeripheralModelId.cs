using System.Linq;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    /// <summary>
    /// Peripheral model id using property id 13.
    /// </summary>
    public class PeripheralModelId : PeripheralGenericData
    {
        public const int PackageSize = 16; //maximum size, could be even smaller than this.
        public const int ModelIdSize = 16;

        public PeripheralModelId(IPcsParameterHandler parameterHandler, byte zIndex = 0, byte gIndex = 0)
            : base(parameterHandler, 13, PackageSize, zIndex, gIndex)
        {
        }

        public byte[] ModelId
        {
            // Starts at byte 0 of a 16-byte buffer, so up to 16 bytes are returned.
            get { return Data.Take(ModelIdSize).ToArray(); }
        }
    }
}
