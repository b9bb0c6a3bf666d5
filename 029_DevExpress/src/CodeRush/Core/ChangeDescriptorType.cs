namespace DevExpress.CodeRush.Core {
	#region ChangeDescriptorType Enumeration
	/// <summary>
	/// DeletedMember is zero and is the value of an unset field.
	/// </summary>
	public enum ChangeDescriptorType { DeletedMember, NewMember, DeleteSymbol = DeletedMember,
		// The names the code-issue workers give a removed and an inserted element.
		Remove = DeletedMember, Insert = NewMember }
	#endregion
}
