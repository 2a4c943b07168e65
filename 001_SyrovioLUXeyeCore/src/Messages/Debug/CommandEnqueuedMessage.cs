/*
 * Immutable debug message pairing an enqueued command with the queue item count the sender
 * reports.
 */
using static Syrovio.LUXeye.Core.Services.CommandQueue;

namespace Syrovio.LUXeye.Core.Messages.Debug
{
    public class CommandEnqueuedMessage
    {
        public IBleCommand Command { get; }
        public int QueueCount { get; }

        public CommandEnqueuedMessage(IBleCommand command, int queueCount)
        {
            QueueCount = queueCount;

            Command = command;
        }
    }
}
