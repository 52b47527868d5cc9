/*
 * Logger with plain, warning, error and assert messages at each level, formatted variants, and
 * exception logging. The context argument is a Unity object tied to the message.
 */
using System;

using UnityEngine;

using Object = UnityEngine.Object;

namespace FrameworkNs.LogNs
{
    /// <summary>
    /// 日志
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// The context parameter is optional and defaults to null when omitted.
        /// </summary>
        void Log(string message, Object context = null);

        void LogWarning(string message, Object context = null);

        void LogError(string message, Object context = null);

        void LogAssert(string message, Object context = null);


        void LogFormart(string formart, params object[] parameter);

        void LogWarningFormart(string formart, params object[] parameter);

        void LogErrorFormart(string formart, params object[] parameter);

        void LogAssertFormart(string formart, params object[] parameter);


        /// <summary>
        /// These overloads take the context first, because the params array must be the last
        /// parameter.
        /// </summary>
        void LogFormart(Object context, string formart, params object[] parameter);
        void LogWarningFormart(Object context, string formart, params object[] parameter);
        void LogErrorFormart(Object context, string formart, params object[] parameter);
        void LogAssertFormart(Object context, string formart, params object[] parameter);

        void LogException(Exception e, Object context = null);
    }
}
