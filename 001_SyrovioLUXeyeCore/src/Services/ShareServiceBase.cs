/*
 * Turns profiles, controller records, HTML pages and the app database into files in a share folder
 * chosen by the platform, then passes them to platform-specific share methods. Each public method
 * first serializes or reads its content. It then writes the content through
 * CreateTemporaryFileAsync into the folder from GetSharedFilesFolderPath. Finally it passes the
 * resulting paths, tagged with a Shared kind, to the private ShareFile or ShareFiles. Those pick
 * the MIME type, subject, message and title and then call the abstract overloads a subclass
 * implements. The database path also prefixes a SHA-1 hash and can encrypt with a password.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Plugins.File;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.Services
{
    public abstract class ShareServiceBase : IShareService
    {
        /// <summary>
        /// Selects the MIME type and the subject, title and message text for a share; None is
        /// rejected by ShareFile.
        /// </summary>
        protected internal enum Shared
        {
            None,
            Html,
            FullDB,
            Profile,
            Controller
        }

        protected const string HtmlContent = "application/html";
        protected const string BinaryContent = "application/octet-stream";

        /// <summary>
        /// Typed as MvxFileStoreBase rather than the interface; the constructor rejects any other
        /// implementation, so this is never null after construction.
        /// </summary>
        protected readonly MvxFileStoreBase _fileStore;
        protected readonly IConnectionProvider _connectionProvider;
        protected readonly ICryptographyService _cryptographyService;

        protected ShareServiceBase(
            IMvxFileStore fileStore,
            IConnectionProvider connectionProvider,
            ICryptographyService cryptographyService)
        {
            if (fileStore == null)
            {
                throw new ArgumentNullException("fileStore");
            }
            if (connectionProvider == null)
            {
                throw new ArgumentNullException("connectionProvider");
            }
            if (cryptographyService == null)
            {
                throw new ArgumentNullException("cryptographyService");
            }

            // The as cast gives null for an IMvxFileStore that is not an MvxFileStoreBase, which
            // the next check turns into an ArgumentException.
            _fileStore = fileStore as MvxFileStoreBase;

            if (_fileStore == null)
            {
                throw new ArgumentException(string.Format("The parameter '{0}' must be a sub-class of the abstract class MvxFileStoreBase.", "fileStore"), "fileStore");
            }

            _connectionProvider = connectionProvider;
            _cryptographyService = cryptographyService;
        }

        /// <summary>
        /// Shares the profile.
        /// </summary>
        /// <param name="profiles">Configurations.</param>
        public async Task ShareProfilesAsync(IList<Configuration> profiles)
        {
            // A null or empty list returns without sharing; passing no paths on would make
            // ShareFiles throw.
            if (profiles == null || profiles.Count == 0)
            {
                return;
            }

            var profilesToShare = new List<string>(profiles.Count);

            // Files are written one at a time in list order, and only after every write succeeds
            // is the whole batch shared.
            foreach(var p in profiles)
            {
                // Serialize device configuration
                var serializedConfiguration = SerializeObject(p);

                // Get filename
                var filename = GetProfileFilename(p.Name);

                // Save as temporary file.
                var profileToShare = await CreateTemporaryFileAsync(filename, serializedConfiguration);

                profilesToShare.Add(profileToShare);
            }

            ShareFiles(profilesToShare, Shared.Profile);
        }

        private static string GetProfileFilename(string profileName)
        {
            // Spaces left by GetHumanReadableFileName are removed before the extension is added;
            // if it returned "My Profile", the file would be "MyProfile.luxeyeconfig".
            return Utils.Utils.GetHumanReadableFileName(profileName).Replace(" ", string.Empty) + ".luxeyeconfig";
        }

        /// <summary>
        /// Shares the controller information to another application.
        /// </summary>
        /// <param name="controllers"></param>
        public async Task ShareControllersAsync(IList<DeviceInfo> controllers)
        {
            if (controllers == null || controllers.Count == 0)
            {
                return;
            }

            var controllersToShare = new List<string>(controllers.Count);

            foreach(var c in controllers)
            {
                // Serialize device configuration
                var serializedDeviceInfo = SerializeObject(c);

                // Get filename
                var filename = GetControllerFilename(c, controllers);

                // Save as temporary file.
                var controllerToShare = await CreateTemporaryFileAsync(filename, serializedDeviceInfo);

                controllersToShare.Add(controllerToShare);
            }

            ShareFiles(controllersToShare, Shared.Controller);
        }

        private static string GetControllerFilename(DeviceInfo controller, IList<DeviceInfo> controllers)
        {
            // The suffix counts the controllers with the same name that come before the first
            // entry carrying this serial number. With A(s1), A(s2) and B, s1 gives
            // "A.luxeyecontroller" and s2 gives "A(1).luxeyecontroller". Two entries with the same
            // name and serial get the same index and so the same file name.
            var filename = controller.Name;
            var index = 0;

            foreach (var t in controllers)
            {
                if (t.Name != controller.Name)
                    continue;
                if (t.SerialNumber == controller.SerialNumber)
                    break;
                index++;
            }

            if (index > 0)
            {
                filename += "(" + index + ")";
            }

            return filename + ".luxeyecontroller";
        }

        public async Task ShareHtmlPageAsync(string html, string fileName)
        {
            // The page is written as UTF-8 under the caller's file name; the Html kind sets only
            // the MIME type, leaving subject, title and message empty.
            var htmlToShare = await CreateTemporaryFileAsync(fileName, html);

            ShareFile(htmlToShare, Shared.Html);
        }

        public async Task ShareDbAsync(string filename, string password)
        {
            // The content is read from the connection provider's database path; filename is used
            // only for the empty check and for naming the shared copy.
            var content = await ReadAndEncryptFileAsync(filename, password);
            
            // Null means filename was empty or the database read failed, and nothing is shared in
            // either case.
            if (content == null)
            {
                return;
            }
            var newName = filename + ".luxeyedb";
            var tempFilePath = await CreateTemporaryFileAsync(newName, content);
            
            ShareFile(tempFilePath, Shared.FullDB);

        }

        #region Protected methods

        /// <summary>
        ///     Shares any text-based file.
        /// </summary>
        /// <param name="filePath">
        /// Path of the file to be shared.
        /// </param>
        /// <param name="sharedContentType">
        /// Type of file to be shared. This is used to set the HTML message body as well.
        /// </param>
        /// <exception cref="System.ArgumentException">filePath</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">sharedContentType;Unknown type of content to share.</exception>
        private void ShareFile(string filePath, Shared sharedContentType)
        {
            // Null, empty or whitespace-only paths are rejected before any share text is built.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException(string.Format("Invalid {0}", "filePath"), "filePath");
            }

            var filename = Path.GetFileName(filePath);
            var mimeType = string.Empty;
            var subject = string.Empty;
            var title = string.Empty;
            var message = string.Empty;

            switch (sharedContentType)
            {
                case Shared.None:
                    throw new ArgumentException(string.Format("{0} is not specified!", "sharedContentType"), "sharedContentType");
                case Shared.Html:
                    mimeType = HtmlContent;
                    break;
                case Shared.FullDB:
                    mimeType = BinaryContent;
                    subject = filename;
                    title = "Share LUXeye Database ...";
                    message = string.Format("Share '{0}'", filename);
                    break;
                case Shared.Profile:
                    mimeType = BinaryContent;
                    subject = string.Format("LUXeye profile '{0}'", filename);
                    title = "Share LUXeye Profile ...";
                    message = string.Format("Share '{0}'", filename);
                    break;
                case Shared.Controller:
                    mimeType = BinaryContent;
                    subject = string.Format("LUXeye Controller '{0}'", filename);
                    title = "Share LUXeye Controller ...";
                    message = string.Format("Share '{0}'", filename);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("sharedContentType", sharedContentType, "Unknown type of content to share.");
            }

            this.ShareFile(filePath, mimeType, subject, message, title);
        }

        private void ShareFiles(IList<string> filePaths, Shared sharedContentType)
        {
            if (filePaths == null)
            {
                throw new ArgumentNullException("filePaths");
            }

            if (filePaths.Count == 0)
            {
                throw new ArgumentException("filePaths");
            }

            // Only profiles and controllers can be shared in bulk, and both get the same profile
            // title with an empty subject.
            if (sharedContentType != Shared.Profile && sharedContentType != Shared.Controller)
            {
                throw new InvalidOperationException("Can share only multiple profiles");
            }

            // The message carries the count, so three paths give "Share 3 files".
            this.ShareFiles(filePaths, BinaryContent, string.Empty, string.Format("Share {0} files", filePaths.Count), "Share LUXeye Profiles...");
        }

        private async Task<byte[]> ReadAndEncryptFileAsync(string filename, string password, CancellationToken cancellationToken = new CancellationToken())
        {
            if (string.IsNullOrEmpty(filename))
            {
                return null;
            }

            // A failed read is reported through OperationSucceeded rather than an exception, and
            // it leads to a null return.
            var result = await _fileStore.TryReadBinaryFileAsync(_connectionProvider.DbPath, cancellationToken);

            if (!result.OperationSucceeded)
            {
                return null;
            }

            var dbContent = result.Result;
            // The hash of the raw database bytes is placed in front of those bytes, so the shared
            // file holds the hash first and the content after it.
            var fileContent = _cryptographyService.ComputeSha1(dbContent).Concat(dbContent).ToArray();
            // A null or empty password leaves the hashed content unencrypted; otherwise the hash
            // and content are encrypted together.
            return string.IsNullOrEmpty(password) ? fileContent : _cryptographyService.Encrypt(fileContent, password);
        }

        protected abstract string GetSharedFilesFolderPath();

        protected abstract void ShareFile(string filePath, string mimeType, string subject, string text, string title);

        protected abstract void ShareFiles(IList<string> filesPaths, string mimeType, string subject, string text, string title);

        /// <summary>
        /// Creates a new file at the file path and writes the UTF-8 encoded content in it.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileContent">Content of the file.</param>
        /// <returns>The file path.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Stream can be disposed more than once.")]
        private Task<string> CreateTemporaryFileAsync(string fileName, string fileContent)
        {
            // Encoding.UTF8.GetBytes writes no byte order mark, so the file holds only the encoded
            // text.
            var contents = Encoding.UTF8.GetBytes(fileContent);
            return this.CreateTemporaryFileAsync(fileName, contents);
        }

        private async Task<string> CreateTemporaryFileAsync(string fileName, byte[] contents)
        {
            var folder = GetSharedFilesFolderPath();
            // The folder is created if needed before the write, so subclasses only have to supply
            // its path.
            _fileStore.EnsureFolderExists(folder);

            // The file name is combined with the folder as given, so the returned full path is
            // what the share methods receive.
            var filePath = Path.Combine(folder, fileName);

            await _fileStore.WriteFileAsync(filePath, contents);

            return filePath;
        }

        private static string SerializeObject<T>(T obj)
        {
            // All serialization goes through DataContractSerializerHelper, so profiles and
            // controller records share one string format.
            return DataContractSerializerHelper.SerializeToString(obj);
        }

        #endregion
    }
}
