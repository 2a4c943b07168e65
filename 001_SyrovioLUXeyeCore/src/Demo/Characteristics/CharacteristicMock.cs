using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Syrovio.LUXeye.Core.Demo.Characteristics
{
    /// <summary>
    /// Simulated GATT characteristic. A write hands the bytes to Write, a read returns Value, and
    /// ValueUpdated is raised only between StartUpdatesAsync and StopUpdatesAsync, as a peripheral
    /// sends notifications only to a subscribed client.
    /// </summary>
    public abstract class CharacteristicMock : ICharacteristic
    {
        private bool _isUpdating;

        protected CharacteristicMock(Guid id, string name, bool canRead, bool canWrite, bool canUpdate)
        {
            Id = id;
            Name = name;
            CanRead = canRead;
            CanWrite = canWrite;
            CanUpdate = canUpdate;
            Value = new byte[0];
        }

        #region Properties

        public Guid Id { get; }

        public string Name { get; }

        public bool CanRead { get; }

        public bool CanWrite { get; }

        public bool CanUpdate { get; }

        public byte[] Value { get; protected set; }

        #endregion

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public Task<byte[]> ReadAsync()
        {
            if (!CanRead)
            {
                throw new InvalidOperationException($"{Name} does not support read.");
            }

            Read();
            return Task.FromResult(Value);
        }

        public Task<bool> WriteAsync(byte[] data)
        {
            if (!CanWrite)
            {
                throw new InvalidOperationException($"{Name} does not support write.");
            }

            Write(data);
            return Task.FromResult(true);
        }

        public Task StartUpdatesAsync()
        {
            if (!CanUpdate)
            {
                throw new InvalidOperationException($"{Name} does not support notifications.");
            }

            _isUpdating = true;
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync()
        {
            _isUpdating = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Brings Value up to date before a read; by default Value is kept as it was written.
        /// </summary>
        protected virtual void Read()
        {
        }

        /// <summary>
        /// What the peripheral does with written bytes; by default they become the value.
        /// </summary>
        public virtual void Write(byte[] data)
        {
            Value = data;
        }

        /// <summary>
        /// Sends the current value to a subscribed client.
        /// </summary>
        protected void NotifyValueUpdated()
        {
            if (_isUpdating)
            {
                ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
            }
        }
    }
}
