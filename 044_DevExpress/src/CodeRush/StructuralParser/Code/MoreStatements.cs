using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>With expression ... End With (Visual Basic): the expression, then the body.</summary>
	[Serializable]
	public class With : ParentingStatement, IWithStatement
	{
		public With()
		{
		}
		public With(Expression expression)
		{
			Expression = expression;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.With; } }

		IExpression IWithStatement.Expression { get { return Expression; } }
	}

	/// <summary>checked { body }.</summary>
	[Serializable]
	public class Checked : ParentingStatement, ICheckedStatement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.Checked; } }
	}

	/// <summary>unchecked { body }.</summary>
	[Serializable]
	public class Unchecked : ParentingStatement, IUncheckedStatement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.Unchecked; } }
	}

	/// <summary>fixed (initializers) { body }: the pinned variables are the parts.</summary>
	[Serializable]
	public class Fixed : ParentToSingleStatement
	{
		LanguageElementCollection _Initializers = new LanguageElementCollection();

		public Fixed()
		{
		}
		public Fixed(ICollection initializers)
		{
			if (initializers == null)
				return;
			foreach (object initializer in initializers)
				if (initializer is LanguageElement)
					_Initializers.Add(initializer);
			UpdateOwnedParts();
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Fixed; } }

		public LanguageElementCollection Initializers { get { return _Initializers; } }

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			foreach (LanguageElement initializer in _Initializers)
				parts.Add(initializer);
			base.GetOwnedParts(parts);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			int index = _Initializers.IndexOf(oldElement);
			if (index < 0)
				return;
			if (newElement == null)
				_Initializers.RemoveAt(index);
			else
				_Initializers[index] = newElement;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Fixed statement = source as Fixed;
			_Initializers = new LanguageElementCollection();
			if (statement != null)
				foreach (LanguageElement initializer in statement._Initializers)
					_Initializers.Add(GetClonedNode(statement, initializer));
		}
	}

	/// <summary>Call expression (Visual Basic).</summary>
	[Serializable]
	public class CallStatement : SingleExpressionStatement, ICallStatement
	{
		public CallStatement()
		{
		}
		public CallStatement(Expression calledExpression)
			: base(calledExpression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.CallStatement; } }

		/// <summary>What is called; the statement's Expression.</summary>
		public Expression CalledExpression
		{
			get { return Expression; }
			set { Expression = value; }
		}

		IExpression ICallStatement.CalledExpression { get { return Expression; } }
	}

	/// <summary>AddHandler / RemoveHandler event, handler (Visual Basic): the event, then the handler.</summary>
	[Serializable]
	public abstract class HandlerStatement : SingleExpressionStatement, IHandlerStatement
	{
		Expression _AddressExpression;

		protected HandlerStatement()
		{
		}
		protected HandlerStatement(Expression expression, Expression addressExpression)
			: base(expression)
		{
			AddressExpression = addressExpression;
		}

		/// <summary>The handler (AddressOf Method, or a delegate).</summary>
		public Expression AddressExpression
		{
			get { return _AddressExpression; }
			set { SetOwnedPart(ref _AddressExpression, value); }
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			base.GetOwnedParts(parts);
			parts.Add(_AddressExpression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (_AddressExpression == oldElement)
				_AddressExpression = newElement as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			HandlerStatement statement = source as HandlerStatement;
			if (statement != null)
				_AddressExpression = GetClonedNode(statement, statement._AddressExpression) as Expression;
		}

		IExpression IHandlerStatement.Expression { get { return Expression; } }
		IExpression IHandlerStatement.AddressExpression { get { return _AddressExpression; } }
	}

	[Serializable]
	public class AddHandler : HandlerStatement, IAddHandlerStatement
	{
		public AddHandler()
		{
		}
		public AddHandler(Expression expression, Expression addressExpression)
			: base(expression, addressExpression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AddHandler; } }
	}

	[Serializable]
	public class RemoveHandler : HandlerStatement, IRemoveHandlerStatement
	{
		public RemoveHandler()
		{
		}
		public RemoveHandler(Expression expression, Expression addressExpression)
			: base(expression, addressExpression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.RemoveHandler; } }
	}
}
