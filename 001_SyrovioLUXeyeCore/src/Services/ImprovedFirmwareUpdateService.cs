/*
 * Uploads a firmware image from a local file to the active BLE controller and then tells it to
 * install the image. Controllers reporting a version below 2.2.0 take a legacy path, which sends
 * the whole file through one data-package parameter. Newer controllers take a paged path, which
 * sends 16-byte blocks inside 2048-byte pages and waits for block-ok, block-error and page-ok
 * notifications. Those notifications arrive through the event aggregator, move the shared page and
 * block indexes, and complete TaskCompletionSource fields that the send loop awaits. Start,
 * progress, finish and error are published as aggregator events, and the firmware descriptions
 * come from an embedded JSON resource unless SetFirmwareFile replaces them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Events.FirmwareUpdate;
using Syrovio.LUXeye.Core.Extensions;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.FirmwareUpdate;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Plugin.BLE.Abstractions.Extensions;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Services
{
    public class ImprovedFirmwareUpdateService : IImprovedFirmwareUpdateService
    {
        /// <summary>
        /// Chooses which aggregator event SendFirmwareUpdateMessage publishes the transmission
        /// arguments on.
        /// </summary>
        private enum FirmwareUpdateMessageType
        {
            ProgressTick,
            UpdateStarted,
            UpdateFinished
        }

        /// <summary>
        /// Milliseconds to wait for a block or page notification before the send loop moves on.
        /// </summary>
        public const int NotificationTimeout = 5000;
        /// <summary>
        /// Firmware bytes carried per data package; the package also gets one leading block-index
        /// byte, so it holds at most 17 bytes.
        /// </summary>
        public const int BlockSize = 16;
        /// <summary>
        /// Bytes per page, which gives 2048 / 16 = 128 blocks per page.
        /// </summary>
        public const int PageSize = 2048;
        public const string FirmwareInfoFile = "Info.txt";
        public const string FirmwareFolder = "firmware";

        /// <summary>
        /// Milliseconds the legacy path waits after sending the data and before reading the device
        /// status; it is static and writable, so it applies to all instances.
        /// </summary>
        public static int FirmwarePerformUpdateDelay = 500;
        /// <summary>
        /// Devices whose reported firmware version is below this value take the legacy upload path.
        /// </summary>
        public static readonly Version ImprovedFirmwareVersion = new Version(major: 2, minor: 2, build: 0);

        private readonly ILuxEyeControllerManager _controllerManager;
        private readonly ILocalNotifications _localNotifications;
        private readonly IFileLoaderService _fileLoaderService;
        private readonly ILocalizationService _localizationService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Image loaded by the paged path; FinalizeFirmwareUploadAsync also reads its length for
        /// the finished event.
        /// </summary>
        private byte[] _firmwareBytes;
        /// <summary>
        /// Page being sent, held as a byte, so indexes run from 0 to 255; the notification handlers
        /// and the send loop both write it.
        /// </summary>
        private byte _currentPageIndex;
        /// <summary>
        /// Block inside the current page, kept in 0..127 by SetCurrentBlock.
        /// </summary>
        private byte _currentBlockIndex;
        private int _totalPages;
        private int _totalBlocks;
        /// <summary>
        /// Non-null while an upload owns it; TryCancelCurrentUpload cancels it and sets it back to
        /// null.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Replaced by the loop for each block; block-ok completes it with true, and block-error or
        /// a timeout completes it with false.
        /// </summary>
        private TaskCompletionSource<bool> _blockSendTaskCompletionSource;
        /// <summary>
        /// Replaced for each block as well; only a page-ok notification completes it.
        /// </summary>
        private TaskCompletionSource<bool> _pageOkTaskCompletionSource;
        /// <summary>
        /// Cached device info parameter, reused between reads and dropped by TryCancelCurrentUpload
        /// so the next read builds a fresh one.
        /// </summary>
        private FileInfoPackage _remoteInfoPackage;
        /// <summary>
        /// 2048 / 16 = 128 with no remainder, so every page except possibly the file's last holds
        /// 128 blocks.
        /// </summary>
        private static readonly int TotalBlocksPerPage = GetTotalChunks(PageSize, BlockSize);

        public List<FirmwareDescription> FirmwareDescriptionList { get; private set; }

        /// <summary>
        /// Read through the manager on each access, so every call targets whichever controller is
        /// active at that moment.
        /// </summary>
        private ILuxEyeController ActiveController => _controllerManager.ActiveController;

        /// <summary>
        /// False before the first upload, after TryCancelCurrentUpload has cleared the source, and
        /// once the source is cancelled.
        /// </summary>
        public bool IsUpdating => _cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested;

        public ImprovedFirmwareUpdateService(ILuxEyeControllerManager controllerManager,
            ILocalNotifications localNotifications,
            IFileLoaderService fileLoaderService,
            ILocalizationService localizationService,
            IEventAggregator eventAggregator)
        {
            _controllerManager = controllerManager;
            _localNotifications = localNotifications;
            _fileLoaderService = fileLoaderService;
            _localizationService = localizationService;
            _eventAggregator = eventAggregator;

            // The descriptions are loaded before the subscriptions so the notification handlers
            // never see a null list.
            LoadFirmwareDescriptions();
            eventAggregator.GetEvent<ControllerStateChangedEvent>().Subscribe(OnDeviceStateChanged);
            // Firmware notifications from the device drive the paged upload through
            // OnFirmwareNotification.
            eventAggregator.GetEvent<FirmwareUpdateEvent>().Subscribe(OnFirmwareNotification);
        }

        private void OnDeviceStateChanged(ILuxEyeController controller)
        {
            // State changes from controllers other than the active one are ignored. The active one
            // going offline stops the upload.
            if (controller != ActiveController)
            {
                return;
            }

            switch (controller.State)
            {
                case ControllerState.Offline:
                    // Cancelling ends the send loop at its next check and also clears the cached
                    // remote info package.
                    TryCancelCurrentUpload();
                    break;
            }
        }

        /// <summary>
        /// Set current page and reset block.
        /// </summary>
        /// <param name="page">Page number.</param>
        private void SetCurrentPageAndResetBlock(byte page)
        {
            _currentPageIndex = page;
            _currentBlockIndex = 0;
        }

        /// <summary>
        /// Clamps to the last block of a page. For example, a block-ok for block 127 gives 128,
        /// which is stored as 127, so the loop resends that block until a page-ok moves it to the
        /// next page.
        /// </summary>
        private void SetCurrentBlock(byte value)
        {
            _currentBlockIndex = value >= TotalBlocksPerPage ? (byte)(TotalBlocksPerPage - 1) : value;
        }

        /// <summary>
        /// Returns page and block number.
        /// </summary>
        /// <returns>Value.1 - page number, Value.2 - block number.</returns>
        private Tuple<byte, byte> ReadCurrentPageBlock()
        {
            // Both indexes are read together so that one send uses a consistent page and block
            // pair.
            var currentBlock = _currentBlockIndex;

            return Tuple.Create(_currentPageIndex, currentBlock);
        }

        /// <summary>
        /// Fired on BLE notifications.
        /// </summary>
        /// <param name="parameter">Notification.</param>
        private void OnFirmwareNotification(PcsParameter parameter)
        {
            // Only notifications on the firmware-updater topic are handled; all others return
            // here.
            if (parameter.ParameterMetaData.TopicId != TopicIds.FirmwareUpdater)
                return;

            Mvx.Trace($"--------------------------------------OnFirmwareNotification Data = {string.Join(",", parameter.Data)}");
            Mvx.Trace($"--------------------------------------OnFirmwareNotification Property Id= {(FirmwarePropertyIds)parameter.ParameterMetaData.PropertyId}");
            // Property IDs other than these three are logged and ignored.
            switch ((FirmwarePropertyIds)parameter.ParameterMetaData.PropertyId)
            {
                case FirmwarePropertyIds.OnBlockOk:
                    OnBlockOk(parameter);
                    break;
                case FirmwarePropertyIds.OnBlockError:
                    OnBlockError(parameter);
                    break;
                case FirmwarePropertyIds.OnPageOk:
                    OnPageOk(parameter);
                    break;
            }
        }

        /// <summary>
        /// Fired on page ok notifications.
        /// </summary>
        /// <param name="parameter">Data.</param>
        private void OnPageOk(PcsParameter parameter)
        {
            // The first data byte is the page the device just finished, and missing data counts as
            // 0. The byte cast wraps, so a report of 255 gives 0.
            var nextPage = (byte)(parameter.Data.FirstOrDefault()+1);

            // After the final page, only the waiting loop is released and the indexes stay put.
            // For example, with 3 pages a report of page 2 gives 3, which is at least 3.
            if (nextPage >= _totalPages)
            {
                _pageOkTaskCompletionSource.TrySetResult(true);
                return;
            }

            SetCurrentPageAndResetBlock(nextPage);
            _pageOkTaskCompletionSource.TrySetResult(true);
            Mvx.Trace($"--------------------------------------Page OK Next Page= {nextPage}");
        }

        /// <summary>
        /// Fired on block ok notifications.
        /// </summary>
        /// <param name="parameter">Data.</param>
        private void OnBlockOk(PcsParameter parameter)
        {
            // Moves on to the block after the acknowledged one, clamped by SetCurrentBlock, before
            // waking the loop.
            var nextBlock = (byte)(parameter.Data.FirstOrDefault() + 1);
            SetCurrentBlock(nextBlock);
            _blockSendTaskCompletionSource.TrySetResult(true);
            Mvx.Trace($"--------------------------------------Block OK Next block= {nextBlock}");
        }

        /// <summary>
        /// Fired on block error notifications.
        /// </summary>
        /// <param name="parameter">Data.</param>
        private void OnBlockError(PcsParameter parameter)
        {
            // The device names the block to resend; the index is set to it, and the false result
            // makes the loop retry from that block.
            SetCurrentBlock(parameter.Data.FirstOrDefault());
            _blockSendTaskCompletionSource.TrySetResult(false);
            Mvx.Trace("--------------------------------------Block ERROR");
        }

        /// <summary>
        /// Starts or resumes firmware transfer depending on detected firmware version.
        /// </summary>
        /// <returns>Task.</returns>
        public Task BeginOrResumeFirmwareTransferAsync(CancellationToken cancellationToken)
        {
            // The version is read from the device on each call, so the same service can take
            // either path.
            return IsLegacy
                ? LegacyUploadAsync(cancellationToken)
                : ImprovedBeginOrResumeFirmwareTransferAsync(cancellationToken);
        }

        private bool IsLegacy
        {
            get
            {
                var version = ActiveController.DeviceInfo.FwVersionParam.Version;
                Mvx.Trace($"Current FW version is {version} < {ImprovedFirmwareVersion}, using leagacy.");
                return version < ImprovedFirmwareVersion;
            }
        }

        /// <summary>
        /// Starts or resumes firmware transfer.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task.</returns>
        public async Task ImprovedBeginOrResumeFirmwareTransferAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Any running upload is stopped first, so two loops never share the indexes and
                // completion sources.
                TryCancelCurrentUpload();
                _cancellationTokenSource = new CancellationTokenSource();
                // The caller's token is linked by this callback, which cancels whatever source the
                // field holds when the token fires.
                cancellationToken.Register(() =>
                {
                    _cancellationTokenSource?.Cancel();
                });

                var firmwareDescription = GetRightFirmwareDescription();
                _firmwareBytes = _fileLoaderService.GetFileAsBytes(firmwareDescription.FirmwareFolder, firmwareDescription.FileName);
                // Ceiling division. For example, a 100000-byte image gives 49 pages, 48 full plus
                // 1696 bytes, and 100000 / 16 = 6250 blocks.
                _totalPages = GetTotalChunks(_firmwareBytes.Length, PageSize);
                _totalBlocks = GetTotalChunks(_firmwareBytes.Length, BlockSize);

                //First Check the info the device already has...
                var remoteInfoPackage = await GetRemoteInfoPackageAsync(true);
                var localInfoPackage = CreateFileInfoPackage(_firmwareBytes, firmwareDescription);

                //If Remote Info is the same -> continue   (write again, so that device knows it can write again...)
                if (remoteInfoPackage.FirmwareVersion == localInfoPackage.FirmwareVersion &&
                    remoteInfoPackage.FileSize == localInfoPackage.FileSize &&
                    remoteInfoPackage.FileCRC16 == localInfoPackage.FileCRC16 &&
                    remoteInfoPackage.WrittenPages > 0 && remoteInfoPackage.WrittenPages < _totalPages)
                {
                    await remoteInfoPackage.SetAsync(cancellationToken);
                    _currentPageIndex = remoteInfoPackage.WrittenPages;
                }
                //Different info...-> Start anew!
                else
                {
                    // Any mismatch, no pages written, or all pages written sends the local info
                    // and restarts at page 0.
                    await localInfoPackage.SetAsync(cancellationToken);
                    _currentPageIndex = 0;
                }

                // Both branches start at block 0 of the chosen page.
                _currentBlockIndex = 0;
                // The start event counts blocks, so resuming at page 10 reports 128 * 10 + 1 =
                // 1281 of _totalBlocks.
                ReportCurrentProgress(FirmwareUpdateMessageType.UpdateStarted, _currentPageIndex, _currentBlockIndex);
                // The source is passed in so the loop can dispose it after TryCancelCurrentUpload
                // has already cleared the field.
                await UploadFirmwareAsync(_cancellationTokenSource);
            }
            catch (Exception e)
            {
                // Any failure during setup or upload is published as an error on the finished
                // event and tracked; it is not rethrown.
                SendFirmwareUpdateErrorMessage();
                Track.TrackError(e, GetType().Name, nameof(ImprovedBeginOrResumeFirmwareTransferAsync));
            }
        }

        /// <summary>
        /// Rounds up. For example, 2049 bytes in 2048-byte chunks gives 1 + 1 = 2, and 0 bytes
        /// gives 0.
        /// </summary>
        private static int GetTotalChunks(int totalSize, int chunkSize) => totalSize / chunkSize + (totalSize % chunkSize == 0 ? 0 : 1);

        private async Task<FileInfoPackage> GetRemoteInfoPackageAsync(bool forceUpdate = false)
        {
            // A new parameter is built only when the cache is empty; the flag is passed straight
            // to GetAsync.
            _remoteInfoPackage = _remoteInfoPackage ?? ActiveController.ParameterFactory.CreateFileInfoPackageParameter();
            await _remoteInfoPackage.GetAsync(forceUpdate);
            return _remoteInfoPackage;
        }

        /// <summary>
        /// Returns the percentage of pages the device has written. Legacy devices, a missing
        /// description, a version mismatch or any exception give 0. For example, a FileSize of
        /// 100000 gives 49 pages, and 12 written pages give about 24.5.
        /// </summary>
        public async Task<float> CheckFirmwareUpdateStatusAsync(bool forceUpdate = false)
        {
            try
            {
                if (IsLegacy) return 0;
                var resultInfo = await GetRemoteInfoPackageAsync(forceUpdate);
                var description = GetRightFirmwareDescription();
                if (description == null)
                {
                    return 0;
                }

                if (resultInfo.FirmwareVersion != description.Version)
                {
                    return 0;
                }
                // The description's FileSize is used here, so no firmware file is read for a
                // status check.
                var totalPages = GetTotalChunks((int)description.FileSize, PageSize);
                return resultInfo.WrittenPages * 100f / totalPages;
            }
            catch (Exception e)
            {
                Track.TrackError(e, GetType().Name, nameof(CheckFirmwareUpdateStatusAsync));
                return 0;
            }   
        }

        /// <summary>
        /// Uploads firmware chunk by chunk.
        /// </summary>
        /// <param name="cancellationTokenSource"></param>
        /// <returns>Task.</returns>
        private async Task UploadFirmwareAsync(CancellationTokenSource cancellationTokenSource)
        {
            // One parameter object is reused, and each SetAsync sends the current payload.
            var dataPackageParameter = ActiveController.ParameterFactory.CreateParameter<byte[]>(FirmwarePropertyIds.DataPackage, new byte[0]);

            // Only cancellation ends the loop: a successful finalize, the caller's token, the
            // controller going offline, or a new upload. Failed blocks are retried without limit.
            while (!cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    var currentPageBlockIndexes = ReadCurrentPageBlock();
                    // The payload is the block index followed by that block's bytes within the
                    // page. For example, page 1 block 3 carries image bytes 2096..2111 after a
                    // leading 3.
                    var payload = GetFirmwarePageBlockPayload(currentPageBlockIndexes.Item1, currentPageBlockIndexes.Item2).ToArray();

                    // Fresh sources are created before sending, so a notification for this block
                    // completes them and not a stale pair.
                    _blockSendTaskCompletionSource = new TaskCompletionSource<bool>();
                    _pageOkTaskCompletionSource = new TaskCompletionSource<bool>();

                    Mvx.Trace($"Sending page {currentPageBlockIndexes.Item1} block {currentPageBlockIndexes.Item2} payload {payload.ToHexString()}");
                    await dataPackageParameter.SetAsync(payload);

                    //Send message for UI...
                    ReportCurrentProgress(FirmwareUpdateMessageType.ProgressTick, currentPageBlockIndexes.Item1, currentPageBlockIndexes.Item2);

                    //Wait until block is transmitted... if it was finished... else exception will be thrown an retry must happen!
                    bool blockTimeout = !await _blockSendTaskCompletionSource.Task.WithTimeout(NotificationTimeout);
                    bool blockError = !blockTimeout && !await _blockSendTaskCompletionSource.Task;
                    if (blockTimeout || blockError)
                    {
                        Mvx.Trace($"[FW Update] Timeout/or block error while waitng for block notfication id {currentPageBlockIndexes.Item2}. Retrying...");
                        // On retry the loop resends whatever indexes the handlers last set: the
                        // block the device named after an error, or the same block after a
                        // timeout.
                        _blockSendTaskCompletionSource.TrySetResult(false);
                        continue;
                    }

                    Mvx.Trace($"-------------------------------------------- Page = {currentPageBlockIndexes.Item1}, Block = {currentPageBlockIndexes.Item2}");

                    // Compares the global block number with the image's last block. For example,
                    // with 6250 blocks the last one is page 48 block 105.
                    var isLastBlock = IsLastBlock(currentPageBlockIndexes.Item1, currentPageBlockIndexes.Item2);

                    //Wait until page is finished! if the last Block was sent, the device must send page OK... if this does not happen we're lacking behind and we know it!
                    if (currentPageBlockIndexes.Item2 == TotalBlocksPerPage - 1 || isLastBlock)
                    {
                        if (isLastBlock)
                        {
                            //Actually we will not receive a page OK notification... because we just finalize with another function
                            //Just increment to the end to trigger UI...
                            Mvx.Trace("-------------------------------------------- await _pageOkTaskCompletionSource.Task.WithTimeout(NotificationTimeout);");
                        }

                        // The timeout result is not checked. If no page-ok arrives, the block
                        // index stays clamped at 127, so the next pass resends that block.
                        await _pageOkTaskCompletionSource.Task.WithTimeout(NotificationTimeout);

                        if (isLastBlock)
                        {
                            // After the last block, a one-second pause comes before the status
                            // check. The upload is then cancelled, which ends the loop whether
                            // finalize reported success or error.
                            await Task.Delay(TimeSpan.FromSeconds(1));
                            await FinalizeFirmwareUploadAsync();
                            TryCancelCurrentUpload();
                        }
                    }
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception e)
                {
                    // Other exceptions are tracked, and the loop retries the current indexes.
                    Mvx.Trace("[FW Update] Exception while sending block. Retrying...");
                    Track.TrackError(e, GetType().Name, nameof(UploadFirmwareAsync));
                }
            }

            // Disposes the source handed in, even though the field may already hold null or a
            // newer source.
            cancellationTokenSource.Dispose();
        }

        private void TryCancelCurrentUpload()
        {
            try
            {
                // Setting the field to null makes IsUpdating false right away.
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource = null;
            }
            catch (Exception)
            { }
            finally
            {
                // Runs even if Cancel throws, so the next info read always goes back to the
                // device.
                _remoteInfoPackage = null;
            }
        }

        /// <summary>
        /// Reads the device status. If the CRC of the sent file checks out, it waits a second and
        /// triggers the install; otherwise it publishes an error. In both cases a local
        /// notification is shown only while the app is suspended.
        /// </summary>
        private async Task FinalizeFirmwareUploadAsync()
        {
            Mvx.Trace("-------------------------------------------- FinalizeFirmwareUploadAsync");
            var statusPackage = await GetStatusAsync();

            if (statusPackage.IsSentFileCrcValid)
            {
                Mvx.Trace("-------------------------------------------- FinalizeFirmwareUploadAsync   Ok");
                //Now just now tell the device to update...
                var performUpdate = ActiveController.ParameterFactory.CreateParameter<int>(FirmwarePropertyIds.PerformUpdate);
                await Task.Delay(TimeSpan.FromSeconds(1));
                await performUpdate.SetAsync();
                // The finished event counts bytes, full size of full size, while progress ticks
                // count blocks.
                SendFirmwareUpdateMessage(FirmwareUpdateMessageType.UpdateFinished, _firmwareBytes.Length, _firmwareBytes.Length, 0);

                if (Syrovio.AppState == AppState.Suspended)
                {
                    _localNotifications.Show(AppResources.FirmWareUpdate, AppResources.FirmwareUpdateSuccessful);
                }
            }
            else
            {
	            Mvx.Trace("-------------------------------------------- FinalizeFirmwareUploadAsync  Not Ok");
                SendFirmwareUpdateErrorMessage();

                if (Syrovio.AppState == AppState.Suspended)
                {
                    _localNotifications.Show(AppResources.FirmWareUpdate, AppResources.FirmwareUpdateError);
                }
            }
        }

        /// <summary>
        /// Builds the info the device compares against: image size, CRC16 over all bytes, and
        /// version, with both flags set. The caller sends it.
        /// </summary>
        private FileInfoPackage CreateFileInfoPackage(byte[] firmwareBytes, FirmwareDescription firmwareDescription)
        {
            var fileInfoPack = ActiveController.ParameterFactory.CreateFileInfoPackageParameter();
            fileInfoPack.FileSize = (uint)firmwareBytes.Length;
            fileInfoPack.FileCRC16 = Utils.Utils.calcCRC16(firmwareBytes, firmwareBytes.Length);
            fileInfoPack.FirmwareVersion = firmwareDescription.Version;
            fileInfoPack.AllowAnyVersion = true;
            fileInfoPack.UseNotificationsFlowControl = true;
            return fileInfoPack;
        }

        /// <summary>
        /// Old version of updates up until 2.2.0.
        /// </summary>
        /// <param name="cancellationToken"></param>
        public async Task LegacyUploadAsync(CancellationToken cancellationToken)
        {
            // Unlike the paged path, this path does not cancel an earlier upload and has no catch,
            // so failures propagate to the caller after the finally block has run.
            try
            {
                _cancellationTokenSource = new CancellationTokenSource();
                cancellationToken.Register(() =>
                {
                    _cancellationTokenSource?.Cancel();
                });

                var firmwareDescription = GetRightFirmwareDescription();
                // With no matching description it returns without publishing any event.
                if (firmwareDescription == null)
                {
                    return;
                }

                var performUpdate = ActiveController.ParameterFactory.CreateParameter<int>(FirmwarePropertyIds.PerformUpdate);
                byte[] bytes = _fileLoaderService.GetFileAsBytes(firmwareDescription.FirmwareFolder, firmwareDescription.FileName);
                // The legacy start event counts bytes, not blocks.
                SendFirmwareUpdateMessage(FirmwareUpdateMessageType.UpdateStarted, bytes.Length, 0, 0);

                var fileInfoPack = CreateFileInfoPackage(bytes, firmwareDescription);
                await fileInfoPack.SetAsync(cancellationToken);

                // The whole image goes through one parameter, and its per-package callback
                // produces the progress ticks.
                await SendFirmwareDataAsync(bytes, _cancellationTokenSource.Token);
                // Cancellation during this delay throws out of the method, and the install is
                // skipped.
                await Task.Delay(FirmwarePerformUpdateDelay, _cancellationTokenSource.Token);

                var statusPackage = await GetStatusAsync();
                if (statusPackage.IsSentFileCrcValid)
                {
                    await performUpdate.SetAsync(cancellationToken);
                    SendFirmwareUpdateMessage(FirmwareUpdateMessageType.UpdateFinished, bytes.Length, bytes.Length, 0);
                }
                else
                {
                    SendFirmwareUpdateErrorMessage();
                }
            }
            finally
            {
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Progress for the legacy path comes only through the handler passed here.
        /// </summary>
        private async Task SendFirmwareDataAsync(byte[] bytes, CancellationToken cancellationToken)
        {
            var fileDataPackageParameter = ActiveController.ParameterFactory.CreateFileDataPackageParameter(bytes, ParameterHandlerOnLongCharacteristicPackageSent);
            await fileDataPackageParameter.SetAsync(cancellationToken);
        }

        private void ParameterHandlerOnLongCharacteristicPackageSent(object sender, PackageTransmissionEventArgs packageTransmissionEventArgs)
        {
            // The transmission arguments from the parameter are forwarded unchanged as a progress
            // tick.
            SendFirmwareUpdateMessage(FirmwareUpdateMessageType.ProgressTick, packageTransmissionEventArgs);
        }

        /// <summary>
        /// Checks if given block is the last one.
        /// </summary>
        /// <param name="currentPage">Page index.</param>
        /// <param name="currentBlock">Block index.</param>
        /// <returns>True is last block, false otherwise.</returns>
        private bool IsLastBlock(byte currentPage, byte currentBlock) => _totalBlocks - 1 == TotalBlocksPerPage * currentPage + currentBlock;

        /// <summary>
        /// Fires transfer progress event.
        /// </summary>
        /// <param name="messageType">Event type.</param>
        /// <param name="currentPage">Page index.</param>
        /// <param name="currentBlock">Block index.</param>
        private void ReportCurrentProgress(FirmwareUpdateMessageType messageType, int currentPage, int currentBlock)
        {
            // Counts the reported block as sent. For example, page 2 block 5 gives 128 * 2 + 6 =
            // 262.
            int sentBlocksCount = TotalBlocksPerPage * currentPage + (currentBlock + 1);
            SendFirmwareUpdateMessage(messageType, _totalBlocks, sentBlocksCount, 0);
        }

        private void SendFirmwareUpdateErrorMessage()
        {
            // Errors go out on the same finished event, marked by the error flag, so listeners of
            // that event see both outcomes.
            var args = new PackageTransmissionEventArgs(TransmissionError.Error);
            _eventAggregator.GetEvent<UpdateFinishedEvent>().Publish(args);
        }

        private void SendFirmwareUpdateMessage(FirmwareUpdateMessageType messageType, int dataSize, int totalDataTransmited, int dataTransmited)
        {
            // Counts are cast to uint for the event arguments.
            var args = new PackageTransmissionEventArgs(TransmissionError.NoError, (uint)dataSize, (uint)totalDataTransmited, (uint)dataTransmited);
            SendFirmwareUpdateMessage(messageType, args);
        }

        private void SendFirmwareUpdateMessage(FirmwareUpdateMessageType messageType, PackageTransmissionEventArgs packageTransmissionEventArgs)
        {
            switch (messageType)
            {
                case FirmwareUpdateMessageType.ProgressTick:
                    _eventAggregator.GetEvent<ProgressTickEvent>().Publish(packageTransmissionEventArgs);
                    break;
                case FirmwareUpdateMessageType.UpdateStarted:
                    _eventAggregator.GetEvent<UpdateStartedEvent>().Publish(packageTransmissionEventArgs);
                    break;
                case FirmwareUpdateMessageType.UpdateFinished:
                    _eventAggregator.GetEvent<UpdateFinishedEvent>().Publish(packageTransmissionEventArgs);
                    break;
                default:
                    // Reached only for values outside the three enum members.
                    throw new ArgumentOutOfRangeException(nameof(messageType), messageType, null);
            }
        }

        /// <summary>
        /// Returns byte array as a chunk.
        /// </summary>
        /// <param name="bytes">Firmware bytes.</param>
        /// <param name="chunkIndex">Chunk index.</param>
        /// <param name="chunkSize">Chunk size.</param>
        /// <returns>Enumerable.</returns>
        private static IEnumerable<byte> GetFirmwareChunk(IEnumerable<byte> bytes, byte chunkIndex, int chunkSize)
        {
            // Returns null for a null source; otherwise it lazily skips whole chunks and yields an
            // empty sequence past the end.
            if (bytes == null)
            {
                return null;
            }

            return bytes.Skip(chunkSize * chunkIndex).Take(chunkSize);
        }

        /// <summary>
        /// Returns firmware block.
        /// </summary>
        /// <param name="pageIndex">Page index.</param>
        /// <param name="blockIndex">Block index.</param>
        private IEnumerable<byte> GetFirmwarePageBlockPayload(byte pageIndex, byte blockIndex)
        {
            // Two-level slice: first the page out of the image, then the block out of that page. A
            // block in the last page can be shorter than 16 bytes.
            var page = GetFirmwareChunk(_firmwareBytes, pageIndex, PageSize);
            return new[] { blockIndex }.Concat(GetFirmwareChunk(page, blockIndex, BlockSize));
        }

        public bool IsUpdateNeeded
        {
            get
            {
                // True when a description exists and the device is older, or when its version
                // falls in 2.2.0–2.2.4, even if that is not older.
                var firmwareDescription = GetRightFirmwareDescription();
                var currentDeviceVersion = ActiveController.DeviceInfo.FwVersionParam.Version;

                return firmwareDescription != null &&
                       (currentDeviceVersion < firmwareDescription.Version ||
                       IsVersionToBeOverridden(currentDeviceVersion));
            }
        }

        private static bool IsVersionToBeOverridden(Version version)
        {
            var firstVulnerableVersion = new Version(2, 2, 0);
            var lastVulnerableVersion = new Version(2, 2, 4);

            return version >= firstVulnerableVersion && version <= lastVulnerableVersion;
        }

        /// <summary>
        /// Returns actual firmware description.
        /// </summary>
        /// <returns>Firmware description.</returns>
        private FirmwareDescription GetRightFirmwareDescription()
        {
            // Takes the first description whose device type equals the active controller's type,
            // or null when none matches.
            return FirmwareDescriptionList.FirstOrDefault(d => d.DeviceType == ActiveController.Type);
        }

        public Version NewVersion
        {
            get
            {
                FirmwareDescription firmwareDescription = GetRightFirmwareDescription();
                // Falls back to 0.0.0 when no description matches the active controller.
                return firmwareDescription?.Version ?? new Version(major: 0, minor: 0, build: 0);
            }
        }

        /// <summary>
        /// Sets firmware file from unintegrated sources.
        /// </summary>
        /// <param name="filePath">File path.</param>
        public void SetFirmwareFile(string filePath)
        {
            // Replaces the whole list with one entry at version 11.11.11, so IsUpdateNeeded is
            // true for any matching device below that version.
            var fileName = Path.GetFileName(filePath);
            var directory = Path.GetDirectoryName(filePath);

            // Clears the existing list in place rather than replacing it.
            FirmwareDescriptionList.Clear();
            FirmwareDescriptionList.Add(new FirmwareDescription
            {
                DeviceType = DetectDeviceType(fileName),
                FileName = fileName,
                MinHardwareVersion = new Version(major: 0, minor: 0, build: 0),
                Version = new Version(major: 11, minor: 11, build: 11),
                FirmwareFolder = directory
            });
        }

        private static EsmxType DetectDeviceType(string firmwareFileName)
        {
            // Lower-casing makes the match case-insensitive; "esmd" is tested first, so a name
            // containing both markers maps to Dali.
            var name = firmwareFileName.ToLower();

            if (name.Contains("esmd"))
            {
                return EsmxType.Dali;
            }

            if (name.Contains("esms"))
            {
                return EsmxType.Switch;
            }

            // An unknown type matches only controllers whose own type is Unknown.
            return EsmxType.Unknown;
        }

        private async Task<StatusPackage> GetStatusAsync()
        {
            // A new status parameter is built and read on each call, with no caching.
            var statusPackage = ActiveController.ParameterFactory.CreateStatusPackageParameter();
            await statusPackage.GetAsync(false);
            return statusPackage;
        }

        private void LoadFirmwareDescriptions()
        {
            // The list is only loaded while still null; in the constructor it is always null.
            if (FirmwareDescriptionList == null)
            {
                using (var stream = ResourceUtils.GetLocalizedResourceStream(_localizationService, "Syrovio.LUXeye.Core.Resources.firmware.info.json"))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        FirmwareDescriptionList = JsonConvert.DeserializeObject<List<FirmwareDescription>>(reader.ReadToEnd());
                    }
                }

                foreach (var description in FirmwareDescriptionList)
                {
                    description.MinHardwareVersion = RemoveRevision(description.MinHardwareVersion);
                    description.Version = RemoveRevision(description.Version);
                }
            }
        }

        private static Version RemoveRevision(Version version)
        {
            // Each version in the JSON needs at least three parts, because a missing build number
            // is -1, which the Version constructor rejects.
            return new Version(version.Major, version.Minor, version.Build);
        }
    }
}
