using System.Collections.Generic;

namespace DevExpress.CodeRush.Platform.CallStack {
	/// <summary>
	/// A frame of a call stack: its method (as "Type.Method(parameters)") and its source location where the stack gives
	/// one; a line that is no frame keeps its text as StaticInfo. A frame the debugger names is parsed into its module,
	/// type, member, the member's generic arguments and, for an anonymous method, its counter.
	/// </summary>
	public class StackLineInfo {
		public string Method { get; set; }
		public string FileName { get; set; }
		public int? LineNumber { get; set; }
		public string StaticInfo { get; set; }
		public string Module { get; set; }
		public string Language { get; set; }
		public TypeInfo Type { get; set; }
		public string MemberName { get; set; }
		public IList<TypeInfo> MemberGenericArguments { get; set; }
		public string AnonymousMethodCounter { get; set; }
		public bool MemberIsGeneric => MemberGenericArguments != null && MemberGenericArguments.Count > 0;
		public bool IsAnonymousMethodCall => !string.IsNullOrEmpty(AnonymousMethodCounter);

		/// <summary>
		/// Whether the other line is a call of the same member (the same module, type, member, generic arguments and
		/// anonymous method, at any line), so a stack can be unwound to it.
		/// </summary>
		public bool CanUnwindTo(StackLineInfo other) {
			if (other == null)
				return false;
			if ((FileName ?? string.Empty) != (other.FileName ?? string.Empty)
				|| (Module ?? string.Empty) != (other.Module ?? string.Empty)
				|| (MemberName ?? string.Empty) != (other.MemberName ?? string.Empty)
				|| !(Type ?? TypeInfo.Empty).Equals(other.Type ?? TypeInfo.Empty)
				|| (AnonymousMethodCounter ?? string.Empty) != (other.AnonymousMethodCounter ?? string.Empty)
				|| MemberIsGeneric != other.MemberIsGeneric)
				return false;
			if (MemberIsGeneric) {
				if (MemberGenericArguments.Count != other.MemberGenericArguments.Count)
					return false;
				for (int i = 0; i < MemberGenericArguments.Count; i++)
					if (!MemberGenericArguments[i].Equals(other.MemberGenericArguments[i]))
						return false;
			}
			return true;
		}
	}
}
