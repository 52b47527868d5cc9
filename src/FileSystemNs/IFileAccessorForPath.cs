/*
 * File system view rooted at a base path over another file system.
 */
namespace FrameworkNs.FileSystemNs
{
    public interface IFileAccessorForPath : IFileSystem
    {
        string BasePath { get; }
        IFileSystem FileSystem { get; }
    }
}
