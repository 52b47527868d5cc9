/*
 * Platform achievement function: request stats, look up or clear achievements, reset and store
 * stats; each returns a success flag.
 */
using UnityEngine;

namespace FrameworkNs.ChannelNs.AchievementNs
{
    public interface IAchievementChannelFunction : IChannelFunction
    {
        bool RequestCurrentStats();
        bool TryGetAchievement(string achievementName, out IAchievementElement achievementElement);
        bool ClearAchievement(string achievementName);
        bool ResetAllStats();
        bool StoreStats();
    }
}
