using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A reference by name (a variable, a member, a method, a type), optionally qualified
	/// (qualifier.Name) and carrying type arguments (Name&lt;T&gt;). The qualifier comes first among
	/// the parts, the type arguments after it.
	/// </summary>
	[Serializable]
	public abstract partial class ReferenceExpressionBase : Expression, IReferenceExpression, IWithSource, IHasQualifier
	{
		Expression _Qualifier;
		Expression _NameQualifier;
		TypeReferenceExpressionCollection _TypeArguments;
		bool _IsMulOperator;

		protected ReferenceExpressionBase()
		{
			_TypeArguments = CreateOwnedList<TypeReferenceExpressionCollection>();
		}
		protected ReferenceExpressionBase(string name)
			: this()
		{
			Name = name ?? string.Empty;
		}
		protected ReferenceExpressionBase(string name, SourceRange range)
			: this(name)
		{
			SetRange(range);
		}
		protected ReferenceExpressionBase(Expression qualifier, string name)
			: this(name)
		{
			Qualifier = qualifier;
		}
		protected ReferenceExpressionBase(Expression qualifier, string name, SourceRange range)
			: this(name, range)
		{
			Qualifier = qualifier;
		}

		/// <summary>The expression before the dot (a in a.B), or null.</summary>
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set { SetOwnedPart(ref _Qualifier, value); }
		}
		public void SetQualifier(Expression qualifier)
		{
			Qualifier = qualifier;
		}
		/// <summary>
		/// A qualifier written into the name itself where it is not the expression the name is
		/// reached through (an explicit interface name, IFoo.Bar); null for most references.
		/// </summary>
		public Expression NameQualifier
		{
			get { return _NameQualifier; }
			set { SetOwnedPart(ref _NameQualifier, value); }
		}
		/// <summary>True for a name that is written as an operator (the * of a C++ dereference).</summary>
		public bool IsMulOperator
		{
			get { return _IsMulOperator; }
			set { _IsMulOperator = value; }
		}

		public TypeReferenceExpressionCollection TypeArguments
		{
			get { return _TypeArguments; }
			set { FillOwnedList(_TypeArguments, value); }
		}
		public void AddTypeArgument(TypeReferenceExpression argument)
		{
			if (argument != null)
				_TypeArguments.Add(argument);
		}
		public bool IsGeneric { get { return _TypeArguments.Count > 0; } }
		/// <summary>A qualified reference to the same name, with a copy of the qualifier and of the type arguments.</summary>
		public QualifiedElementReference CreateQualifiedElementReference()
		{
			Expression qualifier = Qualifier == null ? null : Qualifier.Clone() as Expression;
			QualifiedElementReference result = new QualifiedElementReference(qualifier, Name, Range);
			foreach (TypeReferenceExpression argument in _TypeArguments)
				result.AddTypeArgument(argument.Clone() as TypeReferenceExpression);
			return result;
		}
		public int TypeArity { get { return _TypeArguments.Count; } }

		/// <summary>The qualified name: the qualifier's text, a dot and the name (a.b.C).</summary>
		public virtual string FullSignature
		{
			get
			{
				ReferenceExpressionBase qualifier = _Qualifier as ReferenceExpressionBase;
				if (qualifier != null)
					return qualifier.FullSignature + "." + Name;
				if (_Qualifier != null && !string.IsNullOrEmpty(_Qualifier.Name))
					return _Qualifier.Name + "." + Name;
				return Name;
			}
		}

		public override string ToString()
		{
			return FullSignature;
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_Qualifier);
			parts.Add(_NameQualifier);
			foreach (Expression argument in _TypeArguments)
				parts.Add(argument);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_Qualifier == oldElement)
				_Qualifier = newElement as Expression;
			if (_NameQualifier == oldElement)
				_NameQualifier = newElement as Expression;
			int index = _TypeArguments.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_TypeArguments, index, newElement as TypeReferenceExpression);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ReferenceExpressionBase reference = source as ReferenceExpressionBase;
			if (reference == null)
			{
				_TypeArguments = CreateOwnedList<TypeReferenceExpressionCollection>();
				return;
			}
			_Qualifier = GetClonedNode(reference, reference._Qualifier) as Expression;
			_NameQualifier = GetClonedNode(reference, reference._NameQualifier) as Expression;
			_IsMulOperator = reference._IsMulOperator;
			_TypeArguments = CloneOwnedList(reference, reference._TypeArguments);
		}

		IExpression IReferenceExpression.NameQualifier { get { return _NameQualifier; } }
		IExpression IWithSource.Source { get { return _Qualifier; } }
		ITypeReferenceExpressionCollection IGenericExpression.TypeArguments { get { return _TypeArguments; } }
	}
}
