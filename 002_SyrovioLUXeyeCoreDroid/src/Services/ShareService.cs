/*
 * Android side of file sharing. It turns file paths into content URIs served by the app's
 * FileProvider. It then opens the system chooser with ACTION_SEND for one file or
 * ACTION_SEND_MULTIPLE for several. The shared base class decides which files are shared and asks
 * GetSharedFilesFolderPath for their folder under internal storage. Receiving apps get read access
 * through the grant flag on each intent.
 */
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;
using Java.IO;
using MvvmCross.Plugins.File;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Services;
using MvvmCross.Platform.Droid;
using MvvmCross.Platform;

namespace Syrovio.LUXeye.Core.Droid.Services
{
    public class ShareService : ShareServiceBase, IShareService
    {
        private readonly Context _applicationContext;

        public ShareService(IMvxFileStore fileStore, IMvxAndroidGlobals androidGlobals,
            IConnectionProvider connectionProvider, ICryptographyService cryptographyService) :
            base(fileStore, connectionProvider, cryptographyService)
        {
            // The application context is kept because the FileProvider authority, the URIs and the
            // files directory all come from it.
            _applicationContext = androidGlobals.ApplicationContext;
        }

        protected override void ShareFile(string filePath, string mimeType, string subject,
            string text, string title)
        {
            var sharableUri = GetShareableFileUri(filePath);

            var intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraText, text);
            intent.PutExtra(Intent.ExtraSubject, subject);
            intent.PutExtra(Intent.ExtraStream, sharableUri);
            intent.SetType(mimeType);
            // Without this flag, the receiving app could not open the content URI.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);

            ShowIntentChooser(intent, title);
        }

        protected override void ShareFiles(IList<string> filesPaths, string mimeType, string subject,
            string text, string title)
        {
            var sharableUris = new List<IParcelable>();
            foreach (var filePath in filesPaths)
            {
                // Null or empty paths are skipped; a list holding only such paths still opens the
                // chooser, with no streams attached.
                if (string.IsNullOrEmpty(filePath))
                {
                    continue;
                }

                var sharableUri = GetShareableFileUri(filePath);
                sharableUris.Add(sharableUri);
            }

            var intent = new Intent(Intent.ActionSendMultiple);
            intent.PutExtra(Intent.ExtraText, text);
            intent.PutExtra(Intent.ExtraSubject, subject);
            intent.PutParcelableArrayListExtra(Intent.ExtraStream, sharableUris);
            intent.SetType(mimeType);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);

            ShowIntentChooser(intent, title);
        }

        private Android.Net.Uri GetShareableFileUri(string filePath)
        {
            var androidFile = new Java.IO.File(filePath);
            // Marks the file for deletion when the VM exits.
            androidFile.DeleteOnExit();

            // The authority is the package name plus ".fileprovider", and GetUriForFile throws
            // unless it matches a FileProvider the app declares. The file must also lie under a
            // path that provider exposes.
            string authority = $"{_applicationContext.PackageName}.fileprovider";
            var uri = FileProvider.GetUriForFile(_applicationContext, authority, androidFile);
            return uri;
        }

        private static void ShowIntentChooser(Intent intent, string title)
        {
            // The chooser is started from the resolved MainActivity, an activity context, not from
            // the application context.
            Context activity = Mvx.Resolve<MainActivity>();
            activity.StartActivity(Intent.CreateChooser(intent, title));
        }

        protected override string GetSharedFilesFolderPath()
        {
            return Path.Combine(_applicationContext.FilesDir.Path, "share");
        }
    }
}
