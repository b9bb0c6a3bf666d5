namespace DevExpress.CodeRush.StructuralParser.JavaScript
{
	/// <summary>
	/// Writes JavaScript for elements: functions, variables, statements and expressions, with
	/// /// doc comments. Kinds that JavaScript doesn't have (types, namespaces, directives) have
	/// no generator.
	/// </summary>
	public class JavaScriptCodegen : CodeGen
	{
		public JavaScriptCodegen()
			: this(new CodeGenOptions(ParserLanguageID.JavaScript))
		{
		}
		public JavaScriptCodegen(CodeGenOptions options)
			: base(options)
		{
		}

		protected override ExpressionCodeGenBase CreateExpressionGen() { return new JavaScriptExpressionCodeGen(this); }
		protected override MemberCodeGenBase CreateMemberGen() { return new JavaScriptMemberCodeGen(this); }
		protected override StatementCodeGenBase CreateStatementGen() { return new JavaScriptStatementCodeGen(this); }
		protected override SupportElementCodeGenBase CreateSupportElementGen() { return new JavaScriptSupportElementCodeGen(this); }
		protected override XmlCodeGenBase CreateXmlGen() { return new JavaScriptXmlCodeGen(this); }
		protected override SnippetCodeGenBase CreateSnippetGen() { return new CSnippetCodeGen(this); }
		protected override TypeDeclarationCodeGenBase CreateTypeDeclarationGen() { return null; }
		protected override NamespaceReferenceGenBase CreateNamespaceReferenceGen() { return null; }
		protected override NamespaceGenBase CreateNamespaceGen() { return null; }
		protected override DirectiveCodeGenBase CreateDirectiveGen() { return null; }
		protected override TemplateCodeGenBase CreateTemplateGen() { return null; }
		protected override TemplateParameterCodeGenBase CreateTemplateParameterGen() { return null; }
		protected override HtmlXmlCodeGenBase CreateHtmlXmlGen() { return null; }

		/// <summary>The error for an element kind that JavaScript has no text for.</summary>
		internal static System.NotSupportedException NotInJavaScript(LanguageElement element)
		{
			return new System.NotSupportedException(string.Format("JavaScript has no {0}.", element.ElementType));
		}
	}
}
