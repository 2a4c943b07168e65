// Stand-in for the Android system around the app (activity manager, package's files folder,
// permission state, what the app shows): starts activities through their lifecycle on the main
// loop, keeps the back stack and records what the app shows (snackbars, notifications, native
// dialogs, intents sent to other apps).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Android.StandIn
{
    public static class AndroidHost
    {
        static readonly List<Activity> BackStack = new List<Activity>();
        static readonly List<string> Records = new List<string>();

        /// <summary>
        /// The device's own folder: app data under data/PACKAGE, shared storage under sdcard.
        /// </summary>
        public static string HomeDirectory { get; private set; }

        public static Application Application { get; private set; }

        /// <summary>
        /// Permissions the user has denied; all others are granted.
        /// </summary>
        public static ISet<string> DeniedPermissions { get; } = new HashSet<string>();

        /// <summary>
        /// Whether the device's Bluetooth is switched on (it is unless a test switches it off).
        /// </summary>
        public static bool IsBluetoothOn { get; set; } = true;

        public static IReadOnlyList<Activity> Activities => BackStack;

        public static Activity CurrentActivity => BackStack.LastOrDefault();

        /// <summary>
        /// What the app has shown outside its Forms pages, as "kind: text" lines.
        /// </summary>
        public static IReadOnlyList<string> Shown
        {
            get
            {
                lock (Records)
                    return Records.ToList();
            }
        }

        /// <summary>
        /// Installs the package and makes its application Context (files folder
        /// HOME/data/PACKAGE/files) and its settings file; no activity runs yet and nothing has been shown.
        /// </summary>
        public static Application Start(string packageName, string label, string versionName, string homeDirectory)
        {
            BackStack.Clear();
            lock (Records)
                Records.Clear();
            HomeDirectory = homeDirectory;
            Application = new Application(packageName, label, versionName, Path.Combine(homeDirectory, "data", packageName, "files"));
            Application.Context = Application;
            Plugin.Settings.CrossSettings.FilePath = Path.Combine(homeDirectory, "data", packageName, "shared_prefs", "settings.json");
            // A new process: nobody is subscribed to Forms' messaging center yet.
            typeof(Xamarin.Forms.MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            return Application;
        }

        /// <summary>
        /// The user leaves the app for the home screen: the activity on top pauses and stops.
        /// </summary>
        public static void PressHome()
        {
            MainLoop.Post(() =>
            {
                CurrentActivity?.PerformPause();
                CurrentActivity?.PerformStop();
            });
        }

        /// <summary>
        /// The user goes back to the app from the recent apps: the activity on top comes back.
        /// </summary>
        public static void OpenFromRecents()
        {
            MainLoop.Post(() =>
            {
                CurrentActivity?.PerformRestart();
                CurrentActivity?.PerformStart();
                CurrentActivity?.PerformResume();
            });
        }

        public static void Record(string kind, string text)
        {
            lock (Records)
                Records.Add(kind + ": " + text);
        }

        /// <summary>
        /// An intent naming an activity of the app starts (or, SingleTask, brings back) that
        /// activity on the main loop; any other intent goes to another app and is recorded, and a
        /// caller waiting for a result gets Canceled.
        /// </summary>
        internal static void StartActivity(Intent intent, ResultTarget resultTarget)
        {
            MainLoop.Post(() => Launch(intent, resultTarget));
        }

        static void Launch(Intent intent, ResultTarget resultTarget)
        {
            var type = intent.Component;
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                Record("intent", intent.ToString());
                if (resultTarget != null)
                    MainLoop.Post(() => resultTarget.Activity.PerformActivityResult(resultTarget.RequestCode, Result.Canceled, null));
                return;
            }

            var previous = CurrentActivity;
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            var existing = attribute?.LaunchMode == Content.PM.LaunchMode.SingleTask
                ? BackStack.FirstOrDefault(a => a.GetType() == type)
                : null;
            previous?.PerformPause();
            if (existing != null)
            {
                foreach (var above in BackStack.Skip(BackStack.IndexOf(existing) + 1).Reverse().ToList())
                    Destroy(above);
                existing.PerformNewIntent(intent);
                if (existing != previous)
                {
                    existing.PerformRestart();
                    existing.PerformStart();
                }
                existing.PerformResume();
                return;
            }

            var activity = (Activity)Activator.CreateInstance(type);
            activity.Attach(Application, intent);
            BackStack.Add(activity);
            activity.PerformCreate();
            activity.PerformStart();
            activity.PerformResume();
            if (previous == null)
                return;
            previous.PerformStop();
            if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                Destroy(previous);
        }

        internal static void Finish(Activity activity)
        {
            MainLoop.Post(() =>
            {
                if (!BackStack.Contains(activity))
                    return;
                var wasCurrent = activity == CurrentActivity;
                if (wasCurrent)
                    activity.PerformPause();
                BackStack.Remove(activity);
                if (wasCurrent && CurrentActivity != null)
                {
                    CurrentActivity.PerformRestart();
                    CurrentActivity.PerformStart();
                    CurrentActivity.PerformResume();
                }
                if (wasCurrent)
                    activity.PerformStop();
                activity.PerformDestroy();
            });
        }

        static void Destroy(Activity activity)
        {
            BackStack.Remove(activity);
            activity.PerformStop();
            activity.PerformDestroy();
        }

        internal sealed class ResultTarget
        {
            public ResultTarget(Activity activity, int requestCode)
            {
                Activity = activity;
                RequestCode = requestCode;
            }

            public Activity Activity { get; }

            public int RequestCode { get; }
        }
    }
}
