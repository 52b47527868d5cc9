/*
 * Module loaded through a coroutine that receives an async load context.
 */
using System.Collections;

namespace FrameworkNs
{
    public interface IAsyncLoadableModule
    {
        IEnumerator OnAsyncLoad(AsyncLoadContext asyncLoadContext);
    }
}
