using System.IO;
using MvvmCross.Platform.Droid;
using Syrovio.LUXeye.Core.Contracts;
using SQLite;

namespace Syrovio.LUXeye.Core.Droid.Services
{
    /// <summary>
    /// The one SQLite connection to the app's database file in its files folder. Close and
    /// re-open it around replacing the file (database import, dropping an obsolete database).
    /// </summary>
    public class ConnectionProvider : IConnectionProvider
    {
        private const string DatabaseFileName = "luxeye.db";

        public ConnectionProvider(IMvxAndroidGlobals androidGlobals)
        {
            DbPath = Path.Combine(androidGlobals.ApplicationContext.FilesDir.Path, DatabaseFileName);
            InitConnection();
        }

        public SQLiteAsyncConnection Connection { get; private set; }

        public string DbPath { get; }

        public void InitConnection()
        {
            Connection = new SQLiteAsyncConnection(DbPath);
        }

        /// <summary>
        /// Closes the file, so it can be replaced; Connection is unusable until InitConnection.
        /// </summary>
        public void CloseConnection()
        {
            Connection?.CloseAsync().Wait();
            Connection = null;
        }
    }
}
