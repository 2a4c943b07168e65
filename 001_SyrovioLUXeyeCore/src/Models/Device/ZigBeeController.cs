using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network;

namespace Syrovio.LUXeye.Core.Models.Device
{
    /// <summary>
    /// One controller of a network, addressed by its index in the network (ZIndex), with its
    /// sharing modes and the peripherals of its group.
    /// </summary>
    public class ZigBeeController
    {
        private readonly IParameterFactory _parameterFactory;
        private readonly ControllersList _controllersList;
        private readonly ControllerName _controllerName;

        public ZigBeeController(IParameterFactory parameterFactory, byte zIndex)
        {
            _parameterFactory = parameterFactory;
            ZIndex = zIndex;
            _controllersList = parameterFactory.CreateControllersListParameter(zIndex);
            _controllerName = parameterFactory.CreateControllerNameParameter(zIndex);
            ControllerSynchParam = parameterFactory.CreateControllerSynchParameter(zIndex);
            Peripherals = new List<Peripheral>();
        }

        public byte ZIndex { get; }

        public string Name => _controllerName.Name;

        public EsmxType Type => _controllersList.GetControllerType((int)ControllersDataBlockIndexes.Type);

        /// <summary>
        /// Written to the device by SetAsync on ControllerSynchParam.
        /// </summary>
        public ControllerSynch ControllerSynchParam { get; }

        public SynchType PbSynchType
        {
            get { return ControllerSynchParam.PbSynchType; }
            set { ControllerSynchParam.PbSynchType = value; }
        }

        public SynchType PirSynchType
        {
            get { return ControllerSynchParam.PirSynchType; }
            set { ControllerSynchParam.PirSynchType = value; }
        }

        /// <summary>
        /// Empty until LoadPeripheralsAsync has run.
        /// </summary>
        public IEnumerable<Peripheral> Peripherals { get; private set; }

        public async Task LoadControllerInfoAsync(bool forceUpdate)
        {
            await _controllersList.GetAsync(forceUpdate);
            await _controllerName.GetAsync(forceUpdate);
            await ControllerSynchParam.GetAsync(forceUpdate);
        }

        /// <summary>
        /// Reads the group data of this controller, then each input and output peripheral it
        /// counts, by its index in the group (GIndex).
        /// </summary>
        public async Task LoadPeripheralsAsync(bool forceUpdate)
        {
            var groupData = _parameterFactory.CreateGroupDataParameter(ZIndex);
            await groupData.GetAsync(forceUpdate);

            var peripherals = new List<Peripheral>();
            var count = groupData.InputPeripherals + groupData.OutputPeripherals;
            for (var gIndex = 0; gIndex < count; gIndex++)
            {
                var peripheral = new Peripheral(_parameterFactory, ZIndex, (byte)gIndex);
                await peripheral.LoadAsync(forceUpdate);
                peripherals.Add(peripheral);
            }

            Peripherals = peripherals;
        }
    }
}
