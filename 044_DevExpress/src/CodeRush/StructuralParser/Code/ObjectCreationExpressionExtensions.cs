namespace DevExpress.CodeRush.StructuralParser
{
	public static class ObjectCreationExpressionExtensions
	{
		/// <summary>Whether the expression creates an object of the type of the full name given.</summary>
		public static bool Is(this IObjectCreationExpression expression, string fullTypeName)
		{
			return expression != null && expression.ObjectType != null && expression.ObjectType.Is(fullTypeName);
		}
	}
}
