namespace DevExpress.CodeRush.Diagnostics {
	using System;
	using System.Diagnostics;

	/// <summary>
	/// Base of the category logs: each namespace under Diagnostics declares its own
	/// <c>class Log : LogBase&lt;Log&gt;</c>, and messages go to System.Diagnostics.Trace under
	/// that namespace's last segment as the category, e.g. "MetaData" or "Interop".
	/// </summary>
	public abstract partial class LogBase<T> where T : LogBase<T> {
		static readonly string _Category = GetCategory();

		static string GetCategory() {
			string ns = typeof(T).Namespace ?? typeof(T).Name;
			return ns.Substring(ns.LastIndexOf('.') + 1);
		}
		static string Format(string format, object[] args) {
			if(args == null || args.Length == 0)
				return format;
			return string.Format(format, args);
		}
		static T _LogObject;
		static int _Level;
		static void Write(string kind, string text) {
			if (!MasterLog.EnableLoggingMessages)
				return;
			text = new string(' ', 2 * _Level) + text;
			MasterLog.Add(_Category, kind, text);
			Trace.WriteLine(kind + ": " + text, _Category);
		}

		/// <summary>The one instance of this log, for asking whether it is on before costly work.</summary>
		public static T LogObject {
			get {
				if (_LogObject == null)
					_LogObject = (T)Activator.CreateInstance(typeof(T), true);
				return _LogObject;
			}
		}
		public bool Enabled {
			get { return MasterLog.EnableLoggingMessages; }
		}

		public static void Send(string format, params object[] args) {
			Write("Message", Format(format, args));
		}
		public static void SendMsg(string format, params object[] args) {
			Write("Message", Format(format, args));
		}
		/// <summary>A message tagged with the image it is shown with, e.g. "Window: OnSize".</summary>
		public static void SendMsg(ImageTypeClass imageType, string format, params object[] args) {
			Write("Message", imageType + ": " + Format(format, args));
		}
		/// <summary>A message followed by the stack that sent it.</summary>
		public static void SendStackTrace(string format, params object[] args) {
			Write("Message", Format(format, args) + Environment.NewLine + Environment.StackTrace);
		}
		/// <summary>A message whose lines follow the title, one a line.</summary>
		public static void SendStrings(ImageTypeClass imageType, string title, params string[] lines) {
			Write(Convert.ToString(imageType), title + Environment.NewLine + string.Join(Environment.NewLine, lines ?? new string[0]));
		}
		/// <summary>A message with a block of data (e.g. a report) below its title.</summary>
		public static void SendMsgData(string title, string data) {
			Write("Message", title + Environment.NewLine + data);
		}
		/// <summary>Sends the message, then indents the messages that follow until DecreaseLevel.</summary>
		public static void IncreaseLevel(string message) {
			SendMsg(message);
			_Level++;
		}
		public static void DecreaseLevel() {
			if (_Level > 0)
				_Level--;
		}
		/// <summary>A named string value: "name: value".</summary>
		public static void SendString(string name, string value) {
			Write("Message", name + ": " + value);
		}
		public static void SendInfo(string format, params object[] args) {
			Write("Info", Format(format, args));
		}
		public static void SendError(string format, params object[] args) {
			Write("Error", Format(format, args));
		}
		public static void SendErrorWithStackTrace(string format, params object[] args) {
			Write("Error", Format(format, args) + Environment.NewLine + Environment.StackTrace);
		}
		/// <summary>The calling thread's last Win32 error with its system message, and the stack that sent it when asked.</summary>
		public static void SendWin32Error(bool includeStack) {
			int code = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
			string text = string.Format("Win32 error {0}: {1}", code, new System.ComponentModel.Win32Exception(code).Message);
			Write("Error", includeStack ? text + Environment.NewLine + Environment.StackTrace : text);
		}
		public static void SendWarning(string format, params object[] args) {
			Write("Warning", Format(format, args));
		}
		public static void SendWarningWithStackTrace(string format, params object[] args) {
			Write("Warning", Format(format, args) + Environment.NewLine + Environment.StackTrace);
		}
		public static void SendException(Exception e) {
			Write("Exception", Convert.ToString(e));
		}
		public static void SendException(string message, Exception e) {
			Write("Exception", message + Environment.NewLine + e);
		}
		/// <summary>
		/// Writes at once, on the calling thread (so it may be used while the process is failing).
		/// </summary>
		public static void SendExceptionSync(Exception e) {
			SendException(e);
		}
		public static void SendStackTrace(ImageTypeClass imageType, string format, params object[] args) {
			Write(Convert.ToString(imageType), Format(format, args) + Environment.NewLine + Environment.StackTrace);
		}
		/// <summary>
		/// The assembly that called into the code that asks: the first assembly on the stack past
		/// this one and the asker's; empty when there is none.
		/// </summary>
		public static string GetExecutingPlugIn() {
			StackFrame[] frames = new StackTrace(1, false).GetFrames();
			if (frames == null || frames.Length == 0)
				return string.Empty;
			System.Reflection.Assembly logAssembly = typeof(LogBase<T>).Assembly;
			System.Reflection.Assembly asker = null;
			foreach (StackFrame frame in frames) {
				System.Reflection.MethodBase method = frame.GetMethod();
				if (method == null || method.DeclaringType == null)
					continue;
				System.Reflection.Assembly assembly = method.DeclaringType.Assembly;
				if (assembly == logAssembly)
					continue;
				if (asker == null)
					asker = assembly;
				else if (assembly != asker)
					return assembly.GetName().Name;
			}
			return string.Empty;
		}
	}
}
