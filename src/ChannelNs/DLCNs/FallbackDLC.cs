/*
 * DLC stub: reports unsupported, adds no ids to the given collection and owns no DLC.
 */
using System.Collections.Generic;

namespace FrameworkNs.ChannelNs.DLCNs
{
    public class FallbackDLC : IDLCChannelFunction
    {
        public bool IsSupported => false;

        public void GetAllDlc(ICollection<ulong> dlcs, bool checkValid)
        {
        }

        public bool IsHaveDlc(ulong id)
        {
            return false;
        }
    }
}
