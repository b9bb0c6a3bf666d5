/*
 * Carries the selected lines to a selection-inversion handler as a result collection that the
 * handler may edit or replace. It also keeps a saved copy of the starting lines, which Revert
 * restores.
 */
using System;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions
{
	public class SelectionInversionEventArgs : EventArgs
	{
		private SelectionInversionResultCollection _Result;
		private string[] _OriginalLines;
		private string _Name;
		public SelectionInversionEventArgs(TextDocument textDoc)
		{
			if (textDoc == null)
				throw new ArgumentNullException("textDoc");

			int absoluteStart, absoluteEnd, line, end;
			textDoc.GetSelectionBounds(out absoluteStart, out absoluteEnd, out line, out end);

			// Leave out the last line when the selection ends at its first column.
			if (line != absoluteStart)
				if (end == 1)
					line--;

			_Result = new SelectionInversionResultCollection();

			for (int i = absoluteStart; i <= line; i++)
				_Result.Add(new SelectionInversionResult(textDoc.GetLine(i).Trim()));

			_OriginalLines = new string[_Result.Count];
			for (int i = 0; i < _Result.Count; i++)
				_OriginalLines[i] = _Result[i].Line;
		}
		public SelectionInversionEventArgs(string[] lines)
		{
			_Result = new SelectionInversionResultCollection();

			for (int i = 0; i < lines.Length; i++)
				_Result.Add(new SelectionInversionResult(lines[i]));

			// These lines are kept untrimmed, and cloning keeps later changes to the caller's
			// array out of OriginalLines.
			_OriginalLines = (string[])lines.Clone();
		}
		/// <summary>
		/// Clears whatever collection Result currently holds, including one assigned through the
		/// setter, and refills it with new entries built from OriginalLines.
		/// </summary>
		public void Revert()
		{
			_Result.Clear();

			for (int i = 0; i < _OriginalLines.Length; i++)
				_Result.Add(new SelectionInversionResult(_OriginalLines[i]));
		}
		public SelectionInversionResultCollection Result
		{
			get { return _Result; }
			set { _Result = value; }
		}
		public string[] OriginalLines
		{
			get { return _OriginalLines; }
		}
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
	}
}
