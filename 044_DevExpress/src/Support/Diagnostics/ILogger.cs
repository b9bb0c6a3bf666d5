using System;

namespace DevExpress.CodeRush.StructuralParser.Diagnostics {
	/// <summary>
	/// Where the parser sends its log messages; the host hands one in.
	/// </summary>
	public interface ILogger {
		void Send(string message);
		void SendError(string message);
		void SendErrorWithStackTrace(string message);
		void SendWarning(string message);
		void SendException(Exception value);
		void SendException(string message, Exception value);
	}
}
