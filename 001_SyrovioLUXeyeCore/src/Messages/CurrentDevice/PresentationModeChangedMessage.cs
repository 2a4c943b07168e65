/*
 * Immutable message carrying whether presentation mode is now on or off.
 */
namespace Syrovio.LUXeye.Core.Messages.CurrentDevice
{
    public class PresentationModeChangedMessage
    {
        public PresentationModeChangedMessage(bool isPresentationModeActive)
        {
            IsPresentationModeActive = isPresentationModeActive;
        }

        public bool IsPresentationModeActive { get; }
    }
}
