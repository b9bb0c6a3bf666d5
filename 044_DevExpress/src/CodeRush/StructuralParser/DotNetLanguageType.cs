namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The .NET language of a code file or page, as a language extension declares it.</summary>
	public enum DotNetLanguageType
	{
		Unknown,
		CSharp,
		Basic,
		FSharp,
		JavaScript,
		Html,
		XML,
		Java,
		Misc,
		/// <summary>Languages no language extension serves.</summary>
		Pascal,
		DC,
		VB = Basic,
		CS = CSharp,
		JScript = JavaScript,
		VBDotNet = Basic,
		VisualBasic = Basic
	}
}
