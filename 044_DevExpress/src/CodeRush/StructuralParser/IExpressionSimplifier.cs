/*
 * Declares one operation that maps an Expression to a simplified Expression.
 */
namespace DevExpress.CodeRush.StructuralParser {
	public interface IExpressionSimplifier {
		Expression Simplify(Expression expression);
	}
}
