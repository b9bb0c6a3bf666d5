using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	public static class SemanticModelTypeExt {
		/// <summary>The type of that full (metadata) name that the model's compilation sees ("System.Windows.SystemColors"), or null.</summary>
		public static INamedTypeSymbol FindTypeDeclarationByName(this SemanticModel semantic, string fullName) {
			if (semantic == null || string.IsNullOrEmpty(fullName))
				return null;
			return semantic.Compilation.GetTypeByMetadataName(fullName);
		}
	}
}
