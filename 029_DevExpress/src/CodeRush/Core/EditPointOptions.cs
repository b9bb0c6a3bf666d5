using System;

namespace DevExpress.CodeRush.Core {
	#region EditPointOptions Enumeration
	/// <summary>
	/// Default is zero, meaning no option; Pushable | Anchorable is 5.
	/// </summary>
	[Flags]
	public enum EditPointOptions {
		Default = 0,
		Pushable = 1,
		IsPushable = Pushable,
		Deletable = 2,
		Anchorable = 4
	}
	#endregion
}
