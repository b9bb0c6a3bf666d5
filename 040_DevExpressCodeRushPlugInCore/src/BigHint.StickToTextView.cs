using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.PlugInCore
{
	public partial class BigHint
	{
		/// <summary>
		/// Sticks the hint, where it is shown now, to the active view, which shows the range it tells of
		/// (as StickToTextView(hint, view, location)).
		/// </summary>
		public void StickToTextView(MessageHintBase hint, SourceRange range)
		{
			if (hint == null)
				return;
			StickToTextView(hint, DevExpress.CodeRush.Core.CodeRush.TextViews.Active, hint.Location);
		}
	}
}
