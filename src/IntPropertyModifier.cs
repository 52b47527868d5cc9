/*
 * Base class that lets int modifiers be used wherever IPropertyModifier<int> is expected.
 */
namespace FrameworkNs
{
    public abstract class IntPropertyModifier : IPropertyModifier<int>
    {
        public abstract int ApplyModify(int value);
    }
}
