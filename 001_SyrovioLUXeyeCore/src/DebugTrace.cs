/*
 * Implements the MvvmCross trace interface with bodies that write nothing, so every message passed
 * to an instance used as the tracer is discarded.
 */
using System;
using MvvmCross.Platform.Platform;

namespace Syrovio.LUXeye.Core {
    public class DebugTrace : IMvxTrace {
        public void Trace(MvxTraceLevel level, string tag, Func<string> message) {
        }

        public void Trace(MvxTraceLevel level, string tag, string message) {
        }

        public void Trace(MvxTraceLevel level, string tag, string message, params object[] args) {
            try {
            } catch (FormatException) {
                Trace(MvxTraceLevel.Error, tag, "Exception during trace of {0} {1}", level, message);
            }
        }
    }
}
