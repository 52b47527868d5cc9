/*
 * Base class that lets float modifiers be used wherever IPropertyModifier<float> is expected.
 */
namespace FrameworkNs
{
    public abstract class FloatPropertyModifier : IPropertyModifier<float>
    {
        public abstract float ApplyModify(float value);
    }
}
