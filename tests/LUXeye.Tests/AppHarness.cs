using System;
using System.IO;
using Acr.UserDialogs;
using Android.StandIn;
using Android.OS;
using MvvmCross.Platform;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewPresenter;

namespace LUXeye.Tests
{
    /// <summary>
    /// Starts the app through its head the way `dotnet run --project apps/Admin [-- FILE]` does,
    /// on a fresh device home unless one is given, and runs its main thread until idle.
    /// </summary>
    public static class AppHarness
    {
        public static string NewHome() => Path.Combine(Path.GetTempPath(), "luxeye-tests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// On the emulator (the default) the app uses its demo devices; given a radio, the app runs
        /// as on a phone with that radio.
        /// </summary>
        public static string Start(AppType flavour = AppType.Admin, string home = null, string file = null, IBluetoothLE radio = null)
        {
            home = home ?? NewHome();
            Build.Fingerprint = radio == null ? Build.Emulator : "google/sailfish/sailfish:8.0.0/OPR3.170623.007/4286350:user/release-keys";
            if (radio != null)
                CrossBluetoothLE.Current = radio;
            UserDialogs.Instance = new RecordingUserDialogs();
            // A new process: nothing is handed over between view models yet.
            BaseViewModel.MemoryCache.Clear();
            var launcher = flavour == AppType.Admin ? typeof(Syrovio.LUXeye.Admin.SplashScreen) : typeof(Syrovio.LUXeye.User.SplashScreen);
            Launcher.Start(launcher, file, home);
            // The splash screen runs the setup off the main thread, which is quiet meanwhile: wait
            // for the main activity (on a loaded machine the setup can take a while).
            var end = DateTime.Now.AddSeconds(60);
            do
                Idle();
            while (!(AndroidHost.CurrentActivity is Syrovio.LUXeye.Core.Droid.MainActivity) && DateTime.Now < end);
            Idle();
            return home;
        }

        public static void Idle() => MainLoop.RunUntilIdle(TimeSpan.FromMilliseconds(300));

        public static RecordingUserDialogs Dialogs => (RecordingUserDialogs)UserDialogs.Instance;

        public static MasterDetailViewPresenter Presenter => Mvx.Resolve<MasterDetailViewPresenter>();

        public static BaseViewModel Top => Presenter.TryGetTopmostViewModel();

        /// <summary>What the launcher prints: the page stack and the dialogs.</summary>
        public static string Screen => Launcher.Describe();
    }
}
