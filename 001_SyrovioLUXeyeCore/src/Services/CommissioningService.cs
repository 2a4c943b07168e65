/*
 * Keeps a live commissioning record in step with the active controller and archives it once the
 * controller leaves the Online state. EnsureStarted subscribes to controller and parameter events
 * and then runs a first flush. After that, controller errors, parameter sets and selected extended
 * parameter changes call CreateOrSaveAsync. That method refreshes the in-memory
 * CurrentCommissioning from the controller and saves it to the current-commissioning store. A
 * flush, on startup or on any non-Online state change, inserts each session into the commissioning
 * archive, empties the current store and resets CurrentCommissioning to null, so the next save
 * starts a fresh session.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Prism.Events;
using Xamarin;

namespace Syrovio.LUXeye.Core.Services
{
    public class CommissioningService : ICommissioningService
    {
        /// <summary>
        /// Null until the first save while the active controller is online, and reset to null by
        /// every flush, so callers of CreateOrSaveAsync can get null back.
        /// </summary>
        public CurrentCommissioning CurrentCommissioning { get; private set; }

        private readonly ILuxEyeControllerManager _controllerManager;
        private readonly ICommissioningDataStore _commissioningDataStore;
        private readonly ICurrentCommissioningDataStore _currentCommissioningDataStore;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Set before the first await in EnsureStarted, so a repeated call, even one made during
        /// the startup flush, returns without subscribing the handlers a second time.
        /// </summary>
        private bool _isStarted;

        public CommissioningService(
            ILuxEyeControllerManager controllerManager,
            ICommissioningDataStore commissioningDataStore,
            ICurrentCommissioningDataStore currentCommissioningDataStore,
            IEventAggregator eventAggregator)
        {
            _currentCommissioningDataStore = currentCommissioningDataStore;
            _commissioningDataStore = commissioningDataStore;
            _controllerManager = controllerManager;
            _eventAggregator = eventAggregator;
        }

        public async void EnsureStarted()
        {
            if(_isStarted)
            {
                return;
            }

            _isStarted = true;
            Mvx.Trace("{0} started.", "CommissioningService");

            _eventAggregator.GetEvent<ControllerStateChangedEvent>().Subscribe(OnDeviceStateChanged);
            _eventAggregator.GetEvent<ControllerErrorOccurredEvent>()
                .Subscribe(_ => OnPcsParameterSetOrControllerErrorOccurred());
            _eventAggregator.GetEvent<ConfigurationParameterSetEvent>()
                .Subscribe(_ => OnPcsParameterSetOrControllerErrorOccurred());

            _eventAggregator.GetEvent<ConfigurationParameterChangedEvent>().Subscribe(OnParameterUpdated);

            // At startup CurrentCommissioning is still null, so this flush archives the sessions
            // the current-commissioning store still holds and keeps their saved LastModified
            // instead of stamping the present time.
            await FlushCurrentCommissioningAsync(false);
        }

        private async void OnParameterUpdated(PcsParameter parameter)
        {
            var metaData = parameter.ParameterMetaData;

            // only for extended config data, since these data can change during update of fw version
            if (metaData.TopicId != TopicIds.ConfigurationParameterExtended) 
                return;

            // Only property ids 0x00 and 0x02 of the extended topic lead to a save; every other
            // parameter change is ignored.
            if (metaData.PropertyId != 0x00 && metaData.PropertyId != 0x02) 
                return;

            await CreateOrSaveAsync().ConfigureAwait(false);
        }

        private async void OnPcsParameterSetOrControllerErrorOccurred()
        {
            await CreateOrSaveAsync().ConfigureAwait(false);
        }

        private async void OnDeviceStateChanged(ILuxEyeController controller)
        {
            // Any state other than Online ends the session: it is archived with LastModified set
            // to now, and the in-memory record is dropped.
            if (controller.State != ControllerState.Online)
            {
                await FlushCurrentCommissioningAsync(true);
            }
        }

        public async Task<Commissioning> CreateOrSaveAsync()
        {
            // With the controller not online nothing is written, and the existing record, possibly
            // null, is returned unchanged.
            if (_controllerManager.ActiveController.State != ControllerState.Online)
            {
                return CurrentCommissioning;
            }

            try
            {
                // The record is created lazily, so the first save after a flush starts a new
                // session and later saves update that same object.
                if (CurrentCommissioning == null)
                {
                    CurrentCommissioning = new CurrentCommissioning();
                }

                CurrentCommissioning.LastModified = DateTime.Now;
                CurrentCommissioning.InitializeFromController(_controllerManager.ActiveController);

                await _currentCommissioningDataStore.SaveOrUpdateAsync(CurrentCommissioning).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Errors from building or saving the record are logged and tracked but not
                // rethrown, so the event handlers that call this never see an exception and the
                // caller still gets the record.
                Mvx.Trace(e.Message);
                Track.TrackError(e, "CommissioningService", "CreateOrSaveAsync");
            }

            return CurrentCommissioning;
        }

        private async Task FlushCurrentCommissioningAsync(bool updateDate)
        {
            try
            {
                // When a record is in memory, only that one is archived; otherwise the sessions
                // persisted in the current store are loaded, which is the startup path.
                var currentCommissionings = CurrentCommissioning != null ? new List<CurrentCommissioning> {CurrentCommissioning} : await _currentCommissioningDataStore.LoadAllAsync().ConfigureAwait(false);

                CurrentCommissioning = null;

                foreach (var currentCommissioning in currentCommissionings)
                {
                    // updateDate is true only on the offline path; with false, as at startup, the
                    // stored timestamp is kept.
                    currentCommissioning.LastModified = updateDate 
                        ? DateTime.Now 
                        : currentCommissioning.LastModified;

                    await _commissioningDataStore.InsertAsync(currentCommissioning.ToCommissioning());
                }

                // The current store is cleared only once all its sessions are archived, so a
                // failed insert leaves them there.
                await _currentCommissioningDataStore.RemoveAllAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Mvx.Trace(e.Message);
                Track.InsightsTrack(e, "CommissioningService", "FlushCurrentCommissioningAsync", Insights.Severity.Warning);
            }

            finally
            {
                // Runs on success and on failure alike, so after any flush CurrentCommissioning is
                // null and the next online save begins a new session.
                CurrentCommissioning = null;
            }
        }
    }
}
