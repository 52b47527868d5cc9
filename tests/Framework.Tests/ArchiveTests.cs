using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FrameworkNs;
using FrameworkNs.ArchiveNs;
using FrameworkNs.UtilitiesNs;
using FrameworkNs.VersionNs;
using UnityEngine;
using Xunit;
using Fw = FrameworkNs.Framework;

namespace Framework.Tests
{
    /// <summary>
    /// Each slot is a folder under TempDir/Archives holding one file per data type.
    /// </summary>
    public class ArchiveTests : TestBase
    {
        private const uint DataVersion = 7;
        private const int ModuleScene = 4401;
        private const int ThrowScene = 4402;

        private static readonly byte[] Png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 3, 0, 0, 0, 2, 8, 6, 0, 0, 0 };

        private string ArchiveDir => Path.Combine(TempDir, "Archives");

        [Fact]
        public void InitListsOneInfoPerSlotWithItsHeaderAndReloadRescans()
        {
            var mgr = Start(typeof(SlotHeader));
            var hero = mgr.CreateNewArchive("Hero");
            hero.GetData<SlotHeader>().Chapter = "Two";
            mgr.SaveArchive(hero);
            mgr.SaveArchive(mgr.CreateNewArchive("Mage"));
            // A bare folder with no slot files must not be listed as a slot.
            Directory.CreateDirectory(Path.Combine(ArchiveDir, "NotASlot"));

            mgr = Restart(typeof(SlotHeader));

            Assert.Equal(new[] { "Hero", "Mage" }, mgr.ArchiveInfos.Select(i => i.FullName).OrderBy(n => n));
            var info = mgr.ArchiveInfos.Single(i => i.FullName == "Hero");
            Assert.Equal("Hero", info.DisplayName);
            // CreateTime is set when the slot is created, so it lies between a minute ago and the
            // later SaveTime.
            Assert.InRange(info.CreateTime, DateTime.Now.AddMinutes(-1).Ticks, info.SaveTime);
            Assert.False(info.IsAutoSave);
            Assert.Equal(DataVersion, info.Version);
            Assert.Equal(Application.version, info.GameVersion);
            Assert.Equal("Two", info.GetInfoData<SlotHeader>().Chapter);
            // SlotHeader is preloaded into the info; Mage never set it, so it stays empty.
            Assert.True(mgr.ArchiveInfos.Single(i => i.FullName == "Mage").GetInfoData<SlotHeader>().IsEmpty);

            PathUtil.CopyFolder(Path.Combine(ArchiveDir, "Hero"), Path.Combine(ArchiveDir, "Copied"));
            WaitDone(mgr.ReloadAllArchiveInfo());
            // A copied slot folder is a third slot once the infos are rescanned.
            Assert.Equal(3, mgr.ArchiveInfos.Count);
        }

        [Fact]
        public void RegisteredReaderAddsItsSlotsAndTheMainStoreWinsOverIt()
        {
            var oldDir = Path.Combine(TempDir, "OldArchives");
            var mgr = Start();
            // The first init writes into oldDir, the second switches the main store back, so
            // "Both" ends up with level 2 in oldDir and level 3 in the main store.
            WaitDone(mgr.InitAsync(DataVersion, NewRW(oldDir)));
            SaveNew(mgr, "Old", 1);
            SaveNew(mgr, "Both", 2);
            WaitDone(mgr.InitAsync(DataVersion, NewRW(ArchiveDir)));
            SaveNew(mgr, "Both", 3);

            mgr.RegisterArchiveDataReader(NewRW(oldDir));
            WaitDone(mgr.ReloadAllArchiveInfo());

            Assert.Equal(new[] { "Both", "Old" }, mgr.ArchiveInfos.Select(i => i.FullName).OrderBy(n => n));
            // The main store's copy wins, and the reader's duplicate folder is removed.
            Assert.False(Directory.Exists(Path.Combine(oldDir, "Both")));
            Assert.Equal(3, Load(mgr, "Both").GetData<Progress>().Level);
            var old = Load(mgr, "Old");
            Assert.Equal(1, old.GetData<Progress>().Level);
            mgr.SaveArchive(old);
            // Saving a slot read from a registered reader writes it into the main store.
            Assert.True(File.Exists(Path.Combine(ArchiveDir, "Old", "HeroProgress.json")));

            mgr.RegisterArchiveDataReader(new BrokenReader());
            // A throwing reader is logged, not propagated, and the slot list stays as before.
            Assert.Contains("disk gone", CaptureLog(() => WaitDone(mgr.ReloadAllArchiveInfo())));
            Assert.Equal(new[] { "Both", "Old" }, mgr.ArchiveInfos.Select(i => i.FullName).OrderBy(n => n));
        }

