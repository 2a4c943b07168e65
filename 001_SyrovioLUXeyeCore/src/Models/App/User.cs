namespace Syrovio.LUXeye.Core.Models.App
{
    /// <summary>
    /// The app user as entered in the user details; kept in the settings.
    /// </summary>
    public class User
    {
        public string Name { get; set; }

        public string Company { get; set; }
    }
}
