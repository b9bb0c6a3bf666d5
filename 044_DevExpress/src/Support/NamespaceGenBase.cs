namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Writes namespace declarations.</summary>
	public abstract class NamespaceGenBase : LanguageElementCodeGenBase
	{
		protected NamespaceGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			Namespace ns = element as Namespace;
			if (ns == null)
				return false;
			GenerateNamespace(ns);
			return true;
		}

		protected abstract void GenerateNamespace(Namespace element);
	}

	/// <summary>Writes the namespaces a file imports (using, Imports) and extern aliases.</summary>
	public abstract class NamespaceReferenceGenBase : LanguageElementCodeGenBase
	{
		protected NamespaceReferenceGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			if (element is ExternAlias)
				GenerateExternAlias((ExternAlias)element);
			else if (element is NamespaceReference)
				GenerateNamespaceReference((NamespaceReference)element);
			else
				return false;
			return true;
		}

		protected abstract void GenerateExternAlias(ExternAlias element);
		protected abstract void GenerateNamespaceReference(NamespaceReference element);
	}
}
