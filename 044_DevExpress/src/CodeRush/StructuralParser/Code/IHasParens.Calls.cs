namespace DevExpress.CodeRush.StructuralParser
{
	// The calls and creations that hold their arguments in parentheses (the parsers set each ParensRange): they are
	// the IHasParens their callers ask for (029 AddParameterInstruction writes a new argument before the closing one).
	public partial class MethodCallExpression : IHasParens { }
	public partial class MethodCall : IHasParens { }
	public partial class ObjectCreationExpression : IHasParens { }
	public partial class ConstructorInitializer : IHasParens { }
}
