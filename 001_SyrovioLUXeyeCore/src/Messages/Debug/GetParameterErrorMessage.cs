/*
 * Immutable debug message pairing a parameter whose read failed with the exception that caused the
 * failure.
 */
using System;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;

namespace Syrovio.LUXeye.Core.Messages.Debug
{
    public class GetParameterErrorMessage
    {
        public PcsParameter PcsParameter { get; }
        public Exception Exception { get; }

        public GetParameterErrorMessage(PcsParameter pcsParameter, Exception exception)
        {
            PcsParameter = pcsParameter;
            Exception = exception;
        }
    }
}
