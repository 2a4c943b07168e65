/*
 * Generic base for SQLite-backed stores of T, using a sqlite-net async connection. The constructor
 * starts table creation once and keeps the task, and most operations await it so they run only
 * after the table exists. Writes pass the entity through CreatePersistableAdapter, a hook
 * subclasses override; by default it returns the same instance. Subclasses must define
 * ExistsAsync, which CanSaveAsync uses.
 */
namespace Syrovio.LUXeye.Core.DataStores
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using MvvmCross.Platform;

    using global::Syrovio.LUXeye.Core.Contracts;

    using SQLite;

    public abstract class DataStoreBase<T> : IDataStore<T>
        where T : class, new()
    {
        #region Private Fields
        private readonly IConnectionProvider _connectionProvider; 
        #endregion

        #region Protected Fields
        /// <summary>
        /// Awaiting this task after it has finished costs little. If table creation failed, every
        /// method that awaits it rethrows that same exception.
        /// </summary>
        protected readonly Task EnsureTableCreated; 
        #endregion

        #region Protected Properties

        /// <summary>
        /// Read from the provider on every access, so each call uses whatever connection the
        /// provider holds at that moment.
        /// </summary>
        protected SQLiteAsyncConnection Connection => this._connectionProvider.Connection;
        #endregion

        #region Constructors

        protected DataStoreBase(IConnectionProvider connectionProvider)
        {
            this._connectionProvider = connectionProvider;
            // Reads Connection inside the constructor, so the provider must already hold a
            // connection when a store is created.
            this.EnsureTableCreated = this.Connection.CreateTableAsync<T>();
        }

        #endregion

        #region Public Methods

        public virtual async Task<bool> CanSaveAsync(T entity)
        {
            await this.EnsureTableCreated;
            // True only when the subclass's ExistsAsync says the entity is absent; subclasses
            // choose the key, such as Id or Name.
            return !await this.ExistsAsync(entity);
        }

        public abstract Task<bool> ExistsAsync(T entity);

        public virtual async Task<T> LoadAsync(object someKey)
        {
            await this.EnsureTableCreated;
            // Primary-key lookup that yields null when no row matches.
            return await this.Connection.FindAsync<T>(someKey);
        }

        public async Task<List<T>> LoadAllAsync()
        {
            await this.EnsureTableCreated;
            return await this.Connection.Table<T>().ToListAsync();
        }

        public virtual async Task RemoveAsync(T entity)
        {
            await this.EnsureTableCreated;
            await this.Connection.DeleteAsync(this.CreatePersistableAdapter(entity));
        }

        public virtual async Task SaveOrUpdateAsync(T entity)
        {
            await this.EnsureTableCreated;
            // Replaces a row with the same primary key, or inserts one if there is none.
            await this.Connection.InsertOrReplaceAsync(this.CreatePersistableAdapter(entity));
        }

        public virtual async Task InsertAsync(T entity)
        {
            await this.EnsureTableCreated;
            await this.Connection.InsertAsync(this.CreatePersistableAdapter(entity));
        }
        public virtual async Task UpdateAsync(T entity)
        {
            await this.EnsureTableCreated;
            await this.Connection.UpdateAsync(this.CreatePersistableAdapter(entity));
        }
        public async Task RemoveAllAsync()
        {
            await this.EnsureTableCreated;

            // Dropping the table empties it. It is created again right away because
            // EnsureTableCreated has already finished and will not recreate it.
            await this.Connection.DropTableAsync<T>();
            await this.Connection.CreateTableAsync<T>();
        }

        public Task<int> CountAllAsync()
        {
            return this.Connection.Table<T>().CountAsync();
        }
        #endregion

        #region Protected Methods
        protected virtual T CreatePersistableAdapter(T entity)
        {
            return entity;
        }
        #endregion
    }
}
