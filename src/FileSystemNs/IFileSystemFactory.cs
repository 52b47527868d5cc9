/*
 * Names the factory that produces file systems, adding nothing to IFactory of IFileSystem.
 */
namespace FrameworkNs.FileSystemNs
{
    public interface IFileSystemFactory : IFactory<IFileSystem>
    {
    }
}
