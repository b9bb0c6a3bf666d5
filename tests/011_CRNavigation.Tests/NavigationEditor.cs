using DevExpress.CodeRush.StructuralParser;
using RefactoringTests;

namespace CR_Navigation.Tests
{
	/// <summary>
	/// One C# file open in 095's test editor, over the core with the C# language (108), for the
	/// tests of the editor actions: the test editor keeps the first file it opens active.
	/// </summary>
	static class NavigationEditor
	{
		static EditorDocument _Document;

		public static EditorDocument Document
		{
			get
			{
				Editor.Start(() => new RallaTo.CSharpLanguage());
				if (_Document != null)
					return _Document;
				// the declarations are resolved as the source tree resolver plug-in (133) registers it
				ParserServices.RegisterSourceTreeResolver(new SourceTreeResolver());
				_Document = Editor.Open("Navigation.cs",
						"class C\n{\n  int orderTotalCount;\n  void M()\n  {\n    int first = 1;\n    Call(first, 2);\n  }\n}");
				return _Document;
			}
		}
	}
}
