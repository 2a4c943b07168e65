// Stand-in for the Android launcher (the home screen, or a file manager handing a file to the
// app): installs the app's package, starts its MainLauncher activity, runs the main loop until the
// app is idle, and tells what the app then shows: the Forms page stack and the dialogs.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Xamarin.Forms;

namespace Android.StandIn
{
    public static class Launcher
    {
        /// <summary>
        /// Runs the app (its launcher activity) as from the home screen, or with FILE as opening
        /// that file with it, and prints what it shows. The device keeps its data under
        /// $HOME/.android-standin.
        /// </summary>
        public static int Run(Type launcherActivity, string[] args)
        {
            try
            {
                Start(launcherActivity, args.FirstOrDefault(), Path.Combine(HomeDirectory(), ".android-standin"));
                MainLoop.RunUntilIdle(TimeSpan.FromSeconds(1));
                Console.Write(Describe());
                return 0;
            }
            catch (Exception e)
            {
                Console.Write(Describe());
                Console.Error.WriteLine(e);
                return 1;
            }
        }

        /// <summary>
        /// Installs the package of the launcher activity's assembly (name, label from its
        /// product, version), makes the calling thread the main thread and starts the activity,
        /// with an ACTION_VIEW intent of the file when one is given. The main loop then runs it.
        /// </summary>
        public static void Start(Type launcherActivity, string file, string deviceHome)
        {
            var assembly = launcherActivity.Assembly;
            var packageName = assembly.GetName().Name.ToLowerInvariant();
            var label = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? assembly.GetName().Name;
            var version = (assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                ?? assembly.GetName().Version.ToString()).Split('+')[0];
            var application = AndroidHost.Start(packageName, label, version, deviceHome);
            MainLoop.Attach();
            var intent = file == null
                ? new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher)
                : new Intent(Intent.ActionView, Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(file))));
            application.StartActivity(intent.SetClass(application, launcherActivity));
        }

        /// <summary>
        /// The Forms pages (type and title; containers with their pages indented, modal pages
        /// over the main page marked), the dialogs shown and what else the app showed.
        /// </summary>
        public static string Describe()
        {
            var text = new StringBuilder();
            text.AppendLine("Pages:");
            var application = Xamarin.Forms.Application.Current;
            if (application?.MainPage == null)
                text.AppendLine("  (none)");
            else
            {
                DescribePage(text, application.MainPage, "  ", string.Empty);
                foreach (var modal in application.NavigationProxy.ModalStack)
                    DescribePage(text, modal, "  ", "modal ");
            }

            text.AppendLine("Dialogs:");
            var dialogs = (UserDialogs.Instance as RecordingUserDialogs)?.Shown;
            if (dialogs == null || dialogs.Count == 0)
                text.AppendLine("  (none)");
            else
                foreach (var dialog in dialogs)
                    text.AppendLine("  " + dialog);

            foreach (var shown in AndroidHost.Shown)
                text.AppendLine("  " + shown);
            return text.ToString();
        }

        static void DescribePage(StringBuilder text, Page page, string indent, string mark)
        {
            text.AppendLine($"{indent}{mark}{page.GetType().Name} \"{page.Title}\"");
            var inner = indent + "  ";
            switch (page)
            {
                case MasterDetailPage masterDetail:
                    if (masterDetail.Master != null)
                        DescribePage(text, masterDetail.Master, inner, "master: ");
                    if (masterDetail.Detail != null)
                        DescribePage(text, masterDetail.Detail, inner, "detail: ");
                    break;
                case NavigationPage navigation:
                    foreach (var child in navigation.Navigation.NavigationStack)
                        DescribePage(text, child, inner, string.Empty);
                    break;
                case TabbedPage tabbed:
                    foreach (var child in tabbed.Children)
                        DescribePage(text, child, inner, child == tabbed.CurrentPage ? "tab (current): " : "tab: ");
                    break;
            }
        }

        static string HomeDirectory()
        {
            return System.Environment.GetEnvironmentVariable("HOME") ?? System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
        }
    }
}
