using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Refactorings {
	/// <summary>
	/// Links between the places a change wrote the same name: the nodes that carry a link annotation of one name are
	/// edited together (renaming one renames the others); a navigation link groups the places the user steps through.
	/// </summary>
	public static class LinksAnnotation {
		public const string LinkKind = "DevExpress.Link";
		public const string NavLinkKind = "DevExpress.NavLink";
		public static SyntaxAnnotation CreateLinkAnnotation(string name) => new SyntaxAnnotation(LinkKind, name);
		/// <summary>A navigation link of the group; the primary one is where the navigation starts.</summary>
		public static SyntaxAnnotation CreateNavLinkAnnotation(string group, bool primary = false) => new SyntaxAnnotation(NavLinkKind, primary ? group + "|primary" : group);
		public static string GetLinkName(SyntaxAnnotation annotation) => annotation?.Kind == LinkKind ? annotation.Data : null;
	}
}
