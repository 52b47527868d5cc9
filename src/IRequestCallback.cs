/*
 * Outcome callback for a request: success, failure with reason, or timeout.
 */
namespace FrameworkNs
{
    public interface IRequestCallback
    {
        void Succeed();
        void Failed(string reason);
        void Overdue();
    }
}
