using System;
using System.IO;
using Acr.UserDialogs;
using Android.StandIn;
using MvvmCross.Platform;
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

        public static string Start(AppType flavour = AppType.Admin, string home = null, string file = null)
        {
            home = home ?? NewHome();
            UserDialogs.Instance = new RecordingUserDialogs();
            var launcher = flavour == AppType.Admin ? typeof(Syrovio.LUXeye.Admin.SplashScreen) : typeof(Syrovio.LUXeye.User.SplashScreen);
            Launcher.Start(launcher, file, home);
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
