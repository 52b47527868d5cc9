/*
 * One achievement with its name, settable achieved state and icon texture.
 */
using UnityEngine;

namespace FrameworkNs.ChannelNs.AchievementNs
{
    public interface IAchievementElement
    {
        string AchievementName { get; }

        bool IsAchieved { get; set; }

        Texture Icon { get; }
    }
}
