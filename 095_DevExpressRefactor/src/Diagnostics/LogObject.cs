using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using ImageType = DevExpress.Refactor.Diagnostics.ImageType;

namespace DevExpress.CodeRush.Diagnostics {
	/// <summary>
	/// One named log category (e.g. "Refactor"): each message goes to System.Diagnostics.Trace under
	/// the category, indented by the current nesting level, while MasterLog.EnableLoggingMessages is on.
	/// The colour is the one a log viewer shows the category in.
	/// </summary>
	public class LogObject {
		readonly string _Category;
		readonly Color _Color;
		int _Level;
		int _UpdateCount;

		public LogObject(string category, Color color) {
			_Category = category;
			_Color = color;
		}

		static string Format(string format, object[] args) {
			if (args == null || args.Length == 0)
				return format;
			return string.Format(format, args);
		}
		static string Tag(ImageType image, string text) {
			return image + ": " + text;
		}
		void Write(string kind, string text) {
			if (!MasterLog.EnableLoggingMessages || _UpdateCount > 0)
				return;
			Trace.WriteLine(new string(' ', _Level * 2) + kind + ": " + text, _Category);
		}

		#region Send
		public void Send(string message) { Write("Message", message); }
		public void Send(string message, bool value) { SendValue(message, value); }
		public void Send(string message, byte value) { SendValue(message, value); }
		public void Send(string message, short value) { SendValue(message, value); }
		public void Send(string message, int value) { SendValue(message, value); }
		public void Send(string message, long value) { SendValue(message, value); }
		public void Send(string message, Point value) { SendValue(message, value); }
		public void Send(string message, Rectangle value) { SendValue(message, value); }
		public void Send(string message, Size value) { SendValue(message, value); }
		public void Send(string message, string value) { SendValue(message, value == null ? "(null)" : "\"" + value + "\""); }
		public void Send(string message, string[] value) { SendStrings(message, value); }
		public void Send(string message, object value) { SendValue(message, value); }
		void SendValue(string message, object value) {
			Write("Value", message + " = " + (value == null ? "(null)" : value.ToString()));
		}
		#endregion

		public void SendMsgData(string message, object data) { Write("Message", message + Environment.NewLine + data); }
		public void SendMsgData(ImageType image, string message, object data) { SendMsgData(Tag(image, message), data); }
		public void SendMsg(string message) { Write("Message", message); }
		public void SendMsg(ImageType image, string message) { Write("Message", Tag(image, message)); }
		public void SendMsg(string format, params object[] args) { Write("Message", Format(format, args)); }
		public void SendMsg(ImageType image, string format, params object[] args) { Write("Message", Tag(image, Format(format, args))); }
		public void SendEnum(string message, object value) {
			SendValue(message, value == null ? null : value.GetType().Name + "." + value);
		}
		public void SendError(string message) { Write("Error", message); }
		public void SendError(string message, params object[] args) { Write("Error", Format(message, args)); }
		public void SendErrorWithStackTrace(string message) { Write("Error", message + Environment.NewLine + Environment.StackTrace); }
		public void SendErrorWithStackTrace(string message, params object[] args) { SendErrorWithStackTrace(Format(message, args)); }
		public void SendWarning(string message) { Write("Warning", message); }
		public void SendWarning(string message, params object[] args) { Write("Warning", Format(message, args)); }
		public void SendWarningWithStackTrace(string message) { Write("Warning", message + Environment.NewLine + Environment.StackTrace); }
		public void SendWarningWithStackTrace(string message, params object[] args) { SendWarningWithStackTrace(Format(message, args)); }

