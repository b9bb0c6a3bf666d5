using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
	/// <summary>
	/// What a document bar needs to show its zoom window a moment later: the view, the bar's
	/// rectangle, the scroll bar's width, the point to show at, the issues under the mouse and
	/// whether to fade in. (The bars queue a show with it.)
	/// </summary>
	public class DocumentBarZoomWindowSettings
	{
		public DocumentBarZoomWindowSettings(TextView view, Rectangle documentBarRect, int scrollBarWidth, Point location, CodeIssue[] issues, bool doFadeIn)
		{
			View = view;
			DocumentBarRect = documentBarRect;
			ScrollBarWidth = scrollBarWidth;
			Location = location;
			Issues = issues;
			DoFadeIn = doFadeIn;
		}
		public TextView View { get; private set; }
		public Rectangle DocumentBarRect { get; private set; }
		public int ScrollBarWidth { get; private set; }
		public Point Location { get; private set; }
		public CodeIssue[] Issues { get; private set; }
		public bool DoFadeIn { get; private set; }
	}

	/// <summary>
	/// The zoom window beside the document bar: one row per issue under the mouse (its image and
	/// message). Hovering a row brings the issue's range into view (the view goes back where it
	/// was when the window closes, unless a click moved the caret), a click jumps to the issue.
	/// One window at a time. (The bars, the fix links and the engine
	/// show, hide and ask it.)
	/// </summary>
	public partial class DocumentBarZoomWindow : MessageHintBase
	{
		const int RowHeight = 20;
		const int BorderWidth = 4;
		const int MaxWindowWidth = 500;
		const int ImageSize = 16;
		static DocumentBarZoomWindow _Instance;
		static Timer _ClosingTimer;
		TextView _View;
		Rectangle _DocumentBarRect;
		int _ScrollBarWidth;
		CodeIssue[] _Issues;
		CodeIssue _ActiveIssue;
		int _SavedTopLine;

		DocumentBarZoomWindow()
		{
			BackColor = Color.White;
			BorderColor = Color.FromArgb(123, 140, 186);
			DoubleBuffered = true;
			IsDragableByMouse = false;
			ShadowSize = 2;
			Name = "DocumentBarZoomWindow";
			Paint += new PaintEventHandler(DocumentBarZoomWindow_Paint);
			MouseMove += new MouseEventHandler(DocumentBarZoomWindow_MouseMove);
			MouseLeave += new EventHandler(DocumentBarZoomWindow_MouseLeave);
			Click += new EventHandler(DocumentBarZoomWindow_Click);
		}

		static Timer ClosingTimer
		{
			get
			{
				if (_ClosingTimer == null)
				{
					_ClosingTimer = new Timer();
					_ClosingTimer.Interval = 800;
					_ClosingTimer.Tick += new EventHandler(ClosingTimer_Tick);
				}
				return _ClosingTimer;
			}
		}

		Size CalculateSize()
		{
			int width = 120;
			using (Graphics g = CreateGraphics())
				foreach (CodeIssue issue in _Issues)
					width = Math.Max(width, (int)g.MeasureString(issue.Message ?? string.Empty, Font).Width + ImageSize + BorderWidth * 3);
			width = Math.Min(width, MaxWindowWidth);
			return new Size(width, Math.Max(1, _Issues.Length) * RowHeight + BorderWidth * 2);
		}

		internal CodeIssue GetIssueAt(Point clientPoint)
		{
			if (_Issues == null)
				return null;
			int row = (clientPoint.Y - BorderWidth) / RowHeight;
			if (clientPoint.Y < BorderWidth || row >= _Issues.Length)
				return null;
			return _Issues[row];
		}

		void SetActiveIssue(CodeIssue issue)
		{
			if (issue == _ActiveIssue)
				return;
			_ActiveIssue = issue;
			if (issue != null && _View != null && !(_View.LineOffsetIsVisible(issue.Range.Start) && _View.LineOffsetIsVisible(issue.Range.End)))
			{
				ShouldRestoreViewPosition = true;
				_View.MakeVisible(issue.Range);
				_View.CenterLine(issue.Range.Start.Line);
			}
			Invalidate();
		}

		void RestoreViewPosition()
		{
			if (ShouldRestoreViewPosition && _View != null)
				_View.SetTopLine(_SavedTopLine);
			ShouldRestoreViewPosition = false;
		}

		bool ContainsCursor()
		{
			return Visible && Bounds.Contains(Cursor.Position);
		}

		static void CloseWindow()
		{
			if (_ClosingTimer != null)
				_ClosingTimer.Enabled = false;
			if (_Instance == null)
				return;
			DocumentBarZoomWindow window = _Instance;
			_Instance = null;
			window.RestoreViewPosition();
			window.Close();
		}

		public static void ShowWindow(TextView view, Rectangle documentBarRect, int scrollBarWidth, Point location, CodeIssue[] issues, bool doFadeIn)
		{
			if (issues == null || issues.Length == 0)
			{
				HideWindow(CloseHintMode.ForceClosing);
				return;
			}
			if (_ClosingTimer != null)
				_ClosingTimer.Enabled = false;
			if (_Instance == null)
			{
				_Instance = new DocumentBarZoomWindow();
				ShouldRestoreViewPosition = false;
				if (view != null)
					_Instance._SavedTopLine = view.TopLine;
			}
			_Instance._View = view;
			_Instance._DocumentBarRect = documentBarRect;
			_Instance._ScrollBarWidth = scrollBarWidth;
			_Instance._Issues = issues;
			_Instance._ActiveIssue = null;
			_Instance.FadeIn = doFadeIn;
			_Instance.Size = _Instance.CalculateSize();
			// Left of the point (the bar), centred on it vertically.
			_Instance.Location = new Point(location.X - _Instance.Width - scrollBarWidth, location.Y - _Instance.Height / 2);
			_Instance.Show();
			_Instance.Invalidate();
		}

		public static void HideWindow(CloseHintMode closeMode)
		{
			if (_Instance == null)
				return;
			if (closeMode == CloseHintMode.CloseIfNotActive && _Instance.ContainsCursor())
				return;
			if (closeMode == CloseHintMode.UseTimer)
			{
				ClosingTimer.Enabled = true;
				return;
			}
			CloseWindow();
		}

		/// <summary>
		/// Hides the window without closing it (a fix is about to change the text under it).
		/// </summary>
		public static void MakeInvisible()
		{
			if (_Instance != null)
				_Instance.Opacity = 0;
		}

		static void ClosingTimer_Tick(object sender, EventArgs e)
		{
			_ClosingTimer.Enabled = false;
			if (_Instance != null && !_Instance.ContainsCursor())
				CloseWindow();
		}

		void DocumentBarZoomWindow_Paint(object sender, PaintEventArgs e)
		{
			if (_Issues == null)
				return;
			Graphics g = e.Graphics;
			using (StringFormat format = new StringFormat())
			{
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.FormatFlags = StringFormatFlags.NoWrap;
				for (int i = 0; i < _Issues.Length; i++)
				{
					CodeIssue issue = _Issues[i];
					Rectangle row = new Rectangle(BorderWidth, BorderWidth + i * RowHeight, ClientSize.Width - BorderWidth * 2, RowHeight);
					if (issue == _ActiveIssue)
						using (Brush back = new SolidBrush(CodeRush.Color.Blend(IssueColors.GetCodeIssueColor(issue), BackColor)))
							g.FillRectangle(back, row);
					Image image = IssueImages.GetIssueImage(issue.Type);
					if (image != null)
						g.DrawImage(image, row.X, row.Y + (RowHeight - ImageSize) / 2, ImageSize, ImageSize);
					Rectangle text = new Rectangle(row.X + ImageSize + BorderWidth, row.Y, row.Width - ImageSize - BorderWidth, row.Height);
					using (Brush brush = new SolidBrush(ForeColor))
						g.DrawString(issue.Message ?? string.Empty, Font, brush, text, format);
				}
			}
		}

		void DocumentBarZoomWindow_MouseMove(object sender, MouseEventArgs e)
		{
			SetActiveIssue(GetIssueAt(e.Location));
		}

		void DocumentBarZoomWindow_MouseLeave(object sender, EventArgs e)
		{
			HideWindow(CloseHintMode.UseTimer);
		}

		void DocumentBarZoomWindow_Click(object sender, EventArgs e)
		{
			CodeIssue issue = GetIssueAt(PointToClient(Cursor.Position));
			if (issue == null || _View == null)
				return;
			ShouldRestoreViewPosition = false;
			_View.Caret.MoveTo(issue.Range.Start.Line, issue.Range.Start.Offset);
			HideWindow(CloseHintMode.ForceClosing);
		}

		public static bool ShouldRestoreViewPosition { get; set; }

		public static bool IsActive
		{
			get { return _Instance != null && _Instance.Visible; }
		}

		public static CodeIssue[] Issues
		{
			get { return _Instance == null ? null : _Instance._Issues; }
		}
	}
}
