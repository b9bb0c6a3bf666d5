using System;

namespace DevExpress.CodeRush.Core {
	#region GetCollapsibleRegionFlags Enumeration
	/// <summary>
	/// All is zero, so it carries no bit; filters combine, for example InsideRange | VisibleOnly is
	/// 320.
	/// </summary>
	[Flags]
	public enum GetCollapsibleRegionFlags {
		All = 0,
		IntersectsRange = 4,
		MatchesRange = 8,
		InsideRange = 64,
		Innermost = 128,
		VisibleOnly = 256,
		PreferStartInRange = 512,
		MustStartInRange = 1024,
		CollapsedRegionsOnly = 2048,
		/// <summary>Only the regions of region directives (#region); no bit of the hidden-text session's.</summary>
		DirectivesOnly = 4096
	}
	#endregion
}
