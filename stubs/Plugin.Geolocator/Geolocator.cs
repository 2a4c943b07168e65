// Stand-in for Plugin.Geolocator (Plugin.Geolocator, Plugin.Geolocator.Abstractions): this machine
// has no position source, so geolocation is neither available nor enabled.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(int timeoutMilliseconds, CancellationToken? token, bool includeHeading);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        private static readonly Lazy<IGeolocator> _current = new Lazy<IGeolocator>(() => new NoGeolocator());

        public static IGeolocator Current => _current.Value;
    }

    internal class NoGeolocator : IGeolocator
    {
        public bool IsGeolocationAvailable => false;
        public bool IsGeolocationEnabled => false;

        /// <summary>
        /// The timeout and heading arguments are ignored here. A cancelled token throws at once,
        /// and otherwise the task fails at once, where the plugin waits up to the timeout for a
        /// position.
        /// </summary>
        public Task<Position> GetPositionAsync(int timeoutMilliseconds, CancellationToken? token, bool includeHeading)
        {
            token?.ThrowIfCancellationRequested();
            return Task.FromException<Position>(new InvalidOperationException("No position source on this machine."));
        }
    }
}
