/*
 * Immutable message reporting a controller's new light level. The level is a single byte, so it
 * ranges from 0 to 255.
 */
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Messages.CurrentDevice
{
    public class DeviceLightLevelChangedMessage
    {
        public DeviceLightLevelChangedMessage(ILuxEyeController controller, byte lightLevel)
        {
            Controller = controller;
            LightLevel = lightLevel;
        }

        public ILuxEyeController Controller { get; }
        public byte LightLevel { get; }
    }
}
