using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace DevExpress.CodeRush.Diagnostics {
	public abstract partial class LogBase<T> {
		/// <summary>A named integer value: "name: 3".</summary>
		public static void SendInt(string name, int value) {
			SendMsg("{0}: {1}", name, value);
		}

		/// <summary>Logs the name of the method that calls it, with its class: "Class.Method".</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SendMethod() {
			System.Reflection.MethodBase method = new StackFrame(1, false).GetMethod();
			if (method == null)
				return;
			SendMsg("{0}.{1}", method.DeclaringType == null ? string.Empty : method.DeclaringType.Name, method.Name);
		}

		/// <summary>A named boolean value, tagged with the image it is shown with: "Green: name: True".</summary>
		public static void SendBool(ImageTypeClass imageType, string name, bool value) {
			SendMsg(imageType, "{0}: {1}", name, value);
		}
	}
}
