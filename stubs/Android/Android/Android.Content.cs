// Stand-in for Mono.Android's Android.Content: contexts, intents, the content resolver and dialog
// interfaces. Starting an activity goes to the stand-in host (Android.StandIn.AndroidHost).
using System;
using System.Collections.Generic;
using Android.Database;
using Android.OS;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string BluetoothService = "bluetooth";

        public abstract Context ApplicationContext { get; }

        public virtual string PackageName => ApplicationContext.PackageName;

        public virtual Java.IO.File FilesDir => ApplicationContext.FilesDir;

        public virtual ContentResolver ContentResolver => ApplicationContext.ContentResolver;

        public virtual PM.PackageManager PackageManager => ApplicationContext.PackageManager;

        public virtual PM.ApplicationInfo ApplicationInfo => ApplicationContext.ApplicationInfo;

        public virtual Java.Lang.Object GetSystemService(string name) => ApplicationContext.GetSystemService(name);

        public virtual void StartActivity(Intent intent)
        {
            StandIn.AndroidHost.StartActivity(intent, null);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        NewTask = 268435456
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly List<string> _categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Flags = o.Flags;
            Component = o.Component;
            _categories.AddRange(o._categories);
            foreach (var extra in o.Extras)
                Extras[extra.Key] = extra.Value;
        }

        /// <summary>
        /// The context is ignored; Android takes the package name from it to build the component,
        /// while this stub keeps only the class.
        /// </summary>
        public Intent(Context packageContext, System.Type type)
        {
            Component = type;
        }

        public string Action { get; set; }

        public Uri Data { get; set; }

        public string Scheme => Data?.Scheme;

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public IList<string> Categories => _categories;

        /// <summary>
        /// The activity class the intent names, when it names one.
        /// </summary>
        public System.Type Component { get; private set; }

        public IDictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent SetClass(Context packageContext, System.Type type)
        {
            Component = type;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent AddCategory(string category)
        {
            _categories.Add(category);
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value)
        {
            Extras[name] = value;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras[ExtraIntent] = target;
            chooser.Extras[ExtraTitle] = title;
            return chooser;
        }

        /// <summary>
        /// The text is the component's class name or the action, followed by data, type, stream and
        /// chooser parts, not the form Android's Intent.toString produces.
        /// </summary>
        public override string ToString()
        {
            var text = Component?.Name ?? Action;
            if (Data != null)
                text += " " + Data;
            if (Type != null)
                text += " (" + Type + ")";
            if (Extras.TryGetValue(ExtraStream, out var stream))
                text += " " + (stream is IEnumerable<IParcelable> streams ? string.Join(" ", streams) : stream);
            if (Extras.TryGetValue(ExtraIntent, out var inner))
                text += " [" + Extras[ExtraTitle] + ": " + inner + "]";
            return text;
        }
    }

    public class IntentSender : Java.Lang.Object
    {
        public class SendIntentException : Java.Lang.Exception
        {
            public SendIntentException(string message) : base(message)
            {
            }
        }
    }

    public static class ContentUris
    {
        public static Uri WithAppendedId(Uri contentUri, long id) => Uri.Parse(contentUri + "/" + id);
    }

    /// <summary>
    /// Opens what a Uri names. The stand-in has no content providers: file Uris open their file,
    /// content Uris are not found and queries return no cursor.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        public System.IO.Stream OpenInputStream(Uri uri)
        {
            if (uri.Scheme == "file")
                return System.IO.File.OpenRead(uri.Path);
            throw new System.IO.FileNotFoundException("No content provider for " + uri);
        }

        public ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            return null;
        }
    }

    public interface IDialogInterface
    {
        void Dismiss();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MetaData = 128
    }

    /// <summary>
    /// Knows the one package installed: the app's.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        readonly PackageInfo _package;

        internal PackageManager(PackageInfo package)
        {
            _package = package;
        }

        /// <summary>
        /// The flags are ignored, so asking for MetaData adds nothing; any name other than the
        /// app's own throws, as Android does for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != _package.PackageName)
                throw new NameNotFoundException(packageName);
            return _package;
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(string packageName, string versionName, ApplicationInfo applicationInfo)
        {
            PackageName = packageName;
            VersionName = versionName;
            ApplicationInfo = applicationInfo;
        }

        public string PackageName { get; }

        public string VersionName { get; }

        public ApplicationInfo ApplicationInfo { get; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        readonly string _label;

        internal ApplicationInfo(string label)
        {
            _label = label;
        }

        /// <summary>
        /// The package manager argument is ignored; the label is the string given to the
        /// Application constructor.
        /// </summary>
        public string LoadLabel(PackageManager pm) => _label;
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();

        int GetColumnIndexOrThrow(string columnName);

        string GetString(int columnIndex);

        void Close();
    }
}
