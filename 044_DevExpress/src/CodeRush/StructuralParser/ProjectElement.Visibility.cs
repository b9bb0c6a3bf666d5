namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ProjectElement
	{
		/// <summary>Whether code of this project sees the element (its project is this one or one it references, and its access allows it).</summary>
		public bool IsVisibleFromImports(IElement element)
		{
			return SourceTreeResolver.IsVisibleFromImports(this, element);
		}
	}
}
