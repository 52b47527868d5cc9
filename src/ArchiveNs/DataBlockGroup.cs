/*
 * Holds one archive's raw data blocks, keyed by identity, alongside the live data objects decoded
 * from them, keyed by type. GetData decodes a type on first request and caches it, and
 * SaveDataToBlock later encodes every cached object back into blocks under its first identity.
 * Readers fill blocks with NewDataBlock, writers take them with GetAllDataBlocks, and CopyTo gives
 * another group both the blocks and the current live state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.ArchiveNs
{
    public class DataBlockGroup
    {
        /// <summary>
        /// Also serves as the directory name used by FileArchiveDataRW.
        /// </summary>
        private string archiveUniqueName;

        public string ArchiveUniqueName
        {
            get
            {
                return archiveUniqueName;
            }
        }

        // 数据块列表
        private Dictionary<string, DataBlock> dataBlockDict = new Dictionary<string, DataBlock>();

        private Dictionary<Type, ArchiveDataItem> archiveDataMap = new Dictionary<Type, ArchiveDataItem>();

        public DataBlockGroup(string archiveUniqueName)
        {
            this.archiveUniqueName = archiveUniqueName;
        }

        public bool HasDataBlock()
        {
            return dataBlockDict.Count > 0;
        }

        public bool HasDataBlock(string archiveDataIdentity)
        {
            if (string.IsNullOrEmpty(archiveDataIdentity))
            {
                return false;
            }
            return dataBlockDict.ContainsKey(archiveDataIdentity);
        }

        /// <summary>
        /// Returns null instead of replacing when the identity is already present, so callers that
        /// chain SetDatas need the identity to be absent; a null identity throws from the
        /// dictionary.
        /// </summary>
        public DataBlock NewDataBlock(string archiveDataIdentity, ArchiveDataType archiveDataType)
        {
            if (dataBlockDict.TryGetValue(archiveDataIdentity, out DataBlock dataBlock))
            {
                return null;
            }
            dataBlock = new DataBlock(archiveDataIdentity, archiveDataType);
            dataBlockDict[archiveDataIdentity] = dataBlock;
            return dataBlock;
        }

        public void GetAllDataBlocks(ICollection<DataBlock> dataBlocks)
        {
            foreach (var (_, dataBlock) in dataBlockDict)
            {
                dataBlocks.Add(dataBlock);
            }
        }

        /// <summary>
        /// Tries the type's identities in priority order and decodes the first block with non-empty
        /// bytes. If ReadBytes throws, the error is logged and the object is returned still marked
        /// IsEmpty. When no block has data, an empty block goes under the first identity, replacing
        /// any empty one there, so a later SaveDataToBlock has a slot to fill. The object is cached
        /// before decoding, so a failed decode is not retried.
        /// </summary>
        public T GetData<T>() where T : IArchiveData
        {
            if (archiveDataMap.TryGetValue(typeof(T), out ArchiveDataItem item))
            {
                return (T)item.ArchiveData;
            }

            T data = Activator.CreateInstance<T>();
            data.IsEmpty = true;
            List<string> archiveDataIdentities = ArchiveUtility.GetArchiveDataIdentity(typeof(T));
            item = new ArchiveDataItem();
            item.ArchiveData = data;
            item.ArchiveDataIdentities = archiveDataIdentities;
            archiveDataMap[typeof(T)] = item;

            for (int i = 0; i < archiveDataIdentities.Count; i++)
            {
                if (dataBlockDict.TryGetValue(archiveDataIdentities[i], out DataBlock existDataBlock))
                {
                    byte[] datas = existDataBlock.DataBytes;
                    if (datas != null && datas.Length > 0)
                    {
                        try
                        {
                            data.ReadBytes(datas);
                            data.IsEmpty = false;
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                        return data;
                    }
                }
            }
            string firstArchiveDataIdentity = archiveDataIdentities[0];
            DataBlock dataBlock = new DataBlock(firstArchiveDataIdentity, data.DataType);
            dataBlockDict[firstArchiveDataIdentity] = dataBlock;
            return data;
        }

        /// <summary>
        /// Drops the decoded objects but keeps the blocks, so the next GetData decodes again from
        /// whatever bytes were last saved.
        /// </summary>
        public void ClearArchiveDatas()
        {
            archiveDataMap.Clear();
        }

        public void Clean()
        {
            archiveDataMap.Clear();
            dataBlockDict.Clear();
        }

        public void SaveDataToBlock()
        {
            SaveDataToBlock(dataBlockDict);
        }

        /// <summary>
        /// A failed SaveToBytes is logged, and that block keeps its previous bytes; blocks under a
        /// type's other identities are left as they were.
        /// </summary>
        public void SaveDataToBlock(Dictionary<string,DataBlock> dataBlocks)
        {
            foreach (var (_, item) in archiveDataMap)
            {
                if (item.ArchiveData != null)
                {
                    string firstArchiveDataIdentity = item.ArchiveDataIdentities[0];
                    if (!dataBlocks.TryGetValue(firstArchiveDataIdentity, out DataBlock dataBlock))
                    {
                        dataBlock = new DataBlock(firstArchiveDataIdentity, item.ArchiveData.DataType);
                        dataBlocks[firstArchiveDataIdentity] = dataBlock;
                    }
                    byte[] datas = null;
                    try
                    {
                        datas = item.ArchiveData.SaveToBytes();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        continue;
                    }
                    dataBlock.SetDatas(datas);
                }
            }
        }

        /// <summary>
        /// Clears the target, copies every block (sharing byte arrays), then encodes this group's
        /// live objects into the target's blocks. The target gets the current state while this
        /// group's own blocks stay unchanged.
        /// </summary>
        public void CopyTo(DataBlockGroup dataBlockGroup)
        {
            dataBlockGroup.Clean();
            foreach (var (archiveDataIdentity, dataBlock) in dataBlockDict)
            {
                dataBlockGroup.NewDataBlock(archiveDataIdentity, dataBlock.ArchiveDataType).SetDatas(dataBlock.DataBytes);
            }
            SaveDataToBlock(dataBlockGroup.dataBlockDict);
        }

        public void GetAllDatas(ICollection<IArchiveData> archiveDatas)
        {
            foreach (var (_, item) in archiveDataMap)
            {
                if (item.ArchiveData != null)
                {
                    archiveDatas.Add(item.ArchiveData);
                }
            }
        }

        /// <summary>
        /// Removes the blocks under every identity of each matching object, but the decoded objects
        /// themselves stay cached.
        /// </summary>
        public void RemoveAllDataBlockByData(Predicate<IArchiveData> match)
        {
            foreach (var (_, item) in archiveDataMap)
            {
                if (match(item.ArchiveData))
                {
                    foreach (var archiveDataIdentity in item.ArchiveDataIdentities)
                    {
                        dataBlockDict.Remove(archiveDataIdentity);
                    }
                }
            }
        }

        private class ArchiveDataItem
        {
            public IReadOnlyList<string> ArchiveDataIdentities;
            public IArchiveData ArchiveData;
        }
    }
}
