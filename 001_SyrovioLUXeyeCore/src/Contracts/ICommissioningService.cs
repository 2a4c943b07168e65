/*
 * Exposes the current commissioning, a synchronous call to ensure one is started, and an async
 * create-or-save.
 */
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Models.App;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface ICommissioningService
    {
        CurrentCommissioning CurrentCommissioning { get; }

        Task<Commissioning> CreateOrSaveAsync();

        void EnsureStarted();
    }
}
