/*
 * Read-only summary of a stored archive: names, create and save times, auto-save flag, versions,
 * editor flag, plus typed access to its info data.
 */
namespace FrameworkNs.ArchiveNs
{
    public interface IArchiveInfo
    {
        string DisplayName { get; }
        string FullName { get; }
        long CreateTime { get; }
        long SaveTime { get; }
        bool IsAutoSave { get; }
        uint Version { get; }
        string GameVersion { get; }
        bool IsEditor { get; }

        T GetInfoData<T>() where T : IArchiveData, IArchiveInfoData;
    }
}
