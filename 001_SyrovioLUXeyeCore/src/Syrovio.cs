/*
 * Exposes app-wide flags: the app type comes from IAppInfo, resolved from the container on every
 * access, and AppState is a settable value that starts as Resumed.
 */
using Syrovio.LUXeye.Core.Contracts;
using MvvmCross.Platform;

namespace Syrovio.LUXeye.Core {
    public static class Syrovio {
        public static bool IsUserApp => AppInfo.AppType == AppType.User;
        public static bool IsAdminApp => AppInfo.AppType == AppType.Admin;
        public static AppType AppType => AppInfo.AppType;
        public static AppState AppState { get; set; }
        private static IAppInfo AppInfo => Mvx.Resolve<IAppInfo>();
        static Syrovio()
        {
            AppState = AppState.Resumed;
        }
    }
}
