/*
 * Serializable basic info stored under the identity "BasicInfo": create and save times, auto-save
 * flag, version, game version and editor flag. Being IArchiveInfoData, ClearDetailDatas keeps its
 * block.
 */
using System;

using UnityEngine;

namespace FrameworkNs.ArchiveNs
{
    /// <summary>
    /// Values live in private SerializeField fields so Unity serialization stores them. The uint
    /// Version property hides the ulong Version field inherited from ArchiveData, and
    /// IArchiveInfo.Version reads this uint.
    /// </summary>
    [Serializable]
    [ArchiveDataIdentity("BasicInfo")]
    internal class InternalBasicArchiveData : ArchiveData, IArchiveInfoData
    {
        [SerializeField] private long createTime;
        [SerializeField] private long saveTime;
        [SerializeField] private bool isAutoSave;
        [SerializeField] private uint version;
        [SerializeField] private string gameVersion;
        [SerializeField] private bool isEditor;

        public long CreateTime
        {
            get => createTime;
            set => createTime = value;
        }

        public long SaveTime
        {
            get => saveTime;
            set => saveTime = value;
        }

        public bool IsAutoSave
        {
            get => isAutoSave;
            set => isAutoSave = value;
        }

        public uint Version
        {
            get => version;
            set => version = value;
        }

        public string GameVersion
        {
            get => gameVersion;
            set => gameVersion = value;
        }

        public bool IsEditor
        {
            get => isEditor;
            set => isEditor = value;
        }
    }
}