		/// <summary>Whether the value is assigned (not null).</summary>
		public void SendAssigned(string message, object value) { Write("Value", message + (value != null ? " is assigned" : " is null")); }
		public void SendAssigned(ImageType image, string message, object value) { SendAssigned(Tag(image, message), value); }
		public void SendBool(string message, bool value) { SendValue(message, value); }
		public void SendBool(ImageType image, string message, bool value) { SendValue(Tag(image, message), value); }
		public void SendByte(string message, byte value) { SendValue(message, value); }
		public void SendByte(ImageType image, string message, byte value) { SendValue(Tag(image, message), value); }
		public void SendShort(string message, short value) { SendValue(message, value); }
		public void SendShort(ImageType image, string message, short value) { SendValue(Tag(image, message), value); }
		public void SendInt(string message, int value) { SendValue(message, value); }
		public void SendInt(ImageType image, string message, int value) { SendValue(Tag(image, message), value); }
		public void SendLong(string message, long value) { SendValue(message, value); }
		public void SendLong(ImageType image, string message, long value) { SendValue(Tag(image, message), value); }
		public void SendNumAsHex(string message, byte value) { SendValue(message, "0x" + value.ToString("X2")); }
		public void SendNumAsHex(ImageType image, string message, byte value) { SendNumAsHex(Tag(image, message), value); }
		public void SendNumAsHex(string message, short value) { SendValue(message, "0x" + value.ToString("X4")); }
		public void SendNumAsHex(ImageType image, string message, short value) { SendNumAsHex(Tag(image, message), value); }
		public void SendNumAsHex(string message, int value) { SendValue(message, "0x" + value.ToString("X8")); }
		public void SendNumAsHex(ImageType image, string message, int value) { SendNumAsHex(Tag(image, message), value); }
		public void SendNumAsHex(string message, long value) { SendValue(message, "0x" + value.ToString("X16")); }
		public void SendNumAsHex(ImageType image, string message, long value) { SendNumAsHex(Tag(image, message), value); }
		public void SendPoint(string message, Point value) { SendValue(message, value); }
		public void SendPoint(ImageType image, string message, Point value) { SendValue(Tag(image, message), value); }
		public void SendRectangle(string message, Rectangle value) { SendValue(message, value); }
		public void SendRectangle(ImageType image, string message, Rectangle value) { SendValue(Tag(image, message), value); }
		public void SendSize(string message, Size value) { SendValue(message, value); }
		public void SendSize(ImageType image, string message, Size value) { SendValue(Tag(image, message), value); }
		public void SendString(string message, string value) { Send(message, value); }
		public void SendString(ImageType image, string message, string value) { Send(Tag(image, message), value); }
		public void SendStrings(string message, string[] value) {
			Write("Message", message + Environment.NewLine + string.Join(Environment.NewLine, value ?? new string[0]));
		}
		public void SendStrings(ImageType image, string message, string[] value) { SendStrings(Tag(image, message), value); }
		public void SendException(Exception value) { Write("Exception", Convert.ToString(value)); }
		public void SendException(string message, Exception value) { Write("Exception", message + Environment.NewLine + value); }
		public void SendObject(object value) { SendObject(value == null ? "(null)" : value.GetType().FullName, value); }
		public void SendObject(string message, object value) { SendValue(message, value); }
		public void SendStackTrace(string message) { Write("Message", message + Environment.NewLine + Environment.StackTrace); }
		public void SendStackTrace(ImageType image, string message) { SendStackTrace(Tag(image, message)); }
		public void SendStackTrace(string format, params object[] args) { SendStackTrace(Format(format, args)); }
		public void SendStackTrace(ImageType image, string format, params object[] args) { SendStackTrace(Tag(image, Format(format, args))); }

		/// <summary>The last Win32 error of this thread (or the given code), with its system message.</summary>
		public void SendWin32Error() { SendWin32Error(Marshal.GetLastWin32Error(), false); }
		public void SendWin32Error(bool includeStack) { SendWin32Error(Marshal.GetLastWin32Error(), includeStack); }
		public void SendWin32Error(int code) { SendWin32Error(code, false); }
		public void SendWin32Error(int code, bool includeStack) {
			string text = "Win32 error " + code + ": " + new System.ComponentModel.Win32Exception(code).Message;
			if (includeStack)
				SendErrorWithStackTrace(text);
			else
				SendError(text);
		}

