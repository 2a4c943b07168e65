/*
 * Stores Project records and keeps their device relationship in step, using the SQLite-Net
 * Extensions child helpers on the shared connection. Inserts and saves write the project row
 * through the base store and then update its children, while plain updates go only through
 * UpdateWithChildrenAsync. Removal first detaches every loaded device from the project and writes
 * that change, and only then deletes the project row.
 */
using System;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using SQLiteNetExtensionsAsync.Extensions;

namespace Syrovio.LUXeye.Core.DataStores
{
    public class ProjectDataStore : DataStoreBase<Project>, IProjectDataStore
    {
        public ProjectDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        {
        }

        public override async Task<bool> ExistsAsync(Project entity)
        {
            return await LoadAsync(entity.Id) != null;
        }

        public Task<Project> LoadWithDevicesAsync(int id)
        {
            // Unlike the base load, this reads the project together with its relationship
            // properties.
            return Connection.GetWithChildrenAsync<Project>(id);
        }

        public override async Task SaveOrUpdateAsync(Project entity)
        {
            await base.SaveOrUpdateAsync(entity);
            await Connection.UpdateWithChildrenAsync(entity);
        }

        public override async Task InsertAsync(Project entity)
        {
            await base.InsertAsync(entity);
            await Connection.UpdateWithChildrenAsync(entity);
        }

        public override Task UpdateAsync(Project entity)
        {
            return Connection.UpdateWithChildrenAsync(entity);
        }

        public async Task<Project> LoadDevicesAsync(Project entity)
        {
            // Fills the relationship properties of the instance passed in, so that same object is
            // returned.
            await Connection.GetChildrenAsync<Project>(entity);
            return entity;
        }

        public override async Task RemoveAsync(Project entity)
        {
            // Devices are detached and written before the delete, so no device row still points at
            // the removed project.
            await RemoveDeviceJoin(entity);
            await UpdateAsync(entity);
            await base.RemoveAsync(entity);
        }

        private async Task RemoveDeviceJoin(Project entity)
        {
            if (entity.Devices != null)
            {
                foreach (var device in entity.Devices)
                {
                    device.ProjectId = null;
                    device.Project = null;
                }

                await UpdateAsync(entity);
            }
            // Cleared even when it was already null, so the UpdateAsync that follows in
            // RemoveAsync sees no devices on the entity.
            entity.Devices = null;
        }
    }
}
