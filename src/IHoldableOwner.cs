/*
 * Exposes an owner; covariant, so holders of derived owners match base-type holders.
 */
namespace FrameworkNs
{
    public interface IHoldableOwner<out T>
    {
        /// <summary>
        /// 持有者
        /// </summary>
        T Owner { get; }
    }
}
