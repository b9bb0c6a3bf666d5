using System;
using System.Text;

namespace DevExpress.CodeRush.StructuralParser.Xml
{
	/// <summary>
	/// Writes the elements of HTML, ASP.NET and Razor pages, XAML and XML as markup: tags with
	/// their attributes and content, text as it was written, comments, server directives and code
	/// embeddings. A script or style block is written with its text.
	/// </summary>
	public partial class HtmlXmlCodeGen : CodeGen
	{
		public HtmlXmlCodeGen()
		{
		}
		public HtmlXmlCodeGen(CodeGenOptions options)
			: base(options)
		{
		}

		protected override HtmlXmlCodeGenBase CreateHtmlXmlGen() { return new MarkupCodeGen(this); }
		protected override SnippetCodeGenBase CreateSnippetGen() { return new MarkupSnippetCodeGen(this); }
		protected override ExpressionCodeGenBase CreateExpressionGen() { return null; }
		protected override MemberCodeGenBase CreateMemberGen() { return null; }
		protected override StatementCodeGenBase CreateStatementGen() { return null; }
		protected override SupportElementCodeGenBase CreateSupportElementGen() { return null; }
		protected override TypeDeclarationCodeGenBase CreateTypeDeclarationGen() { return null; }
		protected override XmlCodeGenBase CreateXmlGen() { return null; }
		protected override NamespaceReferenceGenBase CreateNamespaceReferenceGen() { return null; }
		protected override NamespaceGenBase CreateNamespaceGen() { return null; }
		protected override DirectiveCodeGenBase CreateDirectiveGen() { return null; }
		protected override TemplateCodeGenBase CreateTemplateGen() { return null; }
		protected override TemplateParameterCodeGenBase CreateTemplateParameterGen() { return null; }

		/// <summary>
		/// Snippets of markup (lines taken from a page): each line with the white space that starts it (Code.Write would
		/// drop it), less the indentation that all the lines share.
		/// </summary>
		class MarkupSnippetCodeGen : CSnippetCodeGen
		{
			public MarkupSnippetCodeGen(CodeGen codeGen)
				: base(codeGen)
			{
			}

			protected override void GenerateSnippetCodeElement(SnippetCodeElement snippet)
			{
				string code = (snippet.Code ?? string.Empty).Replace("\r\n", "\n");
				string[] lines = (code.EndsWith("\n") ? code.Substring(0, code.Length - 1) : code).Split('\n');
				int shared = int.MaxValue;
				foreach (string line in lines)
					if (line.Trim().Length > 0)
						shared = Math.Min(shared, line.Length - line.TrimStart().Length);
				for (int i = 0; i < lines.Length; i++)
				{
					if (i > 0)
						Code.WriteLine();
					Code.WriteToken(0, lines[i].Trim().Length > 0 ? lines[i].Substring(shared) : lines[i].Trim());
				}
			}
		}

		/// <summary>The markup of each kind of node.</summary>
		partial class MarkupCodeGen : HtmlXmlCodeGenBase
		{
			public MarkupCodeGen(CodeGen codeGen)
				: base(codeGen)
			{
			}

			public override bool GenerateElement(LanguageElement element)
			{
				if (element is SourceFile)
					GenerateContent(element);
				else if (element is Comment)
					Code.Write("<!--" + element.Name + "-->");
				else if (element is RazorTypeDirective)
					Code.Write("@" + element.Name + " " + ((RazorTypeDirective)element).Model);
				else if (element is RazorSection)
					Code.Write("@section " + element.Name + " {\r\n" + ((RazorSection)element).Code + "\r\n}");
				else if (element is AspDirective)
					GenerateAspDirective((AspDirective)element);
				else if (element is AspCodeEmbedding)
					GenerateCodeEmbedding((AspCodeEmbedding)element);
				else if (element is BaseCssElement)
					return GenerateCssElement((BaseCssElement)element);
				else
					return base.GenerateElement(element);
				return true;
			}

