namespace Syrovio.LUXeye.Core.Contracts
{
    /// <summary>
    /// Reads a file that is embedded in the app.
    /// </summary>
    public interface IFileLoaderService
    {
        /// <summary>
        /// Loads an embedded file.
        /// </summary>
        byte[] GetFileAsBytes(string fileFolder, string fileName);
    }
}
