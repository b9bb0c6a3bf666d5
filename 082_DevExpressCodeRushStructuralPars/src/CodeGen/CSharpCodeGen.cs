using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DevExpress.CodeRush.StructuralParser.CSharp.New;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// Writes elements as C#. Each token gets the C# parser's token number, and once an element is
	/// written CSharpCodeGenFormatter lays its tokens out as the options ask (spaces, braces, blank
	/// lines).
	/// </summary>
	public partial class CSharpCodeGen : CodeGen
	{
		CSharpCodeGenFormatter _Formatter;

		public CSharpCodeGen()
		{
		}
		public CSharpCodeGen(CodeGenOptions options)
			: base(options)
		{
		}

		/// <summary>True for a C# keyword, which a name must escape with @.</summary>
		public static bool IsKeyword(string text)
		{
			return TokensHelper.IsKeyword(text);
		}

		protected override ExpressionCodeGenBase CreateExpressionGen()
		{
			return new CSharpExpressionCodeGen(this);
		}
		protected override MemberCodeGenBase CreateMemberGen()
		{
			return new CSharpMemberCodeGen(this);
		}
		protected override StatementCodeGenBase CreateStatementGen()
		{
			return new CSharpStatementCodeGen(this);
		}
		protected override SupportElementCodeGenBase CreateSupportElementGen()
		{
			return new CSharpSupportElementCodeGen(this);
		}
		protected override TypeDeclarationCodeGenBase CreateTypeDeclarationGen()
		{
			return new CSharpTypeDeclarationCodeGen(this);
		}
		protected override XmlCodeGenBase CreateXmlGen()
		{
			return new CSharpXmlCodeGen(this);
		}
		protected override NamespaceReferenceGenBase CreateNamespaceReferenceGen()
		{
			return new CSharpNamespaceReferenceGen(this);
		}
		protected override NamespaceGenBase CreateNamespaceGen()
		{
			return new CSharpNamespaceGen(this);
		}
		protected override SnippetCodeGenBase CreateSnippetGen()
		{
			return new CSnippetCodeGen(this);
		}
		protected override DirectiveCodeGenBase CreateDirectiveGen()
		{
			return new CSharpDirectiveCodeGen(this);
		}
		/// <summary>C# has no templates and no markup: no generator for them.</summary>
		protected override TemplateCodeGenBase CreateTemplateGen()
		{
			return null;
		}
		protected override TemplateParameterCodeGenBase CreateTemplateParameterGen()
		{
			return null;
		}
		protected override HtmlXmlCodeGenBase CreateHtmlXmlGen()
		{
			return null;
		}

		protected override void FormatTokens(LanguageElement element, CodeGenTokens tokens)
		{
			if (_Formatter == null)
				_Formatter = new CSharpCodeGenFormatter(this);
			_Formatter.SetFormattingElements(element, tokens);
		}

		protected override int GetTokenType(string text)
		{
			return TokensHelper.GetTokenType(text);
		}
	}
}
