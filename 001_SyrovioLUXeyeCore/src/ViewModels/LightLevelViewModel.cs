/*
 * Holds a light level for a page and sends each change to the active controller through a value
 * sampler, while marking the page as needing a save. Saving is left to subclasses via
 * SaveImplAsync; the Save command clears the flag and closes the page only when that succeeds.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public abstract class LightLevelViewModel : ConnectionBaseViewModel
    {
        private bool _isSaveNeeded;
        protected int _lightLevel;

        protected LightLevelViewModel()
        {
            // ActiveController is read once here, so every queued write goes to the setter of the
            // controller that was active when this view model was built.
            LightLevelValueSampler = new ValueSampler<byte>(ActiveController.LightLevel.SetAsync, 500);
        }

        public int LightLevel
        {
            get { return _lightLevel; }
            set
            {
                // An unchanged value returns early, so nothing is written and IsSaveNeeded stays
                // as it was.
                if (_lightLevel == value)
                    return;
                _lightLevel = value;
                // The cast keeps only the low byte, so values are expected in 0..255; for example
                // 300 would be sent as 44.
                WriteLightLevel((byte)_lightLevel);
                IsSaveNeeded = true;
                RaisePropertyChanged(nameof(LightLevel));
                // IsLightOn is derived from LightLevel and has no setter of its own, so its change
                // is raised here.
                RaisePropertyChanged(nameof(IsLightOn));
            }
        }

        public bool IsLightOn => LightLevel > 0;

        public ValueSampler<byte> LightLevelValueSampler { get; }

        public bool IsSaveNeeded
        {
            get { return _isSaveNeeded; }
            protected set {
                _isSaveNeeded = value;
                RaisePropertyChanged(nameof(IsSaveNeeded));
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new Command(Save);
            }
        }

        /// <summary>
        /// Save failures are logged and leave the flag set and the page open, so the user can
        /// retry.
        /// </summary>
        private async void Save()
        {
            try
            {
                // A false result returns quietly, with nothing logged, leaving IsSaveNeeded set
                // and the page open.
                if (!await SaveImplAsync())
                    return;
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, nameof(Save));
                return;
            }
            IsSaveNeeded = false;
            Close();
        }

        protected abstract Task<bool> SaveImplAsync();

        private void WriteLightLevel(byte lightLevel)
        {
            try
            {
                // While offline the new value is still stored and the save flag still set, but
                // nothing is queued to the device.
                if (IsCurrentDeviceOffline)
                    return;
                LightLevelValueSampler.EnqueueWrite(lightLevel);
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name, nameof(WriteLightLevel));
                Mvx.Trace(MvxTraceLevel.Error, ex.Message);
            }
        }
    }
}
