/*
 * Log entry kinds: log, warning, error, assert and exception.
 */
namespace FrameworkNs.LogNs
{
    public enum LogType
    {
        Log,
        Warning,
        Error,
        Assert,
        Exception,
    }
}
