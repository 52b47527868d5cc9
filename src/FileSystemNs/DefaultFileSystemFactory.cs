/*
 * Supplies a new WinFileSystem on every CreateProduct call; instances are not cached here.
 */
using FrameworkNs.IoC;

namespace FrameworkNs.FileSystemNs
{
    /// <summary>
    /// 默认的文件系统
    /// </summary>
    [Service(true,typeof(IFileSystemFactory))]
    public class DefaultFileSystemFactory : IFileSystemFactory
    {
        public IFileSystem CreateProduct()
        {
            return new WinFileSystem();
        }
    }
}
