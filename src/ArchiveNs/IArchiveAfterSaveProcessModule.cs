/*
 * Hook run after an archive has been saved, given the archive context.
 */
namespace FrameworkNs.ArchiveNs
{
    public interface IArchiveAfterSaveProcessModule
    {
        void OnAfterSaveArchive(ArchiveContext archiveContext);
    }
}
