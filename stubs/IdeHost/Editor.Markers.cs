// Stand-in for the IDE's text editor (the IDE can't run here), continued: a buffer's markers listed
// (IVsTextLines.EnumMarkers), of a type or of all types, over the whole buffer or those touching a span.
using System.Collections.Generic;
using Microsoft.VisualStudio.TextManager.Interop;

namespace IdeHost
{
	public partial class TextLines
	{
		public int EnumMarkers(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, int iMarkerType, uint dwFlags, out IVsEnumLineMarkers ppEnum)
		{
			List<IVsTextLineMarker> found = new List<IVsTextLineMarker>();
			foreach (LineMarker marker in _Markers)
			{
				int type;
				marker.GetType(out type);
				if (marker.Proxy == null || (type != iMarkerType && (dwFlags & (uint)ENUMMARKERFLAGS.EM_ALLTYPES) == 0))
					continue;
				TextSpan span = marker.Span;
				bool touches = Compare(span.iEndLine, span.iEndIndex, iStartLine, iStartIndex) >= 0 && Compare(span.iStartLine, span.iStartIndex, iEndLine, iEndIndex) <= 0;
				if ((dwFlags & (uint)ENUMMARKERFLAGS.EM_ENTIREBUFFER) != 0 || touches)
					found.Add(marker.Proxy);
			}
			ppEnum = ComStandIn.Create<IVsEnumLineMarkers>(new LineMarkers(found));
			return 0;
		}

		static int Compare(int line, int index, int otherLine, int otherIndex)
		{
			return line != otherLine ? line.CompareTo(otherLine) : index.CompareTo(otherIndex);
		}
	}

	/// <summary>A list of markers (IVsEnumLineMarkers).</summary>
	public class LineMarkers
	{
		readonly List<IVsTextLineMarker> _Markers;
		int _Next;

		public LineMarkers(List<IVsTextLineMarker> markers) { _Markers = markers; }

		public int GetCount(out int pCount) { pCount = _Markers.Count; return 0; }
		public int Reset() { _Next = 0; return 0; }

		public int Next(out IVsTextLineMarker ppRetval)
		{
			ppRetval = _Next < _Markers.Count ? _Markers[_Next++] : null;
			return ppRetval != null ? 0 : 1;
		}
	}
}
