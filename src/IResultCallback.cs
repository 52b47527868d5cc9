/*
 * Callbacks returning a result from zero, one or two parameters.
 */
namespace FrameworkNs
{
    public interface IResultCallback<out TResult>
    {
        TResult Invoke();
    }

    public interface IResultCallback<in P1, out TResult>
    {
        TResult Invoke(P1 p1);
    }

    public interface IResultCallback<in P1, in P2, out TResult>
    {
        TResult Invoke(P1 p1, P2 p2);
    }
}
