/*
 * Condition truth flag, with a progress variant tracking current against target counts.
 */
namespace FrameworkNs
{
    public interface IConditionInfo
    {
        bool IsTrue { get; set; }
    }

    public interface IConditionProgressInfo : IConditionInfo
    {
        int Current { get; set; }
        int Target { get; set; }
    }
}
