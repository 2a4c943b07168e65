/*
 * Checks that StartupState takes a view intent for a file, chooses an import type from the file's
 * extension, and reports HasData for every type except None.
 */
using System;
using System.IO;
using Android.Content;
using Android.StandIn;
using Syrovio.LUXeye.Core.Droid.Services;
using Xunit;

namespace LUXeye.Tests
{
    public class StartupStateTests
    {
        // A file handed to the app at launch is imported by what its extension says it is.
        [Theory]
        [InlineData(".luxeyeconfig", StartupDataType.ImportProfile)]
        [InlineData(".luxeyecontroller", StartupDataType.ImportController)]
        [InlineData(".bin", StartupDataType.ImportFirmware)]
        [InlineData(".luxeyedb", StartupDataType.ImportDataBase)]
        [InlineData(".txt", StartupDataType.None)]
        public void ViewIntentGivesTheImportTypeOfItsFile(string extension, StartupDataType expected)
        {
            // A new directory for each case, so no case sees another case's file.
            var home = Path.Combine(Path.GetTempPath(), "luxeye-tests", Guid.NewGuid().ToString());
            AndroidHost.Start("test.luxeye", "LUXeye", "1.0", home);
            var file = Path.Combine(home, "handed-over" + extension);
            File.WriteAllText(file, "content");

            // The intent carries a file URI pointing at the file just written.
            StartupState.SetIntent(new Intent(Intent.ActionView, Android.Net.Uri.FromFile(new Java.IO.File(file))));

            Assert.Equal(expected, StartupState.DataType);
            Assert.Equal(expected != StartupDataType.None, StartupState.HasData);
            // Disposes the stream only when one was opened, and Clear resets the static state
            // before the next case runs.
            StartupState.DataStream?.Dispose();
            StartupState.Clear();
        }
    }
}
