namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>The content engine's checks as the refactorings ask them.</summary>
	public static class ContentServiceExtensions {
		/// <summary>Whether the named provider applies to the element, with the resolve result of its scope (or null), counting code issues as well.</summary>
		public static bool IsAvailable(this IContentService service, string providerName, ScopeResolveResult resolverResult, IElement element) {
			return service != null && service.IsAvailable(providerName, resolverResult, element, false);
		}
	}
}
