/*
 * Handler receiving log arguments, switchable on and off through Enable.
 */
namespace FrameworkNs.LogNs
{
    public interface ILoggerHandler
    {
        bool Enable { get; set; }

        void Log(LogArgs logArgs);
    }
}
