/*
 * Achievement functions for a channel without achievement support: IsSupported is false, and every
 * operation returns false without doing work, with TryGetAchievement setting its out element to
 * null.
 */
namespace FrameworkNs.ChannelNs.AchievementNs
{
    public class FallbackAchievement : IAchievementChannelFunction
    {
        public bool IsSupported => false;

        public bool RequestCurrentStats()
        {
            return false;
        }

        public bool TryGetAchievement(string achievementName, out IAchievementElement achievementElement)
        {
            achievementElement = null;
            return false;
        }

        public bool ClearAchievement(string achievementName)
        {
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
