using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A variable of any kind: a field (its parent is a type), a local, or a parameter.</summary>
	[Serializable]
	public abstract partial class BaseVariable : Member, IBaseVariable, IHasArrayNameModifier, ILocalDeclaration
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

		bool _IsInitOnly;
		bool _IsLiteral;

		/// <summary>A C++/CLI initonly field: set only in a constructor.</summary>
		public bool IsInitOnly { get { return _IsInitOnly; } set { _IsInitOnly = value; } }
		/// <summary>A C++/CLI literal field: a compile-time constant.</summary>
		public bool IsLiteral { get { return _IsLiteral; } set { _IsLiteral = value; } }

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
		/// <summary>The first of several variables declared together (a of int a, b, c).</summary>
		public bool IsStart { get { return _PreviousVariable == null && _NextVariable != null; } }
		/// <summary>A variable between two others of its declaration (b of int a, b, c).</summary>
		public bool IsMiddle { get { return _PreviousVariable != null && _NextVariable != null; } }
		/// <summary>The last of several variables declared together (c of int a, b, c).</summary>
		public bool IsEnd { get { return _PreviousVariable != null && _NextVariable == null; } }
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
		/// <summary>A local or a parameter: a variable declared inside a member (a parameter is a local too, as in the lite model).</summary>
		public bool IsLocal { get { return !IsField; } }
		/// <summary>True for a C++ typedef declared as a variable (typedef int Length).</summary>
		public virtual bool IsTypeDef { get { return _IsTypeDef; } set { _IsTypeDef = value; } }
		bool _IsTypeDef;
		/// <summary>True for a local declared without a type (var x = ...; Dim x = ...).</summary>
		public bool IsImplicit { get { return _IsImplicit; } set { _IsImplicit = value; } }
		/// <summary>True for the implicit local named like a Visual Basic function that holds its return value.</summary>
		public bool IsReturnedValue { get { return _IsReturnedValue; } set { _IsReturnedValue = value; } }
		bool _IsImplicit;
		bool _IsReturnedValue;
		bool _IsAspxTag;
		bool _IsRunAtServer;
		bool _IsObjectCreationInit;
		bool _IsFixedSizeBuffer;

		/// <summary>True for a field declared by a server tag of an ASP.NET page (or by a markup name).</summary>
		public bool IsAspxTag { get { return _IsAspxTag; } set { _IsAspxTag = value; } }
		/// <summary>True when that tag runs at the server (runat="server").</summary>
		public bool IsRunAtServer { get { return _IsRunAtServer; } set { _IsRunAtServer = value; } }
		/// <summary>True when the variable is declared with its creation (Dim x As New Foo()).</summary>
		public bool IsObjectCreationInit { get { return _IsObjectCreationInit; } set { _IsObjectCreationInit = value; } }
		/// <summary>True for a fixed size buffer (fixed int Items[10]).</summary>
		public bool IsFixedSizeBuffer { get { return _IsFixedSizeBuffer; } set { _IsFixedSizeBuffer = value; } }
		/// <summary>The source an iteration variable walks (the xs of foreach (var x in xs), of from x in xs), or null.</summary>
		public Expression IterationExpression
		{
			get
			{
				ForEach forEach = Parent as ForEach;
				if (forEach != null && forEach.LoopVariable == this)
					return forEach.Expression;
				InExpression inExpression = Parent as InExpression;
				return inExpression != null && inExpression.QueryIdent == this ? inExpression.Expression : null;
			}
		}
		IExpression IBaseVariable.NameQualifier { get { return NameQualifier; } }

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
		public LanguageElementCollection ArrayNameModifiers { get { return Modifiers; } }
		public void AddArrayNameModifier(ArrayNameModifier modifier)
		{
			AddDetailNode(modifier);
		}
		System.Collections.ICollection IHasArrayNameModifier.Modifiers { get { return Modifiers; } }
		ITypeReferenceExpression IHasType.Type { get { return MemberTypeReference; } }
	}

	/// <summary>A field or local variable without an initializer.</summary>
	[Serializable]
	public partial class Variable : BaseVariable, IFieldElement
	{
		public Variable()
		{
		}
		public virtual bool IsBitField { get { return false; } }
		public Variable(string name)
			: base(name)
		{
		}
		public Variable(string type, string name)
			: base(type, name)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Variable; } }
		/// <summary>The variable declared after this one in the same declaration, or null.</summary>
		public new Variable NextVariable { get { return base.NextVariable as Variable; } }
		/// <summary>The variable declared before this one in the same declaration, or null.</summary>
		public new Variable PreviousVariable { get { return base.PreviousVariable as Variable; } }
		/// <summary>The first and last variables of the declaration list this one is part of (itself when alone).</summary>
		public new Variable FirstVariable { get { return base.FirstVariable as Variable; } }
		public Variable LastVariable
		{
			get
			{
				Variable result = this;
				while (result.NextVariable != null && result.NextVariable != this)
					result = result.NextVariable;
				return result;
			}
		}
		/// <summary>The variables declared together with this one (int a, b, c;), in order.</summary>
		public System.Collections.ArrayList GetDeclarationList()
		{
			System.Collections.ArrayList result = new System.Collections.ArrayList();
			for (Variable variable = FirstVariable; variable != null && !result.Contains(variable); variable = variable.NextVariable)
				result.Add(variable);
			return result;
		}
		IExpression IFieldElement.Expression { get { return InitializerExpression; } }
		IExpression IFieldElement.NameQualifier { get { return NameQualifier; } }
		/// <summary>The initializer of an initialized variable; null here.</summary>
		protected virtual Expression InitializerExpression { get { return null; } }
		/// <summary>
		/// Whether a type is written for this variable itself: not only after a later name that
		/// shares it (Visual Basic's Dim a, b As Integer gives a no type of its own).
		/// </summary>
		public bool HasType
		{
			get
			{
				if (TypeRange.IsEmpty)
					return false;
				BaseVariable next = base.NextVariable;
				return next == null || next.TypeRange != TypeRange || TypeRange.Start < next.NameRange.End;
			}
		}
	}

	/// <summary>A variable that holds an initial value: the value is a detail node.</summary>
	[Serializable]
	public abstract class InitializedValue : Variable
	{
		/// <summary>Initialized in the C++ constructor form, int x(5), with no " = ".</summary>
		public bool IsShortInitialize { get; set; }

		Expression _Expression;

		protected InitializedValue()
		{
		}
		protected InitializedValue(string name)
			: base(name)
		{
		}
		protected InitializedValue(string type, string name)
			: base(type, name)
		{
		}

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
			InitializedValue variable = source as InitializedValue;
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

	/// <summary>A variable with an initial value (int i = 0).</summary>
	[Serializable]
	public class InitializedVariable : InitializedValue
	{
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
	}

	/// <summary>A local declared without a type, which its initializer gives (var x = 1; Dim x = 1).</summary>
	[Serializable]
	public class ImplicitVariable : InitializedVariable, IImplicitVariable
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
		IExpression IImplicitVariable.Expression { get { return Expression; } }
	}

	/// <summary>A constant (const int Max = 10).</summary>
	[Serializable]
	public partial class Const : InitializedVariable, IConstElement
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
		/// <summary>The constant's value: its initializer.</summary>
		public Expression Value { get { return Expression; } set { Expression = value; } }
	}

	/// <summary>A volatile C++ variable (volatile int x;).</summary>
	[Serializable]
	public class Volatile : Variable
	{
		public Volatile()
		{
		}
		public Volatile(string type, string name)
			: base(type, name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.VolatileVariable; } }
		public override bool IsVolatile { get { return true; } set { } }
	}

	/// <summary>A volatile C++ variable with an initial value (volatile int x = 0;).</summary>
	[Serializable]
	public class InitializedVolatile : InitializedVariable
	{
		public InitializedVolatile()
		{
		}
		public InitializedVolatile(string type, string name, Expression expression)
			: base(type, name, expression)
		{
		}
		/// <summary>The initial value: the Expression under the name constants give it.</summary>
		public Expression Value { get { return Expression; } set { Expression = value; } }
		public override bool IsVolatile { get { return true; } set { } }
	}

	/// <summary>A C++ constant that is also volatile (const volatile int x = 0;).</summary>
	[Serializable]
	public class ConstVolatile : Const
	{
		public ConstVolatile()
		{
		}
		public ConstVolatile(string type, string name, Expression expression)
			: base(type, name, expression)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ConstVolatile; } }
		public override bool IsVolatile { get { return true; } set { } }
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
		/// <summary>The parameter's type as written: its MemberType.</summary>
		public string ParamType { get { return MemberType; } }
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
		/// <summary>The default value as text, where the parameter has it as text rather than as DefaultValueExpression.</summary>
		public string DefaultValue { get; set; }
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
	public class ExtensionMethodParam : Param, IExtensionMethodParam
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
	public partial class EnumElement : Member, IEnumElement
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
		/// <summary>The value as text, where the element has it as text rather than as ValueExpression.</summary>
		public string Value { get; set; }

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
