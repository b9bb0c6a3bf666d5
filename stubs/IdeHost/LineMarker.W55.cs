// Stand-in for the IDE's text editor (see Editor.cs): a marker that the text's changes move tells its client.
using Microsoft.VisualStudio.TextManager.Interop;

namespace IdeHost
{
	public partial class LineMarker
	{
		/// <summary>
		/// Puts the marker where a change of the text moved it and, when it moved, tells its client
		/// (IVsTextMarkerClient.OnAfterMarkerChange), as the IDE does: the core's edit points read their
		/// place again then.
		/// </summary>
		public void Move(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex)
		{
			TextSpan old = Span;
			ResetSpan(iStartLine, iStartIndex, iEndLine, iEndIndex);
			if (_Client != null && (old.iStartLine != iStartLine || old.iStartIndex != iStartIndex || old.iEndLine != iEndLine || old.iEndIndex != iEndIndex))
				_Client.OnAfterMarkerChange(null);
		}
	}
}
