using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A namespace alias (using A = System.Text;) as a declaration of its own: the resolver hands
	/// one out for an alias when alias resolution is on. Name is the alias, Expression what it
	/// stands for; the expression is not a child of the declaration.
	/// </summary>
	[Serializable]
	public class AliasDeclaration : CodeElement, IAliasDeclaration
	{
		IExpression _Expression;

		public AliasDeclaration(string name, IExpression expression)
		{
			Name = name ?? string.Empty;
			_Expression = expression;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.NamespaceReference; } }
		public IExpression Expression { get { return _Expression; } }
		public string AliasName { get { return Name; } }
	}

	/// <summary>
	/// An extern alias (extern alias Lib;) as a declaration: References are the assembly
	/// references of the project that carry the alias.
	/// </summary>
	[Serializable]
	public class ExternAliasDeclaration : ExternAlias
	{
		IElementCollection _References;

		public ExternAliasDeclaration(string name, IElementCollection references)
			: base(name)
		{
			_References = references;
		}

		public IElementCollection References { get { return _References; } }
	}
}
