namespace DevExpress.CodeRush.Core {
	#region CodeChangeKind Enumeration
	/// <summary>
	/// Add is zero and is the value of an unset field.
	/// </summary>
	public enum CodeChangeKind { Add, Delete, Modify,
		/* the reorder parameters window's legend */ NewCode = Add, DeletedCode = Delete }
	#endregion
}
