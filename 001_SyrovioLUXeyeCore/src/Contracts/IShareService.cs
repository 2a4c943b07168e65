using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;

namespace Syrovio.LUXeye.Core.Contracts
{
    /// <summary>
    /// Opens the platform share dialog for profiles, controllers, html pages and databases.
    /// </summary>
    public interface IShareService
    {
        /// <summary>
        /// Lets the user choose how to share the selected configurations.
        /// </summary>
        Task ShareProfilesAsync(IList<Configuration> configuration);

        /// <summary>
        /// Lets the user choose how to share the selected controller.
        /// </summary>
        Task ShareControllersAsync(IList<DeviceInfo> controllers);

        /// <summary>
        /// Lets the user choose how to share the given html page
        /// </summary>
        /// <returns></returns>
        Task ShareHtmlPageAsync(string html, string fileName);
        
        /// <summary>
        /// Lets the user choose how to share the given database
        /// </summary>
        /// <returns></returns>
        Task ShareDbAsync(string filename, string password);
    }
}
