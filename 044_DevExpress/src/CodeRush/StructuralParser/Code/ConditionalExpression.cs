using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>condition ? trueExpression : falseExpression, in that order of parts.</summary>
	[Serializable]
	public partial class ConditionalExpression : Expression, IConditionalExpression
	{
		Expression _Condition;
		Expression _TrueExpression;
		Expression _FalseExpression;

		public ConditionalExpression()
		{
		}
		public ConditionalExpression(Expression condition, Expression trueExpression, Expression falseExpression)
		{
			Condition = condition;
			TrueExpression = trueExpression;
			FalseExpression = falseExpression;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ConditionalExpression; } }

		public Expression Condition
		{
			get { return _Condition; }
			set { SetOwnedPart(ref _Condition, value); }
		}
		public Expression TrueExpression
		{
			get { return _TrueExpression; }
			set { SetOwnedPart(ref _TrueExpression, value); }
		}
		public Expression FalseExpression
		{
			get { return _FalseExpression; }
			set { SetOwnedPart(ref _FalseExpression, value); }
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_Condition);
			parts.Add(_TrueExpression);
			parts.Add(_FalseExpression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_Condition == oldElement)
				_Condition = newElement as Expression;
			else if (_TrueExpression == oldElement)
				_TrueExpression = newElement as Expression;
			else if (_FalseExpression == oldElement)
				_FalseExpression = newElement as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ConditionalExpression conditional = source as ConditionalExpression;
			if (conditional == null)
				return;
			_Condition = GetClonedNode(conditional, conditional._Condition) as Expression;
			_TrueExpression = GetClonedNode(conditional, conditional._TrueExpression) as Expression;
			_FalseExpression = GetClonedNode(conditional, conditional._FalseExpression) as Expression;
			IsNeededResultsCasting = conditional.IsNeededResultsCasting;
		}

		IExpression IConditionalExpression.Condition { get { return _Condition; } }
		IExpression IConditionalExpression.TrueExpression { get { return _TrueExpression; } }
		IExpression IConditionalExpression.FalseExpression { get { return _FalseExpression; } }
	}
}
