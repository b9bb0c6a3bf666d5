namespace DevExpress.CodeRush.StructuralParser
{
	// The type each kind of expression yields, as SourceTreeResolver works it out for either
	// model; the lite expressions' Resolve calls the overload of their own kind.
	public partial interface ISourceTreeResolver
	{
		IElement Resolve(IAddressOfExpression expression);
		IElement Resolve(IAnonymousMethodExpression expression);
		IElement Resolve(IArgumentDirectionExpression expression);
		IElement Resolve(IArrayCreateExpression expression);
		IElement Resolve(IArrayInitializerExpression expression);
		IElement Resolve(IAssignmentExpression expression);
		IElement Resolve(IAwaitExpression expression);
		IElement Resolve(IBaseReferenceExpression expression);
		IElement Resolve(IBinaryOperatorExpression expression);
		IElement Resolve(ICheckedExpression expression);
		IElement Resolve(IConditionalExpression expression);
		IElement Resolve(IConditionalTypeCast expression);
		IElement Resolve(IDefaultValueExpression expression);
		IElement Resolve(IElementReferenceExpression expression);
		IElement Resolve(IEmptyArgumentExpression expression);
		IElement Resolve(IIndexerExpression expression);
		IElement Resolve(IIsNotExpression expression);
		IElement Resolve(ILambdaExpression expression);
		IElement Resolve(ILogicalInversionExpression expression);
		IElement Resolve(ILogicalOperationExpression expression);
		IElement Resolve(IMemberAccessExpression expression);
		IElement Resolve(IMemberInitializerExpression expression);
		IElement Resolve(IMethodCallExpression expression);
		IElement Resolve(IMethodReferenceExpression expression);
		IElement Resolve(IObjectCreationExpression expression);
		IElement Resolve(IParenthesizedExpression expression);
		IElement Resolve(IPrimitiveExpression expression);
		IElement Resolve(IQueryExpression expression);
		IElement Resolve(IRelationalOperationExpression expression);
		IElement Resolve(ISizeOfExpression expression);
		IElement Resolve(IThisReferenceExpression expression);
		IElement Resolve(ITypeCastExpression expression);
		IElement Resolve(ITypeCheckExpression expression);
		IElement Resolve(ITypeOfExpression expression);
		IElement Resolve(ITypeOfIsExpression expression);
		IElement Resolve(ITypeReferenceExpression expression);
		IElement Resolve(IUnaryOperatorExpression expression);
		IElement Resolve(IUncheckedExpression expression);
	}
}
