/*
 * Extensions include the leading dot, so they append straight to a base name, e.g. "backup" +
 * DbExtension gives "backup.luxeyedb".
 */
using MvvmCross.Platform.Core;

namespace Syrovio.LUXeye.Core.Contracts
{
    public static class FileExtensions
    {
        public const string DbExtension = ".luxeyedb";
        public const string FirmwareExtension = ".bin";
        public const string ProfileExtension = ".luxeyeconfig";
        public const string ControllerExtension = ".luxeyecontroller";
    }
}
