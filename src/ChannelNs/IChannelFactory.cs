/*
 * Names the factory that produces channels, adding nothing to IFactory of IChannel.
 */
namespace FrameworkNs.ChannelNs
{
    public interface IChannelFactory : IFactory<IChannel>
    {
    }
}
