/*
 * Hook run before an archive is saved, given the archive context.
 */
namespace FrameworkNs.ArchiveNs
{
    public interface IArchiveBeforeSaveProcessModule
    {
        void OnBeforeSaveArchive(ArchiveContext archiveContext);
    }
}
