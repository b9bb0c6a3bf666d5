namespace DevExpress.CodeRush.Diagnostics {
	public static partial class DiskLogManager {
		/// <summary>Writes one line to the named log and, when flush is set, puts it on disk at once.</summary>
		public static void SendLine(string logName, bool flush, string msg, params object[] args) {
			SendLine(logName, msg, args);
			if(flush)
				Flush(logName);
		}
	}
}
