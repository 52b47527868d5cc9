/*
 * Creates, lists, loads, saves and deletes archives by moving InternalArchiveInfo and
 * DataBlockGroup objects between in-memory archives and a set of IArchiveDataReader sources.
 * Listing runs on a background thread that asks every registered reader, plus the single
 * IArchiveDataRW, for block groups holding only preload data. Saving always goes through the
 * IArchiveDataRW: live data becomes a DataBlockGroup, the info is rebound to that writer, and the
 * group is written. SetVersion and SetArchiveDataRW must run before listing or saving, since both
 * values are used on those paths.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using System.Collections;
using FrameworkNs.IoC;

namespace FrameworkNs.ArchiveNs
{
    internal sealed class ArchiveLoader
    {
        /// <summary>
        /// Put in front of every listing's preload list so each archive info gets its basic data
        /// (times, version, auto-save flag) during the scan.
        /// </summary>
        private static readonly Type[] preloadTypes = new Type[]
        {
            typeof(InternalBasicArchiveData),
        };

        private readonly List<IArchiveDataReader> archiveDataReaders = new List<IArchiveDataReader>();

        [DependencyInjection]
        private FileSystemNs.FileManager fileManager;

        private IArchiveDataRW archiveDataRW;

        private uint version;

        public void SetVersion(uint version)
        {
            this.version = version;
        }

        public void RegisterArchiveDataReader(IArchiveDataReader archiveDataReader)
        {
            if (archiveDataReader == null)
            {
                return;
            }
            archiveDataReaders.Add(archiveDataReader);
        }

        public void SetArchiveDataRW(IArchiveDataRW archiveDataRW)
        {
            this.archiveDataRW = archiveDataRW;
        }

        /// <summary>
        /// Returns at once and runs the scan on a new thread, so callers must wait on the returned
        /// operation before reading archiveInfos. AddRange throws on the calling thread if
        /// preloadArchiveDataTypes is null.
        /// </summary>
        public AsyncOperate LoadAllInfoAsync(ICollection<IArchiveInfo> archiveInfos, IList<Type> preloadArchiveDataTypes)
        {
            AsyncOperate asyncOperate = new AsyncOperate();
            List<Type> readPreloadArchiveDataTypes = new List<Type>(preloadTypes);
            readPreloadArchiveDataTypes.AddRange(preloadArchiveDataTypes);
            // Readers are copied so later registrations don't change the running scan;
            // archiveDataRW goes last so its groups win over same-named groups from other readers.
            List<IArchiveDataReader> tempReaders = new List<IArchiveDataReader>();
            tempReaders.AddRange(archiveDataReaders);
            tempReaders.Add(archiveDataRW);
            new System.Threading.Thread(() =>
            {
                Dictionary<string, InternalArchiveInfo> tempArchiveInfoDict = new Dictionary<string, InternalArchiveInfo>();
                for (int i = 0; i < tempReaders.Count; i++)
                {
                    IArchiveDataReader reader = tempReaders[i];
                    // Progress is reported before each reader: with three readers it goes 0, 0.33,
                    // 0.67, then 1 after the loop.
                    asyncOperate.SetProgress((float)i / tempReaders.Count);
                    try
                    {
                        foreach (var dataBlockGroup in reader.ReadAllDataBlockGroup(readPreloadArchiveDataTypes))
                        {
                            InternalArchiveInfo archiveInfo = new InternalArchiveInfo();
                            archiveInfo.Init(dataBlockGroup, reader);
                            try
                            {
                                // When a group with the same FullName was already seen, the
                                // earlier one is replaced in the dictionary. Unless it came from
                                // archiveDataRW, it is also removed from its own reader's storage.
                                // A failure there is only logged, so the newer entry is still
                                // kept.
                                if (tempArchiveInfoDict.TryGetValue(archiveInfo.FullName, out InternalArchiveInfo preArchiveInfo))
                                {
                                    if (preArchiveInfo.ArchiveDataReader != archiveDataRW)
                                    {
                                        preArchiveInfo.ArchiveDataReader?.Remove(preArchiveInfo.DataBlockGroup);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                UnityEngine.Debug.LogException(e);
                            }
                            tempArchiveInfoDict[archiveInfo.FullName] = archiveInfo;
                        }
                    }
                    catch (Exception e)
                    {
                        // A reader that throws is logged and skipped; groups it yielded before
                        // failing stay in the dictionary.
                        UnityEngine.Debug.LogException(e);
                    }
                }
                // Results reach archiveInfos only here, in one call after all readers finish.
                UtilitiesNs.CollectionUtility.AddRange<IArchiveInfo>(archiveInfos, tempArchiveInfoDict.Values);
                asyncOperate.SetProgress(1f);

            }).Start();
            return asyncOperate;
        }

        /// <summary>
        /// The new info has no reader, so LoadArchiveAsync returns null for it and DeleteArchive
        /// leaves storage untouched until the first save binds it to archiveDataRW.
        /// </summary>
        public Archive CreateNewArchive(string archiveName)
        {
            DateTime dateTime = DateTime.Now;
            DataBlockGroup dataBlockGroup = new DataBlockGroup(archiveName);
            InternalArchiveInfo archiveInfo = new InternalArchiveInfo();
            archiveInfo.Init(dataBlockGroup, null);
            InternalBasicArchiveData basicArchiveData = archiveInfo.GetInfoData<InternalBasicArchiveData>();
            basicArchiveData.CreateTime = dateTime.Ticks;
            basicArchiveData.IsAutoSave = false;
            basicArchiveData.Version = version;
            basicArchiveData.GameVersion = UnityEngine.Application.version;
            basicArchiveData.IsEditor = UnityEngine.Application.isEditor;

            return new InternalArchive(archiveInfo);
        }

        /// <summary>
        /// Reads synchronously on the calling thread, and the callback runs before the returned
        /// operation is completed. A null or foreign info, or one without a reader, yields a null
        /// archive through both the callback and the operation.
        /// </summary>
        public ArchiveAsyncOperate LoadArchiveAsync(IArchiveInfo archiveInfo, Action<Archive> callback)
        {
            ArchiveAsyncOperate operate = new ArchiveAsyncOperate();
            if (archiveInfo is not InternalArchiveInfo internalArchiveInfo)
            {
                callback?.Invoke(null);
                operate.SetArchive(null);
                return operate;
            }
            IArchiveDataReader dataReader = internalArchiveInfo.ArchiveDataReader;
            if (dataReader == null)
            {
                callback?.Invoke(null);
                operate.SetArchive(null);
                return operate;
            }
            dataReader.Read(internalArchiveInfo.DataBlockGroup);
            InternalArchive archive = new InternalArchive(internalArchiveInfo);
            callback?.Invoke(archive);
            operate.SetArchive(archive);
            return operate;
        }

        private UnityEngine.ILogger logger
        {
            get
            {
                return UnityEngine.Debug.unityLogger;
            }
        }

        /// <summary>
        /// Stamps save time, version, game version and editor flag and clears IsAutoSave, then
        /// writes; CreateTime is left as it was. Anything that is not an InternalArchive is logged
        /// and ignored.
        /// </summary>
        public void SaveArchive(Archive archive)
        {
            if (archive is not InternalArchive internalArchive)
            {
                logger.LogError(nameof(Archive), $"参数{nameof(archive)}不是指定的类型 {typeof(InternalArchive)}");
                return;
            }
            DateTime dateTime = DateTime.Now;
            InternalBasicArchiveData basicArchiveData = internalArchive.GetData<InternalBasicArchiveData>();
            basicArchiveData.SaveTime = dateTime.Ticks;
            basicArchiveData.Version = version;
            basicArchiveData.GameVersion = UnityEngine.Application.version;
            basicArchiveData.IsEditor = UnityEngine.Application.isEditor;
            basicArchiveData.IsAutoSave = false;
            WriteArchive(internalArchive);
        }

        /// <summary>
        /// Rebinding the info to archiveDataRW before writing means later loads and deletes of this
        /// archive go through the writer, even if another reader first listed it.
        /// </summary>
        private void WriteArchive(InternalArchive internalArchive)
        {
            DataBlockGroup dataBlockGroup = internalArchive.SaveToDataBlockGroup();
            internalArchive.ArchiveInfo.SetArchiveDataReader(archiveDataRW);
            archiveDataRW.Write(dataBlockGroup);
        }

        /// <summary>
        /// Builds a fresh info named archiveName bound to archiveDataRW and moves the archive onto
        /// it. SaveArchive then writes it, so SaveTime ends a moment after CreateTime.
        /// </summary>
        public void SaveAsArchive(Archive archive, string archiveName)
        {
            if (archive is not InternalArchive internalArchive)
            {
                logger.LogError(nameof(Archive), $"参数{nameof(archive)}不是指定的类型 {typeof(InternalArchive)}");
                return;
            }
            DateTime dateTime = DateTime.Now;
            DataBlockGroup dataBlockGroup = new DataBlockGroup(archiveName);
            InternalArchiveInfo archiveInfo = new InternalArchiveInfo();
            archiveInfo.Init(dataBlockGroup, archiveDataRW);
            SetNewArchiveInfo(internalArchive, archiveInfo, dateTime.Ticks);
            SaveArchive(archive);
        }

        public void SaveAsArchive(Archive archive, IArchiveInfo overrideToArchiveInfo)
        {
            if (archive is not InternalArchive internalArchive)
            {
                logger.LogError(nameof(Archive), $"参数{nameof(archive)}不是指定的类型 {typeof(InternalArchive)}");
                return;
            }
            if (overrideToArchiveInfo is not InternalArchiveInfo overrideToInternalArchiveInfo)
            {
                logger.LogError(nameof(Archive), $"参数{nameof(overrideToArchiveInfo)}不是指定的类型 {typeof(InternalArchiveInfo)}");
                return;
            }
            // A target owned by another reader is deleted from that source first, since the write
            // below stores it through archiveDataRW instead.
            if (overrideToInternalArchiveInfo.ArchiveDataReader != archiveDataRW)
            {
                overrideToInternalArchiveInfo.ArchiveDataReader?.Remove(overrideToInternalArchiveInfo.DataBlockGroup);
            }
            if (archive.Info == overrideToArchiveInfo)
            {
                SaveArchive(archive);
                return;
            }
            DateTime dateTime = DateTime.Now;
            SetNewArchiveInfo(internalArchive, overrideToInternalArchiveInfo, dateTime.Ticks);
            SaveArchive(archive);
        }

        /// <summary>
        /// Copies the source group's blocks plus its live, unsaved data into the target group, then
        /// calls ClearDetailDatas on the source. It stamps the target's basic data with createTime
        /// as both creation and save time and points the archive at the target. The copy comes
        /// first because it reads the source's live data.
        /// </summary>
        private void SetNewArchiveInfo(InternalArchive internalArchive, InternalArchiveInfo targetArchiveInfo, long createTime)
        {
            InternalArchiveInfo archiveInfo = internalArchive.ArchiveInfo;
            archiveInfo.DataBlockGroup.CopyTo(targetArchiveInfo.DataBlockGroup);
            archiveInfo.ClearDetailDatas();
            InternalBasicArchiveData basicArchiveData = targetArchiveInfo.GetInfoData<InternalBasicArchiveData>();
            basicArchiveData.CreateTime = createTime;
            basicArchiveData.SaveTime = createTime;
            basicArchiveData.IsAutoSave = false;
            basicArchiveData.Version = version;
            basicArchiveData.GameVersion = UnityEngine.Application.version;
            basicArchiveData.IsEditor = UnityEngine.Application.isEditor;
            internalArchive.ArchiveInfo = targetArchiveInfo;
        }

        public void AutoSaveArchive(Archive archive)
        {
            if (archive is not InternalArchive internalArchive)
            {
                logger.LogError(nameof(Archive), $"参数{nameof(archive)}不是指定的类型 {typeof(InternalArchive)}");
                return;
            }
            // Builds the auto-save name from the current DisplayName plus a time suffix, e.g.
            // Slot1 becomes Slot1-Auto- followed by the yyyy-MM-dd-HHmmss stamp.
            InternalArchiveInfo headInternalArchiveInfo = internalArchive.ArchiveInfo;
            DateTime dateTime = DateTime.Now;
            long time = dateTime.Ticks;
            DataBlockGroup dataBlockGroup = new DataBlockGroup(ArchiveUtility.CreateAutoSaveName(headInternalArchiveInfo.DisplayName, time));
            InternalArchiveInfo archiveInfo = new InternalArchiveInfo();
            archiveInfo.Init(dataBlockGroup, archiveDataRW);
            SetNewArchiveInfo(internalArchive, archiveInfo, time);
            // Set after SetNewArchiveInfo, which clears the flag, and written via WriteArchive
            // rather than SaveArchive, which would clear it again; the archive's Info now refers
            // to the auto-save copy.
            archiveInfo.GetInfoData<InternalBasicArchiveData>().IsAutoSave = true;
            WriteArchive(internalArchive);
        }

        /// <summary>
        /// Ignores infos that are not InternalArchiveInfo and infos with no reader; errors from the
        /// reader are logged, not thrown.
        /// </summary>
        public void DeleteArchive(IArchiveInfo archiveInfo)
        {
            if (archiveInfo is not InternalArchiveInfo internalArchiveInfo)
            {
                return;
            }
            try
            {
                internalArchiveInfo.ArchiveDataReader?.Remove(internalArchiveInfo.DataBlockGroup);
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
        }

        public void ReleaseArchive(Archive archive)
        {
            if (archive is not InternalArchive internalArchive)
            {
                logger.LogError(nameof(Archive), $"参数{nameof(archive)}不是指定的类型 {typeof(InternalArchive)}");
                return;
            }
            internalArchive.ArchiveInfo.ClearDetailDatas();
        }
    }
}
