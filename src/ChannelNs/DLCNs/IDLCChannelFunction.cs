using System.Collections.Generic;

namespace FrameworkNs.ChannelNs.DLCNs
{
    /// <summary>
    /// DLC ids are ulong; GetAllDlc fills the caller's collection, and checkValid false keeps
    /// invalid entries.
    /// </summary>
    public interface IDLCChannelFunction : IChannelFunction
    {
        /// <summary>
        /// 获取 DLC
        /// </summary>
        /// <param name="dlcs">dlcs 集合</param>
        /// <param name="checkValid">是否检查 DLC 是否有效（应用合适，购买超期，次数耗尽等原因无效的 DLC 将被剔除）</param>
        void GetAllDlc(ICollection<ulong> dlcs, bool checkValid);

        /// <summary>
        /// 是否拥有某个 DLC
        /// </summary>
        bool IsHaveDlc(ulong id);
    }
}
