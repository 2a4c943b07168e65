/*
 * Makes sure the local SQLite database carries the __EFMigrationsHistory table. A database file
 * that exists without that table is treated as obsolete: the connection is closed, the file
 * deleted, the connection reopened and an empty history table created. A missing file also gets
 * the table. An existing file that already has it is left untouched.
 */
using Syrovio.LUXeye.Core.Contracts;
using MvvmCross.Plugins.File;
using System;
using System.Threading.Tasks;
using SQLite;

namespace Syrovio.LUXeye.Core {
    public class DatabaseMigrator {
        private const string MigrationsHistoryTableName = @"__EFMigrationsHistory";
        private readonly IConnectionProvider _connectionProvider;
        private readonly IMvxFileStore _fileStore;

        public DatabaseMigrator(IConnectionProvider connectionProvider, IMvxFileStore fileStore) {
            if (connectionProvider == null) {
                throw new ArgumentNullException(nameof(connectionProvider));
            }

            if (fileStore == null) { throw new ArgumentNullException(nameof(fileStore)); }

            _connectionProvider = connectionProvider;
            _fileStore = fileStore;
        }

        public async Task DropObsoleteDatabaseIfNecessaryAsync() {
            var doesDbFileExist = _fileStore.Exists(_connectionProvider.DbPath);
            var isDbOutdated = doesDbFileExist && !await DoesMigrationsHistoryTableExistAsync(_connectionProvider.Connection).ConfigureAwait(false);

            if (isDbOutdated) {
                // Closing first releases the file so the delete can succeed; the Connection
                // property is read again below so the reopened connection is the one used.
                _connectionProvider.CloseConnection();

                _fileStore.DeleteFile(_connectionProvider.DbPath);

                _connectionProvider.InitConnection();
            }

            if (!doesDbFileExist || isDbOutdated) {
                await CreateMigrationsHistoryTableAsync(_connectionProvider.Connection).ConfigureAwait(false);
            }
        }

        private static async Task<bool> DoesMigrationsHistoryTableExistAsync(SQLiteAsyncConnection connection) {
            // Counts sqlite_master rows of type table with this name, compared case-insensitively;
            // any count other than zero converts to true.
            var result = await connection.ExecuteScalarAsync<int>(
                $@"SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='{MigrationsHistoryTableName}' COLLATE NOCASE;").ConfigureAwait(false);

            return Convert.ToBoolean(result);
        }

        private static Task CreateMigrationsHistoryTableAsync(SQLiteAsyncConnection connection) {
            // IF NOT EXISTS makes a repeated call harmless.
            return connection.ExecuteAsync($@"CREATE TABLE IF NOT EXISTS '{MigrationsHistoryTableName}' ('MigrationId' TEXT NOT NULL CONSTRAINT 'PK_{MigrationsHistoryTableName}' PRIMARY KEY, 'ProductVersion' TEXT NOT NULL);");
        }
    }
}
