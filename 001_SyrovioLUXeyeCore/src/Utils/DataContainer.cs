namespace Syrovio.LUXeye.Core.Utils
{
    /// <summary>
    /// Class to hold connection information of notifications clicked on.
    /// This way messages can be handled by viewmodel after app resume.
    /// </summary>
    public static class DataContainer
    {
        /// <summary>
        /// Holds notification message of connection state change which has been clicked in notification window
        /// </summary>
        public static string OnConnectionMessage { get; set; }
    }
}
