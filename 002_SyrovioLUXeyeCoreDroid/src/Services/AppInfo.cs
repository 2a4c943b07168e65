using Android.Content;
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Droid.Services
{
    /// <summary>
    /// The app's flavour, given by the app's setup, and its name and version, read from the
    /// installed package.
    /// </summary>
    public class AppInfo : IAppInfo
    {
        private readonly Context _applicationContext;

        public AppInfo(Context applicationContext, AppType appType)
        {
            _applicationContext = applicationContext;
            AppType = appType;
        }

        public AppType AppType { get; }

        public string Version =>
            _applicationContext.PackageManager.GetPackageInfo(_applicationContext.PackageName, 0).VersionName;

        public string ApplicationName =>
            _applicationContext.ApplicationInfo.LoadLabel(_applicationContext.PackageManager);
    }
}
