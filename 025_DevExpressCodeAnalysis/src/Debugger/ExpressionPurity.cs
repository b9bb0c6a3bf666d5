using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Debugger {
	/// <summary>
	/// A call inside an expression that may have side effects (a method's or a constructor's): the debugger evaluates it
	/// only when asked to, so its span is marked until the expression around it is evaluated.
	/// </summary>
	public class ExpressionPurity {
		public ExpressionPurity(TextSpan expressionSpan) {
			ExpressionSpan = expressionSpan;
		}

		public TextSpan ExpressionSpan { get; }
	}
}
