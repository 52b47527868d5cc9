/*
 * Element tracking its last update time for spreading work across frames.
 */
namespace FrameworkNs.UtilitiesNs
{
    public interface IFrameSpreadElement
    {
        /// <summary>
        /// 上一次更新时间
        /// </summary>
        float LastUpdateTime { get; set; }
    }
}
