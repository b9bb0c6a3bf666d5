using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A statement with a body of statements (if, else, loops, switch, try, lock, using, block):
	/// the body is its child nodes. Many of them stand on one expression (the condition of an if
	/// or a loop, the value of a switch or a case, the locked object), kept as their first part.
	/// The block ranges are where the parser found the braces.
	/// </summary>
	[Serializable]
	public abstract partial class ParentingStatement : Statement
	{
		Expression _HeadExpression;

		protected ParentingStatement()
		{
		}

		/// <summary>True when the point lies between the start of the first child node and the end of the last.</summary>
		public bool PointInNodes(SourcePoint point)
		{
			if (NodeCount == 0)
				return false;
			return FirstChild.Range.Start <= point && point <= LastChild.Range.End;
		}
		/// <summary>The nearest statement with a body that holds this one; null when there is none.</summary>
		public ParentingStatement GetParentParentingStatement()
		{
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
			{
				ParentingStatement statement = parent as ParentingStatement;
				if (statement != null)
					return statement;
			}
			return null;
		}

		/// <summary>
		/// The expression the statement stands on: the condition of an if or a loop, the value of a
		/// switch or a case, the locked object, the collection a foreach walks; or null.
		/// </summary>
		public Expression Expression
		{
			get { return _HeadExpression; }
			set { SetOwnedPart(ref _HeadExpression, value); }
		}
		public void SetExpression(Expression expression)
		{
			Expression = expression;
		}
		/// <summary>The parentheses of the statement's head (if (...), for (...)), from the opening to the closing one.</summary>
		public SourceRange ParensRange { get; private set; }
		public void SetParensRange(Token open, Token close)
		{
			ParensRange = open == null || close == null ? SourceRange.Empty : new SourceRange(open.Range.Start, close.Range.End);
		}

		/// <summary>True when the body is written in braces (or, in Visual Basic, as a block): HasDelimitedBlock.</summary>
		public bool HasBlock
		{
			get { return HasDelimitedBlock; }
			set { HasDelimitedBlock = value; }
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_HeadExpression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_HeadExpression == oldElement)
				_HeadExpression = newElement as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ParentingStatement statement = source as ParentingStatement;
			if (statement == null)
				return;
			_HeadExpression = GetClonedNode(statement, statement._HeadExpression) as Expression;
		}
	}
}
