namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A range variable of a query, of either model.</summary>
	public interface IQueryIdent : IVariableDeclarationStatement
	{
	}

	/// <summary>A query, or a clause of one.</summary>
	public interface IQueryExpressionBase : IExpression
	{
	}

	public interface IQueryExpression : IQueryExpressionBase
	{
		/// <summary>The method-call form of the query, or null.</summary>
		IExpression Translation { get; }
	}

	public interface IFromExpression : IQueryExpressionBase
	{
		IExpressionCollection InExpressions { get; }
	}

	public interface IAggregateExpression : IFromExpression
	{
		IExpressionCollection QueryOperators { get; }
		IElementCollection IntoElements { get; }
	}

	public interface IInExpression : IQueryExpressionBase
	{
		IQueryIdent QueryIdent { get; }
		IExpression Expression { get; }
	}

	public interface IIntoExpression : IQueryExpressionBase
	{
		IQueryIdent IntoTarget { get; }
	}

	public interface ILetExpression : IQueryExpressionBase
	{
		IElementCollection Declarations { get; }
	}

	public interface IWhereExpression : IQueryExpressionBase
	{
		IExpression WhereClause { get; }
	}

	public interface IOrderingExpression : IQueryExpressionBase
	{
		OrderingType Order { get; }
		IExpression Ordering { get; }
	}

	public interface IOrderByExpression : IQueryExpressionBase
	{
		IExpressionCollection Orderings { get; }
	}

	public interface ISelectExpression : IQueryExpressionBase
	{
		IElementCollection ReturnedElements { get; }
	}

	public interface IGroupByExpression : IQueryExpressionBase
	{
		IElementCollection GroupList { get; }
		IElementCollection ByList { get; }
		IElementCollection IntoElements { get; }
	}

	public interface IJoinExpression : IQueryExpressionBase
	{
		IInExpression InExpression { get; }
		IExpressionCollection JoinExpressions { get; }
		IExpressionCollection EqualsExpressions { get; }
	}

	public interface IJoinIntoExpression : IJoinExpression
	{
		IElementCollection IntoElements { get; }
	}
}
