/*
 * Hook run before an archive loads, given the archive context.
 */
namespace FrameworkNs.ArchiveNs
{
    public interface IArchiveBeforeLoadProcessModule
    {
        void OnBeforeLoadArchive(ArchiveContext archiveContext);
    }
}
