/*
 * Holds import data handed to the app when it is opened through a view intent for a file.
 * SetIntent inspects the splash screen's intent, maps the file extension to a StartupDataType and
 * opens an input stream. Other code then reads HasData, DataType and DataStream and calls Clear
 * once it is done. The state is static, so it lasts for the whole process and holds one pending
 * import at a time.
 */
using Android.App;
using Android.Content;
using System.IO;

namespace Syrovio.LUXeye.Core.Droid.Services
{
    public static class StartupState
    {
        public static bool HasData { get; private set; }

        public static StartupDataType DataType { get; private set; }

        public static Stream DataStream { get; private set; }
        
        public static void SetIntent(Intent splashScreenIntent)
        {
            // Reset first so every early return leaves HasData false. DataType and DataStream keep
            // any earlier values until they are set again or cleared.
            HasData = false;
            if (splashScreenIntent == null)
            {
                return;
            }

            // expect a view action with a content or file scheme
            if (splashScreenIntent.Action != Intent.ActionView ||
                (splashScreenIntent.Scheme != "content"
                 && splashScreenIntent.Scheme != "file"))
            {
                return;
            }

            // The extension must match exactly. A URI resolving to a path ending ".luxeyedb" gives
            // ImportDataBase, while ".BIN" or a null extension gives None.
            string importFileExtension =
                UriExtensions.GetExtension(Application.Context, splashScreenIntent.Data);
            switch (importFileExtension)
            {
                case ".luxeyeconfig":
                    DataType = StartupDataType.ImportProfile;
                    break;
                case ".luxeyecontroller":
                    DataType = StartupDataType.ImportController;
                    break;
                case ".bin":
                    DataType = StartupDataType.ImportFirmware;
                    break;
                case ".luxeyedb":
                    DataType = StartupDataType.ImportDataBase;
                    break;
                default:
                    DataType = StartupDataType.None;
                    break;
            }

            if (DataType == StartupDataType.None)
            {
                return;
            }

            HasData = true;
            // Clear only drops this reference; it does not close the stream.
            DataStream =
                Application.Context.ContentResolver.OpenInputStream(splashScreenIntent.Data);
        }

        public static void Clear()
        {
            HasData = false;
            DataType = StartupDataType.None;
            DataStream = null;
        }
    }
}
