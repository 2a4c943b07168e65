// Stand-in for MvvmCross 5 (MvvmCross.Platform.Core): the main-thread dispatch that property-change
// notifications and navigation go through.
// With Xamarin.Forms platform services in place (Forms.Init) and a caller off the main thread, the
// action is queued with Device.BeginInvokeOnMainThread; otherwise (no platform services, or already
// on the main thread) it runs at once on the caller's thread.
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MvvmCross.Platform.Core
{
    internal static class MvxMainThread
    {
        // Device.PlatformServices throws until Forms.Init has run; its backing field tells without throwing.
        private static readonly FieldInfo PlatformServicesField =
            typeof(Device).GetField("s_platformServices", BindingFlags.NonPublic | BindingFlags.Static);

        private static bool HasPlatformServices
        {
            get
            {
                if (PlatformServicesField != null)
                    return PlatformServicesField.GetValue(null) is IPlatformServices;
                try
                {
                    return Device.PlatformServices != null;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            }
        }

        public static void Run(Action action)
        {
            if (HasPlatformServices && Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(action);
            else
                action();
        }
    }
}
