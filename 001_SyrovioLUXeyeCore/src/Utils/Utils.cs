using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Syrovio.LUXeye.Core.Converters;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration;
using Syrovio.LUXeye.Core.Resources;

namespace Syrovio.LUXeye.Core.Utils
{
    /// <summary>
    /// Helpers for device data (bits by index, strings, CRC), user input (the ASCII the devices
    /// support, names, file names), random texts, sorting of shown lists and the texts of
    /// configuration values. (Bits by mask: see BitMaskExtensions.)
    /// </summary>
    public static class Utils
    {
        private const int MaxNameLength = 16;
        private const int MaxDescriptionLength = 64;
        private const int MaxFileNameLength = 64;
        private const ushort InfiniteTime = ushort.MaxValue;

        /// <summary>
        /// Letters and digits that are hard to mix up when read aloud or typed (no 0/O, 1/l/I).
        /// </summary>
        private const string HumanReadableCharacters = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private const int HumanReadablePasswordLength = 8;

        private static readonly Random Random = new Random();

        #region Bits by index

        /// <summary>
        /// Whether bit number <paramref name="bit"/> (0 = least significant) is set.
        /// </summary>
        public static bool IsBitSet(byte value, byte bit)
        {
            return (value & (1 << bit)) != 0;
        }

        public static byte SetBit(byte value, byte bit)
        {
            return (byte)(value | (1 << bit));
        }

        public static byte ResetBit(byte value, byte bit)
        {
            return (byte)(value & ~(1 << bit));
        }

        #endregion

        #region Device data

        /// <summary>
        /// ASCII text up to the first zero byte (the rest of a fixed-size field is padding).
        /// </summary>
        public static string BytesToString(this byte[] data)
        {
            var length = Array.IndexOf(data, (byte)0);
            return Encoding.ASCII.GetString(data, 0, length < 0 ? data.Length : length);
        }

        /// <summary>
        /// ASCII bytes of the text, without a terminating zero.
        /// </summary>
        public static byte[] StringToBytes(this string value)
        {
            return Encoding.ASCII.GetBytes(value ?? string.Empty);
        }

        /// <summary>
        /// CRC-16/CCITT (polynomial 0x1021, start value 0xFFFF) of the first
        /// <paramref name="length"/> bytes.
        /// </summary>
        public static ushort calcCRC16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (var i = 0; i < length; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }

            return crc;
        }

        #endregion

        #region User input

        public static bool IsBetween(this int value, int min, int max)
        {
            return value >= min && value <= max;
        }

        /// <summary>
        /// The text without the characters the devices cannot store (all but printable ASCII).
        /// </summary>
        public static string GetOnlyAsciiSuportedString(this string value)
        {
            return new string((value ?? string.Empty).Where(IsSupportedAscii).ToArray());
        }

        /// <summary>
        /// The new name, cut to 16 characters; the old one when the new one has characters the
        /// devices cannot store.
        /// </summary>
        public static string NormalizeNameString(string oldValue, string newValue)
        {
            return Normalize(oldValue, newValue, MaxNameLength, IsSupportedAscii);
        }

        /// <summary>
        /// As NormalizeNameString, with up to 64 characters.
        /// </summary>
        public static string NormalizeDescriptionString(string oldValue, string newValue)
        {
            return Normalize(oldValue, newValue, MaxDescriptionLength, IsSupportedAscii);
        }

        /// <summary>
        /// The new file name, cut to 64 characters; the old one when the new one has characters
        /// other than letters, digits, spaces, '-', '_' and '.'.
        /// </summary>
        public static string NormalizeFileNameString(string oldValue, string newValue)
        {
            return Normalize(oldValue, newValue, MaxFileNameLength, IsFileNameCharacter);
        }

        /// <summary>
        /// The name without the characters a file name should not have, trimmed.
        /// </summary>
        public static string GetHumanReadableFileName(string name)
        {
            return new string((name ?? string.Empty).Where(IsFileNameCharacter).ToArray()).Trim();
        }

        public static string EscapeHtml(string text)
        {
            return WebUtility.HtmlEncode(text);
        }

        private static string Normalize(string oldValue, string newValue, int maxLength, Func<char, bool> isAllowed)
        {
            newValue = newValue ?? string.Empty;
            if (!newValue.All(isAllowed))
            {
                return oldValue ?? string.Empty;
            }

            return newValue.Length > maxLength ? newValue.Substring(0, maxLength) : newValue;
        }

        private static bool IsSupportedAscii(char c)
        {
            return c >= ' ' && c <= '~';
        }

        private static bool IsFileNameCharacter(char c)
        {
            return c < 128 && (char.IsLetterOrDigit(c) || c == ' ' || c == '-' || c == '_' || c == '.');
        }

        #endregion

        #region Random texts

