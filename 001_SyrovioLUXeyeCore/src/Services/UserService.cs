/*
 * Stores the user's name and company in app settings and recognises two fixed identities by
 * comparing the stored values with constants.
 */
using System;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.App;
using Plugin.Settings.Abstractions;

namespace Syrovio.LUXeye.Core.Services
{
    public class UserService : IUserService
    {
        private readonly ISettings _settingsService;

        private const string TestUserName = "Test Syrovio";
        private const string SpecialUserName = "Force Update";
        private const string SpecialUserCompany = "Syrovio";

        public UserService(ISettings settingsService)
        {
            _settingsService = settingsService;
        }

        public User GetUser()
        {
            // A new User is built on each call from the "FirstName" and "Company" settings, with
            // empty strings when they are unset, so both properties below re-read the settings
            // every time.
            return new User
            {
                Name = _settingsService.GetValueOrDefault("FirstName", string.Empty),
                Company = _settingsService.GetValueOrDefault("Company", string.Empty)
            };
        }

        public Boolean IsTestUser
        {
            get { return (GetUser().Name == TestUserName); }
        }

        public Boolean IsSpecialUser
        {
            get
            {
                var user = GetUser();
                // Both name and company must match exactly, with ordinal case-sensitive string
                // equality.
                return (user.Name == SpecialUserName && user.Company == SpecialUserCompany);
            }
        }

        public void SaveUser(User user)
        {
            // Writes under the same keys GetUser reads, so a saved user is returned by the next
            // GetUser call.
            _settingsService.AddOrUpdateValue("FirstName", user.Name);
            _settingsService.AddOrUpdateValue("Company", user.Company);
        }
    }
}
