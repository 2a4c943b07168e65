/*
 * Reads a resource embedded in this assembly into a byte array, after throwing
 * ArgumentNullException for a null folder or file name.
 */
using System;
using System.IO;
using System.Reflection;
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Services
{
    public class FileLoaderService : IFileLoaderService
    {
        public byte[] GetFileAsBytes(string fileFolder, string fileName)
        {
            if (fileFolder == null)
                throw new ArgumentNullException("fileFolder");
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            string lcFolder = fileFolder.ToLower();
            string lcFile = fileName.ToLower();
            // Folder and file are lower-cased and joined into the manifest name. For example,
            // ("Fonts", "Logo.PNG") gives "Syrovio.LUXeye.Core.Resources.fonts.logo.png", so
            // resources are only found under lowercase names.
            string fullPath = string.Format("Syrovio.LUXeye.Core.Resources.{0}.{1}", lcFolder, lcFile);
            var assembly = typeof(FileLoaderService).GetTypeInfo().Assembly;
            using (var stream = assembly.GetManifestResourceStream(fullPath))
            {
                using (var memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
        }
    }
}
