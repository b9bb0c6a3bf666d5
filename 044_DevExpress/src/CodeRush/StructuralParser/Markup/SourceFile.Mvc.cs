namespace DevExpress.CodeRush.StructuralParser
{
	public partial class SourceFile
	{
		/// <summary>The model type the page names (@model, or its Page directive's generic base class); empty for none.</summary>
		public string ModelTypeName { get { return SourceModelUtils.GetModel(this); } }
	}
}
