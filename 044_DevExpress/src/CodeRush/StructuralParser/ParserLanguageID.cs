namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The language a parser reads, named as the language services register it.</summary>
	public enum ParserLanguageID
	{
		None,
		CSharp,
		VisualBasic,
		C_Cpp,
		InternalHTML,
		JavaScript,
		Xaml,
		Xml,
		PlugInFile,
		FSharp,
		Html,
		Css,
		Unknown
	}
}
