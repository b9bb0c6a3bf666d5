/*
 * Answers line questions for a text view: whether a line lies in the visible range, what text a
 * line holds, and how many lines the buffer has. Text and count are read through the view's buffer
 * and are empty or zero when there is none. Every region check here returns false, so unless a
 * subclass overrides them IsVisible reduces to InView.
 */
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.TextManager.Interop;

using DevExpress.CodeRush.Diagnostics.TextViews;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Win32;

namespace DevExpress.CodeRush.Core
{
	public class TextViewLines : TextViewObject
	{
		internal TextViewLines(TextView view) : base(view) { }

		public virtual bool InCollapsedRegion(SourcePoint pos) { return InCollapsedRegion(pos, true, false); }

		public virtual bool InView(int lineNumber)
		{
			int topLine;
			int bottomLine;
			TextView.GetTopAndBottomLines(out topLine, out bottomLine);
			return (lineNumber >= topLine) && !(lineNumber > bottomLine);
		}

		public virtual bool IsVisible(int lineNumber)
		{
			if (!InView(lineNumber))
				return false;
			return !InCollapsedRegion(lineNumber);
		}

		/// <summary>
		/// An empty point is never visible; the collapsed-region check passes false for both flags.
		/// </summary>
		public virtual bool IsVisible(SourcePoint pos)
		{
			if (pos.IsEmpty)
				return false;
			if (!InView(pos.Line))
				return false;
			return !InCollapsedRegion(pos, false, false);
		}

		public virtual string GetText(int lineNumber)
		{
			IVsTextLines buffer = GetBuffer();
			if (buffer == null)
				return string.Empty;
			LINEDATA[] lineData = new LINEDATA[1];
			return GetTextFromLineData(buffer, lineNumber, lineData);
		}
		/// <summary>
		/// Reads count consecutive lines from startLine, reusing one LINEDATA array; with no buffer
		/// it returns an empty array, not count empty strings.
		/// </summary>
		public virtual string[] GetText(int startLine, int count)
		{
			IVsTextLines buffer = GetBuffer();
			if (buffer == null)
				return new string[0];

			LINEDATA[] lineData = new LINEDATA[1];
			string[] lines = new string[count];
			for (int i = 0; i < count; i++)
				lines[i] = GetTextFromLineData(buffer, startLine + i, lineData);

			return lines;
		}

		/// <summary>
		/// Overridable hooks; this class reports no regions and no collapsed lines.
		/// </summary>
		public virtual bool StartsRegion(int lineNumber) { return false; }
		public virtual bool EndsRegion(int lineNumber) { return false; }
		public virtual bool InCollapsedRegion(int lineNumber) { return false; }
		public virtual bool InCollapsedRegion(SourcePoint pos, bool checkStart, bool checkEnd) { return false; }

		public virtual int Count
		{
			get
			{
				IVsTextLines buffer = GetBuffer();
				if (buffer == null)
					return 0;
				int lineCount;
				// A failed HRESULT is thrown as an exception; zero is returned only when there is
				// no buffer.
				int result = buffer.GetLineCount(out lineCount);
				Marshal.ThrowExceptionForHR(result);
				return lineCount;
			}
		}

		/// <summary>
		/// Always false here; subclasses can override it.
		/// </summary>
		public virtual bool LineMapChanging { get { return false; } }
	}
}
