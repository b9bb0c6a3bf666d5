namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ElementBuilder
	{
		/// <summary>new type(arguments), each argument given as code.</summary>
		public virtual ObjectCreationExpression BuildObjectCreationExpression(string typeName, string[] arguments)
		{
			ExpressionCollection expressions = new ExpressionCollection();
			if (arguments != null)
				foreach (string argument in arguments)
					expressions.Add(GetExpressionOrSnippet(argument));
			return BuildObjectCreationExpression(typeName, expressions);
		}
	}
}
