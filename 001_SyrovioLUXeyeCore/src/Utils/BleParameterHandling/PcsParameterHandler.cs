/*
 * Reads and writes device configuration parameters over three property characteristics (short,
 * medium and long), choosing one from each parameter's metadata. Every read or write runs through
 * the shared BLE command queue with a timeout. A read writes a request packet and then reads the
 * response back from the same characteristic, while long values move in addressed chunks. Each
 * operation first retargets the inherited characteristic UUID field, so that field is shared state
 * that is set per call. A completed write publishes a configuration-set event, and a long write
 * also raises a progress event after each packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Events.Controller;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Utils.BleParameterHandling
{
    public class PcsParameterHandler : GenericCharacteristicHandler<PcsParameter>, IPcsParameterHandler
    {
        /// <summary>
        /// Resolved from the container at construction and used to announce completed writes.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The base starts on the short characteristic, but every read and write overwrites the
        /// characteristic UUID before its lookup.
        /// </summary>
        public PcsParameterHandler(IDevice bleDevice, Action<PcsParameter> notificationCallback = null)
            : base(
                bleDevice, UuidRegistry.Gatt.Service.Configuration, UuidRegistry.Gatt.Characteristic.PropertyShort,
                notificationCallback)
        {
            _eventAggregator = Mvx.Resolve<IEventAggregator>();
        }

        /// <summary>
        /// Raised after each chunk of a long write, carrying running byte counts for progress
        /// display.
        /// </summary>
        public event EventHandler<PackageTransmissionEventArgs> LongCharacteristicPackageSent;

        public event EventHandler<PackageTransmissionEventArgs> LongCharacteristicPackageReceived;

        // Methods

        public override Task StartNotificationsAsync()
        {
            // This handler only does request/response transfers, so notifications throw.
            throw new NotImplementedException("Notifications not available for PrivateConfigurationServiceHandler");
        }

        public override void StopNotifications()
        {
            throw new NotImplementedException("Notifications not available for PrivateConfigurationServiceHandler");
        }

        public override PcsParameter Getter(byte[] bytes)
        {
            throw new NotImplementedException("Remove this. Dont call");
        }

        public override byte[] Setter(PcsParameter pcsParameter)
        {
            // No encoding happens here; the parameter already holds its raw bytes in Data.
            return pcsParameter.Data;
        }

        private void OnLongCharacteristicPackageReceived(PackageTransmissionEventArgs e)
        {
            LongCharacteristicPackageReceived?.Invoke(this, e);
        }

        private void OnLongCharacteristicPackageSent(PackageTransmissionEventArgs e)
        {
            LongCharacteristicPackageSent?.Invoke(this, e);
        }

        /// <summary>
        /// Fills parameter.Data through the untyped overload, then returns the parameter's own
        /// Value.
        /// </summary>
        public async Task<T> GetAsync<T>(PcsParameter<T> parameter, bool forceUpdate = false)
        {
            await GetAsync((PcsParameter) parameter, forceUpdate);
            return parameter.Value;
        }

        public async Task GetAsync(PcsParameter parameter, bool forceUpdate = false)
        {
            try
            {
                // A cached value skips bus traffic unless forceUpdate is set; IsUpdated becomes
                // true only after a successful read.
                if (!forceUpdate && parameter.IsUpdated)
                {
                    return;
                }

                var propertyType = parameter.ParameterMetaData.PropertyType;
                Func<PcsParameter, Task<byte[]>> readParameterAsync;
                // An unknown property type throws before anything is queued.
                switch (propertyType)
                {
                    case PropertyType.Short:
                        readParameterAsync = ReadShortAsync;
                        break;
                    case PropertyType.Medium:
                        readParameterAsync = ReadMediumAsync;
                        break;
                    case PropertyType.Long:
                        readParameterAsync = ReadLongAsync;
                        break;
                    default:
                        throw new InvalidOperationException();
                }

                // Queued with a 5000 ms timeout. Exceptions propagate unchanged, so on failure
                // Data and IsUpdated keep their earlier values.
                parameter.Data =
                    await
                        _bleCommandQueue.EnqueueCommand(() => readParameterAsync(parameter),
                            $"Read {propertyType}: {parameter}", 5000);
                parameter.IsUpdated = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task<byte[]> ReadShortAsync(PcsParameter parameter)
        {
            // Sets the inherited UUID field before the lookup below, which takes no UUID argument.
            _gattCharacteristicUuid = UuidRegistry.Gatt.Characteristic.PropertyShort;
            var characteristic = await GetCharacteristicFromServiceAsync();
            var writePropertyPackageData = CreateReadPackageData<ShortPropertyPackageData>(parameter);
            // Request first (topic and property, marked for read), then the response is parsed
            // from the characteristic's Value.
            await WriteThenReadAsync(characteristic, writePropertyPackageData);
            var readPropertyPackageData = new ShortPropertyPackageData(characteristic.Value);

            return readPropertyPackageData.Data;
        }

        private async Task<byte[]> ReadMediumAsync(PcsParameter parameter)
        {
            _gattCharacteristicUuid = UuidRegistry.Gatt.Characteristic.PropertyMedium;
            var characteristic = await GetCharacteristicFromServiceAsync();
            var writePropertyPackageData = CreateReadPackageData<MediumPropertyPackageData>(parameter);
            await WriteThenReadAsync(characteristic, writePropertyPackageData);
            var readPropertyPackageData = new MediumPropertyPackageData(characteristic.Value);
            // A zero-terminated value is cut to the bytes before the index GetZeroIndex reports;
            // -1 means none was found, so the whole buffer is returned.
            if (parameter.ParameterMetaData.StopCondition == StopCondition.ZeroDetected)
            {
                var index = readPropertyPackageData.GetZeroIndex();
                if (index != -1)
                {
                    return readPropertyPackageData.Data.Take(index).ToArray();
                }
            }
            return readPropertyPackageData.Data;
        }

        private async Task<byte[]> ReadLongAsync(PcsParameter parameter)
        {
            _gattCharacteristicUuid = UuidRegistry.Gatt.Characteristic.PropertyLong;
            var characteristic = await GetCharacteristicFromServiceAsync();
            var writePropertyPackageData = CreateReadPackageData<LongPropertyPackageData>(parameter);
            var parameterValue = new List<byte>();
            // Counts packets. The byte offset is address times PackageSize, so a PackageSize of 16
            // gives offsets 0, 16, 32 and so on.
            uint address = 0;
            while (true)
            {
                writePropertyPackageData.Address = address*parameter.ParameterMetaData.PackageSize;
                await WriteThenReadAsync(characteristic, writePropertyPackageData);
                var readPropertyPackageDataResult = new LongPropertyPackageData(characteristic.Value,
                    writePropertyPackageData.PackageSize);
                // The loop stops on an unimplemented response, which yields an empty array if it
                // comes first. It also stops on a detected zero, keeping the partial chunk, or on
                // the last-packet flag.
                if (!readPropertyPackageDataResult.IsImplemented)
                {
                    break;
                }
               if(parameter.ParameterMetaData.StopCondition == StopCondition.ZeroDetected)
                {
                    var index = readPropertyPackageDataResult.GetZeroIndex();
                    if (index != -1)
                    {
                        parameterValue.AddRange(readPropertyPackageDataResult.Data.Take(index));
                        break;
                    }
                }

                parameterValue.AddRange(readPropertyPackageDataResult.Data);

                if (readPropertyPackageDataResult.IsLastPacket)
                {
                    break;
                }
                address++;
            }
            return parameterValue.ToArray();
        }

        /// <summary>
        /// Shared by all three reads: the request write, a pause of DelayTimeBeforeRead, then a
        /// read that refreshes characteristic.Value for the caller to parse.
        /// </summary>
        private static async Task WriteThenReadAsync(ICharacteristic characteristic,
            PropertyPackageData writePropertyPackageData)
        {
            // WRITE
            await characteristic.WriteAsync(writePropertyPackageData); // Write command
            await Task.Delay(DelayTimeBeforeRead);

            //READ
            await characteristic.ReadAsync(); // Read result
        }

        /// <summary>
        /// Builds a read request from the topic and property IDs. Only long packages carry
        /// PackageSize, which the chunked read needs to size each response.
        /// </summary>
        private static T CreateReadPackageData<T>(PcsParameter parameter) where T : PropertyPackageData, new()
        {
            var parameterMetaData = parameter.ParameterMetaData;
            var propertyPackageData = new T
            {
                TopicId = parameterMetaData.TopicId,
                PropertyId = parameterMetaData.PropertyId,
                SelectTopicForRead = true
            };
            if (typeof (T) == typeof (LongPropertyPackageData))
            {
                propertyPackageData.PackageSize = parameterMetaData.PackageSize;
            }
            return propertyPackageData;
        }

        /// <summary>
        /// Value is assigned before the write, so the parameter keeps the new value even if the
        /// write fails.
        /// </summary>
        public Task<bool> SetAsync<T>(PcsParameter<T> parameter, T value)
        {
            parameter.Value = value;
            return SetAsync(parameter);
        }

        /// <summary>
        /// The cancellation token reaches only long writes. Short and medium writes use a 5000 ms
        /// timeout; long writes get 40 minutes because one payload may span many packets paced 60
        /// ms apart.
        /// </summary>
        public override async Task<bool> SetAsync(PcsParameter parameter, CancellationToken cancellationToken = default(CancellationToken))
        {
            Func<PcsParameter, Task> writeParameterAsync;
            var timeout = 5000;
            var propertyType = parameter.ParameterMetaData.PropertyType;
            switch (propertyType)
            {
                case PropertyType.Short:
                    writeParameterAsync = WriteShortAsync;
                    break;
                case PropertyType.Medium:
                    writeParameterAsync = WriteMediumAsync;
                    break;
                case PropertyType.Long:
                    writeParameterAsync = p => WriteLongAsync(p, cancellationToken);
                    timeout = (int) TimeSpan.FromMinutes(40).TotalMilliseconds;
                    break;
                default:
                    throw new InvalidOperationException();
            }

            await _bleCommandQueue.EnqueueCommand(async () =>
            {
                await writeParameterAsync(parameter);
            }, $"Write {propertyType}: {parameter}", timeout);

            // Published only after the queued write completes. A failure surfaces as an exception,
            // so this method returns true or throws.
            _eventAggregator.GetEvent<ConfigurationParameterSetEvent>().Publish(parameter);
            return true;
        }

        private async Task WriteShortAsync(PcsParameter parameter)
        {
            _gattCharacteristicUuid = UuidRegistry.Gatt.Characteristic.PropertyShort;
            var characteristic = await GetCharacteristicFromServiceAsync();
            var propertyPackageData = CreateWritePackageData<ShortPropertyPackageData>(parameter);
            await characteristic.WriteAsync(propertyPackageData);
        }

        private async Task WriteMediumAsync(PcsParameter parameter)
        {
            _gattCharacteristicUuid = UuidRegistry.Gatt.Characteristic.PropertyMedium;
            var characteristic = await GetCharacteristicFromServiceAsync();
            var propertyPackageData = CreateWritePackageData<MediumPropertyPackageData>(parameter);
            // A zero-terminated medium value gets a trailing 0 byte, replacing the Data set by
            // CreateWritePackageData.
            if (parameter.ParameterMetaData.StopCondition == StopCondition.ZeroDetected)
            {
                propertyPackageData.Data = parameter.Data.Concat(new byte[] {0}).ToArray();
            }

            await characteristic.WriteAsync(propertyPackageData);
        }

        private async Task WriteLongAsync(PcsParameter parameter, CancellationToken cancellationToken)
        {
            _gattCharacteristicUuid = UuidRegistry.Gatt.Characteristic.PropertyLong;
            var characteristic = await GetCharacteristicFromServiceAsync();
            var propertyPackageData = CreateWritePackageData<LongPropertyPackageData>(parameter);

            uint totalDataSentSize = 0;
            // With ZeroDetected, for example, 5 data bytes become 6 bytes to send.
            var totalDataToSend = parameter.ParameterMetaData.StopCondition == StopCondition.ZeroDetected ? parameter.Data.Concat(new byte[] { 0 }).ToArray() : parameter.Data;
            var totalDataToBeSendSize = totalDataToSend.Length;

            uint address = 0;
            // Example: 40 bytes with a PackageSize of 16 send packets at offsets 0, 16 and 32
            // holding 16, 16 and 8 bytes, and only the third is flagged last. Empty data skips the
            // loop, so nothing is written.
            while (totalDataToBeSendSize > 0)
            {
                // Cancellation is checked between packets, so packets already written stay on the
                // device.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new TaskCanceledException("Cancelled long write");
                }
                propertyPackageData.Address = address*parameter.ParameterMetaData.PackageSize;
                propertyPackageData.PackageSize = (byte) Math.Min(parameter.ParameterMetaData.PackageSize,
                    totalDataToBeSendSize);
                propertyPackageData.Data = totalDataToSend.Skip((int) totalDataSentSize)
                    .Take(propertyPackageData.PackageSize)
                    .ToArray();
                totalDataSentSize += (uint) propertyPackageData.Data.Length;
                totalDataToBeSendSize -= propertyPackageData.Data.Length;
                // True on the final packet, when no data remains.
                propertyPackageData.IsLastPacket = totalDataToBeSendSize == 0;

                await characteristic.WriteAsync(propertyPackageData);
                // Reports the total payload length, the running sent count and this packet's
                // length.
                var eventArgsPackageSent = new PackageTransmissionEventArgs(TransmissionError.NoError, (uint) totalDataToSend.Length,
                    totalDataSentSize, (uint) propertyPackageData.Data.Length);
                OnLongCharacteristicPackageSent(eventArgsPackageSent);
                // Paces the packets 60 ms apart. Cancelling during this delay also ends the write
                // with a cancellation exception.
                await Task.Delay(60, cancellationToken);
                address++;
            }
        }

        /// <summary>
        /// Marks the package as a value change and attaches the raw bytes; the medium and long
        /// writes later replace Data with terminated or chunked bytes.
        /// </summary>
        private static T CreateWritePackageData<T>(PcsParameter parameter) where T : PropertyPackageData, new()
        {
            var parameterMetaData = parameter.ParameterMetaData;
            var propertyPackageData = new T
            {
                TopicId = parameterMetaData.TopicId,
                PropertyId = parameterMetaData.PropertyId,
                ChangeValue = true,
                Data = parameter.Data
            };
            return propertyPackageData;
        }
    }
}
