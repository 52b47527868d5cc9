namespace FrameworkNs.ArchiveNs
{
    /// <summary>
    /// 存档的头部信息数据
    /// </summary>
    public interface IArchiveInfoData
    {
    }
}
