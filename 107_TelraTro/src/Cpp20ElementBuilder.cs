/*
 * Builds C++/CLI managed object-creation expressions: the string overload turns each argument into
 * a snippet expression and passes the collection on, and the collection overload wraps the type
 * name in a type reference.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro
{
	public class Cpp20ElementBuilder : CppElementBuilder
	{
		public override ObjectCreationExpression BuildManagedObjectCreationExpression(string typeName, string[] arguments)
		{
			return BuildManagedObjectCreationExpression(typeName, GetSnippetExpressions(arguments));
		}

		public override ObjectCreationExpression BuildManagedObjectCreationExpression(string typeName, ExpressionCollection arguments)
		{
			TypeReferenceExpression type = new TypeReferenceExpression(typeName);
			return new ManagedObjectCreationExpression(type, arguments);
		}
	}
}
