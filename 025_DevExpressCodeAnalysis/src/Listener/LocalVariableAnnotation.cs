using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Listener {
	/// <summary>Marks an expression that a change wrote where a local variable may stand (a new argument's value).</summary>
	public static class LocalVariableAnnotation {
		public const string Kind = "DevExpress.LocalVariable";
		public static readonly SyntaxAnnotation Annotation = new SyntaxAnnotation(Kind);
	}
}
