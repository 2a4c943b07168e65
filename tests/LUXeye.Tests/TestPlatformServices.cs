/*
 * Installs a single object as both the Xamarin.Forms platform services and the registered
 * system-resources provider, so Forms code can run inside a unit test. Work queued for the main
 * thread runs inline, and sizes and colors get fixed answers. Features that need a real device
 * throw NotSupportedException.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LUXeye.Tests
{
    /// <summary>
    /// Test-only Xamarin.Forms platform services: one thread, Android as the platform, no system
    /// resources. (The Android stand-in's Forms.Init gives the app its own.)
    /// </summary>
    internal class TestPlatformServices : IPlatformServices, ISystemResourcesProvider
    {
        public static void Install()
        {
            var services = new TestPlatformServices();
            // Both registrations share this one instance, and calling Install again replaces it.
            Device.PlatformServices = services;
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(services);
        }

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        public bool IsInvokeRequired => false;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        /// <summary>
        /// Runs the action before returning, so a test can assert on its effects right after the
        /// call.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public Ticker CreateTicker() => throw new NotSupportedException();

        public string GetHash(string input) => throw new NotSupportedException();

        public string GetMD5Hash(string input) => throw new NotSupportedException();

        /// <summary>
        /// Gives the same value for every named size and element type; for example, Large and Micro
        /// both give 14.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => throw new NotSupportedException();

        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();

        public void QuitApplication() => throw new NotSupportedException();

        /// <summary>
        /// An empty SizeRequest, so every view measures as zero by zero.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
    }
}
