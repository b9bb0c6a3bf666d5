using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace CR_XmlDocCommentPainter
{
	/// <summary>
	/// What the rows paint with: the graphics, the background behind them (the editor's, or the option
	/// page preview's) and the width the table may take. The background brush is made on first use and
	/// released by Dispose.
	/// </summary>
	public class XmlDocPaintArgs : IDisposable
	{
		readonly Graphics _Graphics;
		readonly Color _BackgroundColor;
		readonly Color _SelectionBackgroundColor;
		readonly int _VisibleWidth;
		Brush _BackgroundBrush;
		bool _InSelection;

		/// <summary>For a preview drawn on a control.</summary>
		public XmlDocPaintArgs(Graphics graphics, Control control)
		{
			_Graphics = graphics;
			_BackgroundColor = control.BackColor;
			_SelectionBackgroundColor = SystemColors.Highlight;
			_VisibleWidth = control.ClientSize.Width;
		}

		/// <summary>For a comment painted in the editor.</summary>
		public XmlDocPaintArgs(EditorPaintEventArgs ea)
		{
			_Graphics = ea.Graphics;
			_BackgroundColor = ea.BackgroundColor;
			_SelectionBackgroundColor = ea.SelectedTextBackgroundColor;
			_VisibleWidth = ea.TextView == null ? 0 : (int)ea.TextView.Width;
		}

		public Graphics Graphics { get { return _Graphics; } }
		/// <summary>The width of the view or control the rows are drawn in.</summary>
		public int VisibleWidth { get { return _VisibleWidth; } }
		/// <summary>Whether the comment painted is selected: its background is then the selection's.</summary>
		public bool InSelection
		{
			get { return _InSelection; }
			set
			{
				if (_InSelection == value)
					return;
				_InSelection = value;
				DisposeBrush();
			}
		}
		public Color BackgroundColor { get { return _InSelection ? _SelectionBackgroundColor : _BackgroundColor; } }
		public Brush BackgroundBrush
		{
			get
			{
				if (_BackgroundBrush == null)
					_BackgroundBrush = new SolidBrush(BackgroundColor);
				return _BackgroundBrush;
			}
		}

		void DisposeBrush()
		{
			if (_BackgroundBrush != null)
				_BackgroundBrush.Dispose();
			_BackgroundBrush = null;
		}

		public void Dispose()
		{
			DisposeBrush();
		}
	}
}
