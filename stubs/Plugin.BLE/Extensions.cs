// Stand-in for Plugin.BLE (Plugin.BLE.Abstractions.Extensions): byte formatting for traces.
using System;

namespace Plugin.BLE.Abstractions.Extensions
{
    public static class ByteArrayExtensions
    {
        /// <summary>Bytes as hex pairs separated by dashes, e.g. "0A-FF"; empty for null.</summary>
        public static string ToHexString(this byte[] bytes)
        {
            return bytes == null ? string.Empty : BitConverter.ToString(bytes);
        }
    }
}
