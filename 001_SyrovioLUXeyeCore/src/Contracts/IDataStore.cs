/*
 * Generic async persistence for one entity type. It offers save-or-update, separate insert and
 * update, loading all or by an untyped key, existence and can-save checks, removal of one or all
 * entities, and a count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IDataStore<T>
    {
        Task SaveOrUpdateAsync(T entity);
        
        Task<List<T>> LoadAllAsync();

        Task<T> LoadAsync(object someKey);

        Task<bool> ExistsAsync(T entity);
        
        Task<bool> CanSaveAsync(T entity);

        Task RemoveAsync(T entity);

        Task InsertAsync(T entity);
        
        Task UpdateAsync(T entity);

        Task RemoveAllAsync();

        Task<int> CountAllAsync();
    }
}
