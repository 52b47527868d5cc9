/*
 * Log handler that drops every LogArgs it receives; Enable and LogLevel only hold whatever is set.
 */
namespace FrameworkNs.LogNs
{
    public class MuteLogger : ILoggerHandler
    {
        public bool Enable { get; set; }
        public LogLevel LogLevel { get; set; }

        internal MuteLogger() { }

        public void Log(LogArgs logArgs)
        {
            
        }
    }
}
