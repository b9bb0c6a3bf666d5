using System;

namespace DevExpress.CodeRush.Core {
	#region CodeDependencyTargets Enumeration
	/// <summary>
	/// Local is zero, so it carries no bit and is the value when nothing is set.
	/// </summary>
	[Flags]
	public enum CodeDependencyTargets {
		Local = 0,
		ScalarVariables = 1,
		/// <summary>Nothing set (replace temp with query's name).</summary>
		None = Local
	}
	#endregion
}
