/*
 * Request outcome callback whose success case carries a typed result.
 */
namespace FrameworkNs
{
    public interface IRequestCallback<in TResult>
    {
        void Succeed(TResult result);
        void Failed(string reason);
        void Overdue();
    }
}
