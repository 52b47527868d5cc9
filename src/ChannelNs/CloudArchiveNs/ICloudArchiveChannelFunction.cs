/*
 * Marks channel functions that handle cloud archives, adding nothing to IChannelFunction.
 */
namespace FrameworkNs.ChannelNs.CloudArchiveNs
{
    public interface ICloudArchiveChannelFunction : IChannelFunction
    {
    }
}
