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
		Unknown,
		// The parsers by their own names (029's language services map them to language IDs).
		CPlusPlusParser,
		HtmlParser,
		JScriptParser,
		XamlParser,
		XmlParser,
		CssParser,
		// The names the code-issue workers use.
		XAML = Xaml,
		Basic = VisualBasic,
		// The names 103's formatting service uses.
		VBNet = VisualBasic,
		XML = Xml,
		HTML = Html,
		// The markup languages under the names the refactorings use: HTML pages (ASP.NET, XHTML) and CSS.
		ASP = Html,
		XHTML = Html,
		Hypertext = Html,
		CSS = Css
	}
}
