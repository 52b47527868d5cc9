/*
 * Minimal channel: empty player id, fallback features, and IsSetup becomes true as soon as
 * InitAsync runs.
 */
using System.Collections;

namespace FrameworkNs.ChannelNs
{
    public class FallbackChannel : Channel
    {
        public override IEnumerator InitAsync()
        {
            IsSetup = true;
            yield break;
        }

        public override string PlayerId => "";

        public override IChannelDescription Description { get; } = new ChannelDescription("Fallback");
    }
}
