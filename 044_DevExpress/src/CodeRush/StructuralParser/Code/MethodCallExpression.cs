using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A call used as an expression (a.Foo(1, b)): the qualifier is what is called (usually a
	/// method reference), followed by the arguments. The name is the called method's name.
	/// </summary>
	[Serializable]
	public partial class MethodCallExpression : Expression, IMethodCallExpression, IHasArguments, IHasQualifier
	{
		Expression _Qualifier;
		ExpressionCollection _Arguments;

		public MethodCallExpression()
		{
			_Arguments = CreateOwnedList<ExpressionCollection>();
		}
		public MethodCallExpression(Expression qualifier)
			: this()
		{
			Qualifier = qualifier;
		}
		public MethodCallExpression(Expression qualifier, ICollection arguments)
			: this(qualifier)
		{
			Arguments = arguments as ExpressionCollection ?? new ExpressionCollection(arguments);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.MethodCallExpression; } }
		/// <summary>The parentheses around the arguments.</summary>
		public SourceRange ParensRange { get; set; }

		public override string Name
		{
			get { return _Qualifier != null ? _Qualifier.Name : base.Name; }
			set { base.Name = value; }
		}
		/// <summary>The name's range: the called reference's, where the call sets none of its own (the name is the reference's too).</summary>
		public override SourceRange NameRange
		{
			get { return base.NameRange.IsEmpty && _Qualifier != null ? _Qualifier.NameRange : base.NameRange; }
			set { base.NameRange = value; }
		}
		/// <summary>What is called: a method reference, or any expression that yields a delegate.</summary>
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set { SetOwnedPart(ref _Qualifier, value); }
		}
		/// <summary>The arguments, in order. Setting copies the given list.</summary>
		public ExpressionCollection Arguments
		{
			get { return _Arguments; }
			set { FillOwnedList(_Arguments, value); }
		}
		public int ArgumentsCount { get { return _Arguments.Count; } }
		public void AddArgument(Expression argument)
		{
			if (argument != null)
				_Arguments.Add(argument);
		}
		public void AddArguments(ICollection arguments)
		{
			if (arguments != null)
				_Arguments.AddRange(arguments);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_Qualifier);
			foreach (Expression argument in _Arguments)
				parts.Add(argument);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_Qualifier == oldElement)
				_Qualifier = newElement as Expression;
			int index = _Arguments.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_Arguments, index, newElement as Expression);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			MethodCallExpression call = source as MethodCallExpression;
			_Qualifier = call == null ? null : GetClonedNode(call, call._Qualifier) as Expression;
			_Arguments = CloneOwnedList(call, call == null ? null : call._Arguments);
		}

		/// <summary>The type arguments written on what is called (Foo&lt;int&gt;()); empty where it has none.</summary>
		public TypeReferenceExpressionCollection TypeArguments
		{
			get
			{
				ReferenceExpressionBase reference = _Qualifier as ReferenceExpressionBase;
				return reference != null ? reference.TypeArguments : new TypeReferenceExpressionCollection();
			}
		}

		IExpressionCollection IMethodCallExpression.Arguments { get { return _Arguments; } }
		ITypeReferenceExpressionCollection IMethodCallExpression.TypeArguments { get { return TypeArguments; } }
		IExpressionCollection IWithArguments.Args { get { return _Arguments; } }
		IExpression IWithSource.Source { get { return _Qualifier; } }
	}
}
