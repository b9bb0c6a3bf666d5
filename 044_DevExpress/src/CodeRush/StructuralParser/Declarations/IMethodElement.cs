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
		/// <summary>True when the method has a body in braces (or Sub ... End Sub), false for abstract and extern methods.</summary>
		bool HasDelimitedBlock { get; }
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
	}

	/// <summary>A variable of any kind: a field, a local, a parameter.</summary>
	public interface IBaseVariable : IHasType
	{
		bool IsLocal { get; }
		bool IsField { get; }
		bool IsParameter { get; }
		bool IsTypeDef { get; }
	}

	public interface IFieldElement : IMemberElement, IBaseVariable
	{
		/// <summary>The initializer, or null.</summary>
		IExpression Expression { get; }
		bool IsConst { get; }
		bool IsVolatile { get; }
	}

	/// <summary>An item of an enumeration.</summary>
	public interface IEnumElement : IMemberElement
	{
		/// <summary>The value given to the item, or null.</summary>
		IExpression ValueExpression { get; }
	}

	/// <summary>A parameter; what else it is (a variable, with attributes) its class says by listing IBaseVariable and IHasAttributes.</summary>
	public interface IParameterElement : IHasType
	{
		ArgumentDirection Direction { get; }
		bool IsOptional { get; }
		bool IsParamArray { get; }
		bool IsArgList { get; }
		/// <summary>The default value of an optional parameter, or null.</summary>
		IExpression DefaultValue { get; }
	}
}
