/*
 * Stores DeviceInfo rows for known devices and keeps their admin and user passwords in those same
 * rows. The password setters load a device by Guid, or create one holding only that Id, then save
 * it through the base insert-or-replace. Remove and Update use SQLiteNetExtensions relationship
 * methods on the given entity itself. Filtered loading builds parameterized SQL with a 1=1 base,
 * so each optional condition can start with AND.
 */
namespace Syrovio.LUXeye.Core.DataStores
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    using global::Syrovio.LUXeye.Core.Contracts;
    using global::Syrovio.LUXeye.Core.Extensions;
    using global::Syrovio.LUXeye.Core.Models.App;
    using global::Syrovio.LUXeye.Core.Models.Device;

    using SQLiteNetExtensionsAsync.Extensions;

    public class KnownDeviceDataStore : DataStoreBase<DeviceInfo>, IKnownDeviceDataStore, IPasswordDataStore
    {
        #region Constructors

        public KnownDeviceDataStore(IConnectionProvider connectionProvider)
            : base(connectionProvider)
        {
        }
        #endregion

        #region Public Methods

        public override async Task<bool> ExistsAsync(DeviceInfo entity)
        {
            // Existence is decided by Id, through the base class's primary-key lookup.
            return await LoadAsync(entity.Id) != null;
        }

        public override async Task RemoveAsync(DeviceInfo entity)
        {
            // Loads the related children into the entity so the recursive delete below also
            // removes them.
            await Connection.GetChildrenAsync(entity);
            await Connection.DeleteAsync(entity, true);
        }

        public override Task UpdateAsync(DeviceInfo entity)
        {
            // Writes the entity and its relationships directly; this skips
            // CreatePersistableAdapter, so the caller's own instance is written.
            return Connection.UpdateWithChildrenAsync(entity);
        }

        public async Task<string> GetAdminPasswordAsync(Guid deviceId)
        {
            var deviceInfo = await LoadAsync(deviceId);
            // Null when no device row exists for that Guid.
            return deviceInfo?.AdminPassword;
        }

        public async Task<string> GetUserPasswordAsync(Guid deviceId)
        {
            var deviceInfo = await LoadAsync(deviceId);

            return deviceInfo?.UserPassword;
        }

        public async Task SaveAdminPasswordAsync(Guid deviceId, string password)
        {
            // With no stored row, a DeviceInfo holding only the Id is created, so a password can
            // be saved before the device is otherwise known.
            var deviceInfo = await LoadAsync(deviceId) ?? new DeviceInfo { Id = deviceId };

            deviceInfo.AdminPassword = password;

            // Insert-or-replace writes back the whole row, so the other loaded fields keep their
            // values.
            await SaveOrUpdateAsync(deviceInfo);
        }

        public async Task SaveUserPasswordAsync(Guid deviceId, string password)
        {
            var deviceInfo = await LoadAsync(deviceId) ?? new DeviceInfo { Id = deviceId };

            deviceInfo.UserPassword = password;

            await SaveOrUpdateAsync(deviceInfo);
        }

        public Task<List<DeviceInfo>> LoadFilteredDevicesAsync(Filter filter)
        {
            var query = this.BuildQuery(filter);

            return this.Connection.QueryAsync<DeviceInfo>(query.Item1, query.Item2);
        }

        /// <summary>
        /// Example: DeviceType set and ProjectIds {3, 7} give "SELECT * FROM &lt;table named by
        /// DataStoreEntity.DeviceInfo&gt; WHERE 1=1 AND Type = ? AND ProjectId IN (?, ?)" with the
        /// parameters [type, 3, 7].
        /// </summary>
        private Tuple<string, object[]> BuildQuery(Filter filter)
        {
            var parameter = new List<object>();

            // select all which fits the filter
            var stringBuilder =
                new StringBuilder($"SELECT * FROM {DataStoreEntity.DeviceInfo} WHERE 1=1");

            // If there is a particular "type" that the user is looking for,
            // set it in the query
            if (filter.DeviceType.HasValue)
            {
                stringBuilder.Append($" AND {nameof(DeviceInfo.Type)} = ?");

                parameter.Add(filter.DeviceType.Value);
            }

            // Populate the query to incorporate any required Project IDs
            if (filter.ProjectIds != null && filter.ProjectIds.Any())
            {
                stringBuilder.Append($" AND {nameof(DeviceInfo.ProjectId)} IN (?");

                // The opening "(?" takes the first id, and each further id adds ", ?", which keeps
                // the number of placeholders equal to the number of parameters.
                parameter.Add(filter.ProjectIds.First());

                foreach (int projetId in filter.ProjectIds.Skip(1))
                {
                    stringBuilder.Append(", ?");

                    parameter.Add(projetId);
                }

                stringBuilder.Append(")");
            }

            return Tuple.Create(stringBuilder.ToString(), parameter.ToArray());
        }

        public Task<List<DeviceInfo>> LoadDevicesWithNoProjectAsync()
        {
            // Devices that are not assigned to any project.
            return this.Connection.Table<DeviceInfo>().Where(deviceInfo => deviceInfo.ProjectId == null).ToListAsync();
        }

        public Task<DeviceInfo> LoadDeviceBySerialNumberAsync(string serialNumber)
        {
            // First device with that serial number, or null when there is none.
            return this.Connection.Table<DeviceInfo>()
                .Where(deviceInfo => deviceInfo.SerialNumber == serialNumber).FirstOrDefaultAsync();
        }

        #endregion

        #region Protected Methods
        protected override DeviceInfo CreatePersistableAdapter(DeviceInfo entity)
        {
            // Base write methods such as SaveOrUpdateAsync and InsertAsync receive this new
            // instance built from the entity.
            return new DeviceInfo(entity);
        }
        #endregion
    }
}
