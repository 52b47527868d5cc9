/*
 * Writes one data block group to wherever the archive is stored.
 */
namespace FrameworkNs.ArchiveNs
{
    public interface IArchiveDataWriter
    {
        void Write(DataBlockGroup dataBlockGroup);
    }
}
