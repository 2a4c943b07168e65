/*
 * IOException and ObjectDisposedException turn into TryResult.Failed. Any other exception,
 * cancellation included, reaches the caller, and the stream is still disposed by the using blocks
 * first. The overloads without a token pass CancellationToken.None, so reads through them cannot
 * be stopped.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Plugins.File;
using MvvmCross.Plugins.File.Droid;
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Droid.Services
{
    /// <summary>
    /// The app's file store, which also reads whole streams (files handed over by other apps). A
    /// stream that can't be read gives a failed result; the stream is closed after reading.
    /// </summary>
    public class LuxeyeFileStoreAsync : MvxAndroidFileStore, ILuxeyeFileStoreAsync
    {
        public Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream)
        {
            return TryReadStreamAsStringAsync(inputStream, CancellationToken.None);
        }

        public async Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream, CancellationToken cancellationToken)
        {
            try
            {
                // Disposing the reader also disposes inputStream.
                using (var reader = new StreamReader(inputStream))
                {
                    // The text is decoded as UTF-8 unless a byte order mark says otherwise.
                    var text = await reader.ReadToEndAsync(cancellationToken).ConfigureAwait(false);
                    return TryResult<string>.Succeed(text);
                }
            }
            catch (IOException)
            {
                return TryResult<string>.Failed();
            }
            catch (ObjectDisposedException)
            {
                // This covers a stream that was already closed when it was handed in.
                return TryResult<string>.Failed();
            }
        }

        public Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream)
        {
            return TryReadStreamAsBinaryAsync(inputStream, CancellationToken.None);
        }

        public async Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream, CancellationToken cancellationToken)
        {
            try
            {
                // The stream is disposed here directly, since nothing else wraps it.
                using (inputStream)
                using (var memory = new MemoryStream())
                {
                    await inputStream.CopyToAsync(memory, cancellationToken).ConfigureAwait(false);
                    // An empty stream still succeeds, with an empty array.
                    return TryResult<byte[]>.Succeed(memory.ToArray());
                }
            }
            catch (IOException)
            {
                return TryResult<byte[]>.Failed();
            }
            catch (ObjectDisposedException)
            {
                return TryResult<byte[]>.Failed();
            }
        }
    }
}
