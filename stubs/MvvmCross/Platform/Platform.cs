// Stand-in for MvvmCross 5 (MvvmCross.Platform.Platform): the trace contract and its levels.
// The platform setup registers its IMvxTrace (the app's DebugTrace) in the IoC container;
// Mvx.Trace/Warning/Error/TaggedTrace write to it.
using System;

namespace MvvmCross.Platform.Platform
{
    public enum MvxTraceLevel
    {
        Diagnostic,
        Warning,
        Error
    }

    public interface IMvxTrace
    {
        void Trace(MvxTraceLevel level, string tag, Func<string> message);

        void Trace(MvxTraceLevel level, string tag, string message);

        void Trace(MvxTraceLevel level, string tag, string message, params object[] args);
    }
}
