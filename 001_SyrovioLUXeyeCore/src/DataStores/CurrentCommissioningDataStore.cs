/*
 * Persists CurrentCommissioning records through the shared DataStoreBase and adds an existence
 * check based only on the entity's Id.
 */
using System;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;

namespace Syrovio.LUXeye.Core.DataStores
{
    public class CurrentCommissioningDataStore : DataStoreBase<CurrentCommissioning>, ICurrentCommissioningDataStore
    {
        public CurrentCommissioningDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        {
        }

        public override async Task<bool> ExistsAsync(CurrentCommissioning entity)
        {
            // An entity counts as existing when loading its Id gives a non-null record; no other
            // fields are compared.
            return await LoadAsync(entity.Id) != null;
        }
    }
}
