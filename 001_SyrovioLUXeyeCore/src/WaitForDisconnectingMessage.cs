/*
 * Message types for MessagingCenter: one carries a cancellation token, the other supplies the key
 * used to subscribe to disconnect notifications.
 */
using System.Threading;

namespace Syrovio.LUXeye.Core
{
    public class WaitForDisconnectingMessage
    {
        public CancellationToken Token { get; set; }

        public WaitForDisconnectingMessage(CancellationToken token)
        {
            Token = token;
        }
    }

    public class DisconnectMessage
    {
        public static string Name = "DisconnectMessage";
    }
}
