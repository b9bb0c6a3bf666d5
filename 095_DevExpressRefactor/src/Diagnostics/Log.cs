/*
 * Offers a static logging surface that forwards every call, with its arguments unchanged, to one
 * shared LogObject named "Refactor" and returns that object's result where there is one. The
 * LogObject is built by the static constructor and rebuilt by the private property if the field is
 * ever null, so callers never hold an instance. No method here filters, formats or counts
 * anything. Any balance between paired calls such as Enter and Exit, IncreaseLevel and
 * DecreaseLevel, or BeginUpdate and EndUpdate is therefore left to the callers and to LogObject.
 */
using System;
using DevExpress.CodeRush.Diagnostics;
using System.Drawing;

namespace DevExpress.Refactor.Diagnostics {
	/// <summary>
	/// The private constructor means the class is used only through its static members.
	/// </summary>
	public sealed class Log {
		/// <summary>
		/// One instance for the whole process; every static method below reaches it only through
		/// the LogObject property.
		/// </summary>
		private static LogObject _LogObject;
		private Log() {
		}
		static Log() {
			// FromArgb with three components gives an opaque color; the name and color here must
			// stay identical to those in the property so both creation paths produce the same log.
			_LogObject = new LogObject("Refactor", Color.FromArgb(0xe7, 0xce, 0xff));
		}
		private static LogObject LogObject {
			get {
				// Rebuilds the object if the field is null, so no forwarding method can
				// dereference a null field.
				if(_LogObject == null)
					_LogObject = new LogObject("Refactor", Color.FromArgb(0xe7, 0xce, 0xff));
				return _LogObject;
			}
		}
		#region Send Overloads
		/// <summary>
		/// The compiler picks a Send overload from the static type of the second argument:
		/// Send("n", 5) binds to int, Send("n", 5L) to long, and Send("n", 2.5) to object, because
		/// there is no double overload.
		/// </summary>
		public static void Send(string message) {
			LogObject.Send(message);
		}
		public static void Send(string message, bool value) {
			LogObject.Send(message, value);
		}
		public static void Send(string message, byte value) {
			LogObject.Send(message, value);
		}
		public static void Send(string message, short value) {
			LogObject.Send(message, value);
		}
		public static void Send(string message, int value) {
			LogObject.Send(message, value);
		}
		public static void Send(string message, long value) {
			LogObject.Send(message, value);
		}
		public static void Send(string message, Point value) {
			LogObject.Send(message, value);
		}
		public static void Send(string message, Rectangle value) {
			LogObject.Send(message, value);
		}
		public static void Send(string message, Size value) {
			LogObject.Send(message, value);
		}
		/// <summary>
		/// A string argument binds here rather than to object; a bare null literal is ambiguous
		/// between string and string[] and must be cast to compile.
		/// </summary>
		public static void Send(string message, string value) {
			LogObject.Send(message, value);
		}
		public static void Send(string message, string[] value) {
			LogObject.Send(message, value);
		}
		/// <summary>
		/// The catch-all for every type without its own overload; value types are boxed on the way
		/// in.
		/// </summary>
		public static void Send(string message, object value) {
			LogObject.Send(message, value);
		}
		#endregion
		public static void SendMsgData(string message, object data) {
			LogObject.SendMsgData(message, data);
		}
		public static void SendMsgData(ImageType image, string message, object data) {
			LogObject.SendMsgData(image, message, data);
		}
		/// <summary>
		/// SendMsg("text") binds here and not to the params overload, because C# prefers the normal
		/// form of a method over the expanded params form.
		/// </summary>
		public static void SendMsg(string message) {
			LogObject.SendMsg(message);
		}
		public static void SendMsg(ImageType image, string message) {
			LogObject.SendMsg(image, message);
		}
		public static void SendMsg(string format, params object[] args) {
			// The params array is passed through as the same array, with no formatting done in
			// this class.
			LogObject.SendMsg(format, args);
		}
		public static void SendMsg(ImageType image, string format, params object[] args) {
			LogObject.SendMsg(image, format, args);
		}
		public static void SendEnum(string message, object value) {
			LogObject.SendEnum(message, value);
		}
		/// <summary>
		/// As with SendMsg, a call with only a message binds to this overload and not to the params
		/// form.
		/// </summary>
		public static void SendError(string message) {
			LogObject.SendError(message);
		}
		public static void SendError(string message, params object[] args) {
			LogObject.SendError(message, args);
		}
		public static void SendErrorWithStackTrace(string message) {
			LogObject.SendErrorWithStackTrace(message);
		}
		public static void SendErrorWithStackTrace(string message, params object[] args) {
			LogObject.SendErrorWithStackTrace(message, args);
		}
		public static void SendWarning(string message) {
			LogObject.SendWarning(message);
		}
		public static void SendWarning(string message, params object[] args) {
			LogObject.SendWarning(message, args);
		}
		public static void SendWarningWithStackTrace(string message) {
			LogObject.SendWarningWithStackTrace(message);
		}
		public static void SendWarningWithStackTrace(string message, params object[] args) {
			LogObject.SendWarningWithStackTrace(message, args);
		}
		public static void SendAssigned(string message, object value) {
			LogObject.SendAssigned(message, value);
		}
		public static void SendAssigned(ImageType image, string message, object value) {
			LogObject.SendAssigned(image, message, value);
		}
		/// <summary>
		/// The typed Send* methods choose the LogObject member by name, not by overload, so a byte
		/// passed to SendInt is widened to int before it is forwarded.
		/// </summary>
		public static void SendBool(string message, bool value) {
			LogObject.SendBool(message, value);
		}
		public static void SendBool(ImageType image, string message, bool value) {
			LogObject.SendBool(image, message, value);
		}
		public static void SendByte(string message, byte value) {
			LogObject.SendByte(message, value);
		}
		public static void SendByte(ImageType image, string message, byte value) {
			LogObject.SendByte(image, message, value);
		}
		public static void SendShort(string message, short value) {
			LogObject.SendShort(message, value);
		}
		public static void SendShort(ImageType image, string message, short value) {
			LogObject.SendShort(image, message, value);
		}
		public static void SendInt(string message, int value) {
			LogObject.SendInt(message, value);
		}
		public static void SendInt(ImageType image, string message, int value) {
			LogObject.SendInt(image, message, value);
		}
		public static void SendLong(string message, long value) {
			LogObject.SendLong(message, value);
		}
		public static void SendLong(ImageType image, string message, long value) {
			LogObject.SendLong(image, message, value);
		}
		/// <summary>
		/// The width is chosen from the static argument type: SendNumAsHex("x", 255) uses the int
		/// overload because the literal is an int, and a byte variable uses this byte overload.
		/// </summary>
		public static void SendNumAsHex(string message, byte value) {
			LogObject.SendNumAsHex(message, value);
		}
		public static void SendNumAsHex(ImageType image, string message, byte value) {
			LogObject.SendNumAsHex(image, message, value);
		}
		public static void SendNumAsHex(string message, short value) {
			LogObject.SendNumAsHex(message, value);
		}
		public static void SendNumAsHex(ImageType image, string message, short value) {
			LogObject.SendNumAsHex(image, message, value);
		}
		public static void SendNumAsHex(string message, int value) {
			LogObject.SendNumAsHex(message, value);
		}
		public static void SendNumAsHex(ImageType image, string message, int value) {
			LogObject.SendNumAsHex(image, message, value);
		}
		public static void SendNumAsHex(string message, long value) {
			LogObject.SendNumAsHex(message, value);
		}
		public static void SendNumAsHex(ImageType image, string message, long value) {
			LogObject.SendNumAsHex(image, message, value);
		}
		public static void SendPoint(string message, Point value) {
			LogObject.SendPoint(message, value);
		}
		public static void SendPoint(ImageType image, string message, Point value) {
			LogObject.SendPoint(image, message, value);
		}
		public static void SendRectangle(string message, Rectangle value) {
			LogObject.SendRectangle(message, value);
		}
		public static void SendRectangle(ImageType image, string message, Rectangle value) {
			LogObject.SendRectangle(image, message, value);
		}
		public static void SendSize(string message, Size value) {
			LogObject.SendSize(message, value);
		}
		public static void SendSize(ImageType image, string message, Size value) {
			LogObject.SendSize(image, message, value);
		}
		public static void SendString(string message, string value) {
			LogObject.SendString(message, value);
		}
		public static void SendString(ImageType image, string message, string value) {
			LogObject.SendString(image, message, value);
		}
		public static void SendStrings(string message, string[] value) {
			LogObject.SendStrings(message, value);
		}
		public static void SendStrings(ImageType image, string message, string[] value) {
			LogObject.SendStrings(image, message, value);
		}
		/// <summary>
		/// The exception object is forwarded as given; nothing here catches or rethrows.
		/// </summary>
		public static void SendException(Exception value) {
			LogObject.SendException(value);
		}
		public static void SendException(string message, Exception value) {
			LogObject.SendException(message, value);
		}
		public static void SendObject(object value) {
			LogObject.SendObject(value);
		}
		public static void SendObject(string message, object value) {
			LogObject.SendObject(message, value);
		}
		/// <summary>
		/// The same normal-form rule applies: a lone string binds to SendStackTrace(string), not to
		/// the params overload.
		/// </summary>
		public static void SendStackTrace(string message) {
			LogObject.SendStackTrace(message);
		}
		public static void SendStackTrace(ImageType image, string message) {
			LogObject.SendStackTrace(image, message);
		}
		public static void SendStackTrace(string format, params object[] args) {
			LogObject.SendStackTrace(format, args);
		}
		public static void SendStackTrace(ImageType image, string format, params object[] args) {
			LogObject.SendStackTrace(image, format, args);
		}
		/// <summary>
		/// Overloads are picked by argument type: SendWin32Error(5) binds to the int code overload
		/// and SendWin32Error(true) to the bool one.
		/// </summary>
		public static void SendWin32Error() {
			LogObject.SendWin32Error();
		}
		public static void SendWin32Error(bool includeStack) {
			LogObject.SendWin32Error(includeStack);
		}
		public static void SendWin32Error(int code) {
			LogObject.SendWin32Error(code);
		}
		public static void SendWin32Error(int code, bool includeStack) {
			LogObject.SendWin32Error(code, includeStack);
		}
		public static void SendMethod() {
			LogObject.SendMethod();
		}
		/// <summary>
		/// A call with no arguments binds to the parameterless SendMethod above, not to this one
		/// with an empty array.
		/// </summary>
		public static void SendMethod(params object[] parameterValues) {
			LogObject.SendMethod(parameterValues);
		}
		/// <summary>
		/// No depth counter is kept here, so any matching DecreaseLevel calls are the caller's
		/// concern.
		/// </summary>
		public static void IncreaseLevel() {
			LogObject.IncreaseLevel();
		}
		public static void IncreaseLevel(string message) {
			LogObject.IncreaseLevel(message);
		}
		public static void IncreaseLevel(ImageType image, string message) {
			LogObject.IncreaseLevel(image, message);
		}
		public static void IncreaseLevel(string format, params object[] args) {
			LogObject.IncreaseLevel(format, args);
		}
		public static void IncreaseLevel(ImageType image, string format, params object[] args) {
			LogObject.IncreaseLevel(image, format, args);
		}
		public static void DecreaseLevel() {
			LogObject.DecreaseLevel();
		}
		/// <summary>
		/// Enter and Exit keep no count in this wrapper; whatever pairing they need is handled by
		/// LogObject.
		/// </summary>
		public static void Enter() {
			LogObject.Enter();
		}
		public static void Enter(string message) {
			LogObject.Enter(message);
		}
		public static void Enter(ImageType image, string message) {
			LogObject.Enter(image, message);
		}
		public static void Enter(string format, params object[] args) {
			LogObject.Enter(format, args);
		}
		public static void Enter(ImageType image, string format, params object[] args) {
			LogObject.Enter(image, format, args);
		}
		public static void Exit() {
			LogObject.Exit();
		}
		public static void Exit(string message) {
			LogObject.Exit(message);
		}
		/// <summary>
		/// Exit is the only method here with an image-only overload.
		/// </summary>
		public static void Exit(ImageType image) {
			LogObject.Exit(image);
		}
		public static void Exit(ImageType image, string message) {
			LogObject.Exit(image, message);
		}
		public static void Exit(string format, params object[] args) {
			LogObject.Exit(format, args);
		}
		public static void Exit(ImageType image, string format, params object[] args) {
			LogObject.Exit(image, format, args);
		}
		/// <summary>
		/// The IDisposable comes back unchanged, so a using block around Nest disposes the object
		/// that LogObject returned.
		/// </summary>
		public static IDisposable Nest() {
			return LogObject.Nest();
		}
		public static IDisposable Nest(string message) {
			return LogObject.Nest(message);
		}
		public static IDisposable Nest(ImageType image, string message) {
			return LogObject.Nest(image, message);
		}
		public static IDisposable Nest(string format, params object[] args) {
			return LogObject.Nest(format, args);
		}
		public static IDisposable Nest(ImageType image, string format, params object[] args) {
			return LogObject.Nest(image, format, args);
		}
		/// <summary>
		/// The message and delegate are forwarded as given; whether and when the delegate runs is
		/// up to LogObject.
		/// </summary>
		public static void Do(string message, DevExpress.ZenmeRix.Diagnostics.CodeToExecute code) {
			LogObject.Do(message, code);
		}
		/// <summary>
		/// The condition expression is always evaluated at the call site, whatever LogObject then
		/// does with it.
		/// </summary>
		public static void Assert(bool condition, string message) {
			LogObject.Assert(condition, message);
		}
		/// <summary>
		/// BeginUpdate and EndUpdate are forwarded one to one, with no nesting count here.
		/// </summary>
		public static void BeginUpdate() {
			LogObject.BeginUpdate();
		}
		public static void EndUpdate() {
			LogObject.EndUpdate();
		}
		/// <summary>
		/// Returns the string from LogObject unchanged.
		/// </summary>
		public static string GetExecutingPlugIn() {
			return LogObject.GetExecutingPlugIn();
		}
	}
}
