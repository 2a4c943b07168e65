/*
 * Imports a configuration profile, a controller record or a whole database from a file stream,
 * each behind the same admin-app check. Profiles and controllers are read as text and
 * deserialized, first with DataContractSerializer and then with Json.NET. A profile is handed to
 * the save-configuration screen through the view-model memory cache. A controller is saved to the
 * known-device store, taking the stored Id when its serial number already exists. A database file
 * starts with a 20-byte SHA-1 of the rest; if that check fails, the file is decrypted with a
 * prompted password and checked again before it replaces the database.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard;
using Syrovio.LUXeye.Core.ViewPresenter;

namespace Syrovio.LUXeye.Core.Services
{
    public class ImportService : IImportService
    {
        private readonly IUserDialogs _userDialogs;
        private readonly ILuxeyeFileStoreAsync _fileStore;
        private readonly IConnectionProvider _connectionProvider;
        private readonly ICryptographyService _cryptographyService;
        private readonly IKnownDeviceDataStore _knownDeviceDataStore;

        public ImportService(
            IUserDialogs userDialogs,
            ILuxeyeFileStoreAsync fileStore,
            IConnectionProvider connectionProvider,
            ICryptographyService cryptographyService,
            IKnownDeviceDataStore knownDeviceDataStore)
        {
            _fileStore = fileStore;
            _userDialogs = userDialogs;
            _connectionProvider = connectionProvider;
            _cryptographyService = cryptographyService;
            _knownDeviceDataStore = knownDeviceDataStore;
        }

        /// <summary>
        /// Async void, so the caller cannot await it. Every error is instead turned into an alert,
        /// a trace and a tracked warning inside the method.
        /// </summary>
        public async void ImportProfile(Stream fileStream)
        {
            try
            {
                if (!CanImport())
                    return;

                var result = await _fileStore.TryReadStreamAsStringAsync(fileStream);

                if (!result.OperationSucceeded)
                    throw new IOException("Failed to read file");

                var profile = DeserializeObject<Configuration>(result.Result);
                var paramter = new SaveConfigurationViewModel.Parameter(true) { Configuration = profile };

                // The parameter travels through the static memory cache, keyed by the view model's
                // type name, rather than through the request bundle. It is stored before Show so
                // the view model can find it there.
                BaseViewModel.MemoryCache[typeof(SaveConfigurationViewModel).Name] = paramter;

                var request = new MvvmCross.Core.ViewModels.MvxViewModelRequest(
                    typeof(SaveConfigurationViewModel),
                    new MvvmCross.Core.ViewModels.MvxBundle(),
                    new MvvmCross.Core.ViewModels.MvxBundle(
                        new System.Collections.Generic.Dictionary<string, string> {
                                    { "RequestType", RequestType.Modal.ToString() } }
                    ),
                    MvvmCross.Core.ViewModels.MvxRequestedBy.Unknown
                );

                Mvx.Resolve<MasterDetailViewPresenter>().Show(request);
            }
            catch (Exception e)
            {
                _userDialogs.Alert("Failed to import profile.");
                Mvx.Trace(e.Message);
                Track.TrackWarning(e, "ImportService", "ImportProfile");
            }
        }

        public async void ImportController(Stream fileStream)
        {
            try
            {
                if (!CanImport())
                    return;

                var result = await _fileStore.TryReadStreamAsStringAsync(fileStream);

                if (!result.OperationSucceeded)
                    throw new IOException("Failed to read file");

                var controller = DeserializeObject<DeviceInfo>(result.Result);

                var knownDevice = await _knownDeviceDataStore.LoadDeviceBySerialNumberAsync(controller.SerialNumber);

                if (knownDevice != null)
                {
                    // Asks before overwriting a controller with the same serial number; cancelling
                    // returns and leaves the store unchanged.
                    var doContinue = await _userDialogs.ConfirmAsync(AppResources.ControllerAllreadyExistOnSaveMessage, controller.Name, AppResources.OverwriteController, AppResources.Cancel);

                    if (!doContinue)
                        return;

                    // The imported controller takes the existing record's Id, so SaveOrUpdateAsync
                    // receives it with the same Id as the stored device with that serial number.
                    if (controller.Id != knownDevice.Id)
                        controller.Id = knownDevice.Id;
                }

                await _knownDeviceDataStore.SaveOrUpdateAsync(controller);
            }
            catch (Exception e)
            {
                _userDialogs.Alert("Failed to import controller.");
                Mvx.Trace(e.Message);
                Track.TrackWarning(e, "ImportService", "ImportController");
            }
        }

        /// <summary>
        /// Deserializes the object.
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="serializedObject">The serialized object.</param>
        /// <returns>Deserialized object.</returns>
        private static T DeserializeObject<T>(string serializedObject)
        {
            // Any DataContractSerializer failure is logged with the full input and then retried as
            // JSON. An exception from Json.NET reaches the calling import's catch block.
            try
            {
                return DataContractSerializerHelper.DeserializeFromString<T>(serializedObject);
            }
            catch (Exception e)
            {
                Mvx.Trace($">>> Could not deserialize the following object using DataContractSerializer:\n\"{serializedObject}\"");
                Mvx.Trace($">>> There was thrown the following exception: {e.GetBaseException()}");
                Mvx.Trace(">>> Falling back to Newtonsoft JSON Serializer...");
                return JsonConvert.DeserializeObject<T>(serializedObject);
            }
        }

        public async void ImportDataBase(Stream fileStream)
        {
            try
            {
                if (!CanImport())
                    return;

                // The user must confirm before anything is read, because the current database file
                // gets replaced.
                if (!await _userDialogs.ConfirmAsync(AppResources.ImportDatabaseMessage, AppResources.ImportDatabase, AppResources.Ok, AppResources.Cancel))
                    return;

                var result = await _fileStore.TryReadStreamAsBinaryAsync(fileStream);

                if (!result.OperationSucceeded)
                    throw new IOException("Failed to read file");

                var content = result.Result;

                // A plain backup passes the hash check as it was read; otherwise the whole file is
                // treated as ciphertext. Null from decryption means the user cancelled or a
                // message was already shown, so the method returns without another alert.
                if (!CheckSha1(content))
                {
                    content = await TryDecryptAsync(content);

                    if (content == null)
                        return;
                }

                // Drops the 20-byte hash. For example, a 1,020-byte backup writes 1,000 bytes to
                // DbPath.
                content = content.Skip(20).ToArray();

                // The connection is closed before the database file is overwritten and opened
                // again afterwards, so the new connection reads the imported data.
                _connectionProvider.CloseConnection();

                await _fileStore.WriteFileAsync(_connectionProvider.DbPath, content);

                _connectionProvider.InitConnection();

                _userDialogs.Alert(AppResources.DataBaseImportSuccessful);
            }
            catch (Exception e)
            {
                _userDialogs.Alert(AppResources.DataBaseImportFailed);
                Mvx.Trace(e.Message);
                Track.TrackWarning(e, base.GetType().Name, "ImportDataBase");
            }
        }

        private async Task<byte[]> TryDecryptAsync(byte[] content)
        {
            // Repeats until a password decrypts, the user cancels the prompt, or the user declines
            // to retry after a wrong password. A decryption that succeeds but fails the hash check
            // ends the loop at once with a corrupt-backup alert.
            while (true)
            {
                var prompt = await _userDialogs.PromptAsync(AppResources.DatabasePassword, string.Empty, AppResources.Ok, AppResources.Cancel, AppResources.Password, inputType: InputType.Password);

                if (!prompt.Ok)
                    return null;

                try
                {
                    var decrypted = _cryptographyService.Decrypt(content, prompt.Text);

                    if (CheckSha1(decrypted))
                        return decrypted;

                    _userDialogs.Alert(AppResources.DatabaseBackupCorrupt);

                    return null;
                }
                catch
                {
                    // Any exception from Decrypt is treated as a wrong password. Declining the
                    // retry prompt leaves the loop, and the method returns null.
                    if (!await _userDialogs.ConfirmAsync(AppResources.WrongPasword))
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// A SHA-1 hash is 20 bytes long. The first 20 bytes are compared with the hash computed
        /// over everything after them.
        /// </summary>
        private bool CheckSha1(byte[] content)
        {
            var sha1Check = content.Take(20);
            var payload = content.Skip(20).ToArray();
            return _cryptographyService.ComputeSha1(payload).SequenceEqual(sha1Check);
        }

        private bool CanImport()
        {
            // Outside the admin app the user is alerted, and each import entry point returns
            // without reading its stream.
            if (Syrovio.IsAdminApp) return true;

            _userDialogs.Alert(AppResources.ImportOnlyInConfigApp, null, AppResources.Ok);

            return false;
        }
    }
}
