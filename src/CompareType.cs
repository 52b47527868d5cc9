/*
 * Comparison operators used to test a value against a target.
 */
namespace FrameworkNs
{
    public enum CompareType
    {
        Equal,
        Greater,
        Less,
        NotEqual,
        GreaterEqual,
        LessEqual
    }
}
