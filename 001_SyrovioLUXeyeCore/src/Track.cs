using System;
using System.Collections.Generic;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Xamarin;

namespace Syrovio.LUXeye.Core
{
    /// <summary>
    /// Reports caught exceptions to Insights, with the class and method they were caught in, and
    /// tells Insights who uses the app.
    /// </summary>
    public static class Track
    {
        public static void TrackError(Exception ex, string className, string methodName)
        {
            InsightsTrack(ex, className, methodName, Insights.Severity.Error);
        }

        public static void TrackWarning(Exception ex, string className, string methodName)
        {
            InsightsTrack(ex, className, methodName, Insights.Severity.Warning);
        }

        public static void InsightsTrack(Exception ex, string className, string methodName,
            Insights.Severity severity = Insights.Severity.Error)
        {
            Insights.Report(ex, new Dictionary<string, string>
            {
                { "ClassName", className },
                { "MethodName", methodName }
            }, severity);
        }

        /// <summary>
        /// Identifies the registered user (name and company); false while no user is registered.
        /// </summary>
        public static bool TryToIdentify()
        {
            var user = Mvx.Resolve<IUserService>().GetUser();
            if (string.IsNullOrEmpty(user.Name))
            {
                return false;
            }

            Insights.Identify(user.Name, "Company", user.Company);
            return true;
        }
    }
}
