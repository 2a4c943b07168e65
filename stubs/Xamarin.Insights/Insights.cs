// Stand-in for Xamarin.Insights (namespace Xamarin): crash and event reporting. Nothing is sent
// anywhere; reports, events and identities go to the trace.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin
{
    public static class Insights
    {
        public enum Severity
        {
            Warning,
            Error,
            Critical
        }

        /// <summary>Raised when a crash report of an earlier run waits; none are ever kept here.</summary>
        public static event EventHandler<bool> HasPendingCrashReport;

        /// <summary>
        /// Here the key, context and startup flag are ignored and only a trace line is written,
        /// whereas Xamarin Insights uses them to start its reporting.
        /// </summary>
        public static void Initialize(string apiKey, object appContext, bool ensureStartupCrashReported)
        {
            Trace.WriteLine("Insights: initialized");
        }

        public static Task PurgePendingCrashReports()
        {
            return Task.CompletedTask;
        }

        public static void Report(Exception exception, IDictionary extraData = null, Severity warningLevel = Severity.Warning)
        {
            var extra = string.Empty;
            if (extraData != null)
                foreach (DictionaryEntry e in extraData)
                    extra += $" {e.Key}={e.Value}";
            Trace.WriteLine($"Insights {warningLevel}: {exception}{extra}");
        }

        public static void Report(Exception exception, string key, string value, Severity warningLevel = Severity.Warning)
        {
            Report(exception, new Dictionary<string, string> { { key, value } }, warningLevel);
        }

        public static void Track(string trackIdentifier, IDictionary<string, string> table = null)
        {
            Trace.WriteLine($"Insights track: {trackIdentifier}{Describe(table)}");
        }

        public static void Identify(string uniqueIdentifier, IDictionary<string, string> table = null)
        {
            Trace.WriteLine($"Insights identify: {uniqueIdentifier}{Describe(table)}");
        }

        public static void Identify(string uniqueIdentifier, string key, string value)
        {
            Identify(uniqueIdentifier, new Dictionary<string, string> { { key, value } });
        }

        private static string Describe(IDictionary<string, string> table)
        {
            return table == null ? string.Empty : " " + string.Join(", ", table.Select(e => $"{e.Key}={e.Value}"));
        }
    }
}
