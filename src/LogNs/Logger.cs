/*
 * Logger that turns each call into a LogArgs and forwards it to the ILoggerHandler given at
 * construction; it does no filtering or formatting itself. The plain methods carry a message and a
 * context. The Formart methods pass the template and its argument array unformatted, so formatting
 * is left to the handler. LogException wraps the exception alone.
 */
using UnityEngine;
using System;

namespace FrameworkNs.LogNs
{
    public class Logger : ILogger
    {
        private ILoggerHandler loggerHandler;

        /// <summary>
        /// The handler is stored without a null check; with a null handler, every logging call
        /// throws NullReferenceException when it forwards.
        /// </summary>
        public Logger(ILoggerHandler loggerHandler)
        {
            this.loggerHandler = loggerHandler;
        }

        public void Log(string message, UnityEngine.Object context)
        {
            loggerHandler.Log(new LogArgs(LogType.Log, message, context));
        }

        public void LogWarning(string message, UnityEngine.Object context)
        {
            loggerHandler.Log(new LogArgs(LogType.Warning, message, context));
        }
        
        public void LogError(string message, UnityEngine.Object context)
        {
            loggerHandler.Log(new LogArgs(LogType.Error, message, context));
        }

        public void LogAssert(string message, UnityEngine.Object context)
        {
            loggerHandler.Log(new LogArgs(LogType.Assert, message, context));
        }

        /// <summary>
        /// These four overloads have no context parameter and pass null as the context. The
        /// overloads below take the context as the first argument, because a params array must come
        /// last.
        /// </summary>
        public void LogFormart(string formart, params object[] parameter)
        {
            loggerHandler.Log(new LogArgs(LogType.Log, formart, parameter, null));
        }

        public void LogWarningFormart(string formart, params object[] parameter)
        {
            loggerHandler.Log(new LogArgs(LogType.Warning, formart, parameter, null));
        }

        public void LogErrorFormart(string formart, params object[] parameter)
        {
            loggerHandler.Log(new LogArgs(LogType.Error, formart, parameter, null));
        }

        public void LogAssertFormart(string formart, params object[] parameter)
        {
            loggerHandler.Log(new LogArgs(LogType.Assert, formart, parameter, null));
        }


        public void LogFormart(UnityEngine.Object context, string formart, params object[] parameter)
        {
            loggerHandler.Log(new LogArgs(LogType.Log, formart, parameter, context));
        }

        public void LogWarningFormart(UnityEngine.Object context, string formart, params object[] parameter)
        {
            loggerHandler.Log(new LogArgs(LogType.Warning, formart, parameter, context));
        }

        public void LogErrorFormart(UnityEngine.Object context, string formart, params object[] parameter)
        {
            loggerHandler.Log(new LogArgs(LogType.Error, formart, parameter, context));
        }

        public void LogAssertFormart(UnityEngine.Object context, string formart, params object[] parameter)
        {
            loggerHandler.Log(new LogArgs(LogType.Assert, formart, parameter, context));
        }

        /// <summary>
        /// Level and Content come from the LogArgs exception constructor, which gives the Exception
        /// level and an empty message.
        /// </summary>
        public void LogException(Exception e, UnityEngine.Object context)
        {
            loggerHandler.Log(new LogArgs(e, context));
        }
    }
}
