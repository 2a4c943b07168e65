/*
 * Backs the control test screen. Two ValueSampler instances wrap the active controller's light
 * level and light state setters, each created with the value 500. The commands gate their actions
 * on the base class's online, offline and demo mode flags.
 */
using System.Windows.Input;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels.Testing
{
    [Permission(AppType.User)]
    public class MainTestViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Both samplers are built in the constructor from ActiveController.LightLevel.SetAsync and
        /// ActiveController.LightState.SetAsync. A method group is bound to the object it was read
        /// from at that moment, so the samplers keep writing to those objects even if
        /// ActiveController later points elsewhere. ActiveController must also be non-null at
        /// construction.
        /// </summary>
        private readonly ValueSampler<byte> _lightLevelValueSampler;
        private readonly ValueSampler<LightState> _lightStateValueSampler;

        public MainTestViewModel()
        {
            Title = AppResources.Control;

            _lightLevelValueSampler = new ValueSampler<byte>(
                ActiveController.LightLevel.SetAsync, 500);
            _lightStateValueSampler = new ValueSampler<LightState>(
                ActiveController.LightState.SetAsync, 500);
        }

        #region ConnectCommand

        /// <summary>
        /// Each read of this property builds a new Command, so there is no kept instance to refresh
        /// through ChangeCanExecute. The enabled state reflects the flags at the time a binding
        /// evaluates the command.
        /// </summary>
        public ICommand ConnectCommand
        {
            get
            {
                return new Command(Connect, CanConnect);
            }
        }

        /// <summary>
        /// Connect and Disconnect use opposite checks on IsCurrentDeviceOnline, so exactly one of
        /// the two is enabled at any evaluation.
        /// </summary>
        private bool CanConnect()
        {
            return !IsCurrentDeviceOnline;
        }

        private void Connect()
        {
        }

        #endregion

        #region DisconnectCommand

        public ICommand DisconnectCommand
        {
            get
            {
                return new Command(Disconnect, CanDisconnect);
            }
        }

        private bool CanDisconnect()
        {
            return IsCurrentDeviceOnline;
        }

        private void Disconnect()
        {
        }

        #endregion

        #region DemoModeLuxEyeDCommand

        public ICommand DemoModeLuxEyeDCommand
        {
            get
            {
                return new Command(DemoModeLuxEyeD, CanDemoModeLuxEyeD);
            }
        }

        /// <summary>
        /// Both demo mode commands are disabled while the device is already in demo mode.
        /// </summary>
        private bool CanDemoModeLuxEyeD()
        {
            return !IsCurrentDeviceInDemoMode;
        }

        private void DemoModeLuxEyeD()
        {
        }

        #endregion

        #region DemoModeLuxEyeSCommand

        public ICommand DemoModeLuxEyeSCommand
        {
            get
            {
                return new Command(DemoModeLuxEyeS, CanDemoModeLuxEyeS);
            }
        }

        private bool CanDemoModeLuxEyeS()
        {
            return !IsCurrentDeviceInDemoMode;
        }

        private void DemoModeLuxEyeS()
        {
        }

        #endregion

        #region ApplySingleOfficeCommand

        public ICommand ApplySingleOfficeCommand
        {
            get
            {
                return new Command(ApplySingleOffice, CanApplySingleOffice);
            }
        }

        /// <summary>
        /// Every apply command in this class uses the same IsCurrentDeviceOffline check, so all of
        /// them become enabled or disabled together. That flag is a separate base-class property
        /// from IsCurrentDeviceOnline used by the connection commands.
        /// </summary>
        private bool CanApplySingleOffice()
        {
            return !IsCurrentDeviceOffline;
        }

        private void ApplySingleOffice()
        {
        }

        #endregion

        #region ApplyOpenPlanOfficeCommand

        public ICommand ApplyOpenPlanOfficeCommand
        {
            get
            {
                return new Command(ApplyOpenPlanOffice, CanApplyOpenPlanOffice);
            }
        }

        private bool CanApplyOpenPlanOffice()
        {
            return !IsCurrentDeviceOffline;
        }

        private void ApplyOpenPlanOffice()
        {
        }

        #endregion

        #region ApplyMeetingRoomCommand

        public ICommand ApplyMeetingRoomCommand
        {
            get
            {
                return new Command(ApplyMeetingRoom, CanApplyMeetingRoom);
            }
        }

        private bool CanApplyMeetingRoom()
        {
            return !IsCurrentDeviceOffline;
        }

        private void ApplyMeetingRoom()
        {
        }

        #endregion

        #region ApplyToiletCommand

        public ICommand ApplyToiletCommand
        {
            get
            {
                return new Command(ApplyToilet, CanApplyToilet);
            }
        }

        private bool CanApplyToilet()
        {
            return !IsCurrentDeviceOffline;
        }

        private void ApplyToilet()
        {
        }

        #endregion

        #region ApplyCorridorsCommand

        public ICommand ApplyCorridorsCommand
        {
            get
            {
                return new Command(ApplyCorridors, CanApplyCorridors);
            }
        }

        private bool CanApplyCorridors()
        {
            return !IsCurrentDeviceOffline;
        }

        private void ApplyCorridors()
        {
        }

        #endregion

        #region ApplyStairsCommand

        public ICommand ApplyStairsCommand
        {
            get
            {
                return new Command(ApplyStairs, CanApplyStairs);
            }
        }

        private bool CanApplyStairs()
        {
            return !IsCurrentDeviceOffline;
        }

        private void ApplyStairs()
        {
        }

        #endregion
    }
}
