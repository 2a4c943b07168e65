/*
 * Stores one favorite device id, read back as a nullable Guid. It has save and clear calls plus a
 * suspend-disconnect flag.
 */
using System;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IFavoriteDeviceService
    {
        Guid? GetFavoriteDeviceId();

        bool IsDisconnectedForSuspend { get; }

        void SaveFavoriteDeviceId(Guid favoriteDeviceId);

        void ClearFavoriteDeviceId();
    }
}
