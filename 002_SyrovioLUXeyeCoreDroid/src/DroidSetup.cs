/*
 * Android bootstrap for the MvvmCross app. A static constructor hooks the process-wide
 * unhandled-exception and unobserved-task-exception events and logs them through Mvx.Error. Each
 * instance also starts crash reporting before the base setup runs its Initialize overrides. Those
 * overrides build the app object, the debug trace and the view presenter, and fill the IoC
 * container with platform plugins and services. InitializeIoC registers the real Bluetooth LE
 * plugin, and InitializeLastChance replaces that registration with a mock when IsEmulator matches
 * the build fingerprint.
 */
using System;
using Acr.UserDialogs;
using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Droid.Services;
using Syrovio.LUXeye.Core.Droid.ViewPresenter;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Geolocator;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin;

namespace Syrovio.LUXeye.Core.Droid
{
	public abstract class DroidSetup : MvxAndroidSetup
	{
		/// <summary>
		/// Runs once per process, before the first DroidSetup subclass is used, so the handlers are
		/// attached a single time however many setups are created.
		/// </summary>
		static DroidSetup()
		{
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
			System.Threading.Tasks.TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
		}

		/// <summary>
		/// Logs the full exception text via ToString, or the thrown object itself when it is not an
		/// Exception.
		/// </summary>
		private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			var isTerminating = e.IsTerminating;

			if (e.ExceptionObject is Exception exception)
				Mvx.Error($"UnhandledException: {exception}");
			else
				Mvx.Error($"UnhandledException: {e.ExceptionObject}");
		}

		/// <summary>
		/// Logs the AggregateException, whose ToString text includes each inner exception.
		/// </summary>
		private static void OnUnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
		{
			bool isObserved = e.Observed;

			var aggregateException = e.Exception;

			Mvx.Error($"UnobservedTaskException: {aggregateException}");
		}

		/// <summary>
		/// Handed to AppInfo the first time IAppInfo is resolved from the container.
		/// </summary>
		private readonly AppType _appType;

		protected DroidSetup(Context applicationContext, AppType appType) : base(applicationContext)
		{
			_appType = appType;
			InitializeTracking();
		}

		private void InitializeTracking()
		{
			// A crash flagged as a startup crash has its pending reports purged synchronously by
			// blocking on the returned task.
			Insights.HasPendingCrashReport += (sender, isStartupCrash) =>
			{
				if (isStartupCrash)
				{
					Insights.PurgePendingCrashReports().Wait();
				}
			};
			Insights.Initialize("YOUR_INSIGHTS_API_KEY", ApplicationContext, false);
		}

		protected override IMvxApplication CreateApp()
		{
			return new SyrovioMvxApp();
		}

		protected override IMvxTrace CreateDebugTrace()
		{
			return new DebugTrace();
		}

		protected override MvvmCross.Droid.Views.IMvxAndroidViewPresenter CreateViewPresenter()
		{
			var customPresenter = new SyrovioAndroidMvxFromsViewPresenter();
			// Registered as IMvxViewPresenter and as MasterDetailViewPresenter, so code resolving
			// either type gets this same instance.
			Mvx.RegisterSingleton<MvvmCross.Core.Views.IMvxViewPresenter>(customPresenter);
			Mvx.RegisterSingleton<Core.ViewPresenter.MasterDetailViewPresenter>(customPresenter);
			return customPresenter;
		}

		protected override void InitializeIoC()
		{
			base.InitializeIoC();

			// Lazy registrations run their factory on the first resolve only, and later resolves
			// return that same object.
			Mvx.LazyConstructAndRegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);
			Mvx.LazyConstructAndRegisterSingleton<ISettings>(() => CrossSettings.Current);
			Mvx.LazyConstructAndRegisterSingleton<Plugin.Geolocator.Abstractions.IGeolocator>(() =>
				CrossGeolocator.Current);
			Mvx.LazyConstructAndRegisterSingleton<IConnectivity>(() => CrossConnectivity.Current);
			Mvx.LazyConstructAndRegisterSingleton<IBluetoothLE>(() => Plugin.BLE.CrossBluetoothLE.Current);

			// One AndroidUtils object backs both IAndroidUtils and ISystemUtils, so both resolve
			// to the same instance.
			AndroidUtils androidUtils = new AndroidUtils();
			Mvx.RegisterSingleton<IAndroidUtils>(androidUtils);
			Mvx.RegisterSingleton<ISystemUtils>(androidUtils);

			// The factory captures ApplicationContext and the app type passed to the constructor.
			Mvx.LazyConstructAndRegisterSingleton<IAppInfo>(() => new AppInfo(ApplicationContext, _appType));
			Mvx.LazyConstructAndRegisterSingleton<ILocationService, LocationService>();
			Mvx.LazyConstructAndRegisterSingleton<ILocalNotifications, LocalNotificationsImplementation>();
			Mvx.LazyConstructAndRegisterSingleton<IShareService, ShareService>();
			Mvx.LazyConstructAndRegisterSingleton<TabGestureService, TabGestureService>();

			Mvx.LazyConstructAndRegisterSingleton<IConnectionProvider, ConnectionProvider>();
			Mvx.LazyConstructAndRegisterSingleton<ICryptographyService, CryptographyService>();
			Mvx.LazyConstructAndRegisterSingleton<ILocalizationInfo, LocalizationInfo>();
			Mvx.LazyConstructAndRegisterSingleton<ILuxeyeFileStoreAsync, LuxeyeFileStoreAsync>();
		}

		protected override void InitializeLastChance()
		{
			base.InitializeLastChance();
			if (IsEmulator())
			{
				// Re-registers IBluetoothLE, replacing the plugin registration made in
				// InitializeIoC, so an emulator gets the mock.
				Mvx.LazyConstructAndRegisterSingleton<IBluetoothLE, Demo.BluetoothLEMock>();
			}
		}

		// check whether the device the app is running on is the emulator
		public static bool IsEmulator()
		{
			// Case-sensitive substring match: any fingerprint containing "vbox" or "generic"
			// anywhere counts as an emulator.
			var buildDetails = Android.OS.Build.Fingerprint;
			var isEmulator = (buildDetails.Contains("vbox") || buildDetails.Contains("generic"));
			return isEmulator;
		}
	}
}
