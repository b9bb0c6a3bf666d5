/*
 * Inverts C++ expressions; Is and IsNot type checks get no special negation and go through the
 * base class's default inversion.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro
{
	public class CppExpressionInverter : ExpressionInverterBase
	{
		protected override DevExpress.CodeRush.StructuralParser.Expression InvertIsExpression(DevExpress.CodeRush.StructuralParser.Is expression)
		{
			return DefaultInvert(expression);
		}

		protected override DevExpress.CodeRush.StructuralParser.Expression InvertIsNotExpression(DevExpress.CodeRush.StructuralParser.IsNot expression)
		{
			return DefaultInvert(expression);
		}
	}
}
