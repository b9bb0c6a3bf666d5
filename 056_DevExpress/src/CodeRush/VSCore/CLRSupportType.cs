namespace DevExpress.CodeRush.VSCore {
	/// <summary>
	/// How a C++ project uses the CLR, from none to the older managed syntax.
	/// </summary>
	public enum CLRSupportType {
		NoCLR,
		CLR,
		PureCLR,
		SafeCLR,
		OldSyntaxCLR,
	}
}
