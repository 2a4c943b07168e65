// Stand-in for Splat (Splat.Drawing): the platform-neutral bitmap the slider wheel skin holds; the
// Android side turns it into a drawable.
using System;

namespace Splat
{
    public interface IBitmap : IDisposable
    {
        float Width { get; }
        float Height { get; }
    }
}
