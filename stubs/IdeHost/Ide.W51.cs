// Stand-in for the IDE (it can't run here): text the user types in the active view. The stand-in's views have no WPF
// editor, so no key processor of the editor sees the characters: each goes into the buffer at the caret, in place of
// the selection, as the editor puts a typed character there, and the core hears of the change through the buffer's events.
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.TextManager.Interop;

namespace IdeHost
{
	public partial class Ide
	{
		/// <summary>
		/// The product's GDI drawing platform (083) is loaded in the IDE's process, where its GDI views and option pages
		/// draw: the platform engine (081) runs the registrations of the platform assemblies loaded, which convert the
		/// drawing layer's colours to and from System.Drawing's (115's link colours are converted so).
		/// </summary>
		static Ide()
		{
			System.Reflection.Assembly.Load("DevExpressZenmeRixPlatformGdiDra");
		}

		/// <summary>Types the text at the caret of the active view, one character after another.</summary>
		public void Type(string text)
		{
			IVsTextView view;
			_TextManager.GetActiveView(0, _ActiveText.Proxy, out view);
			foreach (char character in text)
			{
				int anchorLine, anchorColumn, line, column;
				view.GetSelection(out anchorLine, out anchorColumn, out line, out column);
				// The selection runs from its anchor to the caret, either way round: the typed character replaces it.
				bool anchorFirst = anchorLine < line || (anchorLine == line && anchorColumn <= column);
				int startLine = anchorFirst ? anchorLine : line, startColumn = anchorFirst ? anchorColumn : column;
				int endLine = anchorFirst ? line : anchorLine, endColumn = anchorFirst ? column : anchorColumn;
				IntPtr typed = Marshal.StringToCoTaskMemUni(character.ToString());
				try
				{
					TextSpan[] changed = new TextSpan[1];
					_ActiveText.ReplaceLines(startLine, startColumn, endLine, endColumn, typed, 1, changed);
					_Thread.RunPosted();
					// The caret stands after the character, with no selection.
					view.SetCaretPos(changed[0].iEndLine, changed[0].iEndIndex);
				}
				finally
				{
					Marshal.FreeCoTaskMem(typed);
				}
			}
		}
	}
}
