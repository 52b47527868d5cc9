/*
 * Archive info that reads all its metadata from one data block group. Init stores the group and
 * reader and derives both names from the group's unique name. Each IArchiveInfo time, version and
 * flag property looks up InternalBasicArchiveData in the group on every access rather than caching
 * it. ClearDetailDatas keeps only info data blocks.
 */
using System;

namespace FrameworkNs.ArchiveNs
{
    internal class InternalArchiveInfo : IArchiveInfo
    {
        private DataBlockGroup dataBlockGroup;
        private string displayName;
        private string fullName;

        public DataBlockGroup DataBlockGroup => dataBlockGroup;

        public string DisplayName => displayName;
        public string FullName => fullName;
        public IArchiveDataReader ArchiveDataReader => archiveDataReader;
        string IArchiveInfo.DisplayName => displayName;
        string IArchiveInfo.FullName => fullName;
        /// <summary>
        /// Until Init runs dataBlockGroup is null, so this and the other basic-info properties
        /// would throw NullReferenceException.
        /// </summary>
        long IArchiveInfo.CreateTime => this.GetInfoData<InternalBasicArchiveData>().CreateTime;
        long IArchiveInfo.SaveTime => this.GetInfoData<InternalBasicArchiveData>().SaveTime;
        bool IArchiveInfo.IsAutoSave => this.GetInfoData<InternalBasicArchiveData>().IsAutoSave;
        uint IArchiveInfo.Version => this.GetInfoData<InternalBasicArchiveData>().Version;
        string IArchiveInfo.GameVersion => this.GetInfoData<InternalBasicArchiveData>().GameVersion;
        bool IArchiveInfo.IsEditor => this.GetInfoData<InternalBasicArchiveData>().IsEditor;

        private IArchiveDataReader archiveDataReader;

        public T GetInfoData<T>() where T : IArchiveData, IArchiveInfoData
        {
            return dataBlockGroup.GetData<T>();
        }

        /// <summary>
        /// SaveDataToBlock runs first, so blocks are written from the live data objects before
        /// non-info blocks are dropped and the data objects cleared.
        /// </summary>
        internal void ClearDetailDatas()
        {
            dataBlockGroup.SaveDataToBlock();
            dataBlockGroup.RemoveAllDataBlockByData(d => d is not IArchiveInfoData);
            dataBlockGroup.ClearArchiveDatas();
        }

        /// <summary>
        /// fullName must be assigned before displayName, because the display name is derived from
        /// the FullName property.
        /// </summary>
        public void Init(DataBlockGroup dataBlockGroup, IArchiveDataReader archiveDataReader)
        {
            this.archiveDataReader = archiveDataReader;
            this.dataBlockGroup = dataBlockGroup;
            fullName = dataBlockGroup.ArchiveUniqueName;
            displayName = ArchiveUtility.GetDisplayName(FullName);
        }

        public void SetArchiveDataReader(IArchiveDataReader archiveDataReader)
        {
            this.archiveDataReader = archiveDataReader;
        }
    }
}
