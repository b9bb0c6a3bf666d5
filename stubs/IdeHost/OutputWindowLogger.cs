// Stand-in for the IDE's output window: the platform log's messages (DevExpress.CodeRush.Platform.Diagnostics.Log)
// go to the error output, as the core's do, when IDEHOST_LOG is set.
using System;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace IdeHost
{
	class OutputWindowLogger : ILogger
	{
		public void Send(LogLevel level, string message, params object[] args)
		{
			Console.Error.WriteLine("{0}: {1}", level, args != null && args.Length > 0 ? string.Format(message, args) : message);
		}

		public void SendException(string message, Exception exception)
		{
			ILoggerExt.WriteException(this, message, exception);
		}
	}
}
