/*
 * Service that owns the active channel. InitAsync asks the injected factory for a channel and then
 * runs that channel's own InitAsync as a nested step; Current logs an error and returns null until
 * a channel exists, and IsSetup stays false until the created channel marks itself set up.
 */
using System.Collections;
using FrameworkNs.IoC;

namespace FrameworkNs.ChannelNs
{
    [Service(true)]
    public class DistributeChannel
    {
        [DependencyInjection] private IServiceContainer serviceContainer;

        [DependencyInjection] private IChannelFactory channelFactory;

        private bool isInit;

        private IChannel current;

        public bool IsSetup
        {
            get
            {
                return current != null && current.IsSetup;
            }
        }

        public IChannel Current
        {
            get
            {
                if (current == null)
                {
                    UnityEngine.Debug.LogError("请初始化渠道");
                    return null;
                }

                return current;
            }
        }

        internal DistributeChannel()
        {
            
        }

        public IEnumerator InitAsync()
        {
            // With no factory injected, init ends at once and Current keeps returning null.
            if (channelFactory == null)
            {
                yield break;
            }

            current = channelFactory.CreateProduct();

            if (current == null)
            {
                yield break;
            }

            // Yielding the channel's IEnumerator lets a Unity coroutine run it to the end before
            // this one finishes.
            yield return current.InitAsync();
        }
    }
}
