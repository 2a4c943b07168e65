/*
 * Immutable message naming the newly active controller and the previous one. The constructor takes
 * the new controller first and the previous controller second.
 */
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Messages.CurrentDevice
{
    public class ActiveDeviceChangedMessage
    {
        public ActiveDeviceChangedMessage(ILuxEyeController activeController, ILuxEyeController previouslyActiveController)
        {
            PreviouslyActiveController = previouslyActiveController;
            ActiveController = activeController;
        }

        public ILuxEyeController ActiveController { get; }

        public ILuxEyeController PreviouslyActiveController { get; }
    }
}
