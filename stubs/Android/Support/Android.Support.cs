// Stand-in for the Android Support libraries (Android.Support.V4.App/Content, V7.App,
// Design.Widget): permission checks and requests answered by the stand-in host, notifications,
// the file provider's content Uris, dialog fragments, the action bar and snackbars, which are put
// on the host's record of what the app shows.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// True once the user has denied the permission.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission)
        {
            return AndroidHost.DeniedPermissions.Contains(permission);
        }

        /// <summary>
        /// The answer comes back later, on the main thread, through OnRequestPermissionsResult.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // No permission dialog is shown, unlike Android: each result is the current
            // CheckSelfPermission answer, so a denied permission stays denied, and the callback is
            // posted to the main loop.
            var results = Array.ConvertAll(permissions, p => V4.Content.ContextCompat.CheckSelfPermission(activity, p));
            MainLoop.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(Android.App.Activity activity)
        {
            Activity = activity;
        }

        internal Android.App.Activity Activity { get; }
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            string _title;
            string _text;
            bool _ongoing;
            PendingIntent _contentIntent;

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _text = text;
                return this;
            }

            public Builder SetOngoing(bool ongoing)
            {
                _ongoing = ongoing;
                return this;
            }

            /// <summary>
            /// This stub ignores the icon and Build sets none, whereas Android rejects a
            /// notification posted without a valid small icon.
            /// </summary>
            public Builder SetSmallIcon(int icon)
            {
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _contentIntent = intent;
                return this;
            }

            public Notification Build()
            {
                return new Notification(_title, _text, _contentIntent)
                {
                    Flags = _ongoing ? NotificationFlags.OngoingEvent : 0
                };
            }
        }
    }

    /// <summary>
    /// The status bar's notifications, by id.
    /// </summary>
    public class NotificationManagerCompat : Java.Lang.Object
    {
        static readonly NotificationManagerCompat Instance = new NotificationManagerCompat();

        NotificationManagerCompat()
        {
        }

        public static IDictionary<int, Notification> Shown { get; } = new SortedDictionary<int, Notification>();

        public static NotificationManagerCompat From(Context context) => Instance;

        public void Notify(int id, Notification notification)
        {
            lock (Shown)
                Shown[id] = notification;
            AndroidHost.Record("notification", notification.Title + ": " + notification.Text);
        }

        public void Cancel(int id)
        {
            lock (Shown)
                Shown.Remove(id);
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission)
        {
            return AndroidHost.DeniedPermissions.Contains(permission)
                ? Android.Content.PM.Permission.Denied
                : Android.Content.PM.Permission.Granted;
        }

        public static int GetColor(Context context, int id)
        {
            return StandIn.Resources.GetColor(id);
        }

        public static Drawable GetDrawable(Context context, int id)
        {
            return new Drawable(StandIn.Resources.GetName("Drawable", id));
        }
    }

    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// content://AUTHORITY/NAME/PATH for a file under one of the files-path entries of the
        /// provider's paths (Resources/xml/file_paths.xml).
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var path = System.IO.Path.GetFullPath(file.Path);
            var paths = System.Xml.Linq.XDocument.Load(StandIn.Resources.GetFile("xml", "file_paths.xml"));
            // Only files-path entries are read, from a fixed file instead of the provider's
            // manifest meta-data; Android's FileProvider also accepts cache-path, external-path
            // and other roots.
            foreach (var entry in paths.Root.Elements("files-path"))
            {
                var root = System.IO.Path.GetFullPath(System.IO.Path.Combine(context.FilesDir.Path, (string)entry.Attribute("path")));
                if (!path.StartsWith(root.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar))
                    continue;
                var relative = path.Substring(root.TrimEnd(System.IO.Path.DirectorySeparatorChar).Length + 1).Split(System.IO.Path.DirectorySeparatorChar);
                return Android.Net.Uri.Parse("content://" + authority + "/" + (string)entry.Attribute("name") + "/" + string.Join("/", Array.ConvertAll(relative, Uri.EscapeDataString)));
            }
            throw new ArgumentException("Failed to find configured root that contains " + path);
        }
    }
}

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        public bool DisplayHomeAsUpEnabled { get; private set; }

        public bool HomeButtonEnabled { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            DisplayHomeAsUpEnabled = showHomeAsUp;
        }

        public void SetHomeButtonEnabled(bool enabled)
        {
            HomeButtonEnabled = enabled;
        }
    }

    public class AppCompatActivity : Activity
    {
        V4.App.FragmentManager _fragmentManager;

        public ActionBar SupportActionBar { get; } = new ActionBar();

        public V4.App.FragmentManager SupportFragmentManager => _fragmentManager ?? (_fragmentManager = new V4.App.FragmentManager(this));
    }

    public class AlertDialog : Dialog
    {
        internal AlertDialog(Context context) : base(context)
        {
        }

        public View View { get; private set; }

        internal IDictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>> Buttons { get; } =
            new Dictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>>();

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public Builder SetView(View view)
            {
                _dialog.View = view;
                return this;
            }

            public Builder SetTitle(string title)
            {
                _dialog.SetTitle(title);
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Buttons[-1] = Tuple.Create(text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Buttons[-2] = Tuple.Create(text, handler);
                return this;
            }

            /// <summary>
            /// Each call to Create returns the same dialog object, unlike Android, whose builder
            /// makes a new dialog every time.
            /// </summary>
            public AlertDialog Create() => _dialog;
        }
    }

    public class AppCompatDialogFragment : Java.Lang.Object
    {
        public Activity Activity { get; private set; }

        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Dialog(Activity);
        }

        /// <summary>
        /// The tag is ignored and no fragment is added to the manager: the dialog is built and
        /// shown at once, whereas Android commits the fragment and creates its dialog later.
        /// </summary>
        public void Show(V4.App.FragmentManager manager, string tag)
        {
            Activity = manager.Activity;
            Dialog = OnCreateDialog(null);
            Dialog.Show();
        }

        public virtual void Dismiss()
        {
            Dialog?.Dismiss();
        }

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }
    }
}

namespace Android.Support.Design.Widget
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        Snackbar(View view, string text, int duration)
        {
            View = view;
            Text = text;
            Duration = duration;
        }

        public View View { get; }

        public string Text { get; }

        public int Duration { get; }

        public string ActionText { get; private set; }

        public Action<View> Action { get; private set; }

        /// <summary>
        /// The snackbar on screen (the one shown last), whose action the user can tap.
        /// </summary>
        public static Snackbar Current { get; private set; }

        public static Snackbar Make(View view, string text, int duration)
        {
            return new Snackbar(view, text, duration);
        }

        public Snackbar SetAction(string text, Action<View> listener)
        {
            ActionText = text;
            Action = listener;
            return this;
        }

        /// <summary>
        /// This stub ignores Duration: the snackbar never hides by itself and stays Current until
        /// another is shown, while Android dismisses short and long snackbars after their time.
        /// </summary>
        public void Show()
        {
            Current = this;
            AndroidHost.Record("snackbar", ActionText == null ? Text : Text + " [" + ActionText + "]");
        }
    }

    public class FloatingActionButton : Android.Widget.ImageView
    {
        public FloatingActionButton(Context context) : base(context)
        {
        }
    }
}
