namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>The class the type derives from (its primary ancestor, not an interface), or null.</summary>
		public static ITypeElement GetAncestorType(ITypeElement type)
		{
			return type == null ? null : type.GetBaseType();
		}
		/// <summary>
		/// Whether the method is an action of a controller of a project on disk that has no view: no page
		/// Views/&lt;Controller&gt;/&lt;Action&gt; nor Views/Shared/&lt;Action&gt; (see GetMvcActionViewFilename).
		/// </summary>
		public static bool ViewForMvcActionIsMissing(IMethodElement method)
		{
			return IsAction(method) && GetProjectFolder(method) != null && GetMvcActionViewFilename(method).Length == 0;
		}
	}
}
