using System.Collections;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// The builder's blocks, switch cases and flow breaks, as the code providers that add missing
	/// case statements (019) build them (a case's expression is an expression, or its code; an
	/// empty one, or none, makes the default case), and the references, calls, comparisons and
	/// assignments the refactorings on code (162) build. A source or operand given as object is
	/// an expression itself, or a name (a reference to it) or code.
	/// </summary>
	public partial class ElementBuilder {
		/// <summary>{ }: a block of its own, its statements added as child nodes.</summary>
		public virtual Block BuildBlock() {
			return new Block();
		}
		public Block AddBlock(LanguageElement parent) {
			return (Block)AddNode(parent, BuildBlock());
		}

		/// <summary>case expression: (default: without an expression).</summary>
		public virtual Case BuildCase(Expression expression) {
			Case result = new Case(expression);
			result.IsDefault = expression == null;
			return result;
		}
		public Case AddCase(LanguageElement parent, object expression) {
			return (Case)AddNode(parent, BuildCase(GetExpressionOrSnippet(expression)));
		}

		public virtual Break BuildBreak() {
			return new Break();
		}
		public Break AddBreak(LanguageElement parent) {
			return (Break)AddNode(parent, BuildBreak());
		}
	
		public Continue AddContinue(LanguageElement parent) {
			return (Continue)AddNode(parent, new Continue());
		}

		/// <summary>A reference to the element named (a name, or a dotted path as it is written).</summary>
		public virtual ElementReferenceExpression BuildElementReference(string name) {
			return new ElementReferenceExpression(name);
		}
		/// <summary>A call of what the source refers to (a method reference, or a name), without arguments.</summary>
		public MethodCallExpression BuildMethodCallExpression(object source) {
			return BuildMethodCallExpression(source, null);
		}
		/// <summary>A call of what the source refers to (a method reference, or a name) with the argument expressions.</summary>
		public virtual MethodCallExpression BuildMethodCallExpression(object source, ICollection arguments) {
			return new MethodCallExpression(GetExpression(source), arguments ?? new ExpressionCollection());
		}
		/// <summary>left op right, each side an expression, or a name or code.</summary>
		public virtual RelationalOperation BuildRelationalOperation(object left, RelationalOperator relationalOperator, object right) {
			return new RelationalOperation(GetExpressionOrSnippet(left), relationalOperator, GetExpressionOrSnippet(right));
		}
		/// <summary>target op value (=, +=, ...): the target an expression, or the name of the element assigned to.</summary>
		public virtual Assignment BuildAssignment(object target, object value, AssignmentOperatorType operatorType) {
			return new Assignment(GetExpression(target), operatorType, GetExpressionOrSnippet(value));
		}
	
		/// <summary>
		/// for (int counter = 0; condition; counter++): a loop over a counter from zero while the
		/// condition (an expression, or code) holds.
		/// </summary>
		public virtual For BuildFor(string counterName, object condition) {
			For result = new For();
			result.AddInitializer(BuildInitializedVariable("int", counterName, BuildPrimitiveFromObject(0)));
			result.Condition = GetExpressionOrSnippet(condition);
			result.AddIncrementor(new UnaryIncrement(BuildElementReference(counterName), true));
			return result;
		}
		public For AddFor(LanguageElement parent, string counterName, object condition) {
			return (For)AddNode(parent, BuildFor(counterName, condition));
		}
		/// <summary>foreach (type name in expression): the expression an expression, or code.</summary>
		public virtual ForEach BuildForEach(string type, string name, object expression) {
			return new ForEach(BuildVariable(type, name), GetExpressionOrSnippet(expression));
		}
	
		/// <summary>A call standing as a statement of what the source refers to (a method reference, or a name), without arguments.</summary>
		public virtual MethodCall BuildMethodCall(object source) {
			return new MethodCall(GetExpression(source));
		}
		public MethodCall AddMethodCall(LanguageElement parent, object source) {
			return (MethodCall)AddNode(parent, BuildMethodCall(source));
		}
		/// <summary>try { }, its statements added as child nodes; its finally is added after it (AddFinally).</summary>
		public Try AddTry(LanguageElement parent) {
			return (Try)AddNode(parent, new Try());
		}
		public Finally AddFinally(LanguageElement parent) {
			return (Finally)AddNode(parent, new Finally());
		}
	}
}
