/*
 * Turns a LanguageID into a CodeRush code generator and uses it to render a LanguageElement as
 * source text. GenerateCode calls CreateCodeGen, which first builds options through GetOptions and
 * then picks a generator class for the same language. Both switches must agree on a language for
 * it to produce output.
 */
namespace DevExpress.ZenmeRix.StandAlone
{
	using System.Xml;

	using DevExpress.ZenmeRix;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.StructuralParser;

	public class CodeGenHelper
	{
		/// <summary>
		/// The type is used only through its static members.
		/// </summary>
		private CodeGenHelper()
		{
		}

		/// <summary>
		/// Several LanguageID values map to one parser language: Cpp and CppMe both give C_Cpp, and
		/// any unlisted value gives None. The result is therefore never null.
		/// </summary>
		public static CodeGenOptions GetOptions(LanguageID languageID)
		{
			CodeGenOptions options = null;

			switch (languageID)
			{
				case LanguageID.Html:
					options = new CodeGenOptions(ParserLanguageID.Html);
					break;
				case LanguageID.Cpp:
				case LanguageID.CppMe:
					options = new CodeGenOptions(ParserLanguageID.C_Cpp);
					break;
				case LanguageID.CSharp:
					options = new CodeGenOptions(ParserLanguageID.CSharp);
					break;
				case LanguageID.Basic:
				case LanguageID.Basic_90:
					options = new CodeGenOptions(ParserLanguageID.VisualBasic);
					break;
				case LanguageID.JavaScript:
					options = new CodeGenOptions(ParserLanguageID.JavaScript);
					break;
				case LanguageID.FSharp:
				case LanguageID.FSharpLight:
					options = new CodeGenOptions(ParserLanguageID.FSharp);
					break;
				default:
					options = new CodeGenOptions(ParserLanguageID.None);
					break;
			}
			// Indentation is set after the switch, so every branch gets a tab.
			options.IndentString = "\t";
			return options;
		}

		/// <summary>
		/// Covers fewer languages than GetOptions: Cpp, CppMe, FSharp and FSharpLight get options
		/// but fall to the default and return null, as does any other value. Basic_90 gets the VB90
		/// generator rather than the plain VB one.
		/// </summary>
		public static CodeGen CreateCodeGen(LanguageID languageID)
		{
			CodeGenOptions options = GetOptions(languageID);

			switch (languageID)
			{
				case LanguageID.Html:
					return new DevExpress.CodeRush.StructuralParser.Xml.HtmlXmlCodeGen(options);
				case LanguageID.CSharp:
					return new DevExpress.CodeRush.StructuralParser.CSharp.CSharpCodeGen(options);
				case LanguageID.Basic:
					return new DevExpress.CodeRush.StructuralParser.VB.VBCodeGen(options);
				case LanguageID.Basic_90:
					return new DevExpress.CodeRush.StructuralParser.VB.VB90CodeGen(options);
				case LanguageID.JavaScript:
					return new DevExpress.CodeRush.StructuralParser.JavaScript.JavaScriptCodegen(options);
				default:
					return null;
			}
		}

		/// <summary>
		/// Callers must pass Html, CSharp, Basic, Basic_90 or JavaScript. For other values
		/// CreateCodeGen returns null and the GenerateCode call has no object to run on.
		/// </summary>
		public static string GenerateCode(LanguageElement element, LanguageID languageID)
		{
			CodeGen codeGen = CreateCodeGen(languageID);
			return codeGen.GenerateCode(element);
		}
	}
}
