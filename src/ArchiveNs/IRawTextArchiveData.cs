/*
 * Raw byte archive data whose default interface members pass the array straight through: ReadBytes
 * stores it unchanged, SaveToBytes returns that same array, and DataType reports Bytes.
 */
namespace FrameworkNs.ArchiveNs
{
    public interface IRawTextArchiveData : IArchiveData
    {
        byte[] Bytes { get; set; }

        ArchiveDataType IArchiveData.DataType => ArchiveDataType.Bytes;

        void IArchiveData.ReadBytes(byte[] bytes)
        {
            Bytes = bytes;
        }

        byte[] IArchiveData.SaveToBytes()
        {
            return Bytes;
        }
    }
}