		/// <summary>The calling method (the first frame outside the logs), with the given parameter values.</summary>
		public void SendMethod() { SendMethod(new object[0]); }
		public void SendMethod(params object[] parameterValues) {
			System.Reflection.MethodBase method = null;
			foreach (StackFrame frame in new StackTrace(1, false).GetFrames() ?? new StackFrame[0]) {
				System.Reflection.MethodBase candidate = frame.GetMethod();
				if (candidate != null && candidate.DeclaringType != typeof(LogObject) && candidate.DeclaringType != typeof(DevExpress.Refactor.Diagnostics.Log)) {
					method = candidate;
					break;
				}
			}
			string name = method == null ? "(unknown)" : method.DeclaringType.Name + "." + method.Name;
			string[] values = Array.ConvertAll(parameterValues ?? new object[0], v => v == null ? "null" : v.ToString());
			Write("Method", name + "(" + string.Join(", ", values) + ")");
		}

		#region Levels
		public void IncreaseLevel() { _Level++; }
		public void IncreaseLevel(string message) { SendMsg(message); _Level++; }
		public void IncreaseLevel(ImageType image, string message) { IncreaseLevel(Tag(image, message)); }
		public void IncreaseLevel(string format, params object[] args) { IncreaseLevel(Format(format, args)); }
		public void IncreaseLevel(ImageType image, string format, params object[] args) { IncreaseLevel(Tag(image, Format(format, args))); }
		public void DecreaseLevel() {
			if (_Level > 0)
				_Level--;
		}
		public void Enter() { Enter(string.Empty); }
		public void Enter(string message) { Write("Enter", message); _Level++; }
		public void Enter(ImageType image, string message) { Enter(Tag(image, message)); }
		public void Enter(string format, params object[] args) { Enter(Format(format, args)); }
		public void Enter(ImageType image, string format, params object[] args) { Enter(Tag(image, Format(format, args))); }
		public void Exit() { Exit(string.Empty); }
		public void Exit(string message) { DecreaseLevel(); Write("Exit", message); }
		public void Exit(ImageType image) { Exit(image.ToString()); }
		public void Exit(ImageType image, string message) { Exit(Tag(image, message)); }
		public void Exit(string format, params object[] args) { Exit(Format(format, args)); }
		public void Exit(ImageType image, string format, params object[] args) { Exit(Tag(image, Format(format, args))); }
		public IDisposable Nest() { return Nest(string.Empty); }
		public IDisposable Nest(string message) { Enter(message); return new NestLevel(this); }
		public IDisposable Nest(ImageType image, string message) { return Nest(Tag(image, message)); }
		public IDisposable Nest(string format, params object[] args) { return Nest(Format(format, args)); }
		public IDisposable Nest(ImageType image, string format, params object[] args) { return Nest(Tag(image, Format(format, args))); }
		sealed class NestLevel : IDisposable {
			LogObject _Owner;
			public NestLevel(LogObject owner) { _Owner = owner; }
			public void Dispose() {
				if (_Owner == null)
					return;
				_Owner.Exit();
				_Owner = null;
			}
		}
		#endregion

		/// <summary>Runs the code between an Enter and an Exit of the message; a failure is logged and thrown on.</summary>
		public void Do(string message, DevExpress.ZenmeRix.Diagnostics.CodeToExecute code) {
			Enter(message);
			try {
				if (code != null)
					code();
			}
			catch (Exception ex) {
				SendException(message, ex);
				throw;
			}
			finally {
				Exit(message);
			}
		}
		public void Assert(bool condition, string message) {
			if (!condition)
				SendErrorWithStackTrace("Assertion failed: " + message);
		}
		/// <summary>Between BeginUpdate and EndUpdate nothing is written.</summary>
		public void BeginUpdate() { _UpdateCount++; }
		public void EndUpdate() {
			if (_UpdateCount > 0)
				_UpdateCount--;
		}
		public string GetExecutingPlugIn() {
			return DevExpress.CodeRush.Diagnostics.General.Log.GetExecutingPlugIn();
		}
	}
}
