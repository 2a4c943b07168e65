using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network;

namespace Syrovio.LUXeye.Core.Models.Device
{
    /// <summary>
    /// The network of a controller: its name and description as parameters, and the controllers
    /// listed in the network data, loaded by LoadNetworkInfoAsync.
    /// </summary>
    public class Network
    {
        private readonly IParameterFactory _parameterFactory;
        private readonly NetworkData _networkData;

        public Network(IParameterFactory parameterFactory)
        {
            _parameterFactory = parameterFactory;
            _networkData = parameterFactory.CreateNetworkDataParameter();
            NameParam = parameterFactory.CreateParameter<string>(NetworkPropertyIds.NetworkName);
            DescriptionParam = parameterFactory.CreateParameter<string>(NetworkPropertyIds.NetworkDescription);
            Controllers = new List<ZigBeeController>();
        }

        public PcsParameter<string> NameParam { get; }

        public PcsParameter<string> DescriptionParam { get; }

        /// <summary>
        /// Reads and writes the parameter's value only; SetAsync on the parameter writes it to the
        /// device.
        /// </summary>
        public string Name
        {
            get { return NameParam.Value; }
            set { NameParam.Value = value; }
        }

        public string Description
        {
            get { return DescriptionParam.Value; }
            set { DescriptionParam.Value = value; }
        }

        /// <summary>
        /// Empty until LoadNetworkInfoAsync has run.
        /// </summary>
        public IEnumerable<ZigBeeController> Controllers { get; private set; }

        /// <summary>
        /// Reads the network data, name and description, then each controller the network data
        /// counts, by its index in the network. Without forceUpdate, values already read are kept.
        /// </summary>
        public async Task LoadNetworkInfoAsync(bool forceUpdate)
        {
            await _networkData.GetAsync(forceUpdate);
            await NameParam.GetAsync(forceUpdate);
            await DescriptionParam.GetAsync(forceUpdate);

            var controllers = new List<ZigBeeController>();
            for (var zIndex = 0; zIndex < _networkData.NumberOfControllers; zIndex++)
            {
                var controller = new ZigBeeController(_parameterFactory, (byte)zIndex);
                await controller.LoadControllerInfoAsync(forceUpdate);
                controllers.Add(controller);
            }

            Controllers = controllers;
        }
    }
}
