/*
 * Platform statistics: request, look up by name, reset and store, each returning success.
 */
namespace FrameworkNs.ChannelNs.StatisticsNs
{
    public interface IStatisticsChannelFunction : IChannelFunction
    {
        bool RequestCurrentStats();
        bool TryGetStatistics(string statisticsName, out IStatisticsElement statisticsElement);
        bool ResetAllStats();
        bool StoreStats();
    }
}
