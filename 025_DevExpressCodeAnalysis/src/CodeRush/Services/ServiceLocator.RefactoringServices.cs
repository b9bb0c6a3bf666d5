using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.LinkedIdentifiers;
using DevExpress.CodeAnalysis.Refactorings;

namespace DevExpress.CodeRush.Services {
	public static partial class ServiceLocator {
		/// <summary>The registered catalog of refactorings, or null (then every refactoring counts as enabled).</summary>
		public static IRefactoringCatalogService RefactoringCatalogService => GetService<IRefactoringCatalogService>();

		/// <summary>The registered maker of the smart-tag menu as a control; null while none is registered.</summary>
		public static IControlsProviderService ControlsProviderService => GetService<IControlsProviderService>();

		/// <summary>The registered linked identifiers service; null while none is registered.</summary>
		public static ILinkedIdentifierServices LinkedIdentifierService => GetService<ILinkedIdentifierServices>();
	}
}
