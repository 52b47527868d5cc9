/*
 * One platform statistic with settable int and float values and their progress bounds.
 */
namespace FrameworkNs.ChannelNs.StatisticsNs
{
    public interface IStatisticsElement
    {
        string StatisticsName { get; }

        int IntValue { get; set; }
        float FloatValue { get; set; }

        int MaxIntProgress { get; }
        int MinIntProgress { get; }

        float MaxFloatProgress { get; }
        float MinFloatProgress { get; }
    }
}
