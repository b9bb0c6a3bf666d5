namespace DevExpress.CodeRush.StructuralParser.Diagnostics
{
	public static partial class Log
	{
		/// <summary>
		/// An error with the stack that sent it, to the host's logger (the feature advisor's rules log their failures so).
		/// </summary>
		public static void SendErrorWithStackTrace(string message)
		{
			ILogger logger = Logger;
			if (logger != null)
				logger.SendErrorWithStackTrace(message);
		}
	}
}
