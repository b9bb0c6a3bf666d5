using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
	/// <summary>
	/// The hint an issue's adornment in the view shows while the mouse is over the issue: the
	/// document issue hint (caption with the issue's kind and message over its code) at the mouse.
	/// (The view adornment shows it and listens to it.)
	/// </summary>
	public class ViewIssueHint : DocumentIssueHint
	{
		public ViewIssueHint(TextView view, BaseCodeIssue issue)
			: base(Point.Empty, issue)
		{
		}

		/// <summary>
		/// Shows the hint, fading in when asked; LocationChanged tells the adornment it moved.
		/// </summary>
		public void ShowHint(TextView view, bool fadeIn)
		{
			FadeIn = fadeIn;
			ShowHint(view);
		}

		/// <summary>
		/// Open until it closes.
		/// </summary>
		public bool IsActive
		{
			get { return !IsDisposed && Visible; }
		}

		/// <summary>
		/// The hint service follows the cursor to close the hint, except while it is over the hint.
		/// </summary>
		public bool CursorTrackingEnabled
		{
			get { return !IsActive || !Bounds.Contains(Cursor.Position); }
		}

		// The suppressions hint belongs to the code fix hint (not built): this hint has none, and never raises these.
		public event EventHandler SuppressionHintShow;
		public event EventHandler SuppressionHintHide;
	}
}
