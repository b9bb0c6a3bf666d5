using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Refactorings.CodeFixes {
	/// <summary>Marks an out parameter that a change added, whose method must assign it before it returns.</summary>
	public static class AddOutParameterInitializerAnnotation {
		public const string Kind = "DevExpress.AddOutParameterInitializer";
		public static readonly SyntaxAnnotation Annotation = new SyntaxAnnotation(Kind);
	}
}
