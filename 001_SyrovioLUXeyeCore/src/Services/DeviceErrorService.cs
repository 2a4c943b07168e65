/*
 * Keeps Errors, the list of device errors that are present and not muted on the active controller,
 * and publishes an event whenever an error enters or leaves that list. For presence it checks the
 * error's numeric value against the controller's live DeviceErrors value, and for muting against
 * the ErrorMuteFlags byte, using the Utils bit helpers. Controller state changes clear the list or
 * reload it. Error-occurred events re-read the device errors and reconcile the list. Mute changes
 * update the flags locally, adjust the list and then write the flags back to the device.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Events.Errors;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Services
{
    public class DeviceErrorService : IDeviceErrorService
    {
        private readonly ILuxEyeControllerManager _controllerManager;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// These properties go through the controller manager on each access, so they always refer
        /// to whichever controller is active at that moment.
        /// </summary>
        private ILuxEyeController ActiveController => _controllerManager.ActiveController;
        private DeviceErrors DeviceErrors => ActiveController.LiveData.DeviceErrors;
        private PcsParameter<byte> ErrorMuteFlags => ActiveController.ErrorMuteFlags;

        public List<ErrorIndex> Errors { get; }

        public DeviceErrorService(ILuxEyeControllerManager controllerManager, IEventAggregator eventAggregator)
        {
            _controllerManager = controllerManager;
            _eventAggregator = eventAggregator;
            Errors = new List<ErrorIndex>();

            var controllerStateChangedEvent = eventAggregator.GetEvent<ControllerStateChangedEvent>();
            controllerStateChangedEvent.Subscribe(OnDeviceStateChanged);

            var controllerErrorOccuredEvent = eventAggregator.GetEvent<ControllerErrorOccurredEvent>();
            controllerErrorOccuredEvent.Subscribe(_ => OnDeviceErrorOccurred());
        }

        public async Task MuteErrorAsync(ErrorIndex error, bool state)
        {
            if (state)
            {
                // The mute bit changes before the list; if the later SetAsync fails, the local
                // flags and list have already changed.
                MuteError(error);

                if (Errors.Contains(error))
                {
                    RemoveError(error);
                }
            }
            else
            {
                UnMuteError(error);

                // Relies on the last DeviceErrors value read, not a fresh read, to decide whether
                // an unmuted error should reappear.
                if (IsErrorPresent(error))
                {
                    AddError(error);
                }
            }

            await ErrorMuteFlags.SetAsync();
        }

        public bool IsErrorMuted(ErrorIndex error)
        {
            return Utils.Utils.IsBitSet(ErrorMuteFlags.Value, (byte) error);
        }

        public bool IsErrorPresent(ErrorIndex error)
        {
            return Utils.Utils.IsBitSet(DeviceErrors.Value, (byte)error);
        }

        private void OnDeviceErrorOccurred()
        {
            ErrorUpdate();
        }

        private void OnDeviceStateChanged(ILuxEyeController controller)
        {
            switch (controller.State)
            {
                case ControllerState.Offline:
                case ControllerState.Demo:
                    // Iterates a copy because RemoveError modifies Errors, and removing from the
                    // list being enumerated would throw.
                    foreach (var error in Errors.ToArray())
                    {
                        RemoveError(error);
                    }
                    break;

                case ControllerState.Online:
                    LoadErrors();
                    break;

                default:
                    // Any state other than Offline, Demo or Online throws inside the event handler.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void AddError(ErrorIndex error)
        {
            // Checking first keeps duplicates out of the list and publishes ErrorOccurredEvent
            // only once per error.
            if (!Errors.Contains(error))
            {
                Errors.Add(error);
                _eventAggregator.GetEvent<ErrorOccurredEvent>().Publish(error);
            }
        }

        private void RemoveError(ErrorIndex error)
        {
            if (Errors.Contains(error))
            {
                Errors.Remove(error);
                _eventAggregator.GetEvent<ErrorRemovedEvent>().Publish(error);
            }
        }

        /// <summary>
        /// async void, so the state-change handler returns before loading finishes. Exceptions are
        /// caught and tracked here because nothing awaits this method. It only adds errors and
        /// removes none. For example, an error whose presence bit is set and whose mute bit is
        /// clear is added.
        /// </summary>
        private async void LoadErrors()
        {
            try
            {
                await DeviceErrors.GetAsync(true);
                await ErrorMuteFlags.GetAsync(true);

                foreach (ErrorIndex error in Enum.GetValues(typeof(ErrorIndex)))
                {
                    if (IsErrorPresent(error) && !IsErrorMuted(error))
                    {
                        AddError(error);
                    }
                }
            }
            catch(Exception ex)
            {
                Mvx.Trace(ex.Message);
                Track.TrackError(ex, GetType().Name, "LoadErrors");
            }
        }

        private async void ErrorUpdate()
        {
            try
            {
                // Only DeviceErrors is re-read here; the mute check uses the flag value already
                // held, which MuteErrorAsync and LoadErrors keep current.
                await DeviceErrors.GetAsync(true);

                // The first pass drops errors that have cleared or been muted, and the second adds
                // newly present, unmuted ones. For example, if error A has cleared and error B is
                // now set and unmuted, A's removal is published before B's addition.
                foreach (var error in Errors.ToArray())
                {
                    if (!IsErrorPresent(error) || IsErrorMuted(error))
                    {
                        RemoveError(error);
                    }
                }

                foreach (ErrorIndex error in Enum.GetValues(typeof(ErrorIndex)))
                {
                    if (IsErrorPresent(error) && !IsErrorMuted(error))
                    {
                        AddError(error);
                    }
                }
            }
            catch (Exception ex)
            {
                Mvx.Trace(ex.Message);
                Track.TrackError(ex, GetType().Name, "ErrorUpdate");
            }
        }

        private void MuteError(ErrorIndex error)
        {
            // Changes only the local flag value; MuteErrorAsync sends it to the device afterwards
            // with SetAsync.
            ErrorMuteFlags.Value = Utils.Utils.SetBit(ErrorMuteFlags.Value, (byte)error);
        }

        private void UnMuteError(ErrorIndex error)
        {
            ErrorMuteFlags.Value = Utils.Utils.ResetBit(ErrorMuteFlags.Value, (byte)error);
        }
    }
}
