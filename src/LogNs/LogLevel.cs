/*
 * Log verbosity levels, from Error at zero up to Silly.
 */
namespace FrameworkNs.LogNs
{
    public enum LogLevel
    {
        Error,
        Warn,
        Info,
        Verbose,
        Debug,
        Silly,
    }
}
