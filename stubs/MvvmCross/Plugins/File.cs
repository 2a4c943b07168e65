// Stand-in for MvvmCross 5 (MvvmCross.Plugins.File): the file store on the real file system.
// MvxFileStoreBase is built on a base folder (the app's files folder); a relative path is taken
// under it, an absolute path as it is (NativePath tells which). A platform file store derives from
// it, e.g. `class MvxAndroidFileStore : MvxFileStoreBase { ctor(Context c) : base(c.FilesDir.Path) }`,
// and the setup registers it as IMvxFileStore.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Plugins.File
{
    public class TryResult<T>
    {
        private TryResult(bool operationSucceeded, T result)
        {
            OperationSucceeded = operationSucceeded;
            Result = result;
        }

        public bool OperationSucceeded { get; }

        public T Result { get; }

        public static TryResult<T> Succeed(T result)
        {
            return new TryResult<T>(true, result);
        }

        public static TryResult<T> Failed()
        {
            return new TryResult<T>(false, default(T));
        }
    }

    public interface IMvxFileStore
    {
        bool Exists(string path);

        void DeleteFile(string path);

        void EnsureFolderExists(string folderPath);

        string NativePath(string path);
    }

    public interface IMvxFileStoreAsync
    {
        Task<TryResult<byte[]>> TryReadBinaryFileAsync(string path, CancellationToken cancellationToken);

        Task WriteFileAsync(string path, byte[] contents);
    }

    public abstract class MvxFileStoreBase : IMvxFileStore, IMvxFileStoreAsync
    {
        private readonly string _basePath;

        protected MvxFileStoreBase(string basePath)
        {
            _basePath = basePath;
        }

        public string NativePath(string path)
        {
            return Path.Combine(_basePath, path);
        }

        public bool Exists(string path)
        {
            return System.IO.File.Exists(NativePath(path));
        }

        public void DeleteFile(string path)
        {
            System.IO.File.Delete(NativePath(path));
        }

        public void EnsureFolderExists(string folderPath)
        {
            Directory.CreateDirectory(NativePath(folderPath));
        }

        /// <summary>A missing or unreadable file gives a failed result.</summary>
        public async Task<TryResult<byte[]>> TryReadBinaryFileAsync(string path, CancellationToken cancellationToken)
        {
            try
            {
                var contents = await System.IO.File.ReadAllBytesAsync(NativePath(path), cancellationToken).ConfigureAwait(false);
                return TryResult<byte[]>.Succeed(contents);
            }
            catch (IOException)
            {
                return TryResult<byte[]>.Failed();
            }
            catch (UnauthorizedAccessException)
            {
                return TryResult<byte[]>.Failed();
            }
        }

        /// <summary>Creates or overwrites the file.</summary>
        public Task WriteFileAsync(string path, byte[] contents)
        {
            return System.IO.File.WriteAllBytesAsync(NativePath(path), contents);
        }
    }
}
