namespace DevExpress.CodeRush.Core
{
	public partial class EditorValidateClipRegionEventArgs
	{
		/// <summary>The width of the view's text area (the view less its gutter), in pixels; 0 without a view.</summary>
		public int DisplayWidth
		{
			get { return TextView == null ? 0 : TextView.Width - TextView.GutterWidth; }
		}
	}
}
