/*
 * Four light values; Off is zero and therefore the default.
 */
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Contracts
{
    public enum LightState
    {
        Off,
        On,
        Toggle,
        ActivateLightRegulation
    }
}
