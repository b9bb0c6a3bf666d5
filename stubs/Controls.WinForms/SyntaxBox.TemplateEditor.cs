// Stand-in for the control suite's syntax editor (see SyntaxBox.cs): the members the template editor page (003's
// CR_Templates) calls: the caret's moves, the selection as start and length, the document's undo settings and the
// editor's view settings. The view settings the rich text box can't show are kept as set.
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Rallador.SourceCode;
using Forms = DevExpress.ZenmeRix.Controls.Rallador.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.Rallador.SourceCode {
	public partial class SyntaxDocument {
		public SyntaxDocument(IContainer container) : this() { }
		public bool Folding { get; set; }
		public int MaxUndoBufferSize { get; set; }
		public bool Modified { get; set; }
		public int UndoStep { get; set; }
		/// <summary>Inserts text at column x of line y, keeping it for undo.</summary>
		public TextPoint InsertText(string text, int x, int y) { return InsertText(text, x, y, true); }
	}
}

namespace DevExpress.ZenmeRix.Controls.Rallador.Windows.Forms.SyntaxBox {
	/// <summary>The pane of a split editor that has the focus.</summary>
	public enum ActiveView { TopLeft, TopRight, BottomLeft, BottomRight }
}

namespace DevExpress.ZenmeRix.Controls.Rallador.Windows.Forms {
	/// <summary>The border of the editor's panes.</summary>
	public enum BorderStyle { None, FixedSingle, Fixed3D }

	public partial class SyntaxBoxControl {
		public SyntaxBox.ActiveView ActiveView { get; set; }
		public object AutoListPosition { get; set; }
		public string AutoListSelectedText { get; set; }
		public bool AutoListVisible { get; set; }
		public Color BorderColor { get; set; }
		public bool BracketMatching { get; set; }
		public BorderStyle ChildBorderStyle {
			get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? Forms.BorderStyle.None : base.BorderStyle == System.Windows.Forms.BorderStyle.FixedSingle ? Forms.BorderStyle.FixedSingle : Forms.BorderStyle.Fixed3D; }
			set { base.BorderStyle = value == Forms.BorderStyle.None ? System.Windows.Forms.BorderStyle.None : value == Forms.BorderStyle.FixedSingle ? System.Windows.Forms.BorderStyle.FixedSingle : System.Windows.Forms.BorderStyle.Fixed3D; }
		}
		public bool CopyAsRTF { get; set; }
		public string FontName {
			get { return Font.FontFamily.Name; }
			set { Font = new Font(value, Font.Size); }
		}
		public int InfoTipCount { get; set; }
		public object InfoTipPosition { get; set; }
		public int InfoTipSelectedIndex { get; set; }
		public bool InfoTipVisible { get; set; }
		public bool LockCursorUpdate { get; set; }
		public bool ShowGutterMargin { get; set; }
		public bool ShowLineNumbers { get; set; }
		public bool SmoothScroll { get; set; }
		public int SplitviewH { get; set; }
		public int SplitviewV { get; set; }
		public Color TabGuideColor { get; set; }
		public int TabSize { get; set; }
		public Color WhitespaceColor { get; set; }
		/// <summary>The height of a line of text.</summary>
		public int RowHeight { get { return Font.Height; } }
		/// <summary>Drops the selection, leaving the caret where it ended.</summary>
		public void ClearSelection() { Select(SelectionStart + SelectionLength, 0); }
		/// <summary>Scrolls the line into view.</summary>
		public void ScrollIntoView(int line) {
			int saved = SelectionStart, length = SelectionLength;
			Select(IndexOf(new TextPoint(line, 0)), 0);
			ScrollToCaret();
			Select(saved, length);
		}
	}

	public partial class Caret {
		public void SetPos(TextPoint point) { Position = point; }
		/// <summary>One character left; with select the selection grows from its end.</summary>
		public void MoveLeft(bool select) { MoveTo(control.SelectionStart - 1, select); }
		public void MoveRight(bool select) { MoveTo(control.SelectionStart + control.SelectionLength + 1, select); }
		/// <summary>To the first character of the caret's line.</summary>
		public void MoveHome(bool select) { MoveTo(control.GetFirstCharIndexOfCurrentLine(), select); }
		void MoveTo(int index, bool select) {
			index = Math.Max(0, Math.Min(index, control.TextLength));
			if(!select) { control.Select(index, 0); return; }
			int anchor = control.SelectionStart;
			control.Select(Math.Min(anchor, index), Math.Abs(index - anchor));
		}
	}

	public partial class Selection {
		public int SelStart { get { return control.SelectionStart; } set { control.SelectionStart = value; } }
		public int SelLength { get { return control.SelectionLength; } set { control.SelectionLength = value; } }
		public string Text { get { return control.SelectedText; } }
		/// <summary>True when some text is selected.</summary>
		public bool IsValid { get { return control.SelectionLength > 0; } }
	}
}
