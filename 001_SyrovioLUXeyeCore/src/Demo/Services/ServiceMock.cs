using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Demo.Characteristics;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Demo.Services
{
    /// <summary>
    /// Simulated GATT service; it finds its characteristics by their UUID.
    /// </summary>
    public class ServiceMock : IService
    {
        public ServiceMock(Guid id, string name, bool isPrimary)
        {
            Id = id;
            Name = name;
            IsPrimary = isPrimary;
            Characteristics = new CharacteristicMock[0];
        }

        #region Properties

        public Guid Id { get; }

        public string Name { get; }

        public bool IsPrimary { get; }

        public IList<CharacteristicMock> Characteristics { get; protected set; }

        #endregion

        /// <summary>
        /// Null when the service has no characteristic with this UUID.
        /// </summary>
        public Task<ICharacteristic> GetCharacteristicAsync(Guid id)
        {
            ICharacteristic characteristic = Characteristics.FirstOrDefault(c => c.Id == id);
            return Task.FromResult(characteristic);
        }
    }
}
