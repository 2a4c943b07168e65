/*
 * Explicit values: -1 unknown, 0 not in test mode, 1 test mode from the app, 2 test mode from the
 * Poti.
 */
using Syrovio.LUXeye.Core.Utils;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Models.Device
{
    public enum PirTestModeState
    {
        UnknownState = -1,
        NotInTestMode = 0,
        TestModeFromApp = 1,
        TestModeFromPoti = 2,
    }
}
