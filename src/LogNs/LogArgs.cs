/*
 * Value record for one log call, holding the level, message text, optional format arguments, an
 * exception and a Unity context object. Each constructor fills the fields its kind of call uses
 * and nulls the rest.
 */
using System;
using UnityEngine;

namespace FrameworkNs.LogNs
{
    [Serializable]
    public struct LogArgs
    {
        public LogType LogType;
        public string Content;
        public object[] Parameter;
        public Exception Exception;
        public UnityEngine.Object Context;

        public LogArgs(LogType logType, string message, UnityEngine.Object context = null)
        {
            this.LogType = logType;
            this.Content = message;
            this.Parameter = null;
            this.Exception = null;
            this.Context = context;
        }

        public LogArgs(LogType logType, string message, object[] parameter, UnityEngine.Object context = null)
        {
            this.LogType = logType;
            this.Content = message;
            this.Parameter = parameter;
            this.Exception = null;
            this.Context = context;
        }

        /// <summary>
        /// Exception entries force LogType.Exception and an empty Content, so the text of such an
        /// entry comes from Exception rather than Content.
        /// </summary>
        public LogArgs(Exception exception, UnityEngine.Object context = null)
        {
            this.LogType = LogType.Exception;
            this.Content = string.Empty;
            this.Parameter = null;
            this.Exception = exception;
            this.Context = context;
        }
    }
}
