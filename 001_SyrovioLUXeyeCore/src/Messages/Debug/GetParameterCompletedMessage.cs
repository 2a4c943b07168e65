/*
 * Immutable debug message reporting a parameter read that completed, together with the elapsed
 * time the sender supplied.
 */
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;

namespace Syrovio.LUXeye.Core.Messages.Debug
{
    public class GetParameterCompletedMessage
    {
        public PcsParameter PcsParameter { get; }
        public long ElapsedTime { get; }

        public GetParameterCompletedMessage(PcsParameter pcsParameter, long elapsedTime)
        {
            PcsParameter = pcsParameter;
            ElapsedTime = elapsedTime;
        }
    }
}
