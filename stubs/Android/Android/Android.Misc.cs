// Stand-in for Mono.Android's smaller namespaces: Android.Util, Android.Runtime, Android.Bluetooth,
// Android.Locations (no geocoder on this device), Android.Provider, and the framework's own
// Android.Manifest.Permission and Android.Resource ids.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// The resource ids are fixed numbers here; there is nothing to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Bluetooth
{
    public class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter { get; } = new BluetoothAdapter();
    }

    public class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        /// <summary>
        /// Reads the on/off flag that AndroidHost holds, not the state of a Bluetooth radio as on
        /// Android.
        /// </summary>
        public bool IsEnabled => StandIn.AndroidHost.IsBluetoothOn;
    }
}

namespace Android.Locations
{
    public class Address : Java.Lang.Object
    {
        readonly List<string> _lines = new List<string>();

        public int MaxAddressLineIndex => _lines.Count - 1;

        public string GetAddressLine(int index) => _lines[index];
    }

    /// <summary>
    /// The stand-in device has no geocoding service: every look-up finds no address.
    /// </summary>
    public class Geocoder : Java.Lang.Object
    {
        public Geocoder(Context context)
        {
        }

        public Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults)
        {
            return Task.FromResult<IList<Address>>(new List<Address>());
        }
    }
}

namespace Android.Provider
{
    using Uri = Android.Net.Uri;

    public static class DocumentsContract
    {
        /// <summary>
        /// A document Uri is a content Uri whose path starts with "document/".
        /// </summary>
        public static bool IsDocumentUri(Context context, Uri uri)
        {
            // The context is ignored, so any content authority counts; Android also uses the
            // context to check that the authority belongs to a documents provider.
            return uri != null && uri.Scheme == "content" && uri.Path.StartsWith("/document/");
        }

        public static string GetDocumentId(Uri uri)
        {
            var segments = uri.Path.Split('/');
            if (segments.Length < 3 || segments[1] != "document")
                throw new System.ArgumentException("Invalid URI: " + uri);
            return segments[2];
        }
    }

    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Uri ExternalContentUri => Uri.Parse("content://media/external/images/media");
            }
        }

        public static class Video
        {
            public static class Media
            {
                public static Uri ExternalContentUri => Uri.Parse("content://media/external/video/media");
            }
        }

        public static class Audio
        {
            public static class Media
            {
                public static Uri ExternalContentUri => Uri.Parse("content://media/external/audio/media");
            }
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
        }
    }

    public static class Resource
    {
        public static class Id
        {
            public const int Content = 16908290;
        }
    }
}
