/*
 * Holds the async SQLite connection and its database path, with calls to initialize and close it.
 */
using SQLite;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IConnectionProvider
    {
        SQLiteAsyncConnection Connection { get; }

        string DbPath { get; }

        void CloseConnection();

        void InitConnection();
    }
}
