/*
 * Android location service that adds reverse geocoding to the shared base class. It asks the
 * platform Geocoder for one address near the given coordinates and writes that address's lines
 * into the location's StreetAddress. The current top activity supplies the Context for the
 * Geocoder.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Locations;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Services;
using Plugin.Geolocator.Abstractions;

namespace Syrovio.LUXeye.Core.Droid.Services
{
    public class LocationService : LocationServiceBase
    {
        private readonly IMvxAndroidCurrentTopActivity _currentActivity;

        public LocationService(IGeolocator geolocator, IMvxAndroidCurrentTopActivity currentActivity) : base(geolocator)
        {
            _currentActivity = currentActivity;
        }

        public override async Task<bool> UpdateStreetAddressAsync(Location location)
        {
            // At most one result is requested, and the list is empty when nothing matches, which
            // leads to returning false.
            var adressList = await new Geocoder(_currentActivity.Activity).GetFromLocationAsync(location.Latitude, location.Longitude, 1);

            if (adressList.Any())
            {
                StringBuilder adressStringBuilder = new StringBuilder();
                var adress = adressList.FirstOrDefault();
                Mvx.Trace(adress.ToString());
                // Address lines run from 0 through MaxAddressLineIndex inclusive, each followed by
                // a newline. A maximum index of 1 gives two lines.
                for(int i = 0; i <= adress.MaxAddressLineIndex; i++)
                {
                    adressStringBuilder.AppendLine(adress.GetAddressLine(i));
                }
                location.StreetAddress = adressStringBuilder.ToString();
                return true;
            }

            return false;
        }
    }
}
