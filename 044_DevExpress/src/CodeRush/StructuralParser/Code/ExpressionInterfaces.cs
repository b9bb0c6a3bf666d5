namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An element with an expression it works on (the object a member is called on, an indexed value).</summary>
	public interface IWithSource : IElement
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

	/// <summary>A reference by name, optionally qualified (a.B): the Source is the qualifier.</summary>
	public interface IReferenceExpression : IGenericExpression, IWithSource
	{
		/// <summary>A qualifier written into the name (IFoo.Bar of an explicit implementation), or null.</summary>
		IExpression NameQualifier { get; }
		bool IsMulOperator { get; }
		string FullSignature { get; }
	}

	public interface IElementReferenceExpression : IReferenceExpression
	{
		/// <summary>True where the reference is written to (assigned, passed by ref or out, incremented).</summary>
		bool IsModified { get; }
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
		bool IsVerbatimString { get; }
		bool IsInterpolatedString { get; }
		bool IsBooleanLiteral { get; }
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
		/// <summary>The type arguments of the called method (Foo&lt;int&gt;()), taken from what is called.</summary>
		ITypeReferenceExpressionCollection TypeArguments { get; }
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
		/// <summary>True for a Visual Basic dictionary access (source!key).</summary>
		bool IsExclamationOperator { get; }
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

	/// <summary>Name = value inside an object initializer.</summary>
	public interface IMemberInitializerExpression : IExpression
	{
		IExpression Value { get; }
	}

	/// <summary>An operator applied to one operand that is given as its Expression (&amp;x, await x, checked(x)).</summary>
	public interface IAddressOfExpression : IExpression
	{
		IExpression Expression { get; }
	}

	public interface IAwaitExpression : IExpression
	{
		IExpression SourceExpression { get; }
	}

	public interface ICheckedExpression : IExpression
	{
		IExpression Expression { get; }
	}

	public interface IUncheckedExpression : IExpression
	{
		IExpression Expression { get; }
	}

	public interface IDeleteExpression : IExpression
	{
		IExpression Expression { get; }
	}

	/// <summary>Several expressions standing as one (a comma expression).</summary>
	public interface IComplexExpression : IExpression
	{
		IExpressionCollection Expressions { get; }
	}

	/// <summary>default(T).</summary>
	public interface IDefaultValueExpression : IExpression
	{
		ITypeReferenceExpression TypeReference { get; }
	}

	/// <summary>sizeof(T).</summary>
	public interface ISizeOfExpression : IExpression
	{
		IExpression TypeReference { get; }
	}

	/// <summary>An argument left out of an argument list (Foo(1, , 3) in Visual Basic).</summary>
	public interface IEmptyArgumentExpression : IExpression
	{
	}

	public interface IEqualsExpression : IBinaryOperatorExpression
	{
	}

	/// <summary>a ?? b.</summary>
	public interface INullCoalescingExpression : IBinaryOperatorExpression
	{
	}

	/// <summary>a is T.</summary>
	public interface ITypeCheckExpression : IBinaryOperatorExpression
	{
	}

	/// <summary>a Is b (Visual Basic).</summary>
	public interface IIsExpression : IBinaryOperatorExpression
	{
	}

	/// <summary>a IsNot b (Visual Basic).</summary>
	public interface IIsNotExpression : IBinaryOperatorExpression
	{
	}

	/// <summary>TypeOf a Is T (Visual Basic).</summary>
	public interface ITypeOfIsExpression : IExpression
	{
		IExpression Expression { get; }
		ITypeReferenceExpression TypeReference { get; }
	}

	/// <summary>If(condition, falseValue) (Visual Basic).</summary>
	public interface IIfOperatorExpression : IConditionalExpression
	{
	}

	/// <summary>a as T.</summary>
	public interface ICastTargetExpression : ITypeCastExpression
	{
	}

	/// <summary>CType(a, T) (Visual Basic).</summary>
	public interface ICTypeExpression : ITypeCastExpression
	{
	}

	/// <summary>DirectCast(a, T) (Visual Basic).</summary>
	public interface IDirectCastExpression : ITypeCastExpression
	{
	}

	public interface IUnaryIncrementExpression : IUnaryOperatorExpression
	{
	}

	public interface IUnaryDecrementExpression : IUnaryOperatorExpression
	{
	}

	/// <summary>A member access operator standing alone (-&gt;, ::).</summary>
	public interface IMemberAccessExpression : IExpression
	{
		/// <summary>The With statement whose object a leading dot (.Member) refers to, or null.</summary>
		IWithStatement ParentWith { get; }
	}

	/// <summary>MyClass (Visual Basic).</summary>
	public interface IMyClassExpression : IThisReferenceExpression
	{
	}

	/// <summary>alias::Name, global::Name.</summary>
	public interface IQualifiedAliasExpression : IElementReferenceExpression
	{
		bool IsGlobal { get; }
	}

	/// <summary>A reference with a type character (name$ in Visual Basic).</summary>
	public interface ITypedElementReferenceExpression : IElementReferenceExpression
	{
		char TypeCharacter { get; }
	}

	/// <summary>{ 1, 2 } standing for a collection's initializer (Visual Basic From { ... }).</summary>
	public interface IShortInitializeExpression : IExpression, IWithArguments
	{
		IExpressionCollection Arguments { get; }
	}
}
