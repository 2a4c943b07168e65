/*
 * Launcher activity, kept off the back stack; its behaviour comes from SplashScreenBase.
 */
using Android.App;
using Syrovio.LUXeye.Core.Droid;

namespace Syrovio.LUXeye.Admin
{
    [Activity(MainLauncher = true, NoHistory = true)]
    public class SplashScreen : SplashScreenBase
    {
    }
}
