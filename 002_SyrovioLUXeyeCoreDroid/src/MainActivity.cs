/*
 * Hosts the Xamarin.Forms app inside MvvmCross and drives startup: OnCreate initialises Forms and
 * dialogs, loads the app through the Forms page presenter, and registers this activity with Mvx.
 * It then asks the user to turn on Bluetooth and location settings and to grant location
 * permission. The answers come back through OnActivityResult and OnRequestPermissionsResult,
 * matched by RequestCode, and show as snackbars or traces. Launch and new intents are passed to
 * StartupState and handled on each resume, which gets storage permission and then hands the data
 * stream to the import service. The Google API client is built in OnCreate, connected in OnStart
 * and disconnected in OnStop.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Core.Views;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using MvvmCross.Forms.Presenter.Core;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Java.Lang;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Syrovio.LUXeye.Core.Contracts;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Stream = System.IO.Stream;

using Syrovio.LUXeye.Core.Droid.Services;
using Syrovio.LUXeye.Core.Resources;

namespace Syrovio.LUXeye.Core.Droid
{
    /// <summary>
    /// Because of SingleTask launch mode, a later launch reaches this running instance through
    /// OnNewIntent. Because of the listed config changes, rotating or resizing the screen does not
    /// recreate the activity.
    /// </summary>
    [Activity(
        Icon = "@drawable/icon",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class MainActivity : FormsAppCompatActivity, IMvxAndroidView, IMvxLayoutInflaterHolder, IMvxStartActivityForResult, IMvxAndroidCurrentTopActivity
    {
        const string LocationSettingsTag = "LUXeye-Location-Settings";
        /// <summary>
        /// Created in OnCreate, then connected and disconnected with the OnStart/OnStop lifecycle
        /// pair.
        /// </summary>
        GoogleApiClient _googleApiClient;

        /// <summary>
        /// Tells the callbacks apart. EnableBluetooth and CheckLocationSetting come back in
        /// OnActivityResult; AccessCoarseLocationPermission comes back in
        /// OnRequestPermissionsResult.
        /// </summary>
        enum RequestCode
        {
            AccessCoarseLocationPermission = 0x0,
            EnableBluetooth = 0x1,
            CheckLocationSetting = 0x2
        }

        protected override void OnCreate(Bundle bundle)
        {
            ToolbarResource = Resource.Layout.Toolbar;
            TabLayoutResource = Resource.Layout.TabLayout;

            base.OnCreate(bundle);

            Forms.Init(this, bundle);

            // Copies a non-blank Forms StyleId onto the native view's ContentDescription, so the
            // native view can be found by that id.
            Forms.ViewInitialized += (sender, e) =>
            {
                var id = e.View.StyleId;
                if (!string.IsNullOrWhiteSpace(id))
                {
                    e.NativeView.ContentDescription = id;
                }
            };

            // The delegate reads Forms.Context each time a dialog is needed, so dialogs attach to
            // the current context.
            UserDialogs.Init(() => (Activity)Forms.Context);

            var mvxFormsPagePresenter = GetService<IMvxViewPresenter>() as MvxFormsPagePresenter;

            // If the registered presenter is not an MvxFormsPagePresenter, every later step is
            // skipped: loading the app, singleton registration, the API client and the prompts.
            if (mvxFormsPagePresenter == null) return;

            var app = new SyrovioFormsApp();
            // The presenter gets the app before LoadApplication and before the MvvmCross app
            // start, which presents pages through it.
            mvxFormsPagePresenter.MvxFormsApp = app;
            LoadApplication(app);
            GetService<IMvxAppStart>().Start();

            // Lets this activity be resolved both as its own type and as the current top activity.
            Mvx.RegisterSingleton(this);
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(this);


            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            _googleApiClient = BuildGoogleApiClient();

            PromptBleStart();

            ShowPermissionRationale();

            // Stores the launch intent; OnResume reads it through HandleStartupIntents.
            StartupState.SetIntent(Intent);
        }

        GoogleApiClient BuildGoogleApiClient()
        {
            return new GoogleApiClient.Builder(this)
                .AddApi(LocationServices.API)
                .Build();
        }

        /// <summary>
        /// Asks for updates every 10000 ms and at most every 5000 ms, with balanced power. Here it
        /// only describes the requirement for the settings check.
        /// </summary>
        static LocationRequest CreateLocationRequest()
        {
            return new LocationRequest()
                .SetInterval(10000)
                .SetFastestInterval(5000)
                .SetPriority(LocationRequest.PriorityBalancedPowerAccuracy);
        }

        /// <summary>
        /// SetAlwaysShow makes the settings dialog mandatory in appearance. SetNeedBle asks for BLE
        /// scanning to be part of the required settings.
        /// </summary>
        static LocationSettingsRequest BuildLocationSettingsRequest(LocationRequest locationRequest)
        {
            return new LocationSettingsRequest.Builder()
                .AddLocationRequest(locationRequest)
                .SetAlwaysShow(true)
                .SetNeedBle(true)
                .Build();
        }

        public void PromptBleStart()
        {
            if (DroidSetup.IsEmulator())
                return; //this cannot be tested in emulator and cause exceptions in some OS versions

            // Bluetooth is requested first, then the location check starts without waiting for the
            // Bluetooth answer.
            TryEnableBle();
            TryEnableLocation();
        }

        void TryEnableBle()
        {
            var manager = (BluetoothManager)GetSystemService(BluetoothService);

            var adapter = manager.Adapter;

            // A null adapter means the device has no Bluetooth, and an enabled adapter needs
            // nothing, so neither case shows the enable dialog.
            if (adapter == null || adapter.IsEnabled)
                return;

            var intent = new Intent(BluetoothAdapter.ActionRequestEnable);
            StartActivityForResult(intent, (int)RequestCode.EnableBluetooth);
        }

        /// <summary>
        /// async void makes this fire-and-forget: PromptBleStart returns before the settings result
        /// arrives.
        /// </summary>
        async void TryEnableLocation()
        {
            await CheckLocationSettingsAsync();
        }

        async Task CheckLocationSettingsAsync()
        {
            var locationRequest = CreateLocationRequest();
            var builder = BuildLocationSettingsRequest(locationRequest);

            var locationSettingsResult = await LocationServices.SettingsApi.CheckLocationSettingsAsync(_googleApiClient, builder);

            HandleResult(locationSettingsResult);
        }

        /// <summary>
        /// Success and SettingsChangeUnavailable are only traced. ResolutionRequired opens the
        /// system dialog, whose outcome arrives in OnActivityResult under CheckLocationSetting. Any
        /// other status code is ignored.
        /// </summary>
        void HandleResult(LocationSettingsResult locationSettingsResult)
        {
            var status = locationSettingsResult.Status;

            switch (status.StatusCode)
            {
                case LocationSettingsStatusCodes.Success:

                    Mvx.TaggedTrace(LocationSettingsTag, "All location settings are satisfied.");

                    break;

                case LocationSettingsStatusCodes.ResolutionRequired:

                    Mvx.TaggedTrace(LocationSettingsTag, "Location settings are not satisfied. Show the user a dialog to upgrade location settings.");

                    try
                    {
                        status.StartResolutionForResult(this, (int)RequestCode.CheckLocationSetting);
                    }
                    catch (IntentSender.SendIntentException)
                    {
                        Mvx.TaggedTrace(LocationSettingsTag, "PendingIntent unable to execute request.");
                    }

                    break;

                case LocationSettingsStatusCodes.SettingsChangeUnavailable:

                    Mvx.TaggedTrace(LocationSettingsTag, "Location settings are inadequate, and cannot be fixed here. Dialog not created.");

                    break;
            }
        }

        /// <summary>
        /// Runtime permission requests exist from API 23 (Android 6.0, M); earlier versions grant
        /// them at install time.
        /// </summary>
        bool IsRunningOnAndroid6OrLater => Build.VERSION.SdkInt >= BuildVersionCodes.M;

        bool CheckPermissionGranted(string permissionId)
        {
            return ContextCompat.CheckSelfPermission(this, permissionId) == Android.Content.PM.Permission.Granted;
        }

        /// <summary>
        /// If enabled, shows permission rationale
        /// </summary>
        public void ShowPermissionRationale()
        {
            // Nothing is asked if the OS is older than 6.0 or if either coarse or fine location is
            // already granted.
            if (!IsRunningOnAndroid6OrLater ||
                CheckPermissionGranted(Android.Manifest.Permission.AccessCoarseLocation) ||
                CheckPermissionGranted(Android.Manifest.Permission.AccessFineLocation))
                return;

            // True after an earlier denial without "don't ask again". In that case an indefinite
            // snackbar explains the reason, and its OK action makes the request; otherwise the
            // request is made at once.
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.AccessCoarseLocation))
            {
                var snackBar = Snackbar.Make(FindViewById(Android.Resource.Id.Content), AppResources.AndroidPermissionLocationRationale,
                    Snackbar.LengthIndefinite);

                snackBar.SetAction(AppResources.Ok, (view) =>
                {
                    RequestPermissions();
                });

                snackBar.Show();
            }
            else
            {
                RequestPermissions();
            }
        }

        private void RequestPermissions()
        {
            // Both permissions share one request code, so a single result callback reports them
            // together.
            var permissions = new[]
            {
                        Android.Manifest.Permission.AccessCoarseLocation,
                        Android.Manifest.Permission.ReadExternalStorage
            };

            ActivityCompat.RequestPermissions(this, permissions, (int)RequestCode.AccessCoarseLocationPermission);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == (int)RequestCode.AccessCoarseLocationPermission)
            {
                var activityView = FindViewById(Android.Resource.Id.Content);

                // Only the first entry, coarse location, picks the message. With grants [Granted,
                // Denied] the user sees "available". An empty array, which happens when the
                // request is interrupted, shows "denied".
                var message = grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted
                    ? AppResources.AndroidPermissionLocationAvailable
                    : AppResources.AndroidPermissionLocationDenied;

                var snackBar = Snackbar.Make(activityView, message, Snackbar.LengthShort);

                snackBar.Show();
            }

            // Forwarding to Plugin.Permissions lets its awaited RequestPermissionsAsync calls,
            // such as the one in HandleStartupIntents, complete.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Request codes not listed here are handled only by the base call.
            switch ((RequestCode)requestCode)
            {
                case RequestCode.EnableBluetooth:

                    var activityView = FindViewById(Android.Resource.Id.Content);
                    string message = null;

                    switch (resultCode)
                    {
                        case Android.App.Result.Ok:
                            message = AppResources.AndroidBluetoothEnabled;
                            break;

                        case Android.App.Result.Canceled:
                            message = AppResources.AndroidBluetoothDisabled;
                            break;
                    }

                    // Result codes other than Ok and Canceled leave message null, so no snackbar
                    // is shown.
                    if (message == null)
                        break;

                    var snackBar = Snackbar.Make(activityView, message, Snackbar.LengthShort);
                    snackBar.Show();

                    break;

                // The user's choice in the location settings dialog is only traced; nothing is
                // retried.
                case RequestCode.CheckLocationSetting:

                    switch (resultCode)
                    {
                        case Android.App.Result.Ok:
                            Mvx.TaggedTrace(LocationSettingsTag, "User agreed to make required location settings changes.");
                            break;
                        case Android.App.Result.Canceled:
                            Mvx.TaggedTrace(LocationSettingsTag, "User chose not to make required location settings changes.");
                            break;
                    }

                    break;
            }
        }

        public object DataContext { get; set; }

        public IMvxViewModel ViewModel { get; set; }

        /// <summary>
        /// Lets MvvmCross start activities for result through this activity.
        /// </summary>
        public void MvxInternalStartActivityForResult(Intent intent, int requestCode)
        {
            StartActivityForResult(intent, requestCode);
        }

        public IMvxBindingContext BindingContext { get; set; }
        /// <summary>
        /// Hides the inherited Activity member and returns this instance, as IMvxAndroidView needs.
        /// </summary>
        public new Activity Activity => this;

        protected override void OnStart()
        {
            base.OnStart();

            _googleApiClient.Connect();
        }

        protected override void OnStop()
        {
            _googleApiClient.Disconnect();

            base.OnStop();
        }

        protected override void OnPause()
        {
            // Pause and resume toggle the shared app state, so other code can tell whether the UI
            // is in the foreground.
            Syrovio.AppState = AppState.InBackground;
            base.OnPause();
        }

        protected override void OnResume()
        {
            Syrovio.AppState = AppState.InForeground;
            base.OnResume();

            // Runs on every resume; StartupState.HasData keeps it from doing anything when no
            // intent is pending.
            HandleStartupIntents();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // With SingleTask, the new intent replaces the stored one, and Android calls OnResume
            // afterwards, which processes it.
            StartupState.SetIntent(intent);
        }

        /// <summary>
        /// Gets storage permission first, then sends the pending stream to the import service
        /// according to its type. Failure at any step of the permission check shows a snackbar,
        /// clears the pending data and stops, so a denied import is not retried on the next resume.
        /// </summary>
        async void HandleStartupIntents()
        {
            if (!StartupState.HasData)
                return;

            IImportService importService;

            try
            {
                var storagePermission = Permission.Storage;

                var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(storagePermission);
                if (permissionStatus != PermissionStatus.Granted)
                {
                    var r = await CrossPermissions.Current.RequestPermissionsAsync(storagePermission);
                    // A missing entry or any status other than Granted throws, which jumps to the
                    // catch block.
                    if (!r.TryGetValue(storagePermission, out var status) || status != PermissionStatus.Granted)
                        throw new System.Exception("Permission denied.");
                }
            }
            catch
            {
                var snackBar = Snackbar.Make(FindViewById(Android.Resource.Id.Content), AppResources.StoragePermissionDenied, Snackbar.LengthShort);
                snackBar.Show();
                StartupState.Clear();
                return;
            }

            importService = GetService<IImportService>();
            switch (StartupState.DataType)
            {
                case StartupDataType.ImportProfile:
                    importService.ImportProfile(StartupState.DataStream);
                    break;
                case StartupDataType.ImportController:
                    importService.ImportController(StartupState.DataStream);
                    break;
                // Firmware and database data are accepted but not imported; they are still cleared
                // below.
                case StartupDataType.ImportFirmware:
                    break;
                case StartupDataType.ImportDataBase:
                    break;
                case StartupDataType.None:
                default:
                    Mvx.Error("Unknown intent. Must be defined in StartupDataType");
                    break;
            }
            // Clearing after the dispatch makes each stored intent handled once, even across later
            // resumes.
            StartupState.Clear();
        }

        /// <summary>
        /// Thin wrapper that resolves a registered service from the Mvx container.
        /// </summary>
        static TService GetService<TService>() where TService : class
        {
            return Mvx.Resolve<TService>();
        }
    }
}
