/*
 * Project store that adds loads including a project's devices, either by id or for a given
 * Project.
 */
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IProjectDataStore : IDataStore<Project>
    {
        Task<Project> LoadWithDevicesAsync(int id);
        Task<Project> LoadDevicesAsync(Project entity);
    }
}
