using System;
using Plugin.BLE.Abstractions.Contracts;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.Device;

namespace Syrovio.LUXeye.Core.Utils
{
    public static class DeviceUtils
    {
        #region Device info (cached)

        /// <summary>
        /// Bit mask for device states
        /// </summary>
        [Flags]
        public enum DeviceInfoStateMask : byte
        {
            /// <summary>
            /// Factory fresh
            /// </summary>
            None = 0b_0000_0000,
            /// <summary>
            /// A single character in the advertised name carries this mask, so only the four flags
            /// here fit in one decimal digit (0 to 9).
            /// </summary>
            IsProgrammed = 0b_0000_0001,
            HasAdminPassword = 0b_0000_0010,
            HasUserPassword = 0b_0000_0100,
            IsInNetwork = 0b_0000_1000
        }

        #endregion

        #region Password Handling

        /// <summary>
        /// Fixed passphrase to encrypt/decrypt pwd for storing in advertising information.
        /// NOTE: This encrypt/decrypt is just to prevent sniffers from getting the pwd plain.
        /// Use proper passphrase handling to ensure security.
        /// </summary>
        private static readonly string PwdCryptoKey = "<PWD_CRYPTO_KEY>";
        /// <summary>
        /// Decrypt a password encoded into advertising info
        /// </summary>
        public static string DecryptPwd(byte[] encryptedPwd)
        {
            return Utils.BytesToString(Mvx.Resolve<ICryptographyService>().Decrypt(encryptedPwd, PwdCryptoKey));
        }
        /// <summary>
        /// Encrypt a password for handover via advertising info
        /// </summary>
        public static byte[] EncryptPwd(string password)
        {
            return Mvx.Resolve<ICryptographyService>().Encrypt(Utils.StringToBytes(password), PwdCryptoKey);
        }

        #endregion

        /// <summary>
        /// Every device name must begin with this prefix to count as a LUXeye device; the name is
        /// prefix, a type letter, a state digit, then the display name. For example, "LeyeD3_Hall"
        /// gives type D, state 3 and the display name "Hall".
        /// </summary>
        const string DeviceKey = "Leye";

        #region Device state (cached)

        /// <summary>
        /// Checks wether a device has Admin-Password has been set
        /// </summary>
        /// <remarks>Caveat: Uses device name for state retrieval, not current state retrieved during connection</remarks>
        [Obsolete("HasAdminPassword causes caching effects.")]
        public static bool HasAdminPassword(this IDevice self)
        {
            // GetStateInfo returns -1 when the name cannot be parsed; cast to the mask, -1 has
            // every bit set, so each flag check then returns true.
            var flags = (DeviceInfoStateMask) GetStateInfo(self.Name);
            return (flags & DeviceInfoStateMask.HasAdminPassword) == DeviceInfoStateMask.HasAdminPassword;
        }

        /// <summary>
        /// Checks wether a device has User-Password has been set
        /// </summary>
        /// <remarks>Caveat: Uses device name for state retrieval, not current state retrieved during connection</remarks>
        [Obsolete("HasUserPassword causes caching effects.")]
        public static bool HasUserPassword(this IDevice self)
        {
            var flags = (DeviceInfoStateMask) GetStateInfo(self.Name);
            return (flags & DeviceInfoStateMask.HasUserPassword) == DeviceInfoStateMask.HasUserPassword;
        }

        /// <summary>
        /// Checks wether a device has been progammed with configuration data
        /// </summary>
        /// <remarks>Caveat: Uses device name for state retrieval, not current state retrieved during connection</remarks>
        public static bool IsProgrammed(this IDevice self)
        {
            var flags = (DeviceInfoStateMask) GetStateInfo(self.Name);
            // This tests the IsProgrammed bit.
            return (flags & DeviceInfoStateMask.IsProgrammed) == DeviceInfoStateMask.IsProgrammed;
        }

        /// <summary>
        /// Checks wether a device had been put into a network
        /// </summary>
        /// <remarks>Caveat: Uses device name for state retrieval, not current state retrieved during connection</remarks>
        public static bool IsInNetwork(this IDevice self)
        {
            var flags = (DeviceInfoStateMask) GetStateInfo(self.Name);
            return (flags & DeviceInfoStateMask.IsInNetwork) == DeviceInfoStateMask.IsInNetwork;
        }

        #endregion

        public static string DisplayName(this IDevice self)
        {
            return GetCleanDeviceName(self.Name);
        }

        public static EsmxType GetDeviceType(this IDevice self)
        {
            return GetDeviceType(self.Name);
        }

        private static EsmxType GetDeviceType(string advertisedDeviceName)
        {
            // Only the first letter of the segment after the prefix is read; anything other than D
            // or S gives Unknown.
            if (IsLuxEyeDevice(advertisedDeviceName))
            {
                var typeAndPwd = GetDeviceTypeAndPwdInfo(advertisedDeviceName);
                if (!string.IsNullOrEmpty(typeAndPwd))
                {
                    if (typeAndPwd.StartsWith("D")) return EsmxType.Dali;
                    if (typeAndPwd.StartsWith("S")) return EsmxType.Switch;
                }
            }
            return EsmxType.Unknown;
        }

        /// <summary>
        /// Returns the state digit, or -1 when the name has no prefix, the segment is not exactly
        /// two characters, or the second character is not a digit.
        /// </summary>
        private static int GetStateInfo(string advertisedDeviceName)
        {
            try
            {
                if (IsLuxEyeDevice(advertisedDeviceName))
                {
                    var typeAndPwd = GetDeviceTypeAndPwdInfo(advertisedDeviceName);
                    if (!string.IsNullOrEmpty(typeAndPwd))
                    {
                        // Contains second bit with bitmask to indicate states
                        return typeAndPwd.Length != 2 ? -1 : Convert.ToInt32(typeAndPwd[1].ToString());
                    }
                }
            }
            catch (Exception)
            {}
            return -1;
        }

        private static string GetDeviceTypeAndPwdInfo(string advertisedDeviceName)
        {
            if (IsLuxEyeDevice(advertisedDeviceName))
            {
                var typeAndPwd = advertisedDeviceName.Remove(0, DeviceKey.Length);
                // The part before the first underscore is the type and state segment; with no
                // underscore the whole rest of the name is taken.
                return !typeAndPwd.Contains("_") ? typeAndPwd : typeAndPwd.Split('_')[0];
            }
            return string.Empty;
        }

        private static bool IsLuxEyeDevice(string advertisedDeviceName)
        {
            return !string.IsNullOrEmpty(advertisedDeviceName) &&
                advertisedDeviceName.StartsWith(DeviceKey);
        }

        private static string GetCleanDeviceName(string advertisedDeviceName)
        {
            var cleanDeviceName = advertisedDeviceName;
            try
            {
                if (IsLuxEyeDevice(cleanDeviceName))
                {
                    // The prefix is 4 characters long; the next 3 are taken as type, state and
                    // separator, for example "LeyeD3_Hall" becomes "Hall".
                    cleanDeviceName = cleanDeviceName.Remove(0, DeviceKey.Length); // DEVICE_KEY IS 4
                    // A rest shorter than 3 is kept as it is rather than being cut.
                    if (cleanDeviceName.Length >= 3) cleanDeviceName = cleanDeviceName.Remove(0, 3);
                }
            }
            catch (Exception)
            {}
            // A name without the prefix, including null, is returned unchanged.
            return cleanDeviceName;
        }
    }
}
