namespace Syrovio.LUXeye.Core.Droid.Services
{
    /// <summary>
    /// What a file opened at launch is for, told by its extension (Contracts.FileExtensions).
    /// </summary>
    public enum StartupDataType
    {
        None,
        ImportProfile,
        ImportController,
        ImportFirmware,
        ImportDataBase
    }
}
