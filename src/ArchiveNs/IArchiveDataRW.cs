/*
 * Joins the archive data reader and writer contracts into one interface without adding members.
 */
namespace FrameworkNs.ArchiveNs
{
    public interface IArchiveDataRW : IArchiveDataReader, IArchiveDataWriter
    {
    }
}
