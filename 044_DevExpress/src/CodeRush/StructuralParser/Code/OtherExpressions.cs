using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Name = value inside an object initializer; the value is the one part.</summary>
	[Serializable]
	public partial class MemberInitializerExpression : WrappingExpression, IMemberInitializerExpression
	{
		public MemberInitializerExpression()
		{
		}
		public MemberInitializerExpression(string name, Expression value)
			: base(value)
		{
			Name = name ?? string.Empty;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.MemberInitializerExpression; } }

		/// <summary>The assigned value.</summary>
		public Expression Value
		{
			get { return Expression; }
			set { Expression = value; }
		}

		IExpression IMemberInitializerExpression.Value { get { return Expression; } }
	}

	/// <summary>
	/// Code given as text: what a refactoring writes where building the elements would gain
	/// nothing. The text is the name; it has no parts.
	/// </summary>
	[Serializable]
	public class SnippetExpression : Expression
	{
		public SnippetExpression()
		{
		}
		public SnippetExpression(string code)
		{
			Name = code ?? string.Empty;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Expression; } }

		public override string ToString()
		{
			return Name;
		}
	}
}
