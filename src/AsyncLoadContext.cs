/*
 * Starts a coroutine on the shared CoroutineManager, passes the returned operation to the
 * inherited AddAsyncOperate, and returns it to the caller.
 */
using FrameworkNs;
using FrameworkNs.AssetNs;
using FrameworkNs.ConfigNs;
using UnityEngine;

namespace FrameworkNs
{
    public class AsyncLoadContext : OperateContext
    {
        public CoroutineOperate StartCoroutine(System.Collections.IEnumerator enumerator)
        {
            var coroutine = Singleton<CoroutineManager>.Instance.StartCoroutine(enumerator);
            AddAsyncOperate(coroutine);
            return coroutine;
        }
    }
}
