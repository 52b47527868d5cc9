/*
 * Lazily obtains one IFileSystem from the injected factory and builds accessors that resolve paths
 * against a base folder on top of it.
 */
using FrameworkNs.IoC;

namespace FrameworkNs.FileSystemNs
{
    [Service(true)]
    public class FileManager
    {
        [DependencyInjection] private IFileSystemFactory fileSystemFactory;
        private IFileSystem                              fileSystem;
        /// <summary>
        /// If fileSystemFactory is still null, the property returns null and tries again on the
        /// next access; once created, the same instance backs every accessor.
        /// </summary>
        public  IFileSystem                              FileSystem => fileSystem ??= fileSystemFactory?.CreateProduct();

        public IFileAccessorForPath GetFileAccessorForPath(string path)
        {
            return new FileAccessorForPath(FileSystem, path);
        }

        internal FileManager()
        {
        }
    }
}
