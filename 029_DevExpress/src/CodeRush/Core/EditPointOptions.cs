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
		Anchorable = 4,
		/// <summary>The point follows text inserted at it (pushed after it), as Pushable.</summary>
		TrackChanges = Pushable,
		/// <summary>The point takes in text inserted at it (moves after it): Pushable; without it the point stays before the insertion.</summary>
		Greedy = Pushable
	}
	#endregion
}
