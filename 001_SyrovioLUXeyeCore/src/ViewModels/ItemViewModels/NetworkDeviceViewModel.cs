/*
 * Presents a ZigBee controller in a network list, with an icon chosen from its type. It exposes
 * two synchronisation modes: the button mode maps to PbSynchType and the presence mode maps to
 * PirSynchType. The button and presence commands each call the controller's SetAsync and, only if
 * that finishes, advance their mode to the next of four SynchType values and refresh the matching
 * localized text. Commands are created on first read and reused after that.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.LUXeye.Core.Converters;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels.ItemViewModels
{
    public class NetworkDeviceViewModel : ListItemViewModel
    {
        private bool _isCurrentConnectedDevice;
        private ICommand _devicePresenceStateCommand;
        private ICommand _deviceButtonStateCommand;

        public NetworkDeviceViewModel(ZigBeeController zigBeeController, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction, bool isSelectingAllowed = true)
            : base(selectItemAction, clickItemAction)
        {
            ZigBeeController = zigBeeController;
            IsSelectingAllowed = isSelectingAllowed;

            ItemIconSource = (string)new EsmxTypeToImageValueConverter().Convert(ZigBeeController.Type, null, null, null);
        }

        public override string Name => ZigBeeController.Name;

        public ZigBeeController ZigBeeController { get; }

        public bool IsCurrentConnectedDevice
        {
            get { return _isCurrentConnectedDevice; }
            set
            {
                _isCurrentConnectedDevice = value;
                RaisePropertyChanged("IsCurrentConnectedDevice");
            }
        }

        /// <summary>
        /// The Text properties are not notified by this setter, so the commands raise them
        /// explicitly after changing the mode.
        /// </summary>
        public SynchType DeviceButtonState
        {
            get { return ZigBeeController.PbSynchType; }
            set
            {
                ZigBeeController.PbSynchType = value;
                RaisePropertyChanged(() => DevicePresenceState);
            }
        }

        public SynchType DevicePresenceState
        {
            get { return ZigBeeController.PirSynchType; }
            set
            {
                ZigBeeController.PirSynchType = value;
                RaisePropertyChanged(() => DeviceButtonState);
            }
        }

        public string DevicePresenceStateText
        {
            get { return GetLocalizationText(DevicePresenceState); }
        }

        public string DeviceButtonStateText
        {
            get { return GetLocalizationText(DeviceButtonState); }
        }

        public ICommand PresenceStateCommand
        {
            get { return _devicePresenceStateCommand ?? (_devicePresenceStateCommand = new Command(async () => await ChangeDevicePresenceStateAsync())); }
        }

        private async Task ChangeDevicePresenceStateAsync()
        {
            try
            {
                // The mode moves on only after SetAsync completes. If SetAsync throws, the
                // exception is swallowed and the mode and its text stay unchanged.
                await ZigBeeController.ControllerSynchParam.SetAsync();
                // The step wraps by modulo 4: an underlying value of 3 becomes 0, and 1 becomes 2.
                DevicePresenceState = (SynchType)(((int)DevicePresenceState + 1) % 4);
                RaisePropertyChanged("DevicePresenceStateText");
            }
            catch (Exception)
            {
            }
        }

        public ICommand ButtonStateCommand
        {
            get
            {
                return _deviceButtonStateCommand ?? (_deviceButtonStateCommand = new Command(async () => await ChangeDeviceButtonStateAsync()));
            }
        }

        private async Task ChangeDeviceButtonStateAsync()
        {
            try
            {
                await ZigBeeController.ControllerSynchParam.SetAsync();
                DeviceButtonState = (SynchType)(((int)DeviceButtonState + 1) % 4);
                RaisePropertyChanged("DeviceButtonStateText");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for any value other than the four named SynchType
        /// members.
        /// </summary>
        private static string GetLocalizationText(SynchType synchType)
        {
            switch (synchType)
            {
                case SynchType.NoSynch:
                    return AppResources.NoSynch;
                case SynchType.FullySynched:
                    return AppResources.FullySynced;
                case SynchType.OnlySend:
                    return AppResources.ShareOnly;
                case SynchType.OnlyListen:
                    return AppResources.ListenOnly;
                default:
                    throw new ArgumentOutOfRangeException(nameof(synchType), synchType, null);
            }
        }
    }
}
