namespace DevExpress.CodeRush.StructuralParser
{
	public interface IMethodElement : IMemberElement, IGenericElement, IWithParameters, IHasType
	{
		MethodTypeEnum MethodType { get; }
		bool IsConstructor { get; }
		bool IsDestructor { get; }
		/// <summary>True for a static method whose first parameter is marked this (an extension method).</summary>
		bool IsExtensionMethod();
		bool IsExtensionMethod(ISourceTreeResolver resolver);
		/// <summary>True for an operator or conversion declared in a class.</summary>
		bool IsClassOperator { get; }
		bool IsAsynchronous { get; }
		/// <summary>True for a C++ member function declared const.</summary>
		bool IsMemberFunctionConst { get; }
		/// <summary>True for a web service method (marked WebMethod).</summary>
		bool IsWebMethod { get; }
		/// <summary>True when the method has a body in braces (or Sub ... End Sub), false for abstract and extern methods.</summary>
		bool HasDelimitedBlock { get; }
		/// <summary>The events of a Visual Basic Handles clause (Handles Button1.Click), in order.</summary>
		IExpressionCollection HandlesExpressions { get; }
		/// <summary>The members of a Visual Basic Implements clause (Implements IFoo.Bar), in order.</summary>
		IExpressionCollection ImplementsExpressions { get; }
		/// <summary>True when the method has the variable that Visual Basic declares for it (a function's result, a setter's Value).</summary>
		bool HasImplicitVariable { get; }
		/// <summary>That variable, or null.</summary>
		IBaseVariable ImplicitVariable { get; }
		/// <summary>True for an implicit conversion operator (implicit operator, Widening CType).</summary>
		bool IsImplicitCast { get; }
		/// <summary>True for an explicit conversion operator (explicit operator, Narrowing CType).</summary>
		bool IsExplicitCast { get; }
		/// <summary>True for the InitializeComponent method a designer writes (no parameters, returns nothing).</summary>
		bool IsInitializeComponent();
	}

	public interface IPropertyElement : IMemberElement, IWithParameters, IHasType
	{
		IMethodElement GetMethod { get; }
		IMethodElement SetMethod { get; }
		/// <summary>True for an indexer (a property with parameters).</summary>
		bool IsIndexed { get; }
		bool IsAutoImplemented { get; }
		/// <summary>The value the property starts with (an auto-property's = value), or null.</summary>
		IExpression Initializer { get; }
	}

	public interface IEventElement : IMemberElement, IWithParameters, IHasType
	{
		IMethodElement AddMethod { get; }
		IMethodElement RemoveMethod { get; }
		/// <summary>The value the event starts with (event EventHandler E = null), or null.</summary>
		IExpression Initializer { get; }
		/// <summary>The elements Visual Basic declares for the event (its handler delegate, its backing field).</summary>
		IElementCollection ImplicitElements { get; }
	}

	/// <summary>A variable of any kind: a field, a local, a parameter.</summary>
	public interface IBaseVariable : IHasType
	{
		bool IsLocal { get; }
		bool IsField { get; }
		bool IsParameter { get; }
		bool IsTypeDef { get; }
		/// <summary>True for a field declared by a server tag of an ASP.NET page (or by a markup name).</summary>
		bool IsAspxTag { get; }
		/// <summary>True when that tag runs at the server (runat="server").</summary>
		bool IsRunAtServer { get; }
		/// <summary>The qualifier of the variable's name (Outer in C++ Outer::x), or null.</summary>
		IExpression NameQualifier { get; }
	}

	/// <summary>A variable declared without a type (var x = ...; Dim x = ...), which its initializer gives.</summary>
	public interface IImplicitVariable : IBaseVariable
	{
		IExpression Expression { get; }
	}

	public interface IFieldElement : IMemberElement, IBaseVariable
	{
		/// <summary>The initializer, or null.</summary>
		IExpression Expression { get; }
		bool IsConst { get; }
		bool IsVolatile { get; }
		/// <summary>True for a fixed size buffer (fixed int Items[10]).</summary>
		bool IsFixedSizeBuffer { get; }
		new IExpression NameQualifier { get; }
		/// <summary>True for a C++ bit field (int flags : 3).</summary>
		bool IsBitField { get; }
		/// <summary>True for a Visual Basic WithEvents field.</summary>
		bool IsWithEvents { get; }
	}

	/// <summary>An item of an enumeration.</summary>
	public interface IEnumElement : IMemberElement
	{
		/// <summary>The value given to the item, or null.</summary>
		IExpression ValueExpression { get; }
	}

	/// <summary>A parameter; what else it is (a variable, with attributes) its class says by listing IBaseVariable and IHasAttributes.</summary>
	public interface IParameterElement : ILocalDeclaration
	{
		ArgumentDirection Direction { get; }
		bool IsOptional { get; }
		bool IsParamArray { get; }
		bool IsArgList { get; }
		/// <summary>The default value of an optional parameter, or null.</summary>
		IExpression DefaultValue { get; }
	}
}
