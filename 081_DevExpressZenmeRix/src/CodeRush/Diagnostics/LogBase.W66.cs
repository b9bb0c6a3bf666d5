using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace DevExpress.CodeRush.Diagnostics {
	public abstract partial class LogBase<T> {
		/// <summary>Logs the name of the method that calls it, with its class: "Class.Method".</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SendMethod() {
			System.Reflection.MethodBase method = new StackFrame(1, false).GetMethod();
			if (method == null)
				return;
			SendMsg("{0}.{1}", method.DeclaringType == null ? string.Empty : method.DeclaringType.Name, method.Name);
		}
	}
}
