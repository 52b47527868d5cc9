/*
 * Registered as the IChannelFactory service; every call creates a new FallbackChannel.
 */
using FrameworkNs.ChannelNs;
using FrameworkNs.IoC;

namespace FrameworkNs.ChannelNs
{
    [Service(true, typeof(IChannelFactory))]
    class DefaultChannelFactory : IChannelFactory
    {
        public IChannel CreateProduct()
        {
            return new FallbackChannel();
        }
    }
}
