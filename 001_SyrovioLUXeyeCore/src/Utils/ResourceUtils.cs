/*
 * Finds an embedded resource in the assembly holding ResourceUtils, preferring a localized version
 * of its name, and can read it as text. ReadLocalizedResourceText uses GetLocalizedResourceStream
 * and turns a missing resource or any exception into an empty string, logging exception messages
 * through Mvx.Trace.
 */
using System;
using System.IO;
using System.Reflection;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Utils
{
    static class ResourceUtils
    {
        internal static Stream GetLocalizedResourceStream(this ILocalizationService localizationService, String resourceName)
        {
            try
            {
                var type = typeof(ResourceUtils);
                var assembly = type.GetTypeInfo().Assembly;
                // The lookup stops at the first hit: the localized name with false, then with
                // true, then resourceName itself; null comes back if none is embedded.
                var documentationFileStream = assembly.GetManifestResourceStream(localizationService.GetLocalizedFileName(resourceName, false));
                if (documentationFileStream == null)
                {
                    documentationFileStream = assembly.GetManifestResourceStream(localizationService.GetLocalizedFileName(resourceName, true));
                }
                if (documentationFileStream == null)
                {
                    documentationFileStream = assembly.GetManifestResourceStream(resourceName);
                }

                return documentationFileStream;

            }
            catch (Exception e)
            {
                Mvx.Trace(e.Message);
                return null;
            }
        }

        /// <summary>
        /// The text of the resource found as GetLocalizedResourceStream finds it; empty when it is
        /// not embedded or can't be read.
        /// </summary>
        internal static string ReadLocalizedResourceText(this ILocalizationService localizationService, String resourceName)
        {
            try
            {
                var stream = localizationService.GetLocalizedResourceStream(resourceName);
                if (stream == null)
                {
                    return string.Empty;
                }

                // Disposing the reader also closes the resource stream.
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                Mvx.Trace(e.Message);
                return string.Empty;
            }
        }
    }
}
