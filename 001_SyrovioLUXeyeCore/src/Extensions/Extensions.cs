/*
 * Helpers for MvvmCross navigation bundles, task timeouts and parsing GUIDs from strings.
 */
using MvvmCross.Core.ViewModels;
using System;
using System.Threading.Tasks;

namespace Syrovio.LUXeye.Core.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Returns true only when the bundle and its Data are non-null and Data contains the key.
        /// </summary>
        public static bool IsSpecialNavigation(this IMvxBundle bundle, string navigationKey)
        {
            if (bundle == null)
            {
                return false;
            }

            if (bundle?.Data?.ContainsKey(navigationKey) != true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false once timeout milliseconds pass, but workTask keeps running. A faulted task
        /// that finishes in time counts as true, and its exception is not rethrown.
        /// </summary>
        public static async Task<bool> WithTimeout(this Task workTask, int timeout)
        {
            if (await Task.WhenAny(workTask, Task.Delay(timeout)) == workTask)
            {
                return true;
            }

            return false;
        }

        public static async Task<bool> WithTimeoutAndException(this Task workTask, int timeout = 1000)
        {
            if (!await workTask.WithTimeout(timeout))
                throw new TimeoutException("Task timed out");

            return true;
        }

        /// <summary>
        /// The Guid constructor throws on null or badly formatted strings.
        /// </summary>
        public static Guid ToGuid(this string guidString)
        {
            return new Guid(guidString);
        }
    }
}
