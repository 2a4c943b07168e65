// Stand-in for Google Play services' location settings (Android.Gms.Common.Apis,
// Android.Gms.Location): the API client and the settings check; on the stand-in device the
// location settings are satisfied.
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Android.Gms.Common.Apis
{
    public sealed class Api : Java.Lang.Object
    {
        internal Api(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Status : Java.Lang.Object
    {
        internal Status(int statusCode)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }

        /// <summary>
        /// Starts the settings screen that resolves the problem; its answer comes back through
        /// OnActivityResult with the request code.
        /// </summary>
        public void StartResolutionForResult(Activity activity, int requestCode)
        {
            activity.StartActivityForResult(new Intent("com.google.android.gms.location.settings.CHECK_SETTINGS"), requestCode);
        }
    }

    public class GoogleApiClient : Java.Lang.Object
    {
        GoogleApiClient()
        {
        }

        public bool IsConnected { get; private set; }

        public void Connect()
        {
            // Connects at once; in Play services Connect is asynchronous and IsConnected becomes
            // true only after the connection succeeds.
            IsConnected = true;
        }

        public void Disconnect()
        {
            IsConnected = false;
        }

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context)
            {
            }

            public Builder AddApi(Api api)
            {
                // The API is not kept.
                return this;
            }

            public GoogleApiClient Build() => new GoogleApiClient();
        }
    }
}

namespace Android.Gms.Location
{
    using Android.Gms.Common.Apis;

    public static class LocationSettingsStatusCodes
    {
        public const int Success = 0;
        public const int ResolutionRequired = 6;
        public const int SettingsChangeUnavailable = 8502;
    }

    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityBalancedPowerAccuracy = 102;

        public long Interval { get; private set; }

        public long FastestInterval { get; private set; }

        public int Priority { get; private set; }

        public LocationRequest SetInterval(long millis)
        {
            Interval = millis;
            return this;
        }

        public LocationRequest SetFastestInterval(long millis)
        {
            FastestInterval = millis;
            return this;
        }

        public LocationRequest SetPriority(int priority)
        {
            Priority = priority;
            return this;
        }
    }

    public class LocationSettingsRequest : Java.Lang.Object
    {
        LocationSettingsRequest()
        {
        }

        public class Builder : Java.Lang.Object
        {
            /// <summary>
            /// Drops the request, as SetAlwaysShow and SetNeedBle drop theirs; Build returns an
            /// empty request.
            /// </summary>
            public Builder AddLocationRequest(LocationRequest request) => this;

            public Builder SetAlwaysShow(bool show) => this;

            public Builder SetNeedBle(bool needBle) => this;

            public LocationSettingsRequest Build() => new LocationSettingsRequest();
        }
    }

    public class LocationSettingsResult : Java.Lang.Object
    {
        internal LocationSettingsResult(Status status)
        {
            Status = status;
        }

        public Status Status { get; }
    }

    public interface ISettingsApi
    {
        Task<LocationSettingsResult> CheckLocationSettingsAsync(GoogleApiClient client, LocationSettingsRequest locationSettingsRequest);
    }

    public static class LocationServices
    {
        public static Api API { get; } = new Api("LocationServices.API");

        public static ISettingsApi SettingsApi { get; } = new SettingsClient();

        sealed class SettingsClient : ISettingsApi
        {
            public Task<LocationSettingsResult> CheckLocationSettingsAsync(GoogleApiClient client, LocationSettingsRequest locationSettingsRequest)
            {
                // Always a Success status, whatever the client or request; Play services checks
                // the device's real location settings and can answer ResolutionRequired.
                return Task.FromResult(new LocationSettingsResult(new Status(LocationSettingsStatusCodes.Success)));
            }
        }
    }
}
