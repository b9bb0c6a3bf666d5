using System.Collections.ObjectModel;

namespace DevExpress.CodeRush.Platform.CallStack {
	/// <summary>A call stack, its frames from the innermost out.</summary>
	public class CallStackInfo : Collection<StackLineInfo> {
	}
}