        /// <summary>
        /// Random letters and digits; with spaces, split into words of up to eight characters.
        /// </summary>
        public static string GetHumanReadableRandomString(int length, bool withSpaces = false)
        {
            var text = new StringBuilder(length);
            var wordLength = 0;
            while (text.Length < length)
            {
                if (withSpaces && wordLength > 0 && Random.Next(8) < wordLength && text.Length < length - 1)
                {
                    text.Append(' ');
                    wordLength = 0;
                    continue;
                }

                text.Append(HumanReadableCharacters[Random.Next(HumanReadableCharacters.Length)]);
                wordLength++;
            }

            return text.ToString();
        }

        /// <summary>
        /// Eight characters that are easy to read and type, drawn by a cryptographic generator.
        /// </summary>
        public static string GetHumanReadableRandomPassword()
        {
            var password = new char[HumanReadablePasswordLength];
            for (var i = 0; i < password.Length; i++)
            {
                password[i] = HumanReadableCharacters[RandomNumberGenerator.GetInt32(HumanReadableCharacters.Length)];
            }

            return new string(password);
        }

        #endregion

        #region Sorting

        /// <summary>
        /// Sorts the shown list in place (equal keys keep their order).
        /// </summary>
        public static void Sort<T, TKey>(this ObservableCollection<T> items, Func<T, TKey> key, bool descending)
        {
            Reorder(items, descending ? items.OrderByDescending(key) : items.OrderBy(key));
        }

        public static void SortWith2Keys<T, TKey1, TKey2>(this ObservableCollection<T> items, Func<T, TKey1> key1,
            Func<T, TKey2> key2, bool descending1, bool descending2)
        {
            var sorted = descending1 ? items.OrderByDescending(key1) : items.OrderBy(key1);
            Reorder(items, descending2 ? sorted.ThenByDescending(key2) : sorted.ThenBy(key2));
        }

        /// <summary>
        /// Moves the items into the given order, so a bound list sees moves, not a new list.
        /// </summary>
        private static void Reorder<T>(ObservableCollection<T> items, IEnumerable<T> order)
        {
            var sorted = order.ToList();
            var comparer = EqualityComparer<T>.Default;
            for (var index = 0; index < sorted.Count; index++)
            {
                var oldIndex = index;
                while (!comparer.Equals(items[oldIndex], sorted[index]))
                {
                    oldIndex++;
                }

                if (oldIndex != index)
                {
                    items.Move(oldIndex, index);
                }
            }
        }

        #endregion

        #region Texts of configuration values

        public static string ConvertPushbuttonBehaviourToString(PushButtonBehaviours pushButtonBehaviour)
        {
            switch (pushButtonBehaviour)
            {
                case PushButtonBehaviours.OnOff:
                    return AppResources.PbOnOffDescription;
                case PushButtonBehaviours.OnOffDimming:
                    return AppResources.PbOnOffDimmingDescription;
                case PushButtonBehaviours.On:
                    return AppResources.PbOnDescription;
                default:
                    return pushButtonBehaviour.ToString();
            }
        }

        public static string ConvertStateAfterPowerFailureValueToString(StatesAfterFailure stateAfterFailure)
        {
            switch (stateAfterFailure)
            {
                case StatesAfterFailure.Off:
                    return AppResources.LightsAreOff;
                case StatesAfterFailure.On:
                    return AppResources.LightsAreOn;
                default:
                    return GetResourceString(stateAfterFailure.ToString());
            }
        }

        public static string ConvertSwitchOnModeToString(SwitchOnModeState switchOnMode)
        {
            switch (switchOnMode)
            {
                case SwitchOnModeState.Level:
                    return AppResources.SwitchOnLevel;
                default:
                    return GetResourceString(switchOnMode.ToString());
            }
        }

        /// <summary>
        /// Seconds as hh:mm:ss.
        /// </summary>
        public static string ConvertSwitchoffDelayTimeValueToString(ushort seconds)
        {
            return $"{TimeSpan.FromSeconds(seconds):hh\\:mm\\:ss}";
        }

        /// <summary>
        /// Seconds as hh:mm:ss; 65535 is infinite.
        /// </summary>
        public static string ConvertPirValueWithInfiniteToString(ushort seconds)
        {
            return seconds == InfiniteTime ? "∞" : ConvertSwitchoffDelayTimeValueToString(seconds);
        }

        public static string ConvertEsmxTypeToName(EsmxType esmxType)
        {
            return (string)new DeviceTypeToNameConverter().Convert(esmxType, null, null, null);
        }

        /// <summary>
        /// The text of a value that has no text property of its own, looked up by the value's name.
        /// </summary>
        private static string GetResourceString(string key)
        {
            return AppResources.ResourceManager.GetString(key, AppResources.Culture);
        }

        #endregion
    }
}
