using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A namespace declaration; its namespaces, types and namespace references are its nodes.</summary>
	[Serializable]
	public partial class Namespace : CodeElement, INamespaceElement, IDisposable
	{
		public Namespace()
		{
		}
		public Namespace(string name)
		{
			Name = name ?? string.Empty;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Namespace; } }

		/// <summary>The namespaces declared directly in this one.</summary>
		public DeclarationElementCollection Namespaces { get { return NodesOf<Namespace>(); } }
		/// <summary>The types declared directly in this namespace.</summary>
		public DeclarationElementCollection Types { get { return NodesOf<TypeDeclaration>(); } }
		DeclarationElementCollection NodesOf<T>() where T : LanguageElement
		{
			DeclarationElementCollection result = new DeclarationElementCollection();
			for (int i = 0; i < NodeCount; i++)
				if (Nodes[i] is T)
					result.Add(Nodes[i]);
			return result;
		}

		/// <summary>Lets go of the namespace when its document closes: it leaves the tree it was in.</summary>
		public void Dispose()
		{
			RemoveFromParent();
		}

		INamespaceElementCollection INamespaceElement.Namespaces { get { return Namespaces; } }
		ITypeElementCollection INamespaceElement.Types { get { return Types; } }
	}

	/// <summary>A using directive (using System.Text; or using Alias = System.Text;): Name is the namespace.</summary>
	[Serializable]
	public class NamespaceReference : CodeElement, INamespaceReference
	{
		string _AliasName = string.Empty;
		SourceRange _AliasNameRange;

		public NamespaceReference()
		{
		}
		public NamespaceReference(string name)
		{
			Name = name ?? string.Empty;
		}
		public NamespaceReference(string aliasName, string name)
			: this(name)
		{
			AliasName = aliasName;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.NamespaceReference; } }

		public string AliasName { get { return _AliasName; } set { _AliasName = value ?? string.Empty; } }
		public SourceRange AliasNameRange { get { return _AliasNameRange; } set { _AliasNameRange = value; } }
		/// <summary>Whether the reference is an alias (has an alias name); setting it off drops the alias name.</summary>
		public bool IsAlias { get { return _AliasName.Length > 0; } set { if (!value) _AliasName = string.Empty; } }

		// The expressions are detail nodes: for an alias the alias's name first, then what it
		// stands for; else the namespace's name alone.
		IExpression INamespaceReference.NameExpression
		{
			get { return IsAlias && DetailNodeCount >= 2 ? DetailNodes[0] as IExpression : null; }
		}
		IExpression INamespaceReference.Expression
		{
			get
			{
				int index = IsAlias && DetailNodeCount >= 2 ? 1 : 0;
				return DetailNodeCount > index ? DetailNodes[index] as IExpression : null;
			}
		}
	}
}
