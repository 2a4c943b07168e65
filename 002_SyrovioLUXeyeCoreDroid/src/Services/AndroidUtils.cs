/*
 * Android implementation of the platform utility contracts. It kills the app process, toggles
 * keep-screen-on on the main activity's window, and answers the location and authorization queries
 * with fixed values.
 */
using System;
using Android.OS;
using Android.Views;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Droid.Services
{
    public class AndroidUtils: IAndroidUtils, ISystemUtils
    {
        public void CloseApp()
        {
            // Kills the current process at once, without running the activity lifecycle callbacks.
            Process.KillProcess(Process.MyPid());
        }

        public void PreventDeviceSleep(bool shouldPrevent)
        {
            try
            {
                // Resolving MainActivity or reaching its window can fail; any exception is logged
                // as a warning and is not rethrown.
                Window window = Mvx.Resolve<MainActivity>().Window;
                if (shouldPrevent)
                {
                    window.AddFlags(WindowManagerFlags.KeepScreenOn);
                }
                else
                {
                    window.ClearFlags(WindowManagerFlags.KeepScreenOn);
                }
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, nameof(PreventDeviceSleep));
            }
        }

        public bool IsLocationServiceDisabled()
        {
            return true;
        }

        public bool IsGpsAuthorizationGranted()
        {
            return true;
        }

        public bool IsBluetoothAuthorizationGranted()
        {
            return true;
        }
    }
}
