/*
 * Lists search options as bit flags; for example, MatchCase combined with WholeWord gives 6.
 */
using System;

namespace DevExpress.CodeRush.Core {
	#region FindTextFlags Enumeration
	[Flags]
	public enum FindTextFlags {
		None = 0,
		Backwards = 1,
		MatchCase = 2,
		WholeWord = 4,
		RegEx = 8
	}
	#endregion
}
