/*
 * Modifier that maps a property value to its modified value.
 */
namespace FrameworkNs
{
    /// <summary>
    /// 属性修改器
    /// </summary>
    public interface IPropertyModifier<TValue>
    {
        TValue ApplyModify(TValue value);
    }
}
