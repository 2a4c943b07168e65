/*
 * Immutable debug message recording a completed queue command and its elapsed time, stored as a
 * long exactly as passed.
 */
using static Syrovio.LUXeye.Core.Services.CommandQueue;

namespace Syrovio.LUXeye.Core.Messages.Debug
{
    public class CommandCompletedMessage
    {
        public IBleCommand Command { get; }
        public long ElapsedTime { get; }

        public CommandCompletedMessage(IBleCommand command, long elapsedTime)
        {
            ElapsedTime = elapsedTime;
            Command = command;
        }
    }
}
