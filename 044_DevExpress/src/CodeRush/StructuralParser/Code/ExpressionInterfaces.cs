namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An element with an expression it works on (the object a member is called on, an indexed value).</summary>
	public interface IWithSource
	{
		IExpression Source { get; }
	}

	/// <summary>An element that passes arguments (a call, an object creation, an indexer).</summary>
	public interface IWithArguments
	{
		IExpressionCollection Args { get; }
	}

	/// <summary>An expression that may carry type arguments (Method&lt;int&gt;).</summary>
	public interface IGenericExpression : IExpression
	{
		bool IsGeneric { get; }
		int TypeArity { get; }
		ITypeReferenceExpressionCollection TypeArguments { get; }
	}

	/// <summary>A reference by name, optionally qualified (a.B).</summary>
	public interface IReferenceExpression : IGenericExpression
	{
		IExpression NameQualifier { get; }
		/// <summary>The qualifier the name is reached through, or null.</summary>
		IExpression Source { get; }
		string FullSignature { get; }
	}

	public interface IElementReferenceExpression : IReferenceExpression
	{
	}

	public interface IQualifiedElementReferenceExpression : IElementReferenceExpression, IWithSource
	{
	}

	public interface IMethodReferenceExpression : IReferenceExpression
	{
	}

	public interface IThisReferenceExpression : IExpression
	{
	}

	public interface IBaseReferenceExpression : IExpression
	{
	}

	/// <summary>A literal: a number, a string, a character, true, false or null.</summary>
	public interface IPrimitiveExpression : IExpression
	{
		object Value { get; }
		PrimitiveType PrimitiveType { get; }
		bool IsNullLiteral { get; }
		bool IsStringLiteral { get; }
		bool IsCharLiteral { get; }
		bool IsInterpolatedString { get; }
	}

	public interface IOperatorExpression : IExpression
	{
	}

	public interface IBinaryOperatorExpression : IOperatorExpression
	{
		IExpression LeftSide { get; }
		IExpression RightSide { get; }
		BinaryOperatorType BinaryOperator { get; }
	}

	public interface ILogicalOperationExpression : IBinaryOperatorExpression
	{
		LogicalOperator LogicalOperator { get; }
	}

	public interface IRelationalOperationExpression : IBinaryOperatorExpression
	{
		RelationalOperator RelationalOperator { get; }
	}

	public interface IUnaryOperatorExpression : IOperatorExpression
	{
		IExpression Expression { get; }
		UnaryOperatorType UnaryOperator { get; }
		bool IsPostOperator { get; }
	}

	/// <summary>!a, Not a.</summary>
	public interface ILogicalInversionExpression : IUnaryOperatorExpression
	{
	}

	/// <summary>An assignment used as an expression (a = b inside a call, an initializer).</summary>
	public interface IAssignmentExpression : IBinaryOperatorExpression
	{
		AssignmentOperatorType AssignmentOperatorType { get; }
	}

	/// <summary>condition ? trueValue : falseValue.</summary>
	public interface IConditionalExpression : IExpression
	{
		IExpression Condition { get; }
		IExpression TrueExpression { get; }
		IExpression FalseExpression { get; }
	}

	public interface IMethodCallExpression : IExpression, IWithArguments, IWithSource
	{
		IExpressionCollection Arguments { get; }
	}

	public interface IObjectInitializerExpression : IExpression
	{
		IExpressionCollection Initializers { get; }
	}

	public interface IObjectCreationExpression : IExpression, IWithArguments
	{
		ITypeReferenceExpression ObjectType { get; }
		IExpressionCollection Arguments { get; }
		IObjectInitializerExpression ObjectInitializer { get; }
	}

	public interface IIndexerExpression : IExpression, IWithArguments, IWithSource
	{
		IExpressionCollection Arguments { get; }
	}

	public interface ITypeCastExpression : IExpression
	{
		ITypeReferenceExpression TypeReference { get; }
		IExpression Target { get; }
	}

	public interface ITypeOfExpression : IExpression
	{
		ITypeReferenceExpression TypeReference { get; }
	}

	public interface IParenthesizedExpression : IExpression
	{
		IExpression Expression { get; }
	}

	/// <summary>An argument passed with ref or out.</summary>
	public interface IArgumentDirectionExpression : IExpression
	{
		ArgumentDirection Direction { get; }
		IExpression Expression { get; }
	}

	public interface IArrayInitializerExpression : IExpression
	{
		IExpressionCollection Initializers { get; }
	}

	public interface IArrayCreateExpression : IExpression
	{
		ITypeReferenceExpression BaseType { get; }
		IExpressionCollection Dimensions { get; }
		IArrayInitializerExpression Initializer { get; }
	}

	/// <summary>Changes the arguments of an element (used where light elements are built).</summary>
	public interface IWithArgumentsModifier
	{
		void AddArgument(IExpression argument);
		void InsertArgument(int index, IExpression argument);
		void RemoveArgument(IExpression argument);
	}

	/// <summary>An anonymous method or lambda: its parameters, then its body.</summary>
	public interface IAnonymousMethodExpression : IExpression, IWithParameters
	{
		bool IsAsynchronous { get; }
		/// <summary>True when the parameter list is not written (delegate { ... }).</summary>
		bool ParameterListOmitted { get; }
	}

	public interface ILambdaExpression : IAnonymousMethodExpression
	{
	}
}
