/*
 * Commissioning store that adds filtered loading and counting. The count variant that ignores
 * dates returns a FilterCountResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Models.App;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface ICommissioningDataStore : IDataStore<Commissioning>
    {
        Task<int> CountFilteredCommissioningsAsync(Filter filter);

        Task<List<Commissioning>> LoadFilteredCommissioningsAsync(Filter filter);

        Task<FilterCountResult> CountFilteredCommissioningsWithoutDateAsync(Filter filter);
    }
}
