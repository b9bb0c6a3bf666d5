using System.Collections.Specialized;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A file node as an ASP.NET page: the tree of its embedded server code (null where the page
	/// has none), its master page, and the style sheets it links.
	/// </summary>
	public interface IAspSourceFile : ISourceFile
	{
		LanguageElement Code { get; }
		string MasterPageFile { get; }
		StringCollection IncludedStyleSheetFiles { get; }
	}

	/// <summary>The page data of a file node, set by the parser that reads the page.</summary>
	public partial class SourceFile : IAspSourceFile
	{
		StringCollection _IncludedStyleSheetFiles;

		/// <summary>The language of the page's server code (the Language attribute of its Page or Control directive).</summary>
		public DotNetLanguageType AspPageLanguage { get; set; }
		/// <summary>The tree of the page's embedded server code, or null.</summary>
		public LanguageElement Code { get; set; }
		/// <summary>The MasterPageFile attribute of the page's directive, or null.</summary>
		public string MasterPageFile { get; set; }
		/// <summary>The style sheets the page links (&lt;link rel="stylesheet" href="..."&gt;); never null.</summary>
		public StringCollection IncludedStyleSheetFiles
		{
			get
			{
				if (_IncludedStyleSheetFiles == null)
					_IncludedStyleSheetFiles = new StringCollection();
				return _IncludedStyleSheetFiles;
			}
		}
	}
}
