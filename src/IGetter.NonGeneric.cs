/*
 * Returns a held value as an untyped object.
 */
namespace FrameworkNs
{
    public interface IGetter
    {
        object GetObject();
    }
}
