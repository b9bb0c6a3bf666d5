/*
 * Shows a borderless hint window, kept out of the taskbar and derived from SlideWindow, that
 * paints an optional tab-shaped title above a framed content area. The title font, pens and
 * brushes come from CodeRush.Hints.Settings. They are rebuilt whenever the hint appearance changes
 * while the window is shown. OnBeforeShow caches the content size from GetContentSize and the
 * measured title text size. GetSize, both drawing passes and the slide rectangle sequences all
 * read those cached values, so they depend on OnBeforeShow having run first. Subclasses override
 * GetContentSize to size the content and read ContentBounds to find where their content starts.
 */
using DevExpress.CodeRush.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace DevExpress.CodeRush.Core
{
	internal class FrmSlideHint : SlideWindow
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// When false the title adds nothing to the window size and is not drawn; a single outline
		/// line across the top takes its place.
		/// </summary>
		private bool _ShowTitle;
		private String _Title;
		private int _ContentWidth;
		private int _ContentHeight;
		/// <summary>
		/// Set only in OnBeforeShow; its top is one pixel below the title tab when the title is
		/// shown, otherwise zero.
		/// </summary>
		private Rectangle _ContentBounds;
		/// <summary>
		/// Cached by OnBeforeShow and read by every GetTitleSize call; already trimmed by the width
		/// and height subtract constants.
		/// </summary>
		private Size _TitleTextSize;
		/// <summary>
		/// These GDI objects are null when CodeRush.Hints was null at creation, and briefly between
		/// DisposeObjects and CreateObjects.
		/// </summary>
		private Font _TitleFont;
		private Brush _TitleBackgroundBrush;
		private Brush _TitleBrush;
		private Pen _TitleOutlinePen;
		private Pen _TitleHighlightPen;
		private Pen _TitleDiagonalHighlightPen;
		private Pen _FormOutlinePen;
		private Pen _FormInsideLowerRightShadowPen;
		private Pen _FormTopLinePen;
		private Brush _DataBackgroundBrush;
		private Pen _LegendHorizontalShadowPen;
		private Pen _LegendHorizontalHighlightPen;
		/// <summary>
		/// The top and bottom margins are added to the trimmed text height to get the tab height.
		/// </summary>
		private const int INT_TitleTopMargin = 5;
		private const int INT_TitleBottomMargin = 2;
		/// <summary>
		/// These are taken off the measured text size in GetTitleTextSize.
		/// </summary>
		private const int INT_TitleHeightSubtract = 3;
		private const int INT_TitleWidthSubtract = 2;
		public FrmSlideHint()
		{
			// Starts as an empty string rather than null, so Title is only null if a caller sets
			// it so.
			_Title = String.Empty;
			CreateObjects();
			InitializeComponent();
		}
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(184, 131);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SlideHint";
			this.ShowInTaskbar = false;
			this.Text = "SlideHint";
			this.ResumeLayout(false);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
				// Releases the font, pens and brushes built by CreateObjects; this is skipped on
				// the finalizer path, where disposing is false.
				DisposeObjects();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Rebuilds every drawing object from the current settings and repaints. It does not
		/// re-measure the title, so the cached title size stays as it was until the next
		/// OnBeforeShow.
		/// </summary>
		private void OnHintsAppearanceChanged(HintsAppearanceChangedEventArgs ea)
		{
			// Disposing first releases the old GDI handles instead of just overwriting the
			// references.
			DisposeObjects();
			CreateObjects();
			Invalidate();
		}
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The subscription lives only between OnShown and OnClosed; when CodeRush.Hints is
			// null, both steps are skipped.
			if (CodeRush.Hints != null)
				CodeRush.Hints.Appearance.SubscribeToChanges(this, new HintsAppearanceChangedEventHandler(OnHintsAppearanceChanged));
		}
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			if (CodeRush.Hints != null)
				CodeRush.Hints.Appearance.UnsubscribeFromChanges(new HintsAppearanceChangedEventHandler(OnHintsAppearanceChanged));
		}
		private void CreateObjects()
		{
			// Returning here leaves every drawing field null; DisposeObjects checks each one for
			// null, so it copes with this.
			if (CodeRush.Hints == null)
				return;
			_TitleFont = new Font(CodeRush.Hints.Settings.TitleFontName, (float)CodeRush.Hints.Settings.TitleFontSize, CodeRush.Hints.Settings.TitleFontStyle);
			_TitleBackgroundBrush = new SolidBrush(CodeRush.Hints.Settings.TitleBackgroundColor);
			_TitleBrush = new SolidBrush(CodeRush.Hints.Settings.TitleColor);
			_TitleOutlinePen = new Pen(CodeRush.Hints.Settings.TitleOutlineColor);
			_TitleHighlightPen = new Pen(CodeRush.Hints.Settings.TitleHighlightColor);
			_TitleDiagonalHighlightPen = new Pen(CodeRush.Hints.Settings.TitleDiagonalHighlightColor);
			_FormOutlinePen = new Pen(CodeRush.Hints.Settings.FormOutlineColor);
			_FormInsideLowerRightShadowPen = new Pen(CodeRush.Hints.Settings.FormInsideLowerRightShadowColor);
			_FormTopLinePen = new Pen(CodeRush.Hints.Settings.FormTopLineColor);
			_DataBackgroundBrush = new SolidBrush(CodeRush.Hints.Settings.DataBackgroundColor);
			_LegendHorizontalShadowPen = new Pen(CodeRush.Hints.Settings.LegendHorizontalShadowColor);
			_LegendHorizontalHighlightPen = new Pen(CodeRush.Hints.Settings.LegendHorizontalHighlightColor);
		}
		private void DisposeObjects()
		{
			// Each field is nulled after disposal, so an appearance change followed by Dispose
			// never disposes the same object twice.
			if (_TitleFont != null)
			{
				_TitleFont.Dispose();
				_TitleFont = null;
			}
			if (_TitleBackgroundBrush != null)
			{
				_TitleBackgroundBrush.Dispose();
				_TitleBackgroundBrush = null;
			}
			if (_TitleBrush != null)
			{
				_TitleBrush.Dispose();
				_TitleBrush = null;
			}
			if (_TitleOutlinePen != null)
			{
				_TitleOutlinePen.Dispose();
				_TitleOutlinePen = null;
			}
			if (_TitleHighlightPen != null)
			{
				_TitleHighlightPen.Dispose();
				_TitleHighlightPen = null;
			}
			if (_TitleDiagonalHighlightPen != null)
			{
				_TitleDiagonalHighlightPen.Dispose();
				_TitleDiagonalHighlightPen = null;
			}
			if (_FormOutlinePen != null)
			{
				_FormOutlinePen.Dispose();
				_FormOutlinePen = null;
			}
			if (_FormInsideLowerRightShadowPen != null)
			{
				_FormInsideLowerRightShadowPen.Dispose();
				_FormInsideLowerRightShadowPen = null;
			}
			if (_FormTopLinePen != null)
			{
				_FormTopLinePen.Dispose();
				_FormTopLinePen = null;
			}
			if (_DataBackgroundBrush != null)
			{
				_DataBackgroundBrush.Dispose();
				_DataBackgroundBrush = null;
			}
			if (_LegendHorizontalShadowPen != null)
			{
				_LegendHorizontalShadowPen.Dispose();
				_LegendHorizontalShadowPen = null;
			}
			if (_LegendHorizontalHighlightPen != null)
			{
				_LegendHorizontalHighlightPen.Dispose();
				_LegendHorizontalHighlightPen = null;
			}
		}
		/// <summary>
		/// Measures on a throwaway 10x10 bitmap's Graphics, so no window handle or paint event is
		/// needed. ToSize truncates. For example, 60.6x16.2 becomes 60x16, then 58x13 after the
		/// subtractions, and GetTitleSize turns that into a 72x20 tab.
		/// </summary>
		private Size GetTitleTextSize()
		{
			using (Image fakeImage = new Bitmap(10, 10))
			using (Graphics g = Graphics.FromImage(fakeImage))
			{
				Size size = CodeRush.Graphics.MeasureString(g, _Title, _TitleFont).ToSize();
				size.Width -= INT_TitleWidthSubtract;
				size.Height -= INT_TitleHeightSubtract;
				return size;
			}
		}
		/// <summary>
		/// This convenience overload discards the text dimensions.
		/// </summary>
		private void GetTitleSize(out int titleWidth, out int titleHeight)
		{
			int titleTextWidth;
			int titleTextHeight;
			GetTitleSize(out titleWidth, out titleHeight, out titleTextWidth, out titleTextHeight);
		}
		/// <summary>
		/// Reads the cached _TitleTextSize, so OnBeforeShow must run first. The height adds the 5
		/// top and 2 bottom margins (text height 13 gives 20). The width adds the 14 extra pixels
		/// of the drawn tab to the text width.
		/// </summary>
		private void GetTitleSize(out int titleWidth, out int titleHeight, out int titleTextWidth, out int titleTextHeight)
		{
			Size titleTextSize = _TitleTextSize;
			titleTextHeight = titleTextSize.Height;
			titleTextWidth = titleTextSize.Width;
			titleHeight = titleTextSize.Height + INT_TitleTopMargin + INT_TitleBottomMargin;
			titleWidth = titleTextSize.Width + 14;
		}
		/// <summary>
		/// Fills the tab, draws the text at (3,2) and outlines the left, top and right edges with
		/// three-pixel cut corners. It then adds a one-pixel highlight just inside the outline and
		/// moves yPos down by the tab height. With a text width of 58, the top edge runs from x 4
		/// to 65 and the right edge sits at x 69.
		/// </summary>
		private void DrawTitle(Graphics gr, ref int yPos)
		{
			int titleWidth;
			int titleHeight;
			int titleTextHeight;
			int titleTextWidth;
			GetTitleSize(out titleWidth, out titleHeight, out titleTextWidth, out titleTextHeight);
			gr.FillRectangle(_TitleBackgroundBrush, 0, 0, titleTextWidth + 14, titleHeight);
			gr.DrawString(_Title, _TitleFont, _TitleBrush, 3, 2);
			gr.DrawLine(_TitleOutlinePen, 0, 4, 0, titleHeight);
			gr.DrawLine(_TitleOutlinePen, 0, 3, 3, 0);
			gr.DrawLine(_TitleOutlinePen, 4, 0, titleTextWidth + 7, 0);
			gr.DrawLine(_TitleOutlinePen, titleTextWidth + 8, 0, titleTextWidth + 11, 3);
			gr.DrawLine(_TitleOutlinePen, titleTextWidth + 11, 4, titleTextWidth + 11, titleHeight);
			gr.DrawLine(_TitleHighlightPen, 1, 4, 1, titleHeight);
			gr.DrawLine(_TitleHighlightPen, 1, 4, 4, 1);
			gr.DrawLine(_TitleDiagonalHighlightPen, 1, 3, 3, 1);
			gr.DrawLine(_TitleHighlightPen, 4, 1, titleTextWidth + 7, 1);
			gr.DrawLine(_TitleHighlightPen, titleTextWidth + 7, 1, titleTextWidth + 10, 4);
			gr.DrawLine(_TitleDiagonalHighlightPen, titleTextWidth + 8, 1, titleTextWidth + 10, 3);
			gr.DrawLine(_TitleHighlightPen, titleTextWidth + 10, 4, titleTextWidth + 10, titleHeight);
			yPos = yPos + titleHeight;
		}
		/// <summary>
		/// Fills the content inset by one pixel, then draws the outline and an inner shadow line
		/// one pixel in, starting at yPos + 1. The right edge starts four pixels lower and is
		/// joined to the top by a short diagonal at the upper-right corner.
		/// </summary>
		private void DrawContent(Graphics gr, int yPos)
		{
			gr.FillRectangle(_DataBackgroundBrush, 1, yPos + 1, _ContentWidth - 3, _ContentHeight - 2);
			gr.DrawLine(_FormOutlinePen, Width - 1, yPos + 5, Width - 1, Height);
			gr.DrawLine(_FormOutlinePen, 1, yPos + 1, Width - 5, yPos + 1);
			gr.DrawLine(_FormOutlinePen, 0, yPos + 1, 0, Height);
			gr.DrawLine(_FormOutlinePen, 0, Height - 1, Width, Height - 1);
			gr.DrawLine(_FormInsideLowerRightShadowPen, Width - 2, yPos + 3, Width - 2, Height - 2);
			gr.DrawLine(_FormInsideLowerRightShadowPen, 1, yPos + 2, Width - 3, yPos + 2);
			gr.DrawLine(_FormInsideLowerRightShadowPen, 1, Height - 2, Width - 2, Height - 2);
			gr.DrawLine(_FormOutlinePen, Width - 3, yPos + 2, Width - 2, yPos + 3);
		}
		/// <summary>
		/// OnBeforeShow caches the result; subclasses override this to report the size their
		/// content needs.
		/// </summary>
		protected virtual Size GetContentSize()
		{
			return new Size(Width, Height);
		}
		/// <summary>
		/// Example: content 184x131 with a 72x20 title gives 184x151. The title only widens the
		/// window when its tab is wider than the content.
		/// </summary>
		protected override Size GetSize()
		{
			int titleWidth, titleHeight;
			int width = _ContentWidth;
			int height = _ContentHeight;
			if (_ShowTitle)
			{
				GetTitleSize(out titleWidth, out titleHeight);
				width = Math.Max(_ContentWidth, titleWidth);
				height = _ContentHeight + titleHeight;
			}
			return new Size(width, height);
		}
		protected override void OnBeforeShow()
		{
			// Caching happens after the base call. GetTitleTextSize must run before GetTitleSize,
			// because GetTitleSize reads the cached text size.
			base.OnBeforeShow();
			Size size = GetContentSize();
			_ContentWidth = size.Width;
			_ContentHeight = size.Height;
			_TitleTextSize = GetTitleTextSize();
			if (!_ShowTitle)
			{
				_ContentBounds = new Rectangle(0, 0, _ContentWidth, _ContentHeight);
				return;
			}
			int titleWidth;
			int titleHeight;
			GetTitleSize(out titleWidth, out titleHeight);
			// With a 20-pixel tab the content starts at y 21.
			_ContentBounds = new Rectangle(0, titleHeight + 1, _ContentWidth, _ContentHeight);
		}
		protected override void DrawContent(Graphics gr)
		{
			// y stays 0 without a title; the content outline then starts at y 1, under the line
			// drawn here at y 0.
			int y = 0;
			if (_ShowTitle)
				DrawTitle(gr, ref y);
			else
				gr.DrawLine(_FormOutlinePen, 0, 0, Width - 1, 0);
			DrawContent(gr, y);
		}
		/// <summary>
		/// With a title this yields eight rectangles anchored at the top edge and then the whole
		/// window; without one, only the whole window. The last four title rectangles follow the
		/// tab's cut corners, narrowing from its full width to a one-pixel strip.
		/// </summary>
		protected override IEnumerable<Rectangle> GetSlideDownRectangles()
		{
			if (_ShowTitle)
			{
				int titleWidth;
				int titleTextWidth;
				int titleTextHeight;
				int titleHeight;
				GetTitleSize(out titleWidth, out titleHeight, out titleTextWidth, out titleTextHeight);
				yield return new Rectangle(0, 0, Width, Height - titleHeight - 4);
				yield return new Rectangle(0, 0, Width - 1, 2);
				yield return new Rectangle(0, 0, Width - 2, 1);
				yield return new Rectangle(0, 0, Width - 4, 1);
				yield return new Rectangle(0, 0, titleTextWidth + 12, titleHeight - 4);
				yield return new Rectangle(1, 0, titleTextWidth + 10, 2);
				yield return new Rectangle(2, 0, titleTextWidth + 8, 1);
				yield return new Rectangle(4, 0, titleTextWidth + 4, 1);
			}
			// complete
			yield return new Rectangle(0, 0, Width, Height);
		}
		/// <summary>
		/// Yields the same rectangles as GetSlideDownRectangles, with the eight title rectangles in
		/// reverse order, still ending with the whole window.
		/// </summary>
		protected override IEnumerable<Rectangle> GetSlideUpRectangles()
		{
			if (_ShowTitle)
			{
				int titleWidth;
				int titleTextWidth;
				int titleTextHeight;
				int titleHeight;
				GetTitleSize(out titleWidth, out titleHeight, out titleTextWidth, out titleTextHeight);
				yield return new Rectangle(4, 0, titleTextWidth + 4, 1);
				yield return new Rectangle(2, 0, titleTextWidth + 8, 1);
				yield return new Rectangle(1, 0, titleTextWidth + 10, 2);
				yield return new Rectangle(0, 0, titleTextWidth + 12, titleHeight - 4);
				yield return new Rectangle(0, 0, Width - 4, 1);
				yield return new Rectangle(0, 0, Width - 2, 1);
				yield return new Rectangle(0, 0, Width - 1, 2);
				yield return new Rectangle(0, 0, Width, Height - titleHeight - 4);
			}
			// complete
			yield return new Rectangle(0, 0, Width, Height);
		}
		/// <summary>
		/// Only meaningful after OnBeforeShow has run.
		/// </summary>
		protected Rectangle ContentBounds { get { return _ContentBounds; } }
		/// <summary>
		/// The setter neither re-measures nor repaints; a new title takes effect at the next
		/// OnBeforeShow.
		/// </summary>
		public String Title
		{
			get { return _Title; }
			set { _Title = value; }
		}
		/// <summary>
		/// This is read by OnBeforeShow, GetSize, painting and the slide sequences, so it should be
		/// set before the window is shown.
		/// </summary>
		public bool ShowTitle
		{
			get { return _ShowTitle; }
			set { _ShowTitle = value; }
		}
	}
}