        [Fact]
        public void ASlotKeepsEachKindOfDataThroughSaveAndLoad()
        {
            var mgr = Start();
            var archive = mgr.CreateNewArchive("Hero");
            mgr.SetLoadedArchive(archive);
            Assert.True(archive.IsNewArchive);
            archive.GetData<Progress>().Level = 5;
            archive.GetData<Notes>().Text = "dragon slain";
            archive.GetData<Blob>().Bytes = new byte[] { 1, 2, 3 };
            var texture = new Texture2D(2, 2);
            texture.LoadImage(Png);
            archive.GetData<TextureArchiveData>().Texture2D = texture;

            mgr.SaveArchive(archive);

            Assert.False(archive.IsNewArchive);
            var slot = Path.Combine(ArchiveDir, "Hero");
            // Each file is named by the type's identity (HeroProgress for Progress) plus its
            // kind's extension; BasicInfo.json always comes with the slot.
            Assert.Equal(new[] { "BasicInfo.json", "Blob.bytes", "HeroProgress.json", "Notes.txt", "TextureArchiveData.png" },
                Directory.GetFiles(slot).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));

            mgr = Restart();
            var loaded = Load(mgr, "Hero");

            Assert.Same(loaded, mgr.CurArchive);
            Assert.False(loaded.IsNewArchive);
            Assert.Equal(5, loaded.GetData<Progress>().Level);
            Assert.False(loaded.GetData<Progress>().IsEmpty);
            Assert.Equal("dragon slain", loaded.GetData<Notes>().Text);
            Assert.Equal(new byte[] { 1, 2, 3 }, loaded.GetData<Blob>().Bytes);
            Assert.Equal(Png, loaded.GetData<TextureArchiveData>().Texture2D.EncodeToPNG());
            // SlotHeader was neither set nor preloaded here, so it loads as empty.
            Assert.True(loaded.GetData<SlotHeader>().IsEmpty);
        }

        [Fact]
        public void SaveAsAutoSaveDeleteReleaseAndLatest()
        {
            var mgr = Start();
            var archive = SaveNew(mgr, "Hero", 1);
            var heroInfo = archive.Info;

            mgr.SaveAsArchive(archive, "Copy");
            // SaveAs moves the archive onto the new slot's info.
            Assert.Equal("Copy", archive.Info.FullName);
            Assert.Equal(1, ReadSlot(mgr, "Copy").GetData<Progress>().Level);

            archive.GetData<Progress>().Level = 2;
            archive.GetData<Notes>().Text = "map";
            mgr.SaveAsArchive(archive, "Hero");
            // Saving as an existing name reuses that info object instead of adding a duplicate, so
            // the count stays at 2.
            Assert.Same(heroInfo, archive.Info);
            Assert.Equal(2, mgr.ArchiveInfos.Count);

            archive.GetData<Progress>().Level = 3;
            mgr.AutoSaveArchive(archive);
            var auto = archive.Info;
            Assert.StartsWith("Hero-Auto-", auto.FullName);
            Assert.Equal("Hero", auto.DisplayName);
            Assert.True(auto.IsAutoSave);
            // The auto-save name keeps the display name in front and becomes the latest slot.
            Assert.Same(auto, mgr.GetLaststArchiveInfo());

            mgr.ReleaseArchive(archive);
            Assert.True(auto.IsAutoSave);

            mgr = Restart();
            // Hero, Copy and the auto-save slot.
            Assert.Equal(3, mgr.ArchiveInfos.Count);
            Assert.Equal(2, ReadSlot(mgr, "Hero").GetData<Progress>().Level);
            var autoInfo = mgr.ArchiveInfos.Single(i => i.IsAutoSave);
            Assert.Same(autoInfo, mgr.GetLaststArchiveInfo());
            Assert.Equal(3, ReadSlot(mgr, autoInfo.FullName).GetData<Progress>().Level);
            Assert.Equal(1, ReadSlot(mgr, "Copy").GetData<Progress>().Level);

            mgr.DeleteArchive(autoInfo);
            // A null info must be ignored without throwing.
            mgr.DeleteArchive(null);
            Assert.False(Directory.Exists(Path.Combine(ArchiveDir, autoInfo.FullName)));
            Assert.Equal(new[] { "Copy", "Hero" }, mgr.ArchiveInfos.Select(i => i.FullName).OrderBy(n => n));

            var hero = Load(mgr, "Hero");
            Assert.Equal(2, hero.GetData<Progress>().Level);
            mgr.SaveAsArchive(hero, "Unread");
            // Notes read at load but not touched since must still reach the new slot.
            Assert.Equal("map", ReadSlot(mgr, "Unread").GetData<Notes>().Text);

            hero.GetData<Notes>().Text = null;
            Assert.Contains("ArgumentNullException", CaptureLog(() => mgr.SaveAsArchive(hero, "Failed")));
            // The failure is logged rather than thrown, and the slot still reads back the earlier
            // text.
            Assert.Equal("map", ReadSlot(mgr, "Failed").GetData<Notes>().Text);
        }

        [Fact]
        public void LoadGivesTheLoadedArchiveOrNothingWithoutAWrittenSlot()
        {
            var mgr = Start();
            // Nothing was chosen to load, so the result is null.
            Assert.Null(LoadCurrent(mgr));

            var unsaved = mgr.CreateNewArchive("Unsaved");
            mgr.SetArchiveInfoToBeLoaded(unsaved.Info);
            // An info whose slot was never written loads nothing.
            Assert.Null(LoadCurrent(mgr));

            mgr.SetLoadedArchive(unsaved);
            Assert.Same(unsaved, LoadCurrent(mgr));
            // An unsaved archive gives no latest info.
            Assert.Null(mgr.GetLaststArchiveInfo());
        }

        [Fact]
        public void DataIsReadUnderAnOlderIdentityAndSavedUnderTheFirst()
        {
            var mgr = Start();
            SaveNew(mgr, "Hero", 0);
            // Written under the older identity OldProgress; ProgressV2 must read it and save it
            // under its priority name.
            File.WriteAllText(Path.Combine(ArchiveDir, "Hero", "OldProgress.json"), "{\"Level\":4}");
            var archive = Load(mgr, "Hero");

            Assert.Equal(4, archive.GetData<ProgressV2>().Level);
            mgr.SaveArchive(archive);
            Assert.Contains("\"Level\":4", File.ReadAllText(Path.Combine(ArchiveDir, "Hero", "ProgressV2.json")));
        }

        [Fact]
        public void ModulesSaveAndLoadTheirDataThroughTheArchiveHooks()
        {
            var mgr = Start();
            RunCoroutine(Fw.ModuleMgr.LoadModulesAsync(ModuleScene, null));
            var module = Fw.ModuleMgr.GetModule<SaveModule>();
            module.Score = 42;
            module.Sub.Name = "pet";
            var archive = mgr.CreateNewArchive("Hero");
            SaveModule.Log.Clear();

            Fw.ModuleMgr.SaveModuleArchive(archive);
            mgr.SaveArchive(archive);

            // Order: before hooks, the module's own save, its submodules, then after hooks.
            Assert.Equal(new[] { "before-save", "save", "sub-save", "after-save" }, SaveModule.Log);
            mgr = Restart();
            RunCoroutine(Fw.ModuleMgr.LoadModulesAsync(ModuleScene, null));
            var info = mgr.ArchiveInfos.Single();
            Assert.InRange(info.CreateTime, DateTime.Now.AddMinutes(-1).Ticks, info.SaveTime);
            SaveModule.Log.Clear();

            RunCoroutine(Fw.ModuleMgr.LoadModuleArchiveAsync(Load(mgr, "Hero")));

            // Loading waits for the coroutine started in the before-load hook, which takes two
            // frames, before the load hooks run.
            Assert.Equal(new[] { "before-load", "slow-done", "load", "sub-load", "after-load" }, SaveModule.Log);
            module = Fw.ModuleMgr.GetModule<SaveModule>();
            Assert.Equal(42, module.Score);
            Assert.Equal("pet", module.Sub.Name);
        }

        [Fact]
        public void ModuleSaveRunsOnlyTheGivenTypesAndGoesOnPastAThrowingHook()
        {
            Start();
            RunCoroutine(Fw.ModuleMgr.LoadModulesAsync(ThrowScene, null));
            SaveModule.Log.Clear();

            var errors = CaptureLog(() => Fw.ModuleMgr.SaveModuleArchive(
                Fw.ArchiveMgr.CreateNewArchive("Hero"), new HashSet<Type> { typeof(ThrowingModule) }));

            // Only the given type runs, so SaveModule in the same scene is skipped; the after-save
            // hook still runs once the save hook has thrown.
            Assert.Equal(new[] { "thrower-after-save" }, SaveModule.Log);
            Assert.Contains("save failed", errors);
        }

        [Fact]
        public void VersionHolderChecksAVersionAgainstCompatibleAndLatest()
        {
            var mgr = Start();
            mgr.SetVersionHolder(new GameVersions());
            var holder = mgr.ArchiveVersionHolder;

            // Compatible is 3 and latest 5: versions from 3 up are compatible, and zero also
            // passes IsZeroOrCompatible.
            Assert.False(holder.IsCompatible(2));
            Assert.True(holder.IsCompatible(3));
            Assert.True(holder.IsZeroOrCompatible(0));
            Assert.False(holder.IsZeroOrCompatible(2));
            // An upgrade is needed for zero or for a compatible version below latest: 0 and 4 yes,
            // 2 (incompatible) and 5 no.
            Assert.Equal(new[] { true, false, true, false }, new ulong[] { 0, 2, 4, 5 }.Select(v => holder.UpgradeRequired(v)));
            Assert.True(holder.UpgradeRequired(4, 6));
            Assert.False(holder.UpgradeRequired(6, 6));
            // Zero also counts as latest.
            Assert.Equal(new[] { true, false, true }, new ulong[] { 0, 4, 5 }.Select(v => holder.IsLatest(v)));
        }

        [Fact]
        public void ArchiveUtilityNamesIdentitiesAndDataKinds()
        {
            // The empty identity is dropped, and the Priority 1 name comes first.
            Assert.Equal(new[] { "ProgressV2", "OldProgress" }, ArchiveUtility.GetArchiveDataIdentity(typeof(ProgressV2)));
            Assert.Equal(new[] { "Notes" }, ArchiveUtility.GetArchiveDataIdentity(typeof(Notes)));
            ArchiveUtility.GetArchiveDataIdentity(typeof(ClashA));
            // A second type claiming an identity already taken logs a conflict.
            Assert.Contains("conflict", CaptureLog(() => ArchiveUtility.GetArchiveDataIdentity(typeof(ClashB))));

            Assert.Equal("Hero", ArchiveUtility.GetDisplayName("Hero"));
            var autoName = ArchiveUtility.CreateAutoSaveName("Hero", new DateTime(2024, 1, 2, 3, 4, 5).Ticks);
            // Auto-save names are the display name, "-Auto-", then the save time as
            // year-month-day-hhmmss.
            Assert.Equal("Hero-Auto-2024-01-02-030405", autoName);
            Assert.Equal("Hero", ArchiveUtility.GetDisplayName(autoName));

            foreach (ArchiveDataType kind in Enum.GetValues(typeof(ArchiveDataType)))
            {
                var extension = ArchiveUtility.GetExtensionByArchiveDataType(kind);
                // Every kind's extension maps back to it, except Unknown, whose extension maps to
                // Bytes.
                Assert.Equal(kind == ArchiveDataType.Unknown ? ArchiveDataType.Bytes : kind, ArchiveUtility.GetArchiveDataTypeByExtension(extension));
            }
            // An unregistered extension gives Unknown.
            Assert.Equal(ArchiveDataType.Unknown, ArchiveUtility.GetArchiveDataTypeByExtension(".meta"));
            Assert.Equal(new[] { ArchiveDataType.Bytes, ArchiveDataType.Text, ArchiveDataType.JsonObject, ArchiveDataType.Texture2D, ArchiveDataType.Unknown },
                new[] { typeof(Blob), typeof(Notes), typeof(Progress), typeof(TextureArchiveData), typeof(string) }.Select(ArchiveUtility.GetArchiveDataTypeByType));

            var progress = new Progress { Level = 3 };
            progress.SaveAndRead();
            Assert.Equal(3, progress.Level);
            // Null text cannot be saved; the ArgumentNullException is logged, not thrown.
            Assert.Contains("ArgumentNullException", CaptureLog(() => new Notes().SaveAndRead()));
        }

        [Fact]
        public void JsonUtilityExClonesAppliesResetsComparesAndParses()
        {
            var a = new Progress { Level = 1 };
            var clone = JsonUtilityEx.Clone(a);
            Assert.NotSame(a, clone);
            Assert.True(JsonUtilityEx.Equals(a, clone));
            Assert.Null(JsonUtilityEx.Clone((Progress)null));
            var list = JsonUtilityEx.Clone(new List<Progress> { new ProgressV2 { Level = 2 } });
            // Cloning a list keeps each element's runtime subtype.
            Assert.IsType<ProgressV2>(list[0]);
            Assert.Equal(2, JsonUtilityEx.Clone(new Progress[] { new ProgressV2 { Level = 2 } })[0].Level);

            JsonUtilityEx.ApplyData(a, new Progress { Level = 9 });
            Assert.Equal(9, a.Level);
            JsonUtilityEx.ResetTo(a, clone);
            Assert.Equal(1, a.Level);
            Assert.False(JsonUtilityEx.Equals(a, new Progress()));

            Assert.True(JsonUtilityEx.TryParse("{\"Level\":6}", out Progress parsed));
            Assert.Equal(6, parsed.Level);
            Assert.False(JsonUtilityEx.TryParse("", out parsed));
            Assert.False(JsonUtilityEx.TryParse("{oops", out parsed));
            // Empty or malformed JSON gives false and a null result.
            Assert.Null(parsed);
        }

        [Fact]
        public void PathUtilCopiesAFolderTreeAndCountsItsFiles()
        {
            var source = Path.Combine(TempDir, "src");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "a");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "b");
            var dest = Path.Combine(TempDir, "dest");

            Assert.Equal(2, PathUtil.CopyFolder(source, dest));
            Assert.Equal("b", File.ReadAllText(Path.Combine(dest, "sub", "b.txt")));
            // Files already in dest make File.Copy fail, so a second copy gives -1.
            Assert.Equal(-1, PathUtil.CopyFolder(source, dest));
            File.Delete(Path.Combine(dest, "a.txt"));
            // Still -1: a.txt is copied again, but sub/b.txt already exists.
            Assert.Equal(-1, PathUtil.CopyFolder(source, dest));
            Assert.Equal(0, PathUtil.CopyFolder(Path.Combine(TempDir, "none"), dest));
            Assert.Equal(Directory.GetCurrentDirectory(), PathUtil.CurrentProjectDirectoy());
        }

        private ArchiveManager Start(params Type[] preload)
        {
            StartFramework();
            var mgr = Fw.ArchiveMgr;
            WaitDone(mgr.InitAsync(DataVersion, NewRW(ArchiveDir), preload));
            return mgr;
        }

        // A new launch of the game on the same folder.
        private ArchiveManager Restart(params Type[] preload)
        {
            // Disposing drops all in-memory state, so everything is read back from disk.
            Fw.Dispose();
            return Start(preload);
        }

        private static FileArchiveDataRW NewRW(string folder)
        {
            return new FileArchiveDataRW(Fw.FileManager.GetFileAccessorForPath(folder));
        }

        private static void WaitDone(AsyncOperate operate)
        {
            // Fails the test if the operation takes more than five seconds.
            Assert.True(SpinWait.SpinUntil(() => operate.IsDone, 5000));
        }

        private static Archive SaveNew(ArchiveManager mgr, string name, int level)
        {
            var archive = mgr.CreateNewArchive(name);
            archive.GetData<Progress>().Level = level;
            mgr.SaveArchive(archive);
            return archive;
        }

        private static Archive LoadCurrent(ArchiveManager mgr)
        {
            var operate = mgr.LoadArchiveAsync();
            WaitDone(operate);
            // The loaded archive, or null, is exposed through IEnumerator<Archive>.Current.
            return ((IEnumerator<Archive>)operate).Current;
        }

        private static Archive Load(ArchiveManager mgr, string name)
        {
            mgr.SetArchiveInfoToBeLoaded(mgr.ArchiveInfos.Single(i => i.FullName == name));
            return LoadCurrent(mgr);
        }

        private static Archive ReadSlot(ArchiveManager mgr, string name)
        {
            var current = mgr.CurArchive;
            var archive = Load(mgr, name);
            if (current != null)
            {
                // The previously loaded archive is made current again, so the test's own archive
                // stays the current one.
                mgr.SetLoadedArchive(current);
            }
            return archive;
        }

        private class BrokenReader : IArchiveDataReader
        {
            /// <summary>
            /// Throws while slots are listed, so Read and Remove are never reached.
            /// </summary>
            public IEnumerable<DataBlockGroup> ReadAllDataBlockGroup(IList<Type> preloadArchiveDataTypes) => throw new IOException("disk gone");

            public void Read(DataBlockGroup dataBlockGroup)
            {
            }

            public void Remove(DataBlockGroup dataBlockGroup)
            {
            }
        }

        [Serializable]
        [ArchiveDataIdentity("HeroProgress")]
        public class Progress : ArchiveData
        {
            public int Level;
        }

        [Serializable]
        [ArchiveDataIdentity("OldProgress")]
        [ArchiveDataIdentity("")]
        [ArchiveDataIdentity("ProgressV2", Priority = 1)]
        public class ProgressV2 : Progress
        {
        }

        [Serializable]
        public class SlotHeader : ArchiveData, IArchiveInfoData
        {
            public string Chapter;
        }

        public class Notes : ITextArchiveData
        {
            public bool IsEmpty { get; set; }
            public string Text { get; set; }
        }

        public class Blob : IRawTextArchiveData
        {
            public bool IsEmpty { get; set; }
            public byte[] Bytes { get; set; }
        }

        [ArchiveDataIdentity("Clash")]
        public class ClashA : ArchiveData
        {
        }

        [ArchiveDataIdentity("Clash")]
        public class ClashB : ArchiveData
        {
        }

        [Serializable]
        public class ModuleSave : ArchiveData
        {
            public int Score;
            public string PetName;
        }

        private class GameVersions : ArchiveVersionHolder
        {
            public override ulong CompatibleVersion => 3;
            public override ulong LatestVersion => 5;
        }

        /// <summary>
        /// SaveModule is in both scenes; ThrowingModule only in ThrowScene.
        /// </summary>
        [ModuleScene(ModuleScene, ThrowScene)]
        public class SaveModule : IModule, IHoldSubModule, IArchiveableModule, IArchiveBeforeSaveProcessModule,
            IArchiveAfterSaveProcessModule, IArchiveBeforeLoadProcessModule, IArchiveAfterLoadProcessModule
        {
            public static readonly List<string> Log = new List<string>();
            public readonly SavePet Sub = new SavePet();
            public int Score;

            public IReadOnlyList<ISubModule> SubModules => new ISubModule[] { Sub };

            public void OnBeforeSaveArchive(ArchiveContext archiveContext) => Log.Add("before-save");

            public void OnSaveArchive(ArchiveContext archiveContext)
            {
                Log.Add("save");
                archiveContext.GetData<ModuleSave>().Score = Score;
            }

            public void OnAfterSaveArchive(ArchiveContext archiveContext) => Log.Add("after-save");

            public void OnBeforeLoadArchive(ArchiveContext archiveContext)
            {
                Log.Add("before-load");
                archiveContext.StartCoroutine(Slow());
            }

            private static IEnumerator Slow()
            {
                yield return null;
                yield return null;
                Log.Add("slow-done");
            }

            public void OnLoadArchive(ArchiveContext archiveContext)
            {
                Log.Add("load");
                Score = archiveContext.GetData<ModuleSave>().Score;
            }

            public void OnAfterLoadArchive(ArchiveContext archiveContext) => Log.Add("after-load");
        }

        public class SavePet : ISubModule, IArchiveableModule
        {
            public string Name;

            public void OnSaveArchive(ArchiveContext archiveContext)
            {
                SaveModule.Log.Add("sub-save");
                archiveContext.GetData<ModuleSave>().PetName = Name;
            }

            public void OnLoadArchive(ArchiveContext archiveContext)
            {
                SaveModule.Log.Add("sub-load");
                Name = archiveContext.GetData<ModuleSave>().PetName;
            }
        }

        [ModuleScene(ThrowScene)]
        public class ThrowingModule : IModule, IArchiveableModule, IArchiveAfterSaveProcessModule
        {
            public void OnSaveArchive(ArchiveContext archiveContext) => throw new InvalidOperationException("save failed");

            public void OnLoadArchive(ArchiveContext archiveContext)
            {
            }

            public void OnAfterSaveArchive(ArchiveContext archiveContext) => SaveModule.Log.Add("thrower-after-save");
        }
    }
}
