using System.Drawing;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// What every paint pass of a text view knows: the view and its document, the lines it shows,
	/// and where the caret and the selection anchor were when the pass began (SetValues takes them
	/// from the view once, so handlers of one pass all see the same state).
	/// </summary>
	public class BaseEditorPaintEventArgs : EditorEventArgs
	{
		int _TopLine;
		int _BottomLine;
		int _LineHeight;
		int _SpaceWidth;
		int _CaretLine;
		int _CaretOffset;
		int _CaretViewColumn;
		bool _SelectionExists;
		int _SelectionAnchorLine;
		int _SelectionAnchorOffset;
		int _SelectionAnchorViewColumn;
		int _SelectionStartLine;
		int _SelectionStartViewColumn;
		int _SelectionEndLine;
		int _SelectionEndViewColumn;
		bool _TextViewIsActive;

		internal BaseEditorPaintEventArgs()
			: base()
		{
		}
		internal BaseEditorPaintEventArgs(TextView textView)
			: base(textView)
		{
		}

		protected internal override void ClearValues()
		{
			base.ClearValues();
			_TopLine = 0;
			_BottomLine = 0;
			_LineHeight = 0;
			_SpaceWidth = 0;
			_CaretLine = 0;
			_CaretOffset = 0;
			_CaretViewColumn = 0;
			_SelectionExists = false;
			_SelectionAnchorLine = 0;
			_SelectionAnchorOffset = 0;
			_SelectionAnchorViewColumn = 0;
			_SelectionStartLine = 0;
			_SelectionStartViewColumn = 0;
			_SelectionEndLine = 0;
			_SelectionEndViewColumn = 0;
			_TextViewIsActive = false;
		}

		protected internal override void SetValues(TextView textView)
		{
			base.SetValues(textView);
			if (textView == null)
				return;
			_TopLine = textView.TopLine;
			_BottomLine = textView.BottomLine;
			_LineHeight = textView.LineHeight;
			_SpaceWidth = textView.SpaceWidth;
			_CaretLine = textView.Caret.Line;
			_CaretOffset = textView.Caret.Offset;
			_CaretViewColumn = textView.Caret.ViewColumn;
			TextViewSelection selection = textView.Selection;
			_SelectionExists = selection != null && selection.Exists;
			if (_SelectionExists)
			{
				_SelectionAnchorLine = selection.AnchorLine;
				_SelectionAnchorOffset = selection.AnchorOffset;
				_SelectionAnchorViewColumn = selection.AnchorViewColumn;
				_SelectionStartLine = selection.StartLine;
				_SelectionStartViewColumn = selection.StartViewColumn;
				_SelectionEndLine = selection.EndLine;
				_SelectionEndViewColumn = selection.EndViewColumn;
			}
			_TextViewIsActive = textView.IsActive;
		}

		/// <summary>
		/// The client point of the given line and column of the view.
		/// </summary>
		public Point GetPoint(int line, int column)
		{
			if (TextView == null)
				return Point.Empty;
			return TextView.GetPoint(line, column);
		}
		public Point GetPoint(SourcePoint point)
		{
			return GetPoint(point.Line, point.Offset);
		}

		/// <summary>
		/// The client point of the given line and column; false when the position is hidden.
		/// </summary>
		public bool GetPoint(int line, int column, out Point point)
		{
			if (TextView == null)
			{
				point = Point.Empty;
				return false;
			}
			return TextView.GetPoint(line, column, out point);
		}

		/// <summary>
		/// Whether the line is on screen: between the top and bottom lines and not folded into a
		/// collapsed region.
		/// </summary>
		public bool LineIsVisible(int line)
		{
			if (TextView == null || line < _TopLine || line > _BottomLine)
				return false;
			return !TextView.Lines.InCollapsedRegion(line);
		}

		/// <summary>
		/// Whether the line and view column lie in the selection: at or after its start and before
		/// its end.
		/// </summary>
		public bool InSelection(int line, int viewColumn)
		{
			if (!_SelectionExists)
				return false;
			bool afterStart = line > _SelectionStartLine || (line == _SelectionStartLine && viewColumn >= _SelectionStartViewColumn);
			bool beforeEnd = line < _SelectionEndLine || (line == _SelectionEndLine && viewColumn < _SelectionEndViewColumn);
			return afterStart && beforeEnd;
		}

		/// <summary>
		/// Whether any line of the element is on screen.
		/// </summary>
		public bool ElementIsVisible(LanguageElement element)
		{
			if (element == null)
				return false;
			SourceRange range = element.Range;
			int first = System.Math.Max(range.Start.Line, _TopLine);
			int last = System.Math.Min(range.End.Line, _BottomLine);
			for (int line = first; line <= last; line++)
				if (LineIsVisible(line))
					return true;
			return false;
		}

		public TextDocument TextDocument
		{
			get { return TextView == null ? null : TextView.TextDocument; }
		}
		public LanguageElement FileNode
		{
			get { return TextView == null ? null : TextView.FileNode; }
		}
		public int TopLine
		{
			get { return _TopLine; }
		}
		public int BottomLine
		{
			get { return _BottomLine; }
		}
		public int LineHeight
		{
			get { return _LineHeight; }
		}
		public int SpaceWidth
		{
			get { return _SpaceWidth; }
		}
		public int CaretLine
		{
			get { return _CaretLine; }
		}
		public int CaretOffset
		{
			get { return _CaretOffset; }
		}
		public int CaretViewColumn
		{
			get { return _CaretViewColumn; }
		}
		public bool SelectionExists
		{
			get { return _SelectionExists; }
		}
		public int SelectionAnchorLine
		{
			get { return _SelectionAnchorLine; }
		}
		public int SelectionAnchorOffset
		{
			get { return _SelectionAnchorOffset; }
		}
		public int SelectionAnchorViewColumn
		{
			get { return _SelectionAnchorViewColumn; }
		}
		public int SelectionStartLine
		{
			get { return _SelectionStartLine; }
		}
		public int SelectionStartViewColumn
		{
			get { return _SelectionStartViewColumn; }
		}
		public int SelectionEndLine
		{
			get { return _SelectionEndLine; }
		}
		public int SelectionEndViewColumn
		{
			get { return _SelectionEndViewColumn; }
		}
		public bool TextViewIsActive
		{
			get { return _TextViewIsActive; }
		}
	}
}
