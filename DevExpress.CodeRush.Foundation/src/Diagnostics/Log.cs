using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DevExpress.CodeRush.Platform.Diagnostics {
	public enum LogLevel {
		Info,
		Warning,
		Error
	}

	/// <summary>Where the log's messages go (the IDE's activity log, a file, ...).</summary>
	public interface ILogger {
		void Send(LogLevel level, string message, params object[] args);
		void SendException(string message, Exception exception);
	}

	public static class ILoggerExt {
		/// <summary>Writes an exception as one error: the message, then the exception's text.</summary>
		public static void WriteException(ILogger logger, string message, Exception exception) {
			if (logger == null)
				return;
			string text = exception == null ? String.Empty : exception.ToString();
			logger.Send(LogLevel.Error, String.IsNullOrEmpty(message) ? text : message + Environment.NewLine + text);
		}
	}

	/// <summary>
	/// The engine's log: each message goes to every logger added; a logger that throws is skipped.
	/// </summary>
	public static class Log {
		static readonly List<ILogger> loggers = new List<ILogger>();

		public static void AddLogger(ILogger logger) {
			if (logger == null)
				return;
			lock (loggers)
				if (!loggers.Contains(logger))
					loggers.Add(logger);
		}
		public static void RemoveLogger(ILogger logger) {
			lock (loggers)
				loggers.Remove(logger);
		}

		static ILogger[] GetLoggers() {
			lock (loggers)
				return loggers.ToArray();
		}

		static void Send(LogLevel level, string message, object[] args) {
			foreach (ILogger logger in GetLoggers())
				try {
					logger.Send(level, message, args);
				}
				catch {
				}
		}

		public static void SendInfo(string message, params object[] args) {
			Send(LogLevel.Info, message, args);
		}
		public static void SendWarning(string message, params object[] args) {
			Send(LogLevel.Warning, message, args);
		}
		public static void SendError(string message, params object[] args) {
			Send(LogLevel.Error, message, args);
		}
		public static void SendWarningWithStackTrace(string message, params object[] args) {
			Send(LogLevel.Warning, Format(message, args) + Environment.NewLine + new StackTrace(1, true), null);
		}
		public static void SendErrorWithStackTrace(string message, params object[] args) {
			Send(LogLevel.Error, Format(message, args) + Environment.NewLine + new StackTrace(1, true), null);
		}
		static string Format(string message, object[] args) {
			return args != null && args.Length > 0 ? String.Format(message, args) : message;
		}
		public static void SendException(Exception exception) {
			SendException(null, exception);
		}
		public static void SendException(string message, Exception exception) {
			foreach (ILogger logger in GetLoggers())
				try {
					logger.SendException(message, exception);
				}
				catch {
				}
		}

		/// <summary>Runs the action; what it throws is logged instead of passed on.</summary>
		public static void TryCatch(Action action) {
			try {
				action();
			}
			catch (Exception ex) {
				SendException(ex);
			}
		}
	}
}
