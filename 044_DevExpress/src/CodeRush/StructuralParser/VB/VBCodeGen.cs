using System.Collections;
using System.Text;

namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>
	/// Generates Visual Basic code: each element kind goes to its VB generator. Visual Basic has no
	/// templates and no markup, so those generators are none.
	/// </summary>
	public class VBCodeGen : CodeGen
	{
		public VBCodeGen()
		{
		}
		public VBCodeGen(CodeGenOptions options)
			: base(options)
		{
		}

		protected override ExpressionCodeGenBase CreateExpressionGen() { return new VBExpressionCodeGen(this); }
		protected override MemberCodeGenBase CreateMemberGen() { return new VBMemberCodeGen(this); }
		protected override StatementCodeGenBase CreateStatementGen() { return new VBStatementCodeGen(this); }
		protected override SupportElementCodeGenBase CreateSupportElementGen() { return new VBSupportElementCodeGen(this); }
		protected override TypeDeclarationCodeGenBase CreateTypeDeclarationGen() { return new VBTypeDeclarationCodeGen(this); }
		protected override XmlCodeGenBase CreateXmlGen() { return new VBXmlCodeGen(this); }
		protected override NamespaceReferenceGenBase CreateNamespaceReferenceGen() { return new VBNamespaceReferenceGen(this); }
		protected override NamespaceGenBase CreateNamespaceGen() { return new VBNamespaceGen(this); }
		protected override SnippetCodeGenBase CreateSnippetGen() { return new VBSnippetCodeGen(this); }
		protected override DirectiveCodeGenBase CreateDirectiveGen() { return new VBDirectiveCodeGen(this); }
		protected override TemplateCodeGenBase CreateTemplateGen() { return null; }
		protected override TemplateParameterCodeGenBase CreateTemplateParameterGen() { return null; }
		protected override HtmlXmlCodeGenBase CreateHtmlXmlGen() { return null; }

		int _Nesting;
		/// <summary>
		/// A statement, member, type or Imports written on its own ends its last line, as a Visual Basic line ends the statement:
		/// the code it is put in front of stays on a line of its own.
		/// </summary>
		public override void GenerateElement(LanguageElement element)
		{
			_Nesting++;
			try
			{
				base.GenerateElement(element);
			}
			finally
			{
				_Nesting--;
			}
			if (_Nesting == 0 && (element is Statement || element is Member || element is TypeDeclaration || element is NamespaceReference) && !(element is Param) && !Code.AtLineStart)
				Code.WriteLine();
		}

		#region Shared by the generators
		/// <summary>The Visual Basic keywords of the element's visibility and modifiers, each followed by a space.</summary>
		internal static string GetModifiers(AccessSpecifiedElement element)
		{
			StringBuilder result = new StringBuilder();
			if (!element.IsDefaultVisibility && !(element.Parent is Interface))
			{
				string visibility = GetVisibilityText(element.Visibility);
				if (visibility.Length > 0)
					result.Append(visibility).Append(' ');
			}
			bool isType = element is TypeDeclaration;
			bool isModuleMember = element.Parent is Module;
			if (element.IsNew) result.Append("Shadows ");
			if (element.IsStatic && !isModuleMember && !(element is Const) && !(element is Module)) result.Append("Shared ");
			if (element.IsAbstract) result.Append(isType ? "MustInherit " : "MustOverride ");
			if (element.IsOverride) result.Append("Overrides ");
			else if (element.IsVirtual) result.Append("Overridable ");
			if (element.IsSealed) result.Append(isType ? "NotInheritable " : "NotOverridable ");
			if (element.IsPartial) result.Append("Partial ");
			if (element.IsReadOnly && (element is Property || element is BaseVariable)) result.Append("ReadOnly ");
			if (element.IsWithEvents) result.Append("WithEvents ");
			if (element.IsIterator) result.Append("Iterator ");
			Method method = element as Method;
			if (method != null && method.IsAsynchronous) result.Append("Async ");
			return result.ToString();
		}
		internal static string GetVisibilityText(MemberVisibility visibility)
		{
			switch (visibility)
			{
				case MemberVisibility.Public: return "Public";
				case MemberVisibility.Private: return "Private";
				case MemberVisibility.Protected: return "Protected";
				case MemberVisibility.Internal: return "Friend";
				case MemberVisibility.ProtectedInternal: return "Protected Friend";
				default: return string.Empty;
			}
		}
		/// <summary>" As Type" for a typed element; nothing where the type is left out.</summary>
		internal static void WriteAsClause(LanguageElementCodeGenBase generator, TypeReferenceExpression type)
		{
			if (type == null)
				return;
			generator.Code.Write(" As ");
			generator.CodeGen.GenerateElement(type);
		}
		/// <summary>The body lines of a block, one level deeper, each on a line of its own.</summary>
		internal static void WriteBody(LanguageElementCodeGenBase generator, ICollection nodes)
		{
			generator.Code.WriteLine();
			if (nodes == null || nodes.Count == 0)
				return;
			generator.Code.IncreaseIndent();
			generator.GenerateElementCollection(nodes, string.Empty, true);
			generator.Code.DecreaseIndent();
			if (!generator.Code.AtLineStart)
				generator.Code.WriteLine();
		}
		/// <summary>The generic part of a declaration: "(Of T, U As IComparable)".</summary>
		internal static void WriteTypeParameters(LanguageElementCodeGenBase generator, AccessSpecifiedElement element)
		{
			if (!element.IsGeneric)
				return;
			generator.Code.Write("(Of ");
			((MemberCodeGenBase)generator.CodeGen.MemberGen).GenerateTypeParameterCollection(element.TypeParameters);
			generator.Code.Write(")");
		}
		/// <summary>The attribute sections in front of a declaration.</summary>
		internal static void WriteAttributes(LanguageElementCodeGenBase generator, CodeElement element)
		{
			foreach (AttributeSection section in element.AttributeSections)
				generator.CodeGen.GenerateElement(section);
		}
		#endregion
	}

	/// <summary>Writes the regions: #Region "name" ... #End Region.</summary>
	public class VBDirectiveCodeGen : DirectiveCodeGenBase
	{
		public VBDirectiveCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override void GenerateRegion(RegionDirective directive)
		{
			Code.Write("#Region \"" + directive.Name + "\"");
			Code.WriteLine();
			if (directive.NodeCount > 0)
			{
				GenerateElementCollection(directive.Nodes, string.Empty, true);
				Code.WriteLine();
			}
			Code.Write("#End Region");
		}
	}
}
