/*
 * Covers the file system exposed by the framework's FileManager: writes create missing folders,
 * loads return bytes or a stream, enumeration lists files and folders, and deletes remove them. An
 * accessor made for a base folder resolves relative paths under that folder, while a relative path
 * given to the file system itself resolves against the working directory. Missing paths give null
 * or empty results and delete without error. A factory registered by the game replaces the file
 * system.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FrameworkNs.FileSystemNs;
using FrameworkNs.IoC;
using Xunit;
using Fw = FrameworkNs.Framework;

namespace Framework.Tests
{
    public class FileSystemTests : TestBase
    {
        [Fact]
        public void FileSystemWritesLoadsEnumeratesAndDeletesAlsoUnderABaseFolder()
        {
            StartFramework();
            var fs = Fw.FileManager.FileSystem;
            // Folders a and b do not exist yet, so the write must create them.
            var file = Path.Combine(TempDir, "a", "b", "c.txt");

            fs.WriteFile(file, Encoding.UTF8.GetBytes("hi"));

            Assert.Equal("hi", Encoding.UTF8.GetString(fs.LoadFileBytes(file)));
            using (var stream = fs.LoadFile(file))
            {
                Assert.Equal(2, stream.Length);
            }
            // The recursive file search finds the file two levels down, and the non-recursive
            // folder search finds only a.
            Assert.Equal(new[] { file }, fs.EnumeratorFiles(TempDir, "*.txt", true));
            Assert.Equal(new[] { Path.Combine(TempDir, "a") }, fs.EnumeratorDirectories(TempDir, "*", false));

            // Paths given to this accessor are relative to TempDir/a.
            var accessor = Fw.FileManager.GetFileAccessorForPath(Path.Combine(TempDir, "a"));
            accessor.WriteFile(Path.Combine("d", "e.bin"), new byte[] { 1, 2 });
            Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(Path.Combine(TempDir, "a", "d", "e.bin")));
            Assert.Equal(new byte[] { 1, 2 }, accessor.LoadFileBytes(Path.Combine("d", "e.bin")));
            // The accessor root now holds two folders, b and the new d.
            Assert.Equal(2, accessor.EnumeratorDirectories("", "*", false).Count());
            Assert.Single(accessor.EnumeratorFiles("b", "*", false));

            accessor.DeleteFile(Path.Combine("b", "c.txt"));
            Assert.False(File.Exists(file));
            accessor.DeleteDirectory("d");
            Assert.False(Directory.Exists(Path.Combine(TempDir, "a", "d")));

            // The working directory belongs to the whole process, so it is restored in finally
            // even if the write throws.
            var workingDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(TempDir);
            try
            {
                fs.WriteFile("bare.txt", Encoding.UTF8.GetBytes("here"));
            }
            finally
            {
                Directory.SetCurrentDirectory(workingDirectory);
            }
            Assert.Equal("here", File.ReadAllText(Path.Combine(TempDir, "bare.txt")));
        }

        [Fact]
        public void MissingFilesAndFoldersGiveNothingAndDeleteQuietly()
        {
            StartFramework();
            var fs = Fw.FileManager.FileSystem;
            var missing = Path.Combine(TempDir, "none");

            Assert.Null(fs.LoadFile(missing));
            Assert.Null(fs.LoadFileBytes(missing));
            Assert.Empty(fs.EnumeratorFiles(missing, "*", true));
            Assert.Empty(fs.EnumeratorDirectories(missing, "*", true));
            // These deletes pass only by returning without an exception.
            fs.DeleteFile(missing);
            fs.DeleteDirectory(missing);
        }

        [Fact]
        public void AGameRegisteredFactoryMakesTheFileSystem()
        {
            StartFramework(builder => builder.Register<GameFileSystemFactory>().AsService<IFileSystemFactory>().AsSingleton());

            Assert.IsType<GameFileSystem>(Fw.FileManager.FileSystem);
            // The accessor shares the manager's file system instance rather than making its own.
            Assert.Same(Fw.FileManager.FileSystem, Fw.FileManager.GetFileAccessorForPath("x").FileSystem);
        }

        /// <summary>
        /// Subclassing WinFileSystem keeps real disk access while giving the test a distinct type
        /// to check for.
        /// </summary>
        private class GameFileSystem : WinFileSystem
        {
        }

        private class GameFileSystemFactory : IFileSystemFactory
        {
            public IFileSystem CreateProduct() => new GameFileSystem();
        }
    }
}
