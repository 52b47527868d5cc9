/*
 * Contract for one piece of archive data: its kind, an emptiness flag, and conversion to and from
 * bytes.
 */
namespace FrameworkNs.ArchiveNs
{
    /// <summary>
    /// 存档数据
    /// </summary>
    public interface IArchiveData
    {
        bool IsEmpty { get; set; }
        ArchiveDataType DataType { get; }
        void ReadBytes(byte[] bytes);
        byte[] SaveToBytes();
    }
}
