// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: gives Xamarin.Forms its platform
// services on the stand-in host (main thread = the main loop, timers, named sizes, device info,
// system resources), and raises ViewInitialized when a renderer makes its native view.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Xamarin.Forms.Internals;
using Context = Android.Content.Context;

namespace Xamarin.Forms
{
    public static class Forms
    {
        [Obsolete("Context is obsolete; use a local context instead.")]
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static event EventHandler<ViewInitializedEventArgs> ViewInitialized;

        public static void Init(Context activity, Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            if (IsInitialized)
                return;
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone and the flags list always empty in this stub, while
            // Xamarin.Forms on a device picks Tablet or Phone from the screen's smallest width.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new List<string>());
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            IsInitialized = true;
        }

        internal static void SendViewInitialized(VisualElement element, Android.Views.View nativeView)
        {
            ViewInitialized?.Invoke(element, new ViewInitializedEventArgs { View = element, NativeView = nativeView });
        }

        sealed class AndroidDeviceInfo : DeviceInfo
        {
            // A 1080 x 1920 phone screen at 420 dpi (2.625 pixels per density-independent unit).
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

            public override double ScalingFactor => 2.625;
        }

        /// <summary>
        /// Android's system styles are looked up by key; the stand-in has none, so dynamic
        /// resources naming them stay unset.
        /// </summary>
        sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        sealed class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !MainLoop.IsMainThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// This stub always gives Light, while Xamarin.Forms on a device reads the night mode
            /// from the current configuration.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

            public Ticker CreateTicker() => new MainLoopTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                    var text = new StringBuilder(hash.Length * 2);
                    foreach (var b in hash)
                        text.Append(b.ToString("x2"));
                    return text.ToString();
                }
            }

            /// <summary>
            /// Android's text sizes, in scaled pixels.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                // Every request fails in this stub, while Xamarin.Forms on a device fetches the
                // Uri over HTTP.
                return Task.FromException<Stream>(new IOException("No network on the stand-in host: " + uri));
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                throw new NotSupportedException("The stand-in host has no isolated storage.");
            }

            /// <summary>
            /// Opens the Uri in another app, as Android does with a view intent.
            /// </summary>
            public void OpenUriAction(Uri uri)
            {
                AndroidHost.CurrentActivity.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())));
            }

            /// <summary>
            /// The callback runs on the main loop after each interval for as long as it returns
            /// true.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                MainLoop.PostDelayed(interval, () =>
                {
                    if (callback())
                        StartTimer(interval, callback);
                });
            }

            public void QuitApplication()
            {
                AndroidHost.CurrentActivity?.Finish();
            }

            /// <summary>
            /// Nothing is drawn, so native views take no room.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                return new SizeRequest(Size.Zero);
            }
        }

        /// <summary>
        /// Animation frames every 16 ms on the main loop while animations run.
        /// </summary>
        sealed class MainLoopTicker : Ticker
        {
            int _run;

            protected override void EnableTimer()
            {
                Schedule(++_run);
            }

            protected override void DisableTimer()
            {
                _run++;
            }

            void Schedule(int run)
            {
                MainLoop.PostDelayed(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (run != _run)
                        return;
                    SendSignals();
                    Schedule(run);
                });
            }
        }
    }

    public class ViewInitializedEventArgs : EventArgs
    {
        public VisualElement View { get; internal set; }

        public Android.Views.View NativeView { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target)
        {
            Handler = handler;
            Target = target;
        }

        public Type Handler { get; }

        public Type Target { get; }
    }
}
