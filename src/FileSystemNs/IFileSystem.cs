/*
 * File system abstraction: open a file as a stream or read its bytes, write or delete files,
 * delete directories, and enumerate directories or files matching a search pattern, optionally
 * recursing into all subdirectories.
 */
using System.Collections.Generic;
using System.IO;

namespace FrameworkNs.FileSystemNs
{
    public interface IFileSystem
    {
        FileStream LoadFile(string path);
        IEnumerable<string> EnumeratorDirectories(string path, string searchPattern, bool allDirectory);
        IEnumerable<string> EnumeratorFiles(string path, string searchPattern, bool allDirectory);
        byte[] LoadFileBytes(string path);
        void WriteFile(string filePath, byte[] fileBytes);
        void DeleteFile(string filePath);
        void DeleteDirectory(string directory);
    }
}
