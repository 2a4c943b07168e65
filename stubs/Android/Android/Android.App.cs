// Stand-in for Mono.Android's Android.App: the application context, activities with their
// lifecycle (run by the stand-in host, Android.StandIn.AndroidHost), dialogs, pending intents and
// notifications.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }

        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool NoHistory { get; set; }

        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }

        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }

        public Content.PM.LaunchMode LaunchMode { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    /// <summary>
    /// The application context: the package's name, its private files folder and the system
    /// services.
    /// </summary>
    public class Application : Context
    {
        readonly Java.IO.File _filesDir;
        readonly ContentResolver _contentResolver = new ContentResolver();
        readonly Bluetooth.BluetoothManager _bluetoothManager = new Bluetooth.BluetoothManager();
        readonly Content.PM.PackageManager _packageManager;
        readonly Content.PM.PackageInfo _package;

        public Application(string packageName, string label, string versionName, string filesDir)
        {
            _package = new Content.PM.PackageInfo(packageName, versionName, new Content.PM.ApplicationInfo(label));
            _packageManager = new Content.PM.PackageManager(_package);
            _filesDir = new Java.IO.File(filesDir);
            System.IO.Directory.CreateDirectory(filesDir);
        }

        public static Context Context { get; internal set; }

        public override Context ApplicationContext => this;

        public override string PackageName => _package.PackageName;

        public override Content.PM.PackageManager PackageManager => _packageManager;

        public override Content.PM.ApplicationInfo ApplicationInfo => _package.ApplicationInfo;

        public override Java.IO.File FilesDir => _filesDir;

        public override ContentResolver ContentResolver => _contentResolver;

        /// <summary>
        /// Only the Bluetooth and layout inflater services exist in this stub; every other name
        /// gives null, including ones Android does provide, such as the notification or location
        /// service.
        /// </summary>
        public override Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case BluetoothService:
                    return _bluetoothManager;
                case LayoutInflaterService:
                    return new LayoutInflater(this);
                default:
                    return null;
            }
        }
    }

    public class Activity : Context
    {
        Context _application;
        LayoutInflater _layoutInflater;

        public override Context ApplicationContext => _application;

        public Intent Intent { get; set; }

        public Window Window { get; private set; }

        public LayoutInflater LayoutInflater => _layoutInflater ?? (_layoutInflater = new LayoutInflater(this));

        public bool IsFinishing { get; private set; }

        public override Java.Lang.Object GetSystemService(string name)
        {
            return name == LayoutInflaterService ? LayoutInflater : base.GetSystemService(name);
        }

        public View FindViewById(int id)
        {
            return Window.DecorView.FindViewById(id);
        }

        public void SetContentView(int layoutResId)
        {
            SetContentView(LayoutInflater.Inflate(layoutResId, null));
        }

        public void SetContentView(View view)
        {
            Window.Content.RemoveAllViews();
            Window.Content.AddView(view);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            StandIn.AndroidHost.StartActivity(intent, new StandIn.AndroidHost.ResultTarget(this, requestCode));
        }

        public void Finish()
        {
            IsFinishing = true;
            StandIn.AndroidHost.Finish(this);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Content.PM.Permission[] grantResults)
        {
        }

        internal void Attach(Context application, Intent intent)
        {
            _application = application;
            Intent = intent;
            Window = new Window(this);
        }

        /// <summary>
        /// savedInstanceState is always null here, so OnCreate never sees a restored state; on
        /// Android it receives the bundle saved before the activity was recreated.
        /// </summary>
        internal void PerformCreate() => OnCreate(null);
        internal void PerformStart() => OnStart();
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>
    /// A dialog window; showing it puts it on the host's record of what the app shows.
    /// </summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Title { get; private set; }

        public bool IsShowing { get; private set; }

        public void SetTitle(string title)
        {
            Title = title;
        }

        public virtual void Show()
        {
            IsShowing = true;
            StandIn.AndroidHost.Record("dialog", Title);
        }

        /// <summary>
        /// Dismiss only clears IsShowing; unlike Android, no window is taken down, and the entry
        /// Show added to the host's record stays.
        /// </summary>
        public virtual void Dismiss()
        {
            IsShowing = false;
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; }

        /// <summary>
        /// The context, request code and flags are ignored and each call makes a new PendingIntent,
        /// unlike Android, where a matching request code with UpdateCurrent reuses the existing one
        /// and replaces its extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(intent);
        }
    }

    [Flags]
    public enum NotificationFlags
    {
        OngoingEvent = 2
    }

    public class Notification : Java.Lang.Object
    {
        internal Notification(string title, string text, PendingIntent contentIntent)
        {
            Title = title;
            Text = text;
            ContentIntent = contentIntent;
        }

        public string Title { get; }

        public string Text { get; }

        public PendingIntent ContentIntent { get; }

        public NotificationFlags Flags { get; set; }
    }
}
