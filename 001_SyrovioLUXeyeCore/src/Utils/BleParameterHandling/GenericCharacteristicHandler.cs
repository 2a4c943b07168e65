/*
 * Base for handlers bound to one GATT characteristic of one device: subclasses convert between
 * bytes and a typed value through Getter and Setter, and this class does the BLE work. Reads and
 * writes each run as one command on a shared command queue resolved from the IoC container, and
 * both look up the service and characteristic afresh every time. Notifications cache the
 * characteristic and route every non-null updated value through Getter to the optional callback.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Utils.BleParameterHandling
{
    public abstract class GenericCharacteristicHandler<T> : ICharacteristicHandler<T>
    {
        public static int DelayTimeBeforeRead = 200;
        protected readonly ICommandQueue _bleCommandQueue;
        private readonly Action<T> _notificationCallback;
        private readonly IDevice _bleDevice;
        private readonly Guid _gattServiceUuid;
        protected Guid _gattCharacteristicUuid;
        /// <summary>
        /// Set only while notifications are subscribed; StopNotifications clears it and
        /// StartNotificationsAsync fills it again.
        /// </summary>
        protected ICharacteristic _notificationCharacteristic;

        public abstract T Getter(byte[] bytes);
        public abstract byte[] Setter(T value);

        protected GenericCharacteristicHandler(
            IDevice bleDevice,
            Guid gattServiceUuid,
            Guid gattCharacteristicUuid,
            Action<T> notificationCallback = null)
        {
            _bleDevice = bleDevice;
            _bleCommandQueue = Mvx.Resolve<ICommandQueue>();
            _gattServiceUuid = gattServiceUuid;
            _gattCharacteristicUuid = gattCharacteristicUuid;
            _notificationCallback = notificationCallback;
        }

        public virtual Task<T> GetAsync()
        {
            return _bleCommandQueue.EnqueueCommand(async () =>
            {
                var characteristic = await GetCharacteristicFromServiceAsync();
                await characteristic.ReadAsync();
                // Getter runs after the read completes, so the subclass decodes the freshly read
                // bytes.
                return Getter(characteristic.Value);
            }, "Read value");
        }

        public virtual Task<bool> SetAsync(T value, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _bleCommandQueue.EnqueueCommand(async () =>
            {
                var characteristic = await GetCharacteristicFromServiceAsync();
                // Setter output goes to the device as is, so a subclass must produce the exact
                // wire format.
                var bytes = Setter(value);
                var result = await characteristic.WriteAsync(bytes);
                Mvx.Trace("Wrote value: {0}", bytes.ToHexString());
                return result;
            }, "Write Value");
        }

        public virtual async Task StartNotificationsAsync()
        {
            try
            {
                // Never go direct -> always stop first
                StopNotifications();

                // Since the stop above detached the handler and cleared the cache, the lookup
                // below runs again and the handler is attached once to the fresh characteristic.
                await _bleCommandQueue.EnqueueCommand(async () =>
                {
                    if (_notificationCharacteristic == null)
                    {
                        _notificationCharacteristic = await GetCharacteristicFromServiceAsync();
                        Mvx.Trace("Characteristic can Read: {0}", _notificationCharacteristic.CanRead);
                        Mvx.Trace("Characteristic can Write: {0}", _notificationCharacteristic.CanWrite);
                        Mvx.Trace("Characteristic can Update: {0}", _notificationCharacteristic.CanUpdate);
                        _notificationCharacteristic.ValueUpdated += characteristic_ValueUpdated;
                    }

                    await _notificationCharacteristic.StartUpdatesAsync();
                }, "Start notifications");
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, this.GetType().Name, "StartNotificationsAsync");
                Mvx.Trace(MvxTraceLevel.Error, ex.GetBaseException().Message);
            }
        }

        public virtual void StopNotifications()
        {
            if (_notificationCharacteristic == null)
            {
                return;
            }

            // Detaching the handler ends callbacks; the cache is cleared so the next start looks
            // the characteristic up again.
            _notificationCharacteristic.ValueUpdated -= characteristic_ValueUpdated;
            _notificationCharacteristic = null;
        }

        protected async Task<ICharacteristic> GetCharacteristicFromServiceAsync()
        {
            var service = await _bleDevice
                .GetServiceAsync(_gattServiceUuid);

            var characteristic = await service
                .GetCharacteristicAsync(_gattCharacteristicUuid);

            return characteristic;
        }

        private void characteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // Updates with a null value are dropped before decoding, and with no callback the
            // decoded value is discarded.
            if (e.Characteristic?.Value != null)
            {
                _notificationCallback?.Invoke(Getter(e.Characteristic.Value));
            }
        }
    }
}
