/*
 * Immutable debug message recording a failed queue command with the elapsed time the sender
 * measured.
 */
using static Syrovio.LUXeye.Core.Services.CommandQueue;

namespace Syrovio.LUXeye.Core.Messages.Debug
{
    public class CommandErrorMessage
    {
        public IBleCommand Command { get; }
        public long ElapsedTime { get; }

        public CommandErrorMessage(IBleCommand command, long elapsedTime)
        {
            ElapsedTime = elapsedTime;

            Command = command;
        }
    }
}
