/*
 * Stores each archive as a subdirectory under the accessor's base path and each data block as a
 * file inside it. The file's relative path is the identity with '.' turned into '\' plus the
 * extension for its data kind; for example, identity Player.Stats of kind JsonObject becomes
 * Player\Stats.json. Listing loads only the preload types per directory, Read loads every file of
 * one directory, Write puts each non-empty block back to its file, and Remove deletes the whole
 * directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FrameworkNs.FileSystemNs;
using UnityEngine;
using System.Linq;

namespace FrameworkNs.ArchiveNs
{
    public class FileArchiveDataRW : IArchiveDataRW
    {
        private IFileAccessorForPath archiveFileAccessor;

        public FileArchiveDataRW(IFileAccessorForPath archiveFileAccessor)
        {
            this.archiveFileAccessor = archiveFileAccessor;
        }

        /// <summary>
        /// Lazy iterator: nothing is read until the caller enumerates, and directories where no
        /// preload type loaded are skipped. If listing the directories throws, the error is logged
        /// and the sequence is empty.
        /// </summary>
        public IEnumerable<DataBlockGroup> ReadAllDataBlockGroup(IList<Type> preloadArchiveDataTypes)
        {
            string[] directories;
            try
            {
                directories = archiveFileAccessor.EnumeratorDirectories("", "*.*", false).ToArray();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                yield break;
            }
            if(directories.Length == 0)
            {
                yield break;
            }
            for (int i = 0; i < directories.Length; i++)
            {
                string directory = directories[i];
                DataBlockGroup dataBlockGroup = new DataBlockGroup(Path.GetFileName(directory));
                PreloadArchiveDatas(directory, dataBlockGroup, preloadArchiveDataTypes);
                if (dataBlockGroup.HasDataBlock())
                {
                    yield return dataBlockGroup;
                }
            }
        }

        public void Read(DataBlockGroup dataBlockGroup)
        {
            // Cleaning first drops the preloaded blocks, so NewDataBlock below can create every
            // identity afresh.
            dataBlockGroup.Clean();
            string directory = dataBlockGroup.ArchiveUniqueName;
            // Offset past the full base path, a separator, the directory and another separator,
            // which relies on the accessor returning full paths. E.g. base C:\Saves (8 chars) and
            // directory Slot1 (5) give 15, so C:\Saves\Slot1\Player\Stats.json yields
            // Player\Stats.json and identity Player.Stats.
            int startIndex = Path.GetFullPath(archiveFileAccessor.BasePath).Length + 1 + directory.Length + 1;
            IEnumerable<string> files = archiveFileAccessor.EnumeratorFiles(directory, "*.*", true);
            foreach (var file in files)
            {
                // Entries ending in a separator, unknown extensions and unreadable or empty files
                // are skipped, so only real data files become blocks.
                if (string.IsNullOrEmpty(file) || file[^1] == '\\' || file[^1] == '/')
                {
                    continue;
                }
                ArchiveDataType archiveDataType = ArchiveUtility.GetArchiveDataTypeByExtension(Path.GetExtension(file));
                switch (archiveDataType)
                {
                    case ArchiveDataType.Unknown:
                        continue;
                }
                string relativePath = file[startIndex..];
                string archiveDataIdentity = relativePath[..relativePath.LastIndexOf('.')].Replace('\\', '.');
                string filePath = Path.Combine(directory, relativePath);
                byte[] byteArray;
                try
                {
                    byteArray = archiveFileAccessor.LoadFileBytes(filePath);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    continue;
                }
                if (byteArray == null || byteArray.Length == 0)
                {
                    continue;
                }
                dataBlockGroup.NewDataBlock(archiveDataIdentity, archiveDataType).SetDatas(byteArray);
            }
        }

        public void Remove(DataBlockGroup dataBlockGroup)
        {
            // Deletes the archive's whole directory, not single blocks.
            archiveFileAccessor.DeleteDirectory(dataBlockGroup.ArchiveUniqueName);
        }

        private void PreloadArchiveDatas(string directory, DataBlockGroup dataBlockGroup, IList<Type> preloadArchiveDataTypes)
        {
            // Types that are null or don't implement IArchiveData are skipped; for each other
            // type, its identities are tried in priority order until one file loads.
            for (int i = 0; i < preloadArchiveDataTypes.Count; i++)
            {
                Type preloadArchiveDataType = preloadArchiveDataTypes[i];
                if (preloadArchiveDataType == null || !typeof(IArchiveData).IsAssignableFrom(preloadArchiveDataType))
                {
                    continue;
                }
                ArchiveDataType archiveDataType = ArchiveUtility.GetArchiveDataTypeByType(preloadArchiveDataType);
                List<string> archiveDataIdentities = ArchiveUtility.GetArchiveDataIdentity(preloadArchiveDataType);
                for (int j = 0; j < archiveDataIdentities.Count; j++)
                {
                    string archiveDataIdentity = archiveDataIdentities[j];
                    if (TryLoadDataBlock(directory, dataBlockGroup, archiveDataIdentity, archiveDataType))
                    {
                        break;
                    }
                }
            }
        }

        private bool TryLoadDataBlock(string directory, DataBlockGroup dataBlockGroup, string archiveDataIdentity, ArchiveDataType archiveDataType)
        {
            // An identity already loaded, e.g. one shared by another preload type, counts as not
            // loaded here, so the caller moves on to the next identity.
            if (dataBlockGroup.HasDataBlock(archiveDataIdentity))
            {
                return false;
            }
            string extension = ArchiveUtility.GetExtensionByArchiveDataType(archiveDataType);
            string relativePath = archiveDataIdentity.Replace('.', '\\') + extension;
            byte[] byteArray;
            try
            {
                byteArray = archiveFileAccessor.LoadFileBytes(Path.Combine(directory, relativePath));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            if (byteArray == null || byteArray.Length == 0)
            {
                return false;
            }
            dataBlockGroup.NewDataBlock(archiveDataIdentity, archiveDataType).SetDatas(byteArray);
            return true;
        }

        public void Write(DataBlockGroup dataBlockGroup)
        {
            List<DataBlock> dataBlocks = new List<DataBlock>();
            dataBlockGroup.GetAllDataBlocks(dataBlocks);
            foreach (var dataBlock in dataBlocks)
            {
                byte[] buffer = dataBlock.DataBytes;
                // Blocks without bytes are not written, and a failure on one file is logged so the
                // remaining blocks are still written.
                if (buffer != null && buffer.Length > 0)
                {
                    try
                    {
                        string extension = ArchiveUtility.GetExtensionByArchiveDataType(dataBlock.ArchiveDataType);
                        string relativePath = dataBlock.ArchiveDataIdentity.Replace('.', '\\') + extension;
                        archiveFileAccessor.WriteFile(Path.Combine(dataBlockGroup.ArchiveUniqueName, relativePath), buffer);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
