/*
 * Lists lifecycle states as bit flags; each is a distinct power of two, so states can be combined
 * and an unset zero matches none of them. The cause enumeration starts at Unknown, which is zero.
 */
using System;

namespace DevExpress.CodeRush.Core {
	#region CodeRushState Enumeration
	[Flags]
	public enum CodeRushState {
		Initializing = 1,
		Initialized = 2,
		Loading = 4,
		Loaded = 8,
		Finalizing = 16,
		Finalized = 32,
		Unloading = 64,
		Unloaded = 128,
		LoadedCompleted = 256
	}
	#endregion
	#region CodeRushStateCause Enumeration
	public enum CodeRushStateCause { Unknown, Host, User, AutoStart, Manual, Command }
	#endregion
}
