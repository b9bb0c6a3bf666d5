using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A variable of any kind: a field (its parent is a type), a local, or a parameter.</summary>
	[Serializable]
	public abstract class BaseVariable : Member, IBaseVariable, IHasArrayNameModifier
	{
		protected BaseVariable()
		{
		}
		protected BaseVariable(string name)
			: base(name)
		{
		}
		protected BaseVariable(string type, string name)
			: base(type, name)
		{
		}

		#region Declaration lists
		BaseVariable _PreviousVariable;
		BaseVariable _NextVariable;

		/// <summary>The variable declared before this one in the same declaration (int a, b: a for b), or null.</summary>
		public BaseVariable PreviousVariable { get { return _PreviousVariable; } }
		public BaseVariable NextVariable { get { return _NextVariable; } }
		public void SetPreviousVariable(BaseVariable variable)
		{
			_PreviousVariable = variable;
		}
		public void SetNextVariable(BaseVariable variable)
		{
			_NextVariable = variable;
		}
		/// <summary>True for a variable declared together with others (int a, b).</summary>
		public bool IsInDeclarationList { get { return _PreviousVariable != null || _NextVariable != null; } }
		/// <summary>The first variable of the declaration this one is in (itself when it stands alone).</summary>
		public BaseVariable FirstVariable
		{
			get
			{
				BaseVariable result = this;
				while (result._PreviousVariable != null && result._PreviousVariable != this)
					result = result._PreviousVariable;
				return result;
			}
		}
		/// <summary>A clone stands alone, out of its source's declaration list.</summary>
		protected override void ResetTreeLinks()
		{
			base.ResetTreeLinks();
			_PreviousVariable = null;
			_NextVariable = null;
		}
		#endregion

		/// <summary>A variable is a member only as a field.</summary>
		public override bool IsMember { get { return IsField; } }
		public virtual bool IsField { get { return !IsParameter && Parent is TypeDeclaration; } }
		public virtual bool IsParameter { get { return false; } }
		public bool IsLocal { get { return !IsField && !IsParameter; } }
		public virtual bool IsTypeDef { get { return false; } }
		/// <summary>True for a local declared without a type (var x = ...; Dim x = ...).</summary>
		public bool IsImplicit { get { return _IsImplicit; } set { _IsImplicit = value; } }
		/// <summary>True for the implicit local named like a Visual Basic function that holds its return value.</summary>
		public bool IsReturnedValue { get { return _IsReturnedValue; } set { _IsReturnedValue = value; } }
		bool _IsImplicit;
		bool _IsReturnedValue;

		/// <summary>The bounds written after the name (Dim a(10) As Integer): detail nodes, in order.</summary>
		public LanguageElementCollection Modifiers
		{
			get
			{
				LanguageElementCollection result = new LanguageElementCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is ArrayNameModifier)
						result.Add(DetailNodes[i]);
				return result;
			}
		}
		public void AddArrayNameModifier(ArrayNameModifier modifier)
		{
			AddDetailNode(modifier);
		}
		System.Collections.ICollection IHasArrayNameModifier.Modifiers { get { return Modifiers; } }
		ITypeReferenceExpression IHasType.Type { get { return MemberTypeReference; } }
	}

	/// <summary>A field or local variable without an initializer.</summary>
	[Serializable]
	public class Variable : BaseVariable, IFieldElement
	{
		public Variable()
		{
		}
		public Variable(string name)
			: base(name)
		{
		}
		public Variable(string type, string name)
			: base(type, name)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Variable; } }
		IExpression IFieldElement.Expression { get { return InitializerExpression; } }
		/// <summary>The initializer of an initialized variable; null here.</summary>
		protected virtual Expression InitializerExpression { get { return null; } }
	}

	/// <summary>A variable with an initial value (int i = 0): the value is a detail node.</summary>
	[Serializable]
	public class InitializedVariable : Variable
	{
		Expression _Expression;

		public InitializedVariable()
		{
		}
		public InitializedVariable(string name)
			: base(name)
		{
		}
		public InitializedVariable(string type, string name)
			: base(type, name)
		{
		}
		public InitializedVariable(string type, string name, Expression expression)
			: base(type, name)
		{
			Expression = expression;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.InitializedVariable; } }

		public Expression Expression
		{
			get { return _Expression; }
			set
			{
				if (_Expression != null)
					RemoveDetailNode(_Expression);
				_Expression = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
		protected override Expression InitializerExpression { get { return _Expression; } }

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			InitializedVariable variable = source as InitializedVariable;
			if (variable != null)
				_Expression = GetClonedReference(variable, variable._Expression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _Expression)
				_Expression = newElement as Expression;
		}
	}

	/// <summary>A local declared without a type, which its initializer gives (var x = 1; Dim x = 1).</summary>
	[Serializable]
	public class ImplicitVariable : InitializedVariable
	{
		public ImplicitVariable()
		{
			IsImplicit = true;
		}
		public ImplicitVariable(string name)
			: base(name)
		{
			IsImplicit = true;
		}
		public ImplicitVariable(string name, Expression expression)
			: base(null, name, expression)
		{
			IsImplicit = true;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ImplicitVariable; } }
	}

	/// <summary>A constant (const int Max = 10).</summary>
	[Serializable]
	public class Const : InitializedVariable, IConstElement
	{
		public Const()
		{
		}
		public Const(string name)
			: base(name)
		{
		}
		public Const(string type, string name, Expression expression)
			: base(type, name, expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Const; } }
		public override bool IsConst { get { return true; } set { } }
	}

	/// <summary>A parameter of a method, indexer, event or delegate; its default value is a detail node.</summary>
	[Serializable]
	public class Param : BaseVariable, IParameterElement
	{
		ArgumentDirection _Direction;
		Expression _DefaultValueExpression;
		bool _IsOptional;

		public Param()
		{
		}
		public Param(string name)
			: base(name)
		{
		}
		public Param(string type, string name)
			: base(type, name)
		{
		}
		public Param(string type, string name, ArgumentDirection direction)
			: base(type, name)
		{
			_Direction = direction;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Param; } }
		public override bool IsParameter { get { return true; } }

		public ArgumentDirection Direction { get { return _Direction; } set { _Direction = value; } }
		public bool IsOutParam { get { return _Direction == ArgumentDirection.Out; } }
		public bool IsReferenceParam { get { return _Direction == ArgumentDirection.Ref; } }
		public bool IsParamArray { get { return _Direction == ArgumentDirection.ParamArray; } }
		public bool IsArgList { get { return _Direction == ArgumentDirection.ArgList; } }
		/// <summary>True when the parameter has a default value or was marked Optional.</summary>
		public bool IsOptional
		{
			get { return _IsOptional || _DefaultValueExpression != null; }
			set { _IsOptional = value; }
		}
		public Expression DefaultValueExpression
		{
			get { return _DefaultValueExpression; }
			set
			{
				if (_DefaultValueExpression != null)
					RemoveDetailNode(_DefaultValueExpression);
				_DefaultValueExpression = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
		IExpression IParameterElement.DefaultValue { get { return _DefaultValueExpression; } }

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			Param param = (Param)other;
			return base.HasSameDataAs(other) && _Direction == param._Direction && _IsOptional == param._IsOptional;
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Param param = source as Param;
			if (param != null)
				_DefaultValueExpression = GetClonedReference(param, param._DefaultValueExpression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _DefaultValueExpression)
				_DefaultValueExpression = newElement as Expression;
		}
	}

	/// <summary>The first parameter of an extension method (this string s).</summary>
	[Serializable]
	public class ExtensionMethodParam : Param
	{
		public ExtensionMethodParam()
		{
		}
		public ExtensionMethodParam(string type, string name)
			: base(type, name)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ExtensionMethodParam; } }
	}

	/// <summary>An item of an enumeration; its value, when given, is a detail node.</summary>
	[Serializable]
	public class EnumElement : Member, IEnumElement
	{
		Expression _ValueExpression;

		public EnumElement()
		{
		}
		public EnumElement(string name)
			: base(name)
		{
		}
		public EnumElement(string name, Expression value)
			: base(name)
		{
			ValueExpression = value;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.EnumElement; } }

		public Expression ValueExpression
		{
			get { return _ValueExpression; }
			set
			{
				if (_ValueExpression != null)
					RemoveDetailNode(_ValueExpression);
				_ValueExpression = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
		IExpression IEnumElement.ValueExpression { get { return _ValueExpression; } }

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			EnumElement element = source as EnumElement;
			if (element != null)
				_ValueExpression = GetClonedReference(element, element._ValueExpression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _ValueExpression)
				_ValueExpression = newElement as Expression;
		}
	}
}
