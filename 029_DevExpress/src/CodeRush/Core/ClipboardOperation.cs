namespace DevExpress.CodeRush.Core {
	#region ClipboardOperation Enumeration
	/// <summary>
	/// Unknown is last (2), so an unset field reads as Cut.
	/// </summary>
	public enum ClipboardOperation { Cut, Copy, Unknown, /* The contexts plug-in's (106) name: a cut or a delete. */ CutOrDelete = Cut }
	#endregion
}
