/*
 * Converts between the LanguageID enum and the other forms a language is named in: free text, file
 * extensions, the parser's ParserLanguageID, project language tags and project kind identifiers.
 * Every method is a static switch or lookup with no shared state. Unknown inputs fall back to
 * None, CSharp or an empty string rather than failing, except in FromString, which can throw. The
 * mappings are not all symmetric, so converting one way and back can yield a different value.
 */
namespace DevExpress.ZenmeRix.StandAlone
{
	using System;
	using System.IO;
	using System.Xml;
	using DevExpress.CodeRush.StructuralParser;

	public class Language
	{
		/// <summary>
		/// Extension and project-tag strings matched by the switches below. Extensions are compared
		/// after lowercasing, while tags are compared exactly as written.
		/// </summary>
		private const string STR_Cs = "cs";
		private const string STR_DotCs = ".cs";
		private const string STR_Vb = "vb";
		private const string STR_DotVb = ".vb";
		private const string STR_Html = "aspx";
		private const string STR_DotHtml = ".aspx";
		private const string STR_CSHARP = "CSHARP";
		private const string STR_VisualBasic = "VisualBasic";
		private const string STR_Csproj = "csproj";
		private const string STR_Vbproj = "vbproj";
		private const string STR_DotCSProj = ".csproj";
		private const string STR_DotVBProj = ".vbproj";
		private const string STR_Cpp = "cpp";
		private const string STR_DotCpp = ".cpp";
		private const string STR_VisualCpp = "VisualCpp";
		private const string STR_CPPproj = "vcproj";
		private const string STR_DotCppProj = ".vcproj";
		private const string STR_Xaml = "xaml";
		private const string STR_DotXaml = ".xaml";

		private Language() {}
	
		public static string ToString(LanguageID language)
		{
			return language.ToString();
		}

		/// <summary>
		/// Two legacy names are handled first: InternalHTML in any case gives Html, and C/C++ gives
		/// Cpp only when spelled exactly. Everything else goes to Enum.Parse ignoring case, so
		/// cppme yields CppMe. An unknown name throws ArgumentException and null throws
		/// ArgumentNullException.
		/// </summary>
		public static LanguageID FromString(string language)
		{
			// Backward compatibility
			if (string.Compare(language, "InternalHTML", true) == 0)
				return LanguageID.Html;
            else if (language == "C/C++")
                return LanguageID.Cpp;
			LanguageID retID = (LanguageID)System.Enum.Parse(typeof(LanguageID), language, true);
			return retID;
		}

		public static LanguageID FromFile(string path)
		{
			// The extension is lowercased, so MyForm.VB gives .vb and then Basic. A path with no
			// extension or an unlisted one falls through to CSharp.
			switch (Path.GetExtension(path).ToLower())
			{
				case STR_Cs:
				case STR_DotCs:
				case STR_Csproj:
				case STR_DotCSProj:
					return LanguageID.CSharp;
				case STR_Vb:
				case STR_DotVb:
				case STR_Vbproj:
				case STR_DotVBProj:
					return LanguageID.Basic;
				case STR_Html:
				case STR_DotHtml:
					return LanguageID.Html;
				case STR_Cpp:
				case STR_DotCpp:
				case STR_CPPproj:
				case STR_DotCppProj:
					return LanguageID.Cpp;
				case STR_Xaml:
				case STR_DotXaml:
					return LanguageID.Xaml;
			}
			return LanguageID.CSharp;
		}	

		/// <summary>
		/// This is not an inverse of ToParser: Basic_90 comes back as Basic, and any other parser maps to
		/// None.
		/// </summary>
		public static LanguageID FromParser(ParserLanguageID languageID)
		{
			switch (languageID)
			{
				case ParserLanguageID.None:
					return LanguageID.None;
				case ParserLanguageID.CSharp:
					return LanguageID.CSharp;
				case ParserLanguageID.VisualBasic:
					return LanguageID.Basic;
				case ParserLanguageID.C_Cpp:
					return LanguageID.Cpp;
				case ParserLanguageID.Html:
					return LanguageID.Html;
				case ParserLanguageID.JavaScript:
					return LanguageID.JavaScript;
				case ParserLanguageID.Xaml:
					return LanguageID.Xaml;
				case ParserLanguageID.Xml:
					return LanguageID.Xml;
				case ParserLanguageID.FSharp:
					return LanguageID.FSharp;
			}
			return LanguageID.None;
		}

		/// <summary>
		/// Several values collapse here. Basic and Basic_90 both give VisualBasic, and FSharp and
		/// FSharpLight both give FSharp. CppMe gives None, even though GetOptions in CodeGenHelper
		/// treats it as C_Cpp.
		/// </summary>
		public static ParserLanguageID ToParser(LanguageID languageID)
		{
			switch (languageID)
			{
				case LanguageID.None:
					return ParserLanguageID.None;
				case LanguageID.CSharp:
					return ParserLanguageID.CSharp;
				case LanguageID.Basic:
					return ParserLanguageID.VisualBasic;
				case LanguageID.Basic_90:
					return ParserLanguageID.VisualBasic;
				case LanguageID.Cpp:
					return ParserLanguageID.C_Cpp;
				case LanguageID.CppMe:
					return ParserLanguageID.None;
				case LanguageID.Html:
					return ParserLanguageID.Html;
				case LanguageID.JavaScript:
					return ParserLanguageID.JavaScript;
				case LanguageID.FSharp:
				case LanguageID.FSharpLight:
					return ParserLanguageID.FSharp;
				case LanguageID.Xaml:
					return ParserLanguageID.Xaml;
				case LanguageID.Xml:
					return ParserLanguageID.Xml;
			}	
			return ParserLanguageID.None;
		}
		
		/// <summary>
		/// Returns the tag text that FromProjectLanguageTag reads back, so CSharp gives CSHARP and
		/// CSHARP gives CSharp again. Every other language, including Basic_90, gives an empty
		/// string.
		/// </summary>
		public static string GetProjectLanguageTag(LanguageID language)
		{
			switch (language) 
			{
				case LanguageID.CSharp:
					return STR_CSHARP;
				case LanguageID.Basic:
					return STR_VisualBasic;
				case LanguageID.Cpp:
					return STR_VisualCpp;
				default:
					return String.Empty;
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive, so csharp gives None. A null or empty tag also
		/// reaches the default.
		/// </summary>
		public static LanguageID FromProjectLanguageTag(string tag)
		{
			switch(tag) 
			{
				case STR_CSHARP: 
					return LanguageID.CSharp;
				case STR_VisualBasic: 
					return LanguageID.Basic;
				case STR_VisualCpp: 
					return LanguageID.Cpp;
				default: 
					return LanguageID.None;
			}
		}

		/// <summary>
		/// Returns a fixed brace-wrapped identifier string for CSharp and for Basic only. Basic_90
		/// and every other value yield an empty string.
		/// </summary>
		public static string GetProjectKind(LanguageID languageID)
		{
			if (languageID == LanguageID.CSharp)
				return "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
			if (languageID == LanguageID.Basic)
				return "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
			return "";
		}

	}

}
