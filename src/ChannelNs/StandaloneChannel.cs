/*
 * Channel with an empty player id and fallback features that counts as set up once InitAsync runs.
 */
using System.Collections;

namespace FrameworkNs.ChannelNs
{
    public class StandaloneChannel : Channel
    {
        public override IEnumerator InitAsync()
        {
            IsSetup = true;
            yield break;
        }

        public override string PlayerId => "";

        public override IChannelDescription Description { get; } = new ChannelDescription("独立平台");
    }
}
