/*
 * Supplies UI pieces for code issues. A combo editor lists every MetricType value and colours the
 * items and the editor by that value. A row adapter maps one provider's options item to tree-list
 * cells, with one cell per language. A single shared pop-up stacks a line's issues as thin bars. A
 * painter draws a document's summary icon, and a buffer holds an off-screen bitmap. The pop-up is
 * driven through its static members: ShowWindow creates or reuses it and sizes it from the issue
 * count, hovering changes the active issue and its detail hint, and HideWindow closes it at once
 * or through a timer that rechecks the cursor.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraGrid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.VSCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;

namespace CR_CodeIssueUI
{
	#region "Issue Colors"
	/// <summary>
	/// The items are boxed MetricType values, so each handler casts an item or edit value straight
	/// back to MetricType.
	/// </summary>
	public class MetricTypeRepositoryItem : RepositoryItemComboBox
	{
		#region "Constructors"
		public MetricTypeRepositoryItem()
			: base()
		{
			Array metricTypesArray = Enum.GetValues(typeof(MetricType));
			Items.AddRange(metricTypesArray);
			DrawItem += new ListBoxDrawItemEventHandler(CodeIssueTypeRepositoryItem_DrawItem);
			SelectedValueChanged += new EventHandler(CodeIssueTypeRepositoryItem_SelectedValueChanged);

		}
		#endregion

		#region "Methods"
		public override BaseEdit CreateEditor()
		{
			// Each editor created from this item gets its own EditValueChanged hook, so the
			// in-place editor recolours its background as the value changes.
			ComboBoxEdit editor = base.CreateEditor() as ComboBoxEdit;
			editor.EditValueChanged += new EventHandler(editor_EditValueChanged);
			return editor;

		}

		void editor_EditValueChanged(object sender, EventArgs e)
		{
			ComboBoxEdit editor = sender as ComboBoxEdit;
			if (editor == null)
				return;

			// Assumes EditValue holds a MetricType; a null value makes this unboxing cast throw.
			MetricType issueType = (MetricType)editor.EditValue;
			editor.BackColor = IssueColors.GetMetricColor(issueType);
		}

		private void CodeIssueTypeRepositoryItem_SelectedValueChanged(object sender, EventArgs e)
		{
			ComboBoxEdit editor = sender as ComboBoxEdit;
			if (editor != null)
			{
				MetricType type = (MetricType)editor.EditValue;
				// Sets the colour on the repository item's Appearance, which is shared, rather
				// than on the single editor that raised the event.
				Appearance.BackColor = IssueColors.GetMetricColor(type);
			}
		}

		private void CodeIssueTypeRepositoryItem_DrawItem(object sender, ListBoxDrawItemEventArgs e)
		{
			Color color = IssueColors.GetMetricColor((MetricType)e.Item);
			using (SolidBrush backBrush = new SolidBrush(color))
			using (SolidBrush textBrush = new SolidBrush(e.Appearance.ForeColor))
			{
				e.Cache.FillRectangle(backBrush, e.Bounds);
				e.Cache.DrawString(e.Item.ToString(), e.Appearance.Font, textBrush, e.Bounds, e.Appearance.GetStringFormat());
			}
			// Marking the event handled skips the default item drawing, so the coloured background
			// painted above stays visible.
			e.Handled = true;
		}
		#endregion
	}

	/// <summary>
	/// Wraps one provider and its options item. The property setters write straight through to the
	/// options item, so edits made through this element change that item itself.
	/// </summary>
	public class TreeListElement
	{
		#region "Fields"
		private CodeIssueProviderOptionsItem _Item;
		private CodeIssueProvider _Provider;
		/// <summary>
		/// Used as a set: the lookups only check whether a language ID is present as a key.
		/// </summary>
		private Dictionary<string, bool> _Languages;
		#endregion

		#region "Constructors"
		public TreeListElement(CodeIssueProvider provider, CodeIssueProviderOptionsItem item, IEnumerable<string> languages)
		{
			_Provider = provider;
			_Item = item;
			InitLanguages(languages);
		}
		#endregion

		#region "Private Methods"
		private void InitLanguages(IEnumerable<string> languages)
		{
			_Languages = new Dictionary<string, bool>();
			// If any of these is null the set stays empty, so every language counts as unsupported
			// and ChangeLanguageState does nothing.
			if (languages == null || _Provider == null || _Item == null)
				return;
			foreach (string lngID in languages)
			{
				// Add throws when the input repeats a language ID that the provider supports.
				if (_Provider.IsLanguageSupported(lngID))
					_Languages.Add(lngID, true);
			}
		}

		private bool IsLanguageEnabled(string languageID)
		{
			// Short-circuits, so the options item is only asked about supported languages; with an
			// empty set this returns false without touching _Item.
			return IsLanguageSupported(languageID) && _Item.IsEnabledLanguageID(languageID);
		}
		#endregion

		#region "Public Methods"
		public string[] GetSupportedLanguages()
		{
			if (_Languages == null)
				return new string[0];
			List<string> res = new List<string>(_Languages.Keys);
			return res.ToArray();
		}

		public bool IsLanguageSupported(string languageID)
		{
			return _Languages != null && _Languages.ContainsKey(languageID);
		}

		/// <summary>
		/// Unsupported languages are ignored rather than written into the options item.
		/// </summary>
		public void ChangeLanguageState(string languageID, bool state)
		{
			if (!IsLanguageSupported(languageID))
				return;

			if (_Item == null)
				return;

			if (state)
				_Item.EnableLanguage(languageID);
			else
				_Item.DisableLanguage(languageID);
		}

		/// <summary>
		/// Builds one row's cell values in a fixed order: name, enabled flag, issue type, metric
		/// type and weight, then one bool per language in the caller's order. Tree-list columns
		/// must follow the same layout. With two languages, the array has seven entries.
		/// </summary>
		public object[] GetNodeData(IEnumerable<string> languages)
		{
			List<object> list = new List<object>();
			list.Add(ProviderName);
			list.Add(Enabled);
			list.Add(IssueType);
			list.Add(MetricType);
			list.Add(MetricWeight);
			foreach (string lngID in languages)
				list.Add(IsLanguageEnabled(lngID));
			return list.ToArray();
		}
		#endregion

		#region "Properties"
		/// <summary>
		/// The properties other than Description and Provider read _Item directly, so they need a
		/// non-null options item.
		/// </summary>
		public string ProviderName
		{
			get { return _Item.ProviderName; }
		}

		public CodeIssueType IssueType
		{
			get { return _Item.IssueType; }
			set { _Item.IssueType = value; }
		}

		public MetricType MetricType
		{
			get { return _Item.MetricType; }
			set { _Item.MetricType = value; }
		}

		public double MetricWeight
		{
			get { return _Item.MetricWeight; }
			set { _Item.MetricWeight = value; }
		}

		public string Description
		{
			get { return _Provider == null ? string.Empty : _Provider.Description; }
		}

		public CodeIssueProvider Provider
		{
			get { return _Provider; }
		}

		public bool Enabled
		{
			get { return _Item.Enabled; }
			set { _Item.Enabled = value; }
		}
		#endregion
	}
	#endregion

	#region "Code Issues Zoom Window"
	internal class CodeIssuesZoomWindow : MessageHintBase
	{
		#region "Constants"
		/// <summary>
		/// Size that CalculateSize returns when there are no issues to show.
		/// </summary>
		public const int INT_DefaultWidth = 30;
		public const int INT_DefaultHeight = 40;
		/// <summary>
		/// Size of one issue bar; consecutive bars are INT_IssueHeight plus INT_IssueVertDistance
		/// apart.
		/// </summary>
		public const int INT_IssueWidth = 26;
		public const int INT_IssueHeight = 5;

		const string STR_EmptyIssuesText = "There are no Issues in current line";
		const int INT_HintHorzOffset = 0;
		const int INT_BorderWidth = 5;
		const int INT_IssueVertDistance = 6;
		#endregion

		#region "Static Fields"
		/// <summary>
		/// The one shared window. The constructor is private and only ValidateInstance calls it
		/// when this is null, so at most one zoom window exists at a time.
		/// </summary>
		static CodeIssuesZoomWindow _Instance;
		#endregion

		#region "Fields"
		ICodeIssueManager _Manager;
		ICodeIssueHint _CodeIssueHint;
		CodeIssue _ActiveIssue;
		CodeIssue[] _Issues;
		Color COLOR_GrayTextColor = Color.Gray;
		Color COLOR_BackGround = Color.White;
		Color COLOR_Border = Color.FromArgb(123, 140, 186);
		/// <summary>
		/// Static, and replaced each time a window is constructed; it drives the delayed close.
		/// </summary>
		static System.Windows.Forms.Timer _ClosingTimer;
		#endregion

		#region "Constructors"
		CodeIssuesZoomWindow(ICodeIssueManager manager, CodeIssue[] issues)
		{
			BackColor = COLOR_BackGround;
			BorderColor = COLOR_Border;
			Cursor = System.Windows.Forms.Cursors.Hand;
			_ClosingTimer = new System.Windows.Forms.Timer();
			// Closing waits 800 ms, and the tick closes only if the cursor is then outside the
			// window.
			_ClosingTimer.Interval = 800;
			_ClosingTimer.Enabled = false;
			_ClosingTimer.Tick += new EventHandler(ClosingTimer_Tick);
			Update(manager, issues);
			InitializeComponent();
		}
		#endregion

		#region "Generated"
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// CodeIssueZoomWindow
			// 
			this.ClientSize = new System.Drawing.Size(140, 90);
			this.DoubleBuffered = true;
			this.FadeInTime = 300;
			this.IsDragableByMouse = false;
			this.Name = "CodeIssuesZoomWindow";
			this.ShadowSize = 2;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.CodeIssuesZoomWindow_Paint);
			this.Click += new EventHandler(CodeIssuesZoomWindow_Click);
			this.MouseLeave += new System.EventHandler(this.CodeIssuesZoomWindow_MouseLeave);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CodeIssuesZoomWindow_MouseMove);
			this.ResumeLayout(false);

		}
		#endregion

		#region "Private Members"
		/// <summary>
		/// Called for a new or a reused window. It resets Opacity to 0 and swaps in the manager and
		/// the issue list, but leaves _ActiveIssue and any open detail hint alone. Show replaces
		/// them when the new list is not empty.
		/// </summary>
		void Update(ICodeIssueManager manager, CodeIssue[] issues)
		{
			Opacity = 0;
			_Manager = manager;
			_Issues = issues;
		}

		/// <summary>
		/// CloseHint calls CloseCodeIssueHint before this, because closing the detail hint needs
		/// _CodeIssueHint to still be set.
		/// </summary>
		void ClearData()
		{
			_Manager = null;
			_ActiveIssue = null;
			_Issues = null;
			_CodeIssueHint = null;
		}

		bool ContainsCursor()
		{
			// Bounds and Cursor.Position are both in screen coordinates for this top-level window,
			// so they can be compared directly.
			return Bounds.Contains(System.Windows.Forms.Cursor.Position) && IsTopmost;
		}

		void DrawText(Graphics gr, Rectangle rect, string text)
		{
			if (gr == null ||
				string.IsNullOrEmpty(text))
				return;
			using (StringFormat sf = new StringFormat())
			{
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				sf.Trimming = StringTrimming.EllipsisCharacter;

				using (SolidBrush br = new SolidBrush(COLOR_GrayTextColor))
				{
					gr.DrawString(STR_EmptyIssuesText, 
						Font, br, 
						rect,
						sf);
				}
			}
		}

		void DecreaseRectHeight(ref Rectangle rect, int value)
		{
			rect.Y += value;
			rect.Width -= value;
		}

		/// <summary>
		/// The vertical pitch of one row: a 5-pixel bar plus a 6-pixel gap gives 11.
		/// </summary>
		static int GetTotalIssueHeight()
		{
			return INT_IssueHeight + INT_IssueVertDistance;
		}

		void PaintActiveIssueBackground(Graphics gr, CodeIssue issue, Rectangle rect)
		{
			System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
			path.AddRectangle(rect);

			Color lightcolor = CodeRush.Color.Blend(IssueColors.GetCodeIssueColor(issue), COLOR_BackGround);
			Color darkcolor = CodeRush.Color.Blend(IssueColors.GetCodeIssueColor(issue), COLOR_BackGround, 20);

			using (System.Drawing.Drawing2D.PathGradientBrush br = new System.Drawing.Drawing2D.PathGradientBrush(path))
			{
				br.CenterColor = darkcolor;
				br.SurroundColors = new Color[] { lightcolor };
				gr.FillRectangle(br, rect);
			}
		}

		/// <summary>
		/// Keeps the row's left, top and width but cuts the height to the bar height, so the gap
		/// below each bar stays unpainted.
		/// </summary>
		Rectangle GetIssueRect(Rectangle rect)
		{
			return new Rectangle(rect.X,
				rect.Y,
				rect.Width,
				INT_IssueHeight);
		}

		void PaintFlatIssue(Graphics gr, Rectangle rect, CodeIssue issue)
		{
			Rectangle issueRect = GetIssueRect(rect);			
			using (Brush br = new SolidBrush(IssueColors.GetCodeIssueColor(issue)))
			{
				gr.FillRectangle(br, issueRect);
			}
		}

		void PaintIssue(Graphics gr, 
			Rectangle rect, 
			CodeIssue issue, 
			MouseState state)
		{
			Rectangle issueRect = GetIssueRect(rect);
			// The state tells the painter whether this issue is the hovered, active one.
			FilePainter painter = new FilePainter();
			painter.Paint(gr, issueRect, issue, state);
		}
		
		
		/// <summary>
		/// Rows start INT_BorderWidth below the top and advance by the row pitch. With a 36-wide
		/// client area, each row is 26 wide at x 5, and the third row starts at y 5 + 2*11 = 27.
		/// </summary>
		void PaintIssues(Graphics gr, Rectangle rect, CodeIssue[] issues)
		{
			int offset = INT_BorderWidth;
			int count = issues.Length;
			int height = GetTotalIssueHeight();
			for (int i = 0; i < count; i++)
			{
				CodeIssue issue = issues[i];
				Rectangle issueRect = new Rectangle(rect.Left + INT_BorderWidth, 
					rect.Top + offset,
					rect.Width - INT_BorderWidth * 2,
					height);
				// This is a reference comparison: only the very object held in _ActiveIssue is
				// painted active.
				MouseState state = issue == _ActiveIssue ? 
					MouseState.Active : 
					MouseState.Normal;
				PaintIssue(gr, issueRect, issue, state);
				offset += height;
			}
		}


		/// <summary>
		/// Reverses the layout in PaintIssues: y 30 gives (30 - 5) / 11 = 2, the third issue, and a
		/// point in the gap under a bar maps to that bar's row. Integer division truncates toward
		/// zero, so y 0 to 4 would also give row 0. The explicit pos.Y check is what makes the top
		/// border return null. The x coordinate is not checked.
		/// </summary>
		CodeIssue GetActiveIssue(Point pos)
		{
			if (_Issues == null)
				return null;
			int index = (pos.Y - INT_BorderWidth) / GetTotalIssueHeight();
			if (pos.Y < INT_BorderWidth || index < 0 || index >= _Issues.Length)
				return null;
			return _Issues[index];
		}

		void CloseCodeIssueHint()
		{
			if (_CodeIssueHint == null)
				return;
			_CodeIssueHint.Close();
			_CodeIssueHint = null;
		}

		/// <summary>
		/// Anchors the detail hint 2 pixels left of the window's left edge at the cursor's height,
		/// and shows it on the manager's text view, so _Manager must be set.
		/// </summary>
		void ShowCodeIssueHint(CodeIssue issue)
		{
			Point pos = new Point(Location.X - 2,
				System.Windows.Forms.Cursor.Position.Y);
			_CodeIssueHint = new DocumentIssueHint(pos, issue);
			_CodeIssueHint.ShowHint(_Manager.TextView);
		}

		/// <summary>
		/// Always closes the current hint first, so at most one detail hint is open; a null issue
		/// just closes it.
		/// </summary>
		void UpdateCodeIssueHint(CodeIssue issue)
		{
			CloseCodeIssueHint();
			if (issue != null)
				ShowCodeIssueHint(issue);

		}

		/// <summary>
		/// Reuses the live instance rather than creating a second window.
		/// </summary>
		static void ValidateInstance(ICodeIssueManager hasMouseInfo, CodeIssue[] issues)
		{
			if (_Instance != null)
			{
				_Instance.Update(hasMouseInfo, issues);
				return;
			}
			_Instance = new CodeIssuesZoomWindow(hasMouseInfo, issues);
		}
		
		/// <summary>
		/// The height counts a gap only between rows, hence one INT_IssueVertDistance is
		/// subtracted. Three issues give 3*11 - 6 + 10 = 37 high and 26 + 10 = 36 wide; no issues
		/// give the 30 x 40 default.
		/// </summary>
		static Size CalculateSize(CodeIssue[] issues)
		{
			Size res = new Size(INT_DefaultWidth, INT_DefaultHeight);
			if (issues == null || issues.Length == 0)
				return res;
			int count = issues.Length;
			int width = INT_IssueWidth + INT_BorderWidth * 2;
			int height = count * GetTotalIssueHeight() - INT_IssueVertDistance + INT_BorderWidth*2;
			return new Size(width, height);
		}

		/// <summary>
		/// Closes the detail hint, clears the data, closes the window and drops the static
		/// reference, so the next ShowWindow builds a new window. The timer handler is then
		/// detached and the static timer dropped.
		/// </summary>
		static void CloseHint()
		{
			if (_Instance != null)
			{
				_Instance.CloseCodeIssueHint();
				_Instance.ClearData();
				_Instance.Close();
				_Instance = null;
				if (_ClosingTimer != null)
				{
					// Removing a new delegate for the same static method works because delegate
					// equality compares the method and the target.
					_ClosingTimer.Tick -= new EventHandler(ClosingTimer_Tick);
					_ClosingTimer = null;
				}
			}
		}
		#endregion

		#region "Protected Members"
		/// <summary>
		/// Moves the detail hint to the new active issue and repaints, so the bar states match.
		/// </summary>
		protected void OnActiveIssueChanged()
		{
			UpdateCodeIssueHint(_ActiveIssue);
			Invalidate();
		}
		#endregion

		#region "Static Memebers"
		/// <summary>
		/// The point is a right-middle anchor: the window's right edge sits at point.X, centred
		/// vertically on point.Y. Point (500, 200) with three issues (36 x 37) places the top-left
		/// corner at (464, 182).
		/// </summary>
		public static void ShowWindow(ICodeIssueManager manager, Point point, CodeIssue[] issues)
		{
			ValidateInstance(manager, issues);
			_Instance.Size = CalculateSize(issues);
			_Instance.Location = new Point(point.X - _Instance.Size.Width - INT_HintHorzOffset,
				point.Y - _Instance.Size.Height/2);
			_Instance.Show();
		}

		public static void HideWindow(bool forceClosing)
		{
			HideWindow(forceClosing ? CloseHintMode.CloseByRequest : CloseHintMode.UseTimer);
		}

		/// <summary>
		/// CloseIfNotActive keeps the window while the cursor is over it. UseTimer only starts the
		/// timer and returns. Any other mode, including CloseByRequest, closes at once.
		/// </summary>
		public static void HideWindow(CloseHintMode closeMode)
		{
			if (_Instance == null)
				return;
			if (closeMode == CloseHintMode.CloseIfNotActive &&
				_Instance.ContainsCursor())
				return;
			if (closeMode == CloseHintMode.UseTimer)
			{
				_ClosingTimer.Enabled = true;
				return;
			}

			CloseHint();
		}
		#endregion

		#region "Overrides"
		/// <summary>
		/// After showing, the first issue becomes active so its detail hint opens straight away;
		/// this happens only when there is at least one issue.
		/// </summary>
		public override void Show()
		{
			base.Show();
			if (_Issues == null || _Issues.Length == 0)
				return;
			_ActiveIssue = _Issues[0];
			OnActiveIssueChanged();
		}
		#endregion

		#region "Properties"
		/// <summary>
		/// Reads the live window's list; null when no window is open.
		/// </summary>
		public static CodeIssue[] Issues 
		{
			get
			{
				if (_Instance == null)
					return null;
				return _Instance._Issues;
			}

		}
		#endregion

		#region "Event Handlers"
		private void CodeIssuesZoomWindow_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Rectangle rect = ClientRectangle;
			Graphics gr = e.Graphics;
			// A null list counts as empty and shows the no-issues message.
			if ((_Issues != null ? _Issues.Length : 0) > 0)
				PaintIssues(gr, rect, _Issues);
			else
				DrawText(gr, rect, STR_EmptyIssuesText);
		}

		private void CodeIssuesZoomWindow_Click(object sender, EventArgs e)
		{
			Point p= System.Windows.Forms.Cursor.Position;
			// Cursor.Position is in screen coordinates, so it is converted to client coordinates
			// before the row lookup.
			Point loc = PointToClient(p);
			CodeIssue issue = GetActiveIssue(loc);
			if (_Manager != null)
				_Manager.JumpTo(issue);

		}

		/// <summary>
		/// If the manager reports the mouse back in the document issues area, the window stays open
		/// with no active issue, which also closes the detail hint. Otherwise the window closes at
		/// once.
		/// </summary>
		private void CodeIssuesZoomWindow_MouseLeave(object sender, EventArgs e)
		{
			if (_Manager != null && _Manager.GetMousePosition() == CR_CodeIssueUI.MousePosition.InDocumentIssuesRect)
			{
				_ActiveIssue = null;
				OnActiveIssueChanged();
			}
			else
				HideWindow(true);
		}

		/// <summary>
		/// Only a change of row triggers the hint and repaint work, so moving within one row does
		/// nothing.
		/// </summary>
		private void CodeIssuesZoomWindow_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			CodeIssue issue = GetActiveIssue(e.Location);
			if (issue == _ActiveIssue)
				return;
			_ActiveIssue = issue;
			OnActiveIssueChanged();
		}

		/// <summary>
		/// Runs once each time the timer is armed: it disables itself first, then closes only if
		/// the cursor has left the window. Hovering the window therefore cancels a pending close.
		/// </summary>
		static void ClosingTimer_Tick(object sender, EventArgs e)
		{
			_ClosingTimer.Enabled = false;
			if (_Instance != null && !_Instance.ContainsCursor())
			{ 
				CloseHint();
			}

		}
		#endregion
	}
	#endregion

	#region "DocumentSummaryPainter"
	public class DocumentSummaryPainter
	{
		#region "Constructors"
		/// <summary>
		/// Loads the five status images once from resources of the plug-in type's assembly; all
		/// Paint calls then share them.
		/// </summary>
		static DocumentSummaryPainter()
		{
			_FileHasErrors = new Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FileHasErrors.png");
			_FileHasWarnings = new Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FileHasWarnings.png");
			_FileHasHints = new Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FileHasHints.png");
			_FileIsGood = new Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FileIsGood.png");
			_FileIsChecking = new Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FileIsChecking.png");
		}
		#endregion

		#region "Fields"
		static Bitmap _FileHasErrors;
		static Bitmap _FileHasWarnings;
		static Bitmap _FileHasHints;
		static Bitmap _FileIsGood;
		static Bitmap _FileIsChecking;
		#endregion

		#region "Methods"
		/// <summary>
		/// The background is filled even with no document, so a null document leaves an empty
		/// margin. The icon shows checking until the document's issues are checked. After that, the
		/// worst issue type picks the icon, and anything other than error, warning or hint shows
		/// the clean-file image.
		/// </summary>
		public static void Paint(Graphics graphics, TextDocument textDocument, Rectangle rect, bool isBelow)
		{
			using (SolidBrush br = new SolidBrush(CodeRush.VSSettings.IndicatorMargin.BackgroundColor))
			{
				graphics.FillRectangle(br, rect);
			}

			if (textDocument == null)
				return;

			Bitmap image = null;
			if (!ErrorHighlightingPlugIn.HasIssuesChecked(textDocument))
				image = _FileIsChecking;
			else
			{
				CodeIssueType issueType = CodeRush.Issues.GetWorst(textDocument, CodeIssueType.Hint);
				if (issueType == CodeIssueType.Error)
					image = _FileHasErrors;
				else if (issueType == CodeIssueType.Warning)
					image = _FileHasWarnings;
				else if (issueType == CodeIssueType.Hint)
					image = _FileHasHints;
				else
					image = _FileIsGood;
			}
			

			// The 16 x 16 icon sits 1 pixel in from the left and is centred vertically; in a
			// 20-high rect it starts 2 pixels down.
			Rectangle imageRect = new Rectangle(new Point(rect.X + 1, rect.Y + (rect.Height - 16) / 2), new Size(16, 16));
			graphics.DrawImage(image, imageRect);
			
			
			
			// When not below, draws a left edge line and a bottom line in colours blended from the
			// margin background and ControlDark.
			if (!isBelow)
			{
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				using (System.Drawing.Pen pen = new Pen(CodeRush.Color.Blend(CodeRush.VSSettings.IndicatorMargin.BackgroundColor, SystemColors.ControlDark, 75)))
				{
					graphics.DrawLine(pen, rect.X, rect.Top, rect.X, rect.Bottom);
				}
				using (System.Drawing.Pen pen = new Pen(CodeRush.Color.Blend(SystemColors.ControlDark, CodeRush.VSSettings.IndicatorMargin.BackgroundColor)))
				{
					graphics.DrawLine(pen, rect.X, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
				}
			}			
		}
		#endregion

	}

	#endregion

	#region "Double Buffer"
	/// <summary>
	/// Holds an off-screen bitmap sized to _TargetRect. Callers Relocate it and draw through
	/// Graphics. Render then copies the bitmap to the target position on a screen Graphics, or to
	/// the origin of another buffer.
	/// </summary>
	public class DoubleBuffer
	{
		#region "Fields"
		Graphics _Graphics;
		Bitmap _MemoryBitmap;
		Rectangle _TargetRect;
		#endregion

		#region "Helper Methods"
		bool SizeChanged(Size size)
		{
			return size.Width != _TargetRect.Width || size.Height != _TargetRect.Height;
		}

		void CreateBuffer(Rectangle rect)
		{
			_MemoryBitmap = new Bitmap(rect.Width, rect.Height);
			_Graphics = Graphics.FromImage(_MemoryBitmap);
		}

		void CleanupFields()
		{
			if (_MemoryBitmap != null)
			{
				_MemoryBitmap.Dispose();
				_MemoryBitmap = null;
			}
			if (_Graphics != null)
			{
				_Graphics.Dispose();
				_Graphics = null;
			}
			_TargetRect = Rectangle.Empty;
		}
		#endregion

		#region "Methods"
		/// <summary>
		/// The bitmap is rebuilt only when the new size is positive and differs from the old one,
		/// so moving a 100 x 20 buffer without resizing keeps what was drawn. The rect is stored
		/// even when it has a zero size, which makes Render skip drawing. The return value tells
		/// whether the size is usable.
		/// </summary>
		public bool Relocate(Rectangle targetRect)
		{
			bool needsReinit = targetRect.Width > 0 && targetRect.Height > 0;
			if (needsReinit && SizeChanged(targetRect.Size))
			{
				CleanupFields();
				CreateBuffer(targetRect);
			}
			_TargetRect = targetRect;
			return needsReinit;
		}

		public void Render(Graphics graphics)
		{
			if (_MemoryBitmap == null || _TargetRect.Width == 0 || _TargetRect.Height == 0)
				return;
			graphics.DrawImage(_MemoryBitmap, _TargetRect, 0, 0, _TargetRect.Width, _TargetRect.Height, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Copies into the other buffer's top-left corner rather than at this buffer's target
		/// position; the other buffer's Graphics must be non-null.
		/// </summary>
		public void Render(DoubleBuffer buffer)
		{
			if (_MemoryBitmap == null || _TargetRect.Width == 0 || _TargetRect.Height == 0)
				return;
			Graphics gr = buffer.Graphics;
			Rectangle rect = new Rectangle(0, 0, _TargetRect.Width, _TargetRect.Height);
			gr.DrawImage(_MemoryBitmap, rect, 0, 0, _TargetRect.Width, _TargetRect.Height, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// No bitmap is made for a zero width or height, so Graphics stays null and IsValid false
		/// until a Relocate to a positive size.
		/// </summary>
		public static DoubleBuffer Create(Rectangle targetRect)
		{
			DoubleBuffer res = new DoubleBuffer();
			res._TargetRect = targetRect;
			if (targetRect.Width != 0 && targetRect.Height != 0)
				res.CreateBuffer(targetRect);
			return res;
		}
		#endregion

		#region "Properties"
		public Rectangle ClientRectangle
		{
			get { return new Rectangle(0, 0, _TargetRect.Width, _TargetRect.Height); }
		}

		public Graphics Graphics
		{
			get { return _Graphics; }
		}

		public bool IsValid
		{
			get { return _Graphics != null && _TargetRect.Width > 0 && _TargetRect.Height > 0; }
		}
		#endregion
	}
	#endregion

}
