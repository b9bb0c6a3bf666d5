/*
 * Gathers messages and exception text as lines in one static in-memory buffer.
 */
namespace InstallerUIEngine {
    using System;
    using System.Text;

	
	public static class Log {
        /// <summary>
        /// Stores the full ToString text, which includes the stack trace and any inner exceptions.
        /// </summary>
        public static void SaveException(Exception exc) {
            Write(exc.ToString());
		}
		
		public static void Clear() {
			log.Clear();
		}
		
		public static void Write(string message) {
			log.AppendLine(message);
		}
		
		public static string GetLog() {
            return log.ToString();
		}

		private static StringBuilder log = new StringBuilder();
    }
}
