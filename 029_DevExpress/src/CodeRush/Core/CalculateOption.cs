namespace DevExpress.CodeRush.Core {
	#region CalculateOption Enumeration
	/// <summary>
	/// AfterParse is zero and is the value of an unset field.
	/// </summary>
	public enum CalculateOption { AfterParse, UserInvoked }
	#endregion
}
