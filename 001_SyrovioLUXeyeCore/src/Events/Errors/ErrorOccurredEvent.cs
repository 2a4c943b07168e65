using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events.Errors
{
    /// <summary>
    /// Raised by the error service when a device error appears.
    /// </summary>
    public class ErrorOccurredEvent : PubSubEvent<ErrorIndex>
    {
    }
}
