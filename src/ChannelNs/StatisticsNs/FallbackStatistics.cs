/*
 * Statistics stub for channels without stats support: IsSupported is false, every call returns
 * false without side effects, and TryGetStatistics sets its out element to null.
 */
namespace FrameworkNs.ChannelNs.StatisticsNs
{
    public class FallbackStatistics : IStatisticsChannelFunction
    {
        public bool IsSupported => false;

        public bool RequestCurrentStats()
        {
            return false;
        }

        public bool TryGetStatistics(string statisticsName, out IStatisticsElement statisticsElement)
        {
            statisticsElement = null;
            return false;
        }

        public bool ResetAllStats()
        {
            return false;
        }

        public bool StoreStats()
        {
            return false;
        }
    }
}
