/*
 * Read-only app identity: its AppType, version string and application name.
 */
using System;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IAppInfo
    {
        AppType AppType { get; }

        string Version { get; }

        string ApplicationName { get; }
    }
}
