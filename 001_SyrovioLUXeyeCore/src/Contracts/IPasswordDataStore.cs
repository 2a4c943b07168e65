using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Contracts;
using System;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Plugin.BLE.Abstractions.Contracts;
using SQLite;

namespace Syrovio.LUXeye.Core.Contracts
{
    /// <summary>
    /// Stores admin and user passwords per device id.
    /// </summary>
    public interface IPasswordDataStore
    {
        /// <summary>
        /// Load the admin password.
        /// </summary>
        /// <returns>If no value can be found an empty string is returned.</returns>
        Task<string> GetAdminPasswordAsync(Guid deviceId);

        /// <summary>
        /// Load the user password.
        /// </summary>
        /// <returns>If no value can be found an empty string is returned.</returns>
        Task<string> GetUserPasswordAsync(Guid deviceId);

        Task SaveAdminPasswordAsync(Guid deviceId, string password);

        Task SaveUserPasswordAsync(Guid deviceId, string password);
    }
}
