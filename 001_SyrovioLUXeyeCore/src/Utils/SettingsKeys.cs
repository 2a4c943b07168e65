/*
 * Constant key strings for app settings: language, user contact details, the favourite device, and
 * registration and agreement flags.
 */
namespace Syrovio.LUXeye.Core.Utils
{
    public static class SettingsKeys
    {
        /// <summary>
        /// The Language key is lowercase, while every other key repeats its constant's name
        /// exactly, so lookups must use these constants as they are.
        /// </summary>
        public const string Language = "language";

        public const string FirstName = "FirstName";
        public const string LastName = "LastName";
        public const string Email = "Email";
        public const string Company = "Company";
        public const string Phone = "Phone";

        public const string FavoriteDeviceId = "FavoriteDeviceId";
        public const string IsUserRegistered = "IsUserRegistered";
        public const string AgreementsAccepted = "AgreementsAccepted";
    }}