			protected override void GenerateHtmlElement(HtmlElement element)
			{
				Code.Write("<" + element.Name);
				foreach (HtmlAttribute attribute in element.Attributes)
				{
					Code.Write(" ");
					CodeGen.GenerateElement(attribute);
				}
				if (element.IsEmptyTag && element.NodeCount == 0)
				{
					Code.Write(" />");
					return;
				}
				Code.Write(">");
				HtmlScriptDefinition script = element as HtmlScriptDefinition;
				HtmlStyleDefinition style = element as HtmlStyleDefinition;
				if (script != null)
					WriteAsItIs(script.ScriptText);
				else if (style != null)
					WriteAsItIs(style.StyleText);
				// markup taken as written (a snippet, whole lines of a page) stands on lines of its own between the tags
				else if (element.NodeCount == 1 && element.Nodes[0] is SnippetCodeElement)
				{
					Code.WriteLine();
					GenerateContent(element);
					Code.WriteLine();
				}
				else
					GenerateContent(element);
				if (element.HasCloseTag)
					Code.Write("</" + element.Name + ">");
			}

			/// <summary>Writes text as it is, with the white space that starts its lines (Code.Write takes that as formatting, which a line start drops).</summary>
			void WriteAsItIs(string text)
			{
				string[] lines = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
				for (int i = 0; i < lines.Length; i++)
				{
					if (i > 0)
						Code.WriteLine();
					Code.WriteToken(0, lines[i]);
				}
			}

			void GenerateContent(LanguageElement element)
			{
				foreach (object node in element.Nodes)
					CodeGen.GenerateElement(node as LanguageElement);
			}

			/// <summary>name="value", quoted as it was (one built in code, in double quotes, or as it is where its value holds its quotes); an attribute without a value is its name alone.</summary>
			protected override void GenerateXmlAttribute(XmlAttribute attribute)
			{
				WriteAsItIs(attribute.Name);
				if (attribute.Value.Length == 0 && attribute.ValueRange.IsEmpty && !attribute.Range.IsEmpty)
					return;
				string value = attribute.Value;
				if (attribute.AttributeQuoteType == QuoteType.None && attribute.Range.IsEmpty && value.Length > 1 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
				{
					Code.Write("=" + value);
					return;
				}
				string quote = attribute.AttributeQuoteType == QuoteType.SingleQuote ? "'" : attribute.AttributeQuoteType == QuoteType.None && !attribute.Range.IsEmpty && IsPlainValue(value) ? string.Empty : "\"";
				Code.Write("=" + quote + Escape(value, quote) + quote);
			}

			protected override void GenerateXmlText(XmlText text)
			{
				WriteAsItIs(text.Name);
			}

			protected override void GenerateXmlNode(XmlNode node)
			{
				if (node is XmlProcessingInstruction)
					Code.Write("<?" + node.Name + "?>");
				else
					GenerateContent(node);
			}

			void GenerateAspDirective(AspDirective directive)
			{
				Code.Write("<%@ " + directive.Name);
				foreach (HtmlAttribute attribute in directive.Attributes)
				{
					Code.Write(" ");
					CodeGen.GenerateElement(attribute);
				}
				Code.Write(" %>");
			}

			/// <summary>
			/// &lt;%code%&gt;, or in Razor: @functions {code}, @{code} for statements and
			/// @expression for an expression (one that starts with a name or a parenthesis and
			/// holds no semicolon).
			/// </summary>
			void GenerateCodeEmbedding(AspCodeEmbedding embedding)
			{
				string code = embedding.Name;
				if (!embedding.IsRazorEmbedding)
					Code.Write("<%" + code + "%>");
				else if (embedding.IsFunctionsEmbedding)
					Code.Write("@functions {" + code + "}");
				else if (code.Length > 0 && (char.IsLetter(code[0]) || code[0] == '_' || code[0] == '(') && code.IndexOf(';') < 0)
					Code.Write("@" + code);
				else
					Code.Write("@{" + code + "}");
			}

			static bool IsPlainValue(string value)
			{
				if (value.Length == 0)
					return false;
				foreach (char c in value)
					if (char.IsWhiteSpace(c) || c == '"' || c == '\'' || c == '=' || c == '<' || c == '>' || c == '`')
						return false;
				return true;
			}
			static string Escape(string value, string quote)
			{
				StringBuilder result = new StringBuilder(value.Length);
				foreach (char c in value)
				{
					if (c == '&')
						result.Append("&amp;");
					else if (c == '<')
						result.Append("&lt;");
					else if (quote.Length > 0 && c == quote[0])
						result.Append(c == '"' ? "&quot;" : "&#39;");
					else
						result.Append(c);
				}
				return result.ToString();
			}
		}
	}
}
