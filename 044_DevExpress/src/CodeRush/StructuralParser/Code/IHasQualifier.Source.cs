namespace DevExpress.CodeRush.StructuralParser
{
	// What each element with a qualifier is reached through (IHasQualifier.Source).
	public abstract partial class ReferenceExpressionBase
	{
		Expression IHasQualifier.Source { get { return Qualifier; } }
	}
	public partial class IndexerExpression
	{
		Expression IHasQualifier.Source { get { return Qualifier; } }
	}
	/// <summary>A call's Qualifier is the expression it calls (Foo, or a.Foo): that is its source.</summary>
	public partial class MethodCallExpression
	{
		Expression IHasQualifier.Source { get { return Qualifier; } }
	}
	public partial class MethodCall
	{
		Expression IHasQualifier.Source { get { return Qualifier; } }
	}
}
