using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	#region ExclusiveAvailabilityBehavior Enumeration
	/// <summary>
	/// The hidden obsolete ApplyRefactoring stays first, keeping ApplyProvider at 1 and ShowMenu at
	/// 2.
	/// </summary>
	public enum ExclusiveAvailabilityBehavior {
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use ApplyProvider instead.")]
		ApplyRefactoring,
		ApplyProvider,
		ShowMenu,
		/// <summary>The same as ApplyProvider: a lone available provider is applied at once.</summary>
		Refactor = ApplyProvider,
		/// <summary>The menu is shown, with the provider in it: as ShowMenu.</summary>
		Visible = ShowMenu
	}
	#endregion
}
