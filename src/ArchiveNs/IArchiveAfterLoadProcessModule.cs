/*
 * Hook run after an archive has loaded, given the archive context.
 */
namespace FrameworkNs.ArchiveNs
{
    public interface IArchiveAfterLoadProcessModule
    {
        void OnAfterLoadArchive(ArchiveContext archiveContext);
    }
}
