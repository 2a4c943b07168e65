/*
 * Prism pub-sub event with no payload, published when the user profile changes.
 */
using Prism.Events;

namespace Syrovio.LUXeye.Core.Events
{
    public class UserProfileChangedEvent : PubSubEvent
    { }
}
