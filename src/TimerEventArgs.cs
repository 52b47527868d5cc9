/*
 * Timer event data: the timer id and how many times it has triggered.
 */
namespace FrameworkNs
{
    public struct TimerEventArgs
    {
        public int Id;
        public uint TriggerCount;
    }
}
