/*
 * Writes log messages to the Visual Studio activity log under one source name, as error,
 * information or warning entries. Exceptions are handed to a shared helper with this logger as its
 * target.
 */
using System;
using Microsoft.VisualStudio.Shell;

namespace DevExpress.CodeRush.Package
{
    public class ActivityLogLogger : DevExpress.CodeRush.Platform.Diagnostics.ILogger
    {
        /// <summary>
        /// Set once in the constructor; when null, every Send call does nothing.
        /// </summary>
        string source;

        public ActivityLogLogger(string source)
        {
            this.source = source;
        }

        public void Send(DevExpress.CodeRush.Platform.Diagnostics.LogLevel level, string message, params object[] args)
        {
            if (source == null)
                return;

            // Any failure, such as a bad format string, is swallowed so that logging never throws
            // to the caller.
            try
            {
                // Formats only when arguments are given, so "{0} done" with "Build" becomes "Build
                // done", while a message with braces and no arguments is logged as written.
                string enumeratedMessage = (args != null && args.Length > 0) ? string.Format(message, args) : message;

                // Levels other than these three write nothing.
                switch (level)
                {
                    case DevExpress.CodeRush.Platform.Diagnostics.LogLevel.Error:
                        ActivityLog.LogError(source, enumeratedMessage);
                        break;
                    case DevExpress.CodeRush.Platform.Diagnostics.LogLevel.Info:
                        ActivityLog.LogInformation(source, enumeratedMessage);
                        break;
                    case DevExpress.CodeRush.Platform.Diagnostics.LogLevel.Warning:
                        ActivityLog.LogWarning(source, enumeratedMessage);
                        break;
                }
            }
            catch (Exception)
            { }
        }

        public void SendException(string message, Exception exception)
        {
            // Passes this logger to the helper, which takes care of writing the exception.
            DevExpress.CodeRush.Platform.Diagnostics.ILoggerExt.WriteException(this, message, exception);
        }
    }
}
