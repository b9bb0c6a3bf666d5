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
		/// <summary>The project's compiler settings can't be read, or name plain /clr without a kind.</summary>
		Unknown,
	}
}
