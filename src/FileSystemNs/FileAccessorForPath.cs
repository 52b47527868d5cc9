/*
 * Wraps another IFileSystem and puts a fixed base path in front of every path before forwarding
 * the call, so callers can address files relative to one folder. All members are explicit
 * interface implementations and can only be reached through an IFileAccessorForPath or IFileSystem
 * reference. Because the class is itself an IFileSystem, it can be wrapped again to nest base
 * paths.
 */
using System.Collections.Generic;
using System.IO;

namespace FrameworkNs.FileSystemNs
{
    /// <summary>
    /// 以基础路径进行访问的文件系统
    /// </summary>
    internal class FileAccessorForPath : IFileAccessorForPath, IFileSystem
    {
        private string      basePath;
        string IFileAccessorForPath.BasePath => basePath;
        private IFileSystem fileSystem;
        IFileSystem IFileAccessorForPath.FileSystem => fileSystem;

        public FileAccessorForPath(IFileSystem fileSystem, string basePath)
        {
            this.fileSystem = fileSystem;
            this.basePath   = basePath;
        }

        FileStream IFileSystem.LoadFile(string path)
        {
            // Path.Combine returns the second argument unchanged when it is rooted, so an absolute
            // path ignores basePath; this holds for every method below.
            return fileSystem.LoadFile(Path.Combine(basePath, path));
        }

        IEnumerable<string> IFileSystem.EnumeratorDirectories(string path, string searchPattern, bool allDirectory)
        {
            return fileSystem.EnumeratorDirectories(Path.Combine(basePath, path), searchPattern, allDirectory);      
        }

        IEnumerable<string> IFileSystem.EnumeratorFiles(string path, string searchPattern, bool allDirectory)
        {
            return fileSystem.EnumeratorFiles(Path.Combine(basePath,path), searchPattern, allDirectory);
        }

        byte[] IFileSystem.LoadFileBytes(string path)
        {
            return fileSystem.LoadFileBytes(Path.Combine(basePath, path));
        }

        void IFileSystem.WriteFile(string filePath, byte[] fileBytes)
        {
            fileSystem.WriteFile(Path.Combine(basePath, filePath), fileBytes);
        }

        void IFileSystem.DeleteFile(string filePath)
        {
            fileSystem.DeleteFile(Path.Combine(basePath,filePath));
        }
        void IFileSystem.DeleteDirectory(string directory)
        {
            fileSystem.DeleteDirectory(Path.Combine(basePath, directory));
        }
    }
}
