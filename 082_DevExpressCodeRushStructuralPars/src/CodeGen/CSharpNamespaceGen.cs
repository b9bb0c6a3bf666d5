namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>Writes "namespace Name", then its members in braces.</summary>
	public class CSharpNamespaceGen : NamespaceGenBase
	{
		public CSharpNamespaceGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override void GenerateNamespace(Namespace element)
		{
			Code.Write("namespace");
			Code.Write(" ");
			Code.Write(element.Name);
			CSharpCodeGenHelper.WriteBody(this, element);
		}
	}

	/// <summary>Writes using directives ("using N;", "using A = N;") and extern aliases.</summary>
	public class CSharpNamespaceReferenceGen : NamespaceReferenceGenBase
	{
		public CSharpNamespaceReferenceGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override void GenerateExternAlias(ExternAlias element)
		{
			Code.Write("extern");
			Code.Write(" ");
			Code.Write("alias");
			Code.Write(" ");
			Code.Write(element.Name);
			Code.Write(";");
		}
		protected override void GenerateNamespaceReference(NamespaceReference element)
		{
			Code.Write("using");
			Code.Write(" ");
			if (element.IsAlias)
			{
				Code.Write(element.AliasName);
				Code.Write(" ");
				Code.Write("=");
				Code.Write(" ");
			}
			Code.Write(element.Name);
			Code.Write(";");
		}
	}

	/// <summary>Writes #region Name, the regions nested in it, and #endregion.</summary>
	public class CSharpDirectiveCodeGen : DirectiveCodeGenBase
	{
		public CSharpDirectiveCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override void GenerateRegion(RegionDirective directive)
		{
			Code.Write("#region " + directive.Name);
			Code.WriteLine();
			GenerateElementCollection(directive.Nodes, string.Empty, true);
			if (directive.NodeCount > 0)
				Code.WriteLine();
			Code.Write("#endregion");
			Code.WriteLine();
		}
	}
}
