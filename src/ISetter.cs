/*
 * Interfaces for assigning an owner or an untyped object value.
 */
namespace FrameworkNs
{
    public interface ISetOwner<in T>
    {
        void SetOwner(T owner);
    }

    public interface ISetter
    {
        void SetObject(object obj);
    }
}
