using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A Razor section definition, @section Name { ... }, at the top level of a view: its name is the
	/// section's, its range runs from the '@' to the section's opening brace (the markup of the
	/// section's body follows it in the file). A layout renders it by that name (RenderSection).
	/// </summary>
	[Serializable]
	public partial class RazorSection : AspCodeEmbedding
	{
		public RazorSection()
		{
			IsRazorEmbedding = true;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.RazorDefineSection; } }
	}
}
