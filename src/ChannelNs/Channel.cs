/*
 * Base for distribution channels with do-nothing defaults: InitAsync finishes in its first step,
 * the gamepad text input methods do nothing, and cloud archive, statistics, achievement and DLC
 * default to fallbacks that report themselves unsupported. Subclasses supply PlayerId and
 * Description, and IsSetup stays false unless a subclass sets it.
 */
using System;
using System.Collections;
using FrameworkNs.ChannelNs.AchievementNs;
using FrameworkNs.ChannelNs.CloudArchiveNs;
using FrameworkNs.ChannelNs.DLCNs;
using FrameworkNs.ChannelNs.StatisticsNs;

namespace FrameworkNs.ChannelNs
{
    public abstract class Channel: IChannel
    {
        public bool IsSetup { get; protected set; }

        public virtual IEnumerator InitAsync()
        {
            yield break;
        }

        /// <summary>
        /// The callback is never called here, so a caller waiting for text gets no answer on
        /// channels keeping this default.
        /// </summary>
        public virtual void ShowGamepadTextInput(string text, bool password, bool singleLine, string title, uint maxLength,Action<string> callback)
        {
        }

        public virtual void HideGamepadTextInput()
        {
        }

        public abstract string PlayerId { get; }

        public virtual ICloudArchiveChannelFunction CloudArchive { get; } = new CloudArchiveNs.FallbackCloudArchive();

        public virtual IStatisticsChannelFunction Statistics { get; } = new StatisticsNs.FallbackStatistics();

        public virtual IAchievementChannelFunction Achievement { get; } = new AchievementNs.FallbackAchievement();

        public virtual IDLCChannelFunction DLC { get; } = new DLCNs.FallbackDLC();

        public abstract IChannelDescription Description { get; }
    }
}
