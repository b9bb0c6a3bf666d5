using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ElementBuilder
	{
		/// <summary>qualifier.name(arguments); as a statement: the qualifier a name (a field's, as encapsulate member calls through it), or none.</summary>
		public virtual MethodCall BuildMethodCall(string name, ICollection arguments, string qualifier) {
			MethodCall call = new MethodCall(BuildMethodReference(string.IsNullOrEmpty(qualifier) ? null : new ElementReferenceExpression(qualifier), name));
			if (arguments != null)
				foreach (Expression argument in arguments)
					call.AddArgument(argument);
			return call;
		}
		/// <summary>A property's get accessor without statements; they are added as its nodes.</summary>
		public virtual Get BuildGetter() {
			return new Get();
		}
		/// <summary>A property's set accessor without statements; its value parameter and statements are added to it.</summary>
		public virtual Set BuildSetter() {
			return new Set();
		}
		/// <summary>left op right, a comparison: each side an expression, or code; any other value (0) a literal of it.</summary>
		public RelationalOperation Op(Expression left, RelationalOperator relationalOperator, object right) {
			if (!(right is Expression) && !(right is string) && right != null)
				right = BuildPrimitiveFromObject(right);
			return BuildRelationalOperation(left, relationalOperator, right);
		}
	}
}
