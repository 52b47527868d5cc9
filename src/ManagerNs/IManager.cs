/*
 * Manager initialized through an InitAsync coroutine and released by Dispose.
 */
using System.Collections;

namespace FrameworkNs.ManagerNs
{
    public interface IManager
    {
        IEnumerator InitAsync();
        void Dispose();
    }
}
