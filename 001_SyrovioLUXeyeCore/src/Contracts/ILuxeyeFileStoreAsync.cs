/*
 * Extends the MvvmCross async file store with reads of a whole stream as a string or as bytes.
 * Each read comes with and without a cancellation token and returns a TryResult rather than the
 * raw value.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Plugin.BLE.Abstractions.Contracts;
using MvvmCross.Plugins.File;
using Syrovio.LUXeye.Core.Models.Device;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface ILuxeyeFileStoreAsync : IMvxFileStoreAsync
    {
        Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream);

        Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream, CancellationToken cancellationToken);

        Task<TryResult<byte []>> TryReadStreamAsBinaryAsync(Stream inputStream);

        Task<TryResult<byte []>> TryReadStreamAsBinaryAsync(Stream inputStream, CancellationToken cancellationToken);
    }
}
