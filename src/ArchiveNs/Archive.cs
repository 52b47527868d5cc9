/*
 * Abstract base for a save archive, exposing its info, data block group, typed data lookup, data
 * clearing and a new-archive flag.
 */
namespace FrameworkNs.ArchiveNs
{
    public abstract class Archive
    {
        public bool IsNewArchive { get; set; }
        public abstract IArchiveInfo Info { get; }
        public abstract DataBlockGroup DataBlockGroup { get; }
        public abstract T GetData<T>() where T: class, IArchiveData;
        public abstract void ClearData();
    }
}
