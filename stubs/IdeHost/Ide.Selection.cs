// Stand-in for the IDE (it can't run here): a selection in the active view, made as the user drags
// from its anchor to the caret.
using Microsoft.VisualStudio.TextManager.Interop;

namespace IdeHost
{
	public partial class Ide
	{
		/// <summary>Selects the text of the active view from the anchor to the caret (1-based lines and columns).</summary>
		public void Select(int anchorLine, int anchorColumn, int line, int column)
		{
			IVsTextView view;
			_TextManager.GetActiveView(0, _ActiveText.Proxy, out view);
			view.SetSelection(anchorLine - 1, anchorColumn - 1, line - 1, column - 1);
			_Thread.RunPosted();
		}
	}
}
