using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A reference to a variable, parameter, field, property or event by name.</summary>
	[Serializable]
	public partial class ElementReferenceExpression : ReferenceExpressionBase, IElementReferenceExpression
	{
		bool _IsModified;

		public ElementReferenceExpression()
		{
		}
		public ElementReferenceExpression(string name)
			: base(name)
		{
		}
		public ElementReferenceExpression(string name, SourceRange range)
			: base(name, range)
		{
		}
		public ElementReferenceExpression(Expression qualifier, string name, SourceRange range)
			: base(qualifier, name, range)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ElementReferenceExpression; } }

		/// <summary>True where the reference is passed by ref (ref x).</summary>
		public bool InsideRefArgumentDirection { get { return IsInsideArgumentDirection(ArgumentDirection.Ref); } }
		/// <summary>True where the reference is passed as out (out x).</summary>
		public bool InsideOutArgumentDirection { get { return IsInsideArgumentDirection(ArgumentDirection.Out); } }
		bool IsInsideArgumentDirection(ArgumentDirection direction)
		{
			ArgumentDirectionExpression parent = Parent as ArgumentDirectionExpression;
			return parent != null && parent.Direction == direction;
		}

		/// <summary>True where the reference is written to (assigned, passed by ref or out, incremented).</summary>
		public bool IsModified
		{
			get { return _IsModified; }
			set { _IsModified = value; }
		}

		/// <summary>
		/// True where a member reached through this reference is written to (p.X = 1 changes p
		/// when p holds a value type): the reference qualifies a reference that is modified,
		/// directly or in turn.
		/// </summary>
		public bool IsIndirectlyModified
		{
			get
			{
				ElementReferenceExpression parent = Parent as ElementReferenceExpression;
				if (parent == null || parent.Qualifier != this)
					return false;
				return parent.IsModified || parent.IsIndirectlyModified;
			}
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ElementReferenceExpression reference = source as ElementReferenceExpression;
			if (reference != null)
				_IsModified = reference._IsModified;
		}
	}

	/// <summary>A reference reached through a qualifier (source.Name): the qualifier is the source.</summary>
	[Serializable]
	public class QualifiedElementReference : ElementReferenceExpression, IQualifiedElementReferenceExpression
	{
		public QualifiedElementReference()
		{
		}
		public QualifiedElementReference(string name)
			: base(name)
		{
		}
		public QualifiedElementReference(string name, SourceRange range)
			: base(name, range)
		{
		}
		public QualifiedElementReference(Expression source, string name, SourceRange range)
			: base(source, name, range)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedElementReference; } }

		public Expression Source
		{
			get { return Qualifier; }
			set { Qualifier = value; }
		}
	}
}
