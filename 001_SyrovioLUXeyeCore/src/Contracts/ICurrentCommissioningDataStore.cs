using Syrovio.LUXeye.Core.Models.App;

namespace Syrovio.LUXeye.Core.Contracts
{
    /// <summary>
    /// Storage of the commissioning in progress.
    /// </summary>
    public interface ICurrentCommissioningDataStore : IDataStore<CurrentCommissioning>
    {
    }
}
