/*
 * Generates C++ source from CodeRush language elements by plugging C++-specific sub-generators
 * into the CodeGen base. Each factory override hands `this` to its generator, so every generator
 * writes through the same code writer and settings, and no HTML/XML generator is supplied.
 * Visibility specifiers are written as outdented labels. A trailing newline is added only after
 * the first element this instance generates, when that element is a statement or a qualifying
 * member.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace TelraTro
{
	public class CppCodeGen : CodeGen
	{
		public class CPPSnippetCodeGen : CSnippetCodeGen
		{
			public CPPSnippetCodeGen(CodeGen codeGen)
				: base(codeGen)
			{
			}

			/// <summary>
			/// Writes the snippet's code text as it stands, with no language-specific processing.
			/// </summary>
			protected override void GenerateSnippetCodeElement(SnippetCodeElement snippet)
			{
				base.Code.Write(snippet.Code);
			}
		}

		/// <summary>
		/// Holds the first element ever passed to GenerateElement on this instance; it is never
		/// cleared, so the newline rule below applies to that one element only.
		/// </summary>
		private LanguageElement _FirstElement;

		public CppCodeGen()
		{
		}

		public CppCodeGen(CodeGenOptions options)
			: base(options)
		{
		}

		/// <summary>
		/// No HTML/XML generator exists for C++, so this factory returns null.
		/// </summary>
		protected override HtmlXmlCodeGenBase CreateHtmlXmlGen()
		{
			return null;
		}
		protected override TemplateParameterCodeGenBase CreateTemplateParameterGen()
		{
			return new CppTemplateParametersCodeGen(this);
		}
		protected override TemplateCodeGenBase CreateTemplateGen()
		{
			return new CppTemplateCodeGen(this);
		}
		protected override DirectiveCodeGenBase CreateDirectiveGen()
		{
			return new CppDirectiveCodeGen(this);
		}
		protected override ExpressionCodeGenBase CreateExpressionGen()
		{
			return new CppExpressionCodeGen(this);
		}
		protected override MemberCodeGenBase CreateMemberGen()
		{
			return new CppMemberCodeGen(this);
		}

		protected override StatementCodeGenBase CreateStatementGen()
		{
			return new CppStatementCodeGen(this);
		}

		protected override SupportElementCodeGenBase CreateSupportElementGen()
		{
			return new CppSupportElementCodeGen(this);
		}

		protected override TypeDeclarationCodeGenBase CreateTypeDeclarationGen()
		{
			return new CppTypeDeclarationCodeGen(this);
		}

		protected override XmlCodeGenBase CreateXmlGen()
		{
			return new CppXmlCodeGen(this);
		}

		protected override NamespaceReferenceGenBase CreateNamespaceReferenceGen()
		{
			return new CppNamespaceReferenceGen(this);
		}
		protected override NamespaceGenBase CreateNamespaceGen()
		{
			return new CppNamespaceGen(this);
		}

		protected override SnippetCodeGenBase CreateSnippetGen()
		{
			return new CPPSnippetCodeGen(this);
		}


		/// <summary>
		/// The indent drops one level and then comes back, so a label such as "public:" sits one
		/// level to the left of the members it introduces.
		/// </summary>
		public override void GenerateMemberVisibilitySpecifier(MemberVisibilitySpecifier specifier)
		{
			base.Code.DecreaseIndent();
			WriteMemberVisibility(specifier.MemberVisibility);
			base.Code.IncreaseIndent();
		}

		private void WriteMemberVisibility(MemberVisibility type)
		{
			string visibilityText = string.Empty;
			switch (type)
			{
				case MemberVisibility.Private:
					visibilityText = "private";
					break;
				case MemberVisibility.Public:
					visibilityText = "public";
					break;
				case MemberVisibility.Protected:
					visibilityText = "protected";
					break;
				// Macro is written as "friend"; any value without a case leaves the text empty,
				// and nothing is written.
				case MemberVisibility.Macro:
					visibilityText = "friend";
					break;
			}
			if (!string.IsNullOrEmpty(visibilityText))
			{
				base.Code.Write("{0}:", new object[] { visibilityText });
			}
		}

		public override void GenerateElement(LanguageElement element)
		{
			if (_FirstElement == null)
				_FirstElement = element;
			base.GenerateElement(element);
			// The newline goes after the element's own output, and only when it is the first
			// element and is a Statement or a non-detail IMemberElement other than Param or Class.
			// The single & and | operators evaluate every operand.
			if (_FirstElement == element & (element is Statement | (!element.IsDetailNode && element is IMemberElement & !(element is Param) && !(element is Class))))
				base.Code.WriteLine();
		}

		protected override void GenerateElementList(LanguageElement element)
		{
			// Child nodes are written through the shared expression generator rather than one by
			// one here.
			base.ExpressionGen.GenerateElementCollection(element.Nodes, string.Empty, true);
		}
	}
}
