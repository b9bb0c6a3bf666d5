namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElement
	{
		/// <summary>The active view of the IDE document the element is in; null when its file isn't open in one (019's Show Color places its picker there, 162's metrics window selects there).</summary>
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
