/*
 * Platform channel that must be initialized through the InitAsync coroutine before use. It exposes
 * cloud archive, statistics, achievement and DLC functions, each reporting support through
 * IsSupported, plus the player id and gamepad text input.
 */
using System;
using System.Collections;

using FrameworkNs.ChannelNs.AchievementNs;
using FrameworkNs.ChannelNs.CloudArchiveNs;
using FrameworkNs.ChannelNs.DLCNs;
using FrameworkNs.ChannelNs.StatisticsNs;

namespace FrameworkNs.ChannelNs
{
    public interface IChannel
    {
        bool IsSetup { get; }
        IChannelDescription Description { get; }
        ICloudArchiveChannelFunction CloudArchive { get; }
        IStatisticsChannelFunction Statistics { get; }
        IAchievementChannelFunction Achievement { get; }
        IDLCChannelFunction DLC { get; }

        IEnumerator InitAsync();

        string PlayerId { get; }
        /// <summary>
        /// Entered text comes back through the callback instead of a return value.
        /// </summary>
        void ShowGamepadTextInput(string text, bool password, bool singleLine, string title, uint maxLength, Action<string> callback);

        void HideGamepadTextInput();
    }

    public interface IChannelDescription
    {
        string Name { get; }
    }

    public interface IChannelFunction
    {
        bool IsSupported { get; }
    }
}
