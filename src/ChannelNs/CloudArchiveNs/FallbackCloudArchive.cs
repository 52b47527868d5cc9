/*
 * Cloud archive stub for channels without cloud saves; reports unsupported.
 */
namespace FrameworkNs.ChannelNs.CloudArchiveNs
{
    public class FallbackCloudArchive : ICloudArchiveChannelFunction
    {
        public bool IsSupported => false;
    }
}
