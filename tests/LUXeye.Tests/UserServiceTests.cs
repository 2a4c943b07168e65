/*
 * Saves a user through one UserService, then reads it back through a second UserService built on a
 * new FileSettings over the same file. The values can only come back by way of the file.
 */
using System;
using System.IO;
using Plugin.Settings;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Services;
using Xunit;

namespace LUXeye.Tests
{
    public class UserServiceTests
    {
        // User details job: the name and company entered are still there when the app starts again.
        [Fact]
        public void SavedUserSurvivesARestart()
        {
            // The GUID in the name keeps repeated or parallel runs from sharing a file.
            var file = Path.Combine(Path.GetTempPath(), $"luxeye-settings-{Guid.NewGuid()}.json");
            try
            {
                new UserService(new FileSettings(file)).SaveUser(new User { Name = "Ada", Company = "Works" });

                var user = new UserService(new FileSettings(file)).GetUser();

                Assert.Equal("Ada", user.Name);
                Assert.Equal("Works", user.Company);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
