/*
 * Keeps the in-memory list of known archive infos, the info chosen for loading and the currently
 * loaded archive, and hands all storage work to a private ArchiveLoader. InitAsync must run first:
 * it passes version and writer to the loader and stores the preload types that every reload uses.
 * Each save method calls the loader and then updates archiveInfos and IsNewArchive, so the list
 * matches what was written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkNs.IoC;

namespace FrameworkNs.ArchiveNs
{
    [Service(true)]
    public class ArchiveManager
    {
        private readonly ArchiveLoader archiveLoader = new ArchiveLoader();

        private readonly List<IArchiveInfo> archiveInfos = new List<IArchiveInfo>();
        private Archive curArchive;
        /// <summary>
        /// Info chosen for the next LoadArchiveAsync; the two setters below keep it in step with
        /// curArchive.
        /// </summary>
        private IArchiveInfo loadArchiveInfo;
        private IArchiveVersionHolder archiveVersionHolder;

        private uint version;
        private Type[] preloadArchiveDataTypes;
        internal ArchiveManager()
        {

        }

        /// <summary>
        /// 读取档案的索引
        /// </summary>
        public IArchiveInfo LoadArchiveInfo
        {
            get
            {
                return loadArchiveInfo;
            }
        }

        /// <summary>
        /// 当前读取档案
        /// </summary>
        public Archive CurArchive
        {
            get
            {
                return curArchive;
            }
        }

        /// <summary>
        /// 是否有档信息
        /// </summary>
        public bool HasArchiveInfo
        {
            get
            {
                return archiveInfos.Count > 0;
            }
        }

        /// <summary>
        /// 是否有读取档案
        /// </summary>
        public bool IsLoadedArchive
        {
            get
            {
                return curArchive != null;
            }
        }

        /// <summary>
        /// 获取存档数据的版本号
        /// </summary>
        public uint Version
        {
            get
            {
                return version;
            }
        }

        /// <summary>
        /// 获取档案信息
        /// </summary>
        public IReadOnlyList<IArchiveInfo> ArchiveInfos
        {
            get
            {
                return archiveInfos;
            }
        }

        public IArchiveVersionHolder ArchiveVersionHolder { get => archiveVersionHolder;}

        /// <summary>
        /// 设置存档版本保持器
        /// </summary>
        /// <param name="archiveVersionHolder"></param>
        public void SetVersionHolder(IArchiveVersionHolder archiveVersionHolder)
        {
            this.archiveVersionHolder = archiveVersionHolder;
        }

        /// <summary>
        /// 异步初始化
        /// </summary>
        /// <param name="version"></param>
        /// <param name="archiveDataRW"></param>
        /// <param name="preloadArchiveDataTypes"></param>
        /// <returns></returns>
        public AsyncOperate InitAsync(uint version, IArchiveDataRW archiveDataRW, params Type[] preloadArchiveDataTypes)
        {
            this.version = version;
            archiveLoader.SetVersion(version);
            archiveLoader.SetArchiveDataRW(archiveDataRW);
            this.preloadArchiveDataTypes = preloadArchiveDataTypes;
            return ReloadAllArchiveInfo();
        }

        /// <summary>
        /// 注册存档数据读取
        /// </summary>
        /// <param name="archiveDataReader"></param>
        public void RegisterArchiveDataReader(IArchiveDataReader archiveDataReader)
        {
            archiveLoader.RegisterArchiveDataReader(archiveDataReader);
        }

        /// <summary>
        /// 重新加载所有的存档信息
        /// </summary>
        /// <returns></returns>
        public AsyncOperate ReloadAllArchiveInfo()
        {
            // The list is emptied at once but refilled only when the returned operation finishes
            // on the loader's thread.
            archiveInfos.Clear();
            return archiveLoader.LoadAllInfoAsync(archiveInfos, preloadArchiveDataTypes);
        }

        /// <summary>
        /// 创建一个新存档
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Archive CreateNewArchive(string name)
        {
            Archive archive = archiveLoader.CreateNewArchive(name);
            // The flag stays true until the first save, auto-save or save-as clears it.
            archive.IsNewArchive = true;
            return archive;
        }

        /// <summary>
        /// 设置预读取的档信息块
        /// </summary>
        /// <param name="archiveInfo"></param>
        public void SetArchiveInfoToBeLoaded(IArchiveInfo archiveInfo)
        {
            loadArchiveInfo = archiveInfo;
            // Clearing curArchive makes the next LoadArchiveAsync read this info instead of
            // returning the cached archive.
            curArchive = null;
        }

        /// <summary>
        /// 设置读取回来的档案
        /// </summary>
        /// <param name="loadedArchvie"></param>
        public void SetLoadedArchive(Archive loadedArchvie)
        {
            // Throws NullReferenceException on a null archive.
            loadArchiveInfo = loadedArchvie.Info;
            curArchive = loadedArchvie;
        }

        /// <summary>
        /// 读取存档
        /// </summary>
        /// <returns></returns>
        public ArchiveAsyncOperate LoadArchiveAsync()
        {
            ArchiveAsyncOperate operate = new ArchiveAsyncOperate();
            // A loaded archive is returned as is, and with no chosen info the operation completes
            // with null. Otherwise the loader's callback stores the result in curArchive.
            if (IsLoadedArchive)
            {
                operate.SetArchive(curArchive);
                return operate;
            }
            if (loadArchiveInfo == null)
            {
                operate.SetArchive(null);
                return operate;
            }
            return archiveLoader.LoadArchiveAsync(loadArchiveInfo, archive =>
            {
                curArchive = archive;
            });
        }

        public void SaveArchive(Archive archive)
        {
            // 写入的时机，保证档案信息是最新的
            archiveInfos.Remove(archive.Info);
            // Removing first and adding afterwards keeps one entry per info and moves it to the
            // end; a new archive not yet listed is simply added.
            archiveLoader.SaveArchive(archive);
            archiveInfos.Add(archive.Info);
            archive.IsNewArchive = false;
        }

        public void SaveAsArchive(Archive archive, string archiveName)
        {
            // An existing info with the same FullName is overwritten in place instead of creating
            // a second entry.
            IArchiveInfo overrideArchiveInfo = archiveInfos.FirstOrDefault(archiveInfo => archiveInfo.FullName == archiveName);
            if (overrideArchiveInfo != null)
            {
                SaveAsArchive(archive, overrideArchiveInfo);
                return;
            }
            archiveLoader.SaveAsArchive(archive, archiveName);
            archiveInfos.Add(archive.Info);
            archive.IsNewArchive = false;
        }

        public void SaveAsArchive(Archive archive, IArchiveInfo overrideArchiveInfo)
        {
            // The list is left as is, since the archive's Info becomes overrideArchiveInfo, which
            // the name-based overload above takes from the list.
            archiveLoader.SaveAsArchive(archive, overrideArchiveInfo);
            archive.IsNewArchive = false;
        }

        public void AutoSaveArchive(Archive archive)
        {
            archiveLoader.AutoSaveArchive(archive);
            // The auto-save gets its own new info, so it is appended as a separate entry.
            archiveInfos.Add(archive.Info);
            if (archive.IsNewArchive)
            {
                archive.IsNewArchive = false;
            }
        }

        public void ReleaseArchive(Archive archive)
        {
            archiveLoader.ReleaseArchive(archive);
        }

        /// <summary>
        /// Null is ignored; otherwise the loader removes the storage and the info is dropped from
        /// the list.
        /// </summary>
        public void DeleteArchive(IArchiveInfo archiveInfo)
        {
            if (archiveInfo == null)
            {
                return;
            }
            archiveLoader.DeleteArchive(archiveInfo);
            archiveInfos.Remove(archiveInfo);
        }

        /// <summary>
        /// Picks the info with the strictly greatest SaveTime, so on ties the earlier entry wins,
        /// e.g. times 5, 9, 9 pick the second entry. If every SaveTime is zero or negative, it
        /// returns null even though the list is not empty.
        /// </summary>
        public IArchiveInfo GetLaststArchiveInfo()
        {
            if (archiveInfos.Count <= 0)
            {
                return null;
            }
            IArchiveInfo latestArchiveInfo = null;
            long latestSaveTime = 0;
            foreach (var archiveInfo in archiveInfos)
            {
                if (archiveInfo.SaveTime > latestSaveTime)
                {
                    latestSaveTime = archiveInfo.SaveTime;
                    latestArchiveInfo = archiveInfo;
                }
            }
            return latestArchiveInfo;
        }
    }
}
