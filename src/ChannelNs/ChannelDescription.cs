/*
 * Immutable holder for a channel's display name, set at construction.
 */
namespace FrameworkNs.ChannelNs
{
    public class ChannelDescription : IChannelDescription
    {
        public ChannelDescription(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
