using DevExpress.CodeRush.StructuralParser;

namespace Refactor_MakeExtensionMethod {
	// The plug-in's own search for target types.
	public partial class MakeExtensionMethodPlugIn {
		/// <summary>
		/// Adds an item per valid parameter for each type in the scope (a file or namespace, searched
		/// through its namespaces) that already holds extension methods.
		/// </summary>
		private void GetAvailableTargetsFromScope(LanguageElementCollection parameters, LanguageElement scope, MakeExtensionMethodItems result) {
			if (scope == null)
				return;
			for (int i = 0; i < scope.NodeCount; i++) {
				LanguageElement node = scope.Nodes[i] as LanguageElement;
				if (node is Namespace)
					GetAvailableTargetsFromScope(parameters, node, result);
				else if (node is TypeDeclaration && ContainsExtensions((TypeDeclaration)node))
					AddItemsFromParameters(parameters, result, (TypeDeclaration)node);
			}
		}
	}
}
