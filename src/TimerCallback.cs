/*
 * Timer callback receiving the timer id and trigger count.
 */
namespace FrameworkNs
{
    public delegate void TimerCallback(TimerEventArgs args);
}
