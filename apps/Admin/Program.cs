// The Android host's part: on a device Android starts the launcher activity; here the Android
// stand-in's launcher does (see stubs/Android/StandIn/Launcher.cs).
using Android.StandIn;

namespace Syrovio.LUXeye.Admin
{
    public static class Program
    {
        public static int Main(string[] args) => Launcher.Run(typeof(SplashScreen), args);
    }
}
