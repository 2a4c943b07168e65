// Stand-in for Mono.Android's Android.OS: bundles, the build of the device (an emulator: its
// fingerprint says "generic"), the process and external storage.
using System;

namespace Android.OS
{
    public interface IParcelable
    {
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26
    }

    public static class Build
    {
        /// <summary>
        /// The stand-in device is an emulator; a test may make it a phone.
        /// </summary>
        public static string Fingerprint { get; set; } = Emulator;

        public const string Emulator = "generic/sdk_gphone_x86/generic_x86:8.0.0/OSR1.170901.043/4456820:userdebug/dev-keys";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        /// <summary>
        /// Ends the process at once; only the app's own process can be killed.
        /// </summary>
        public static void KillProcess(int pid)
        {
            if (pid == MyPid())
                System.Environment.Exit(0);
        }
    }

    public static class Environment
    {
        /// <summary>
        /// The shared storage folder, "sdcard" next to the app's files folder.
        /// </summary>
        public static Java.IO.File ExternalStorageDirectory =>
            new Java.IO.File(System.IO.Path.Combine(StandIn.AndroidHost.HomeDirectory, "sdcard"));
    }
}
