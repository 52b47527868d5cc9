/*
 * Module that writes its state into an archive on save and restores it on load.
 */
namespace FrameworkNs.ArchiveNs
{
    public interface IArchiveableModule
    {
        void OnLoadArchive(ArchiveContext archiveContext);
        void OnSaveArchive(ArchiveContext archiveContext);
    }
}
