using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A statement built on one expression (return value, thrown exception, locked object, switched value).</summary>
	[Serializable]
	public abstract class SingleExpressionStatement : Statement
	{
		Expression _Expression;

		protected SingleExpressionStatement()
		{
		}
		protected SingleExpressionStatement(Expression expression)
		{
			Expression = expression;
		}

		public Expression Expression
		{
			get { return _Expression; }
			set { SetOwnedPart(ref _Expression, value); }
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_Expression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_Expression == oldElement)
				_Expression = newElement as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SingleExpressionStatement statement = source as SingleExpressionStatement;
			if (statement != null)
				_Expression = GetClonedNode(statement, statement._Expression) as Expression;
		}
	}

	/// <summary>return; or return value;</summary>
	[Serializable]
	public class Return : FlowBreak, IReturnStatement
	{
		public Return()
		{
		}
		public Return(Expression expression)
			: base(expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Return; } }

		IExpression IReturnStatement.Expression { get { return Expression; } }
	}

	/// <summary>throw; or throw exception;</summary>
	[Serializable]
	public class Throw : FlowBreak, IThrowStatement
	{
		public Throw()
		{
		}
		public Throw(Expression expression)
			: base(expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Throw; } }

		IExpression IThrowStatement.Expression { get { return Expression; } }
	}

	/// <summary>A yield statement of an iterator: yield return or yield break.</summary>
	[Serializable]
	public abstract class Yield : SingleExpressionStatement
	{
		protected Yield()
		{
		}
		protected Yield(Expression expression)
			: base(expression)
		{
		}
	}

	/// <summary>yield return value;</summary>
	[Serializable]
	public class YieldReturn : Yield, IYieldReturnStatement
	{
		public YieldReturn()
		{
		}
		public YieldReturn(Expression expression)
			: base(expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.YieldReturn; } }

		IExpression IYieldReturnStatement.Expression { get { return Expression; } }
	}

	/// <summary>yield break;</summary>
	[Serializable]
	public class YieldBreak : Yield, IYieldBreakStatement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.YieldBreak; } }
	}
}
