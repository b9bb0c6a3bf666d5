namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElement
	{
		/// <summary>The active view of the document the element is in; null when its file isn't open in one.</summary>
		public IDXCoreTextView View
		{
			get
			{
				IDocument document = Document;
				return document == null ? null : document.ActiveView;
			}
		}
	}
}
