/*
 * Asynchronous read and write of one value; SetAsync reports success as a bool and accepts an
 * optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.LUXeye.Core.Utils.BleParameterHandling
{
    public interface ICharacteristicHandler<T>
    {
        Task<T> GetAsync();
        Task<bool> SetAsync(T value, CancellationToken cancellationToken = default(CancellationToken));
    }
}
