using System.Collections.Generic;

namespace FrameworkNs.RedPointNs
{
    /// <summary>
    /// 红点持有者
    /// </summary>
    public interface IRedPointHolder
    {
        /// <summary>
        /// 是否有红点
        /// </summary>
        bool HasRedPoint { get; }

        /// <summary>
        /// 是否有某种类型的红点标志
        /// </summary>
        bool GetHasRedPoint(int typeId = 0);

        /// <summary>
        /// 是否有某种类型的红点标志
        /// </summary>
        bool GetHasRedPoint<T>(int typeId = 0);

        /// <summary>
        /// 是否有某种红点
        /// </summary>
        bool GetHasRedPoint(IRedPoint redPoint);

        /// <summary>
        /// 某种类型的红点标志数量
        /// </summary>
        int GetRedPointCount(int typeId = 0);

        /// <summary>
        /// 某种类型的红点标志数量
        /// </summary>
        int GetRedPointCount<T>() where T : IRedPoint;

        /// <summary>
        /// 获取某种类型的红点标志
        /// </summary>
        bool GetRedPoints<T>(ICollection<T> collection, int typeId = 0) where T : IRedPoint;

        /// <summary>
        /// 红点发生改变
        /// </summary>
        event OnPointChanged OnPointChanged;
    }

    /// <summary>
    /// Receives the holder whose points changed, so one handler can serve many holders.
    /// </summary>
    public delegate void OnPointChanged(IRedPointHolder node);
}
