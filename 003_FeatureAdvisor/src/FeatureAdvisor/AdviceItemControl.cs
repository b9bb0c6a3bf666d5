/*
 * Renders one advice entry: a header row with a lamp icon and an HTML note, plus code previews
 * built one per advice below it. Clicking the header toggles between a collapsed one-line summary
 * and an expanded view. The expanded view shows either one preview (compact) or every preview
 * (full view); the two expand buttons switch between these. The flags _Collapsed and _FullView
 * drive UpdateNote, UpdateInfo and UpdateCodeViews. UpdateSize then recomputes Height from the
 * header and the previews. Preview controls also subscribe to CodeRush hint appearance changes, so
 * every removal path unsubscribes them.
 */
using System;
using DevExpress.CodeRush.Core;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FeatureAdvisor {
	public partial class AdviceItemControl : UserControl {
		/// <summary>
		/// Icon size captured right after InitializeComponent, so View can restore it after
		/// shrinking the icon.
		/// </summary>
		Size _SavedIconSize;
		/// <summary>
		/// Set while the mouse is over the header; lb_Note_Paint reads it to draw a hover
		/// underline.
		/// </summary>
		bool _NoteHighlighted;
		bool _Collapsed;
		bool _FullView;
		bool _Viewed;
		IList<FeatureAdvice> _Advice;
		IList<AdviceCodeViewControl> _CodeViews;
		IList<AdviceCodeViewControl> CodeViews {
			get {
				if(_CodeViews == null)
					_CodeViews = new List<AdviceCodeViewControl>();
				return _CodeViews;
			}
		}
		/// <summary>
		/// In compact view only the first kept preview counts; in full view all are summed. With
		/// previews 40 and 60 high this gives 40 compact and 100 full; collapsed gives 0.
		/// </summary>
		int GetCodePreviewHeight() {
			if(_Collapsed)
				return 0;
			if(!_FullView && CodeViews.Count > 0)
				return CodeViews[0].Height;
			int result = 0;
			foreach(AdviceCodeViewControl codeView in CodeViews)
				result += codeView.Height;
			return result;
		}
		int GetHeight() {
			if(AutoSize) return 0;
			// With header 35, preview 40, Padding 3 on each side and the default 3-pixel margin,
			// this gives 35 + 40 + 6 + 6 = 87.
			return headerLayout.Height + GetCodePreviewHeight() + this.Margin.Vertical + this.Padding.Vertical;
		}
		void UpdateSize(bool collapsed) {
			UpdateCodeViews();
			this.Height = GetHeight();
		}
		void UpdateNote() {
			if(_Collapsed && FirstAdvice != null)
				lb_Note.Text = string.Format("<b>{0}</b> {1}", FirstAdvice.Name , 
					FirstAdvice.Type == FeatureAdviceType.Refactoring ? "refactoring" : "template");
			else
				lb_Note.Text = FirstAdvice != null ? FirstAdvice.AdviceText : "<null>";
		}
		void Collapse(bool collapse) {
			// Collapsing clears FullView; expanding keeps the previous FullView value.
			if(_Collapsed != collapse)
				FullView = !collapse && FullView;
			_Collapsed = collapse;
			UpdateNote();
			btnExpand1.Visible = !collapse;
			btnExpand2.Visible = !collapse;
			UpdateSize(collapse);
			BorderStyle = collapse ? BorderStyle.None : BorderStyle.FixedSingle;
		}
		void View(bool viewed) {
			_Viewed = viewed;
			Icon.Visible = !viewed;
			// Shrinking the icon to one pixel wide lets the auto-sized first header column give
			// its width back to the note.
			Icon.Size = !viewed ? _SavedIconSize : new Size(1, Icon.Height);
		}
		void DeleteCodeViews(bool skipFirst) {
			// Walks backwards so removals do not shift entries still to be visited; with skipFirst
			// the entry at index 0 survives.
			for(int i = CodeViews.Count - 1; i >= (skipFirst ? 1 : 0); i--) {
				AdviceCodeViewControl view = CodeViews[i];
				this.Controls.Remove(view);
				CodeViews.Remove(view);
				// Views subscribed in UpdateCodeViews are unsubscribed here so the hint service
				// stops calling removed views.
				if (CodeRush.Hints != null)
					CodeRush.Hints.Appearance.UnsubscribeFromChanges(view.ehHintsAppearanceChanged);
			}
		}
		public bool FullView {
			get { return _FullView; }
			set {
				_FullView = value;
				UpdateInfo();
				UpdateSize(_Collapsed);
			}
		}
		public IList<FeatureAdvice> Advice {
			get {
				if(_Advice == null)
					_Advice = new List<FeatureAdvice>();
				return _Advice;
			}
		}
		public bool Collapsed {
			get { return _Collapsed; }
			set { Collapse(value); }
		}
		public bool Viewed {
			get { return _Viewed; }
			set { View(value); }
		}
		public delegate void SelectedEventHandler(object sender);
		public event SelectedEventHandler Selected;
		public void Unselect() {
			Collapsed = true;
		}
		public void Select() {
			// Raised before expanding, so a handler can collapse other items first.
			Selected(this);
			Collapsed = false;
			UpdateInfo();
			// Marks each unseen advice as viewed in the shared history.
			foreach(FeatureAdvice advice in Advice)
				if(!advice.IsViewed)
					FeatureAdvisorHistory.Instance.ViewAdvice(advice);
		}
		public bool HasNotViewedAdvice {
			get {
				foreach(FeatureAdvice advice in Advice)
					if(!advice.IsViewed)
						return true;
				return false;
			}
		}
		public FeatureAdvice FirstAdvice {
			get { return Advice.Count > 0 ? Advice[0] : null; }
		}
		AdviceCodeViewControl GetCodeView(FeatureAdvice advice) {
			foreach(AdviceCodeViewControl view in CodeViews)
				if(view.Advice == advice)
					return view;
			return null;
		}
		public void FilterDead() {
			// Dead entries are gathered first because Advice cannot be modified while it is being
			// enumerated.
			List<FeatureAdvice> deads = new List<FeatureAdvice>();
			foreach(FeatureAdvice advice in Advice)
				if(!FeatureAdvisorHistory.Instance.ContainsAdvice(advice))
					deads.Add(advice);
			foreach(FeatureAdvice advice in deads) {
				Advice.Remove(advice);
				AdviceCodeViewControl view = GetCodeView(advice);
				if(view != null) {
					CodeViews.Remove(view); 
					this.Controls.Remove(view);
					if (CodeRush.Hints != null)
						CodeRush.Hints.Appearance.UnsubscribeFromChanges(view.ehHintsAppearanceChanged);
				}
			}
		}
		void UpdateCodeViews() {
			// A collapsed item keeps no previews at all.
			if(_Collapsed) {
				DeleteCodeViews(false);
				return;
			}
			// Compact view keeps only CodeViews[0] and drops the rest.
			if(!_FullView)
				DeleteCodeViews(true);
			// Runs from the last advice down. From an empty list, compact view therefore builds a
			// preview only for the most recently added advice, then stops.
			for(int i = Advice.Count - 1; i >= 0; i--) {
				if(!_FullView && CodeViews.Count > 0)
					break;
				FeatureAdvice advice = Advice[i];
				AdviceCodeViewControl codeView = GetCodeView(advice);
				if(codeView != null)
					codeView.UpdateInfo();
				else {
					codeView = new AdviceCodeViewControl(advice);
					if (CodeRush.Hints != null)
						CodeRush.Hints.Appearance.SubscribeToChanges(codeView, codeView.ehHintsAppearanceChanged);
					codeView.UpdateInfo();
					this.Controls.Add(codeView);
					codeView.Dock = DockStyle.Top;
					// Preview size changes feed back into this control's Height through
					// codeView_SizeChanged.
					codeView.SizeChanged += codeView_SizeChanged;
					codeView.BringToFront();
					CodeViews.Add(codeView);
				}
			}
			// Keeps the bottom expand button above previews added after it.
			btnExpand2.BringToFront();
		}
		public AdviceItemControl(FeatureAdvice advice)
			: this() {
			AddAdvice(advice);
		}
		/// <summary>
		/// Mouse handlers go on the control and on every header child, so a click anywhere on the
		/// header toggles the item.
		/// </summary>
		public AdviceItemControl() {
			InitializeComponent();
			_SavedIconSize = Icon.Size;
			this.MouseDown += ehMouseDown;
			this.MouseMove += ehMouseMove;
			this.MouseLeave += ehMouseLeave;
			lb_Note.MouseDown += ehMouseDown;
			lb_Note.MouseMove += ehMouseMove;
			lb_Note.MouseLeave += ehMouseLeave;
			Icon.MouseDown += ehMouseDown;
			Icon.MouseMove += ehMouseMove;
			Icon.MouseLeave += ehMouseLeave;
			headerLayout.MouseDown += ehMouseDown;
			headerLayout.MouseMove += ehMouseMove;
			headerLayout.MouseLeave += ehMouseLeave;
		}
		void ehMouseDown(object sender, MouseEventArgs ea) {
			try {
				// Left click toggles expand and collapse; right click opens the history window's
				// context menu for the first advice at the screen point. Any exception is ignored.
				if(ea.Button == MouseButtons.Left)
					if(Collapsed)
						Select();
					else
						Unselect();
				else if(ea.Button == MouseButtons.Right) {
					Point menuLocation = this.PointToScreen(ea.Location);
					FeatureAdvisorHistoryWindow.Instance.ShowContextMenu(menuLocation, FirstAdvice,
						ContextMenuItems.ExceptAdvice ,ContextMenuItems.ExceptAdvice, null);
				}
			}
			catch { }
		}
		void ehMouseMove(object sender, MouseEventArgs ea) {
			try {
				_NoteHighlighted = true;
				// Only a collapsed note draws the underline, so a repaint is needed only then.
				if(_Collapsed)
					lb_Note.Invalidate();
			}
			catch { }
		}
		void ehMouseLeave(object sender, EventArgs ea) {
			try {
				_NoteHighlighted = false;
				if(_Collapsed)
					lb_Note.Invalidate();
			}
			catch { }
		}
		bool _FromResize;
		void AdviceItemControl_Resize(object sender, EventArgs e) {
			// UpdateSize sets Height, which raises Resize again; the flag stops that nested call.
			if(_FromResize)
				return;
			try {
				_FromResize = true;
				UpdateSize(_Collapsed);
			} finally {
				_FromResize = false;
			}
		}
		bool _FromSizeChanged;
		void codeView_SizeChanged(object sender, EventArgs e) {
			// Same guard for SizeChanged from previews and the header, whose sizes can change
			// during UpdateSize.
			if(_FromSizeChanged)
				return;
			try {
				_FromSizeChanged = true;
				UpdateSize(_Collapsed);
			} finally {
				_FromSizeChanged = false;
			}
		}
		void lb_Note_Paint(object sender, PaintEventArgs e) {
			try {
				if(_Collapsed && _NoteHighlighted) {
					using (Pen pen = new Pen(lb_Note.ForeColor, 1)) {
						// The line runs along the bottom of the clip area, one pixel up and left,
						// as a hover underline.
						PointF from = new PointF(e.Graphics.ClipBounds.Left - 1, e.Graphics.ClipBounds.Bottom - 1);
						PointF to = new PointF(e.Graphics.ClipBounds.Right - 1, e.Graphics.ClipBounds.Bottom - 1);
						e.Graphics.DrawLine(pen, from, to);
					}
				}
			}
			catch { }
		}
		void btnExpand_Click(object sender, EventArgs e) {
			FullView = !FullView;
		}
		public void UpdateInfo() {
			UpdateNote();
			Viewed = !HasNotViewedAdvice;
			// The buttons show the reverse icon while not in full view.
			btnExpand1.ReverseIcon = !FullView;
			btnExpand2.ReverseIcon = !FullView;
			// The top button appears only when there are at least two advices and the item is
			// expanded; the bottom one also needs full view.
			btnExpand1.Visible = Advice.Count > 1 && !_Collapsed; 
			btnExpand2.Visible = Advice.Count > 1 && _FullView;
			int columnIndex = headerLayout.LayoutSettings.ColumnCount - 1;
			// The last header column reserves half a visible button's width (11 for a 22-pixel
			// button), else 1 pixel.
			headerLayout.LayoutSettings.ColumnStyles[columnIndex].Width = btnExpand1.Visible ? btnExpand1.Width / 2 : 1;
			btnExpand1.BringToFront();
			btnExpand2.BringToFront();
		}
		public void AddAdvice(FeatureAdvice advice) {
			Advice.Add(advice);
			UpdateInfo();
		}
		public void DeleteAdvice(FeatureAdvice advice) {
			Advice.Remove(advice);
			AdviceCodeViewControl view = GetCodeView(advice);
			if(view != null) {
				this.Controls.Remove(view);
				CodeViews.Remove(view);
				if (CodeRush.Hints != null)
					CodeRush.Hints.Appearance.UnsubscribeFromChanges(view.ehHintsAppearanceChanged);
			}
			UpdateInfo();
			UpdateSize(_Collapsed);
		}
		public void ehHintsAppearanceChanged(HintsAppearanceChangedEventArgs ea) {
			// Only notifications meant for this control change its colours.
			if(!ea.MustHandleBy(this))
				return;
			this.BackColor = ea.Appearance.Messages.Background;
			this.ForeColor = ea.Appearance.Messages.Foreground;
		}
		private Image GetIconImage()
		{
			Image result = Icon.Image;
			if (DesignMode) return result;
			// Designer and Visual Studio up to 2012 use the image set in the designer; newer
			// versions use the metro lamp.
			if (CodeRush.VSSettings.VersionAtMost(VisualStudioVersion.VS2012)) return result;
			result = global::FeatureAdvisor.Properties.Resources.lamp_metro;
			return result;
		}

		private void Icon_Paint(object sender, PaintEventArgs e) {
			try {
				// A copy of the image is drawn and disposed after the paint.
				using (Image source = new Bitmap(GetIconImage())) {
				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
				// The painted area is first filled with the parent's background.
				using (SolidBrush brush = new SolidBrush(this.Parent.BackColor))
					e.Graphics.FillRectangle(brush, 0, 0, this.Width, this.Height);
				if (DesignMode || !CodeRush.VSSettings.IsDarkThemeEnabled()) {
					e.Graphics.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel);
				} else {
					// This matrix inverts each colour channel (new = 1 − old) and keeps alpha, so
					// white becomes black and a channel at 0.2 becomes 0.8.
					System.Drawing.Imaging.ColorMatrix mtx = new System.Drawing.Imaging.ColorMatrix( 
						new float[][]{
                                     new float[] {-1, 0, 0, 0, 0 },
                                     new float[] {0, -1,  0, 0, 0 },
                                     new float[] {0, 0, -1,  0, 0 },
                                     new float[] {0, 0, 0,  1, 0 },
                                     new float[] {1, 1, 1,  0, 1 }});

					using (System.Drawing.Imaging.ImageAttributes attrs = new System.Drawing.Imaging.ImageAttributes()) {
						attrs.SetColorMatrix(mtx, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
						e.Graphics.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height),
							0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attrs);
					}
				}
				}
			}
			catch { }
		}
	}
}
