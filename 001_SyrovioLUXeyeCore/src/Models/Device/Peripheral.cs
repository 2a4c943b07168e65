/*
 * Models one peripheral of a network controller's group, addressed by the controller's index in
 * the network and its own index in the group. The constructor only creates the info, data and
 * model id parameters for that address. LoadAsync reads them from the device, and each property
 * then reports a value those parameters hold. ZigBeeController.LoadPeripheralsAsync creates one
 * per group index and loads it before listing it.
 */
using System;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.Models.Device
{
    /// <summary>
    /// A lamp, button or sensor in the group of a network controller, read from its info, data
    /// and model id parameters.
    /// </summary>
    public class Peripheral
    {
        private readonly PeripheralInfo _info;
        private readonly PeripheralData _data;
        private readonly PeripheralModelId _modelId;

        /// <summary>
        /// The same zIndex and gIndex pair addresses all three parameters.
        /// </summary>
        public Peripheral(IParameterFactory parameterFactory, byte zIndex, byte gIndex)
        {
            ZIndex = zIndex;
            GIndex = gIndex;
            _info = parameterFactory.CreatePeripheralInfoParameter(zIndex, gIndex);
            _data = parameterFactory.CreatePeripheralDataParameter(zIndex, gIndex);
            _modelId = parameterFactory.CreatePeripheralModelIdParameter(zIndex, gIndex);
        }

        public byte ZIndex { get; }

        public byte GIndex { get; }

        public string Name => _info.Name;

        public PeripheralType Type => _info.Type;

        public bool IsInput => _info.IsInput;

        public bool IsSleepy => _info.IsSleepy;

        public bool IsWired => _info.IsWired;

        public PeripheralConnectionType PeripheralConnectionType => _info.PeripheralConnectionType;

        public uint NodeId => _data.NodeId;

        /// <summary>
        /// The six address bytes in hex, e.g. 00:1A:2B:3C:4D:5E.
        /// </summary>
        public string MacAddress => BitConverter.ToString(_data.MacAddress).Replace("-", ":");

        /// <summary>
        /// The model id bytes are read as ASCII up to the first zero byte.
        /// </summary>
        public string ModelId => _modelId.ModelId.BytesToString();

        /// <summary>
        /// Each parameter read is awaited before the next one starts.
        /// </summary>
        public async Task LoadAsync(bool forceUpdate)
        {
            await _info.GetAsync(forceUpdate);
            await _data.GetAsync(forceUpdate);
            await _modelId.GetAsync(forceUpdate);
        }
    }
}
