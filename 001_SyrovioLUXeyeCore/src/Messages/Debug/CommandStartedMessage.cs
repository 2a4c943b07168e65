/*
 * Immutable debug message marking that a queue command has started.
 */
using static Syrovio.LUXeye.Core.Services.CommandQueue;

namespace Syrovio.LUXeye.Core.Messages.Debug
{
    public class CommandStartedMessage
    {
        public IBleCommand Command { get; }

        public CommandStartedMessage(IBleCommand command)
        {
            Command = command;
        }
    }
}
