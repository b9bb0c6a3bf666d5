using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Refactorings {
	/// <summary>
	/// The outcome of a refactoring: the changed solution, and the annotation binder that ties the text fields and links
	/// of the changed nodes to what the user does with them once the change is applied. A refactoring that changed
	/// nothing returns its context, whose solution is the unchanged one.
	/// </summary>
	public class RefactoringResult {
		public RefactoringResult(Solution solution, AnnotationBinder binder = null) {
			Solution = solution;
			Binder = binder;
		}
		public RefactoringResult(Document document, AnnotationBinder binder = null)
			: this(document?.Project?.Solution, binder) {
			Document = document;
		}

		public Solution Solution { get; }
		/// <summary>The changed document, when the refactoring changed one document.</summary>
		public Document Document { get; }
		public AnnotationBinder Binder { get; }

		public static implicit operator RefactoringResult(Solution solution) => solution == null ? null : new RefactoringResult(solution);
		public static implicit operator RefactoringResult(Document document) => document == null ? null : new RefactoringResult(document);
		public static implicit operator RefactoringResult(RefactoringContext context) => context == null ? null : new RefactoringResult(context.Document);
		public static explicit operator Solution(RefactoringResult result) => result?.Solution;
	}
}
