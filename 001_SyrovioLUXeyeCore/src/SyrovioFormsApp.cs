/*
 * Reacts to platform sleep and resume by suspending or resuming the topmost view model and
 * broadcasting suspended, resumed and go-offline messages through MessagingCenter. On sleep, the
 * user app announces going offline at once. The admin app defers it, and OnResume can call it off
 * through a shared CancellationTokenSource. On iOS the admin app waits for a DisconnectMessage;
 * elsewhere it waits a fixed delay.
 */
using MvvmCross.Forms.Presenter.Core;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.Views;
using Syrovio.LUXeye.Core.ViewPresenter;
using Xamarin.Forms;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.LUXeye.Core
{
    public class SyrovioFormsApp : MvxFormsApp {

        public const string AppGoOfflineMessage = @"AppGoOfflineMessage";
        public const string AppSuspendedMessage = @"AppSuspendedMessage";
        public const string AppResumedMessage = @"AppResumedMessage";
        readonly TimeSpan _delayBeforeGoingOffline = TimeSpan.FromSeconds(15);
        /// <summary>
        /// Set on each admin sleep, cancelled on resume, and cleared once GoOffline sees the
        /// cancellation.
        /// </summary>
        private CancellationTokenSource _cancellationTokenForGoingOffline;

        protected override void OnStart() {

        }

        protected override async void OnSleep() {
            SuspendTopmostView();
            MessagingCenter.Send(this, AppSuspendedMessage);

            if (Syrovio.IsAdminApp) {
                _cancellationTokenForGoingOffline = new CancellationTokenSource();
                // This call is not awaited, so OnSleep returns while the delay or the wait for a
                // disconnect is still pending.
                GoOffline(_cancellationTokenForGoingOffline.Token);
            } else {
                MessagingCenter.Send(this, AppGoOfflineMessage);
            }

        }

        private static void SuspendTopmostView() {
            Mvx.Resolve<MasterDetailViewPresenter>().TryGetTopmostViewModel()?.Suspended();
        }

        protected override void OnResume() {
            ResumeTopmostView();
            Syrovio.AppState = AppState.Resumed;
            // Cancelling here stops a pending go-offline: for example, after sleeping and then
            // resuming within 15 seconds on Android, no AppGoOfflineMessage is sent.
            _cancellationTokenForGoingOffline?.Cancel();
            MessagingCenter.Send(this, AppResumedMessage);
        }

        private static void ResumeTopmostView() {
            var view = Mvx.Resolve<MasterDetailViewPresenter>().TryGetTopmostView();

            if (view == null) {
                return;
            }

            (view as HomeView)?.GoHome();

            (view.BindingContext as BaseViewModel)?.Resumed();
        }
        private async void GoOffline(CancellationToken token = default(CancellationToken)) {
            if (Syrovio.IsAdminApp) {
                try
                {
                    if (Device.RuntimePlatform == @"iOS") {
                        // Hands the token to subscribers of the go-offline key. The plain
                        // go-offline message follows only after a DisconnectMessage arrives.
                        MessagingCenter.Send(new WaitForDisconnectingMessage(token), AppGoOfflineMessage);
                        // Dropping any earlier subscription keeps repeated sleeps from stacking
                        // handlers, and the handler unsubscribes itself so that it runs once.
                        MessagingCenter.Unsubscribe<DisconnectMessage>(this, DisconnectMessage.Name);
                        MessagingCenter.Subscribe<DisconnectMessage>(this, DisconnectMessage.Name, (m) => {
                            MessagingCenter.Unsubscribe<DisconnectMessage>(this, DisconnectMessage.Name);
                            if (token.IsCancellationRequested) {
                                return;
                            }
                            Device.BeginInvokeOnMainThread(() => {
                                MessagingCenter.Send(this, AppGoOfflineMessage);
                            });
                        });
                    } else {
                        // A cancel from OnResume ends the delay early with a
                        // TaskCanceledException, which is caught below.
                        await Task.Delay(_delayBeforeGoingOffline, token);
                    }
                } catch (TaskCanceledException) { }



                if (token.IsCancellationRequested) {
                    _cancellationTokenForGoingOffline = null;
                    return;
                }
            }

            // On iOS the message is sent from the DisconnectMessage handler, so it is skipped
            // here.
            if (Device.RuntimePlatform != @"iOS") {
                MessagingCenter.Send(this, AppGoOfflineMessage);
            }
        }
    }
}
