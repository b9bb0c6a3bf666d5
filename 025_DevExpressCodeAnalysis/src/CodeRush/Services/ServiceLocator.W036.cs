using DevExpress.CodeAnalysis.Refactorings;

namespace DevExpress.CodeRush.Services {
	public static partial class ServiceLocator {
		/// <summary>The registered catalog of refactorings, or null (then every refactoring counts as enabled).</summary>
		public static IRefactoringCatalogService RefactoringCatalogService => GetService<IRefactoringCatalogService>();
	}
}
