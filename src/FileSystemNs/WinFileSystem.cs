/*
 * Implements IFileSystem directly on the local disk with System.IO, turning a missing file or
 * folder into null, an empty sequence or a no-op instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace FrameworkNs.FileSystemNs
{
    public class WinFileSystem : IFileSystem
    {
        /// <summary>
        /// Shared empty result returned when a directory does not exist.
        /// </summary>
        private IEnumerable<string> empty = Array.Empty<string>();
        public virtual FileStream LoadFile(string path)
        {
            if (!File.Exists(path)) return null;
            // Opens the file read-only and lets other readers open it at the same time; the caller
            // owns the returned stream and must dispose it.
            return File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public virtual IEnumerable<string> EnumeratorDirectories(string path, string searchPattern, bool allDirectory)
        {
            // Directory.EnumerateDirectories is lazy, so errors inside the tree surface while the
            // caller iterates, not at this call.
            return Directory.Exists(path) ? Directory.EnumerateDirectories(path,searchPattern, allDirectory ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly):empty;
        }

        public virtual IEnumerable<string> EnumeratorFiles(string path, string searchPattern, bool allDirectory)
        {
            return Directory.Exists(path) ?  Directory.EnumerateFiles(path,searchPattern, allDirectory ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly) : empty;
        }

        /// <summary>
        /// Not virtual, but it reads through the virtual LoadFile, so overriding LoadFile changes
        /// what this returns; a missing file gives null.
        /// </summary>
        public byte[] LoadFileBytes(string path)
        {
            var stream = LoadFile(path);
            if (stream == null || !stream.CanRead) return null;
            // The buffer is sized from the stream length up front; the loop is needed because Read
            // may return fewer bytes than requested, and it stops early once Read returns 0.
            var bytes = new byte[stream.Length];
            var offset = 0;
            int count;
            while (offset < bytes.Length && (count = stream.Read(bytes, offset, bytes.Length - offset)) > 0)
            {
                offset += count;
            }
            stream.Close();
            stream.Dispose();
            return bytes;
        }

        public virtual void WriteFile(string filePath, byte[] fileBytes)
        {
            var dir  = Path.GetDirectoryName(filePath);
            // GetDirectoryName gives an empty string for a bare file name; in that case the file
            // is written relative to the current directory and no folder is created.
            if(!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))Directory.CreateDirectory(dir);
            File.WriteAllBytes(filePath, fileBytes);
        }

        public virtual void DeleteFile(string filePath)
        {
            if(!File.Exists(filePath)) return;
            File.Delete(filePath);
        }
        public virtual void DeleteDirectory(string directory)
        {
            if(!Directory.Exists(directory)) return;
            try
            {
                // Deletes recursively; any failure is logged to the Unity console and swallowed,
                // while DeleteFile lets File.Delete exceptions reach the caller.
                Directory.Delete(directory, true);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
