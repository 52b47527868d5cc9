/*
 * Invokable callback objects taking zero, one or two contravariant parameters.
 */
namespace FrameworkNs
{
    public interface ICallback
    {
        void Invoke();
    }

    public interface ICallback<in P1>
    {
        void Invoke(P1 p1);
    }

    public interface ICallback<in P1, in P2>
    {
        void Invoke(P1 p1, P2 p2);
    }
}
