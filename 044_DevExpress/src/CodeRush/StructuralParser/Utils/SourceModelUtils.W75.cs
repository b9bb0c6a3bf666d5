namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>
		/// Whether the method is the one the parser wraps an ASP page's inline server code in (named
		/// FictiveMethod, in an ASP file): it stands for no member the page declares.
		/// </summary>
		public static bool IsFictiveAspMethod(Method method)
		{
			if (method == null || string.Compare(method.Name, "FictiveMethod", true) != 0)
				return false;
			SourceFile file = method.FileNode;
			return file != null && file.IsAspFile;
		}
	}
}
