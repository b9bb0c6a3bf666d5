using System;

namespace DevExpress.CodeRush.StructuralParser.Diagnostics
{
	/// <summary>
	/// The parser's log: messages go to the logger the host set on the structural parser
	/// services (SetLogger), and are dropped while there is none.
	/// </summary>
	public static partial class Log
	{
		static ILogger Logger
		{
			get
			{
				IStructuralParserServices services = StructuralParserServicesHolder.StructuralParserServices;
				return services == null ? null : services.GetLogger();
			}
		}

		public static void SendError(string message)
		{
			ILogger logger = Logger;
			if (logger != null)
				logger.SendError(message);
		}
		public static void SendException(Exception value)
		{
			ILogger logger = Logger;
			if (logger != null)
				logger.SendException(value);
		}
		public static void SendException(string message, Exception value)
		{
			ILogger logger = Logger;
			if (logger != null)
				logger.SendException(message, value);
		}
	}
}
