/*
 * Builds a floating hint window that lists one or more code issues and lets the user preview, run
 * or suppress their fixes. The constructor calls Initialize, which lays out rows from top to
 * bottom by passing a running y offset through each Create method. Each clickable control is
 * recorded in the Tab and arrow navigation lists and in dictionaries that map the control to its
 * fix provider, sub-menu item and issue. Hovering or keyboard navigation goes through
 * UpdateSelectedLabel, which swaps the fix preview; a click or Enter runs the selected fix and
 * hides the window. Key handlers are attached when the window is shown and detached when it hides
 * or closes.
 */
namespace CR_CodeIssueUI {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.Core.CodeIssues;
	using DevExpress.CodeRush.Diagnostics.Internal;
	using DevExpress.CodeRush.Extensions;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.UserControls;
	using DevExpress.ZenmeRix.Controls.XtraEditors;
	using DevExpress.Refactor.Core;
	using System.Drawing.Text;
	using Label = System.Windows.Forms.Label;

	/// <summary>
	/// The window passes itself to the fix lookup as the IPrepareCodeIssueFixContext, so the lookup
	/// can point the shared fix context at an issue before it asks which fixes apply.
	/// </summary>
	public class CodeFixHint : MessageHintBase, ICodeFixHint, IPrepareCodeIssueFixContext {
		const string STR_NoFixesAvailable = "(no fixes available)";
		const int INT_XStartOffset = 9;
		const int INT_IconSize = 12;
		const string STR_Issue = "Issue";
		const string STR_Issues = "Issues";
		/// <summary>
		/// Caps the links created from one fix's sub-menu; the items past this count collapse into
		/// a single "..." label.
		/// </summary>
		const int MAX_SUBMENUITEMS = 8;
		/// <summary>
		/// Not const, because CreateControls replaces it with the measured line height before any
		/// row is laid out; 17 only holds until then.
		/// </summary>
		int INT_NewLineIncreaseStep = 17;
		const int INT_SubmenuXOffset = 15;
		const int INT_IssueLabelMarginX = 7;
		const int INT_FixXOffset = 28;
		const int INT_DescriptionXOffset = 9;

		Color _SelectedLinkColor = HintColors.ActiveLinkColor;
		Color _DefaultLinkColor = HintColors.InactiveLinkColor;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblCaption;
		private SimpleButton btnPrevIssue;
		private SimpleButton btnNextIssue;
		private ContextMenuStrip ctxSuppressMenu;
		/// <summary>
		/// Controls reached by the arrow keys, in creation order.
		/// </summary>
		private List<Control> _ArrowsNavigation;
		/// <summary>
		/// Controls reached by Tab. CreateSupressTriangle adds controls only to this list, so it
		/// can hold entries that the arrow list lacks, and the position helpers map between the
		/// two.
		/// </summary>
		private List<Control> _TabNavigation;
		/// <summary>
		/// A selected control that appears in _IssuesList but not here makes
		/// ExecuteSelectedAndHideIfNeeded open the suppression hint instead of running a fix.
		/// </summary>
		private Dictionary<Control, ContentProvider> _Fixes;
		/// <summary>
		/// One provider can back several links, so this records which sub-menu choice each link
		/// stands for. GetContentProvider applies that choice before the provider is used.
		/// </summary>
		private Dictionary<Control, SubMenuItem> _FixesSubMenus;
		/// <summary>
		/// Maps fix links, suppress triangles and the title labels of DuplicateCode-provider issues
		/// to their issue. Preview, execution and hover highlighting all read from it.
		/// </summary>
		private Dictionary<Control, CodeIssue> _IssuesList;
		/// <summary>
		/// Rightmost control edge seen so far. Initialize sets it to 10, and CreateControls turns
		/// it into the window width.
		/// </summary>
		private int _MaxWidth;
		private CodeIssue[] _Issues;
		private Control _SelectedControl;
		private NavigateDirection _NavigateDirection;
		/// <summary>
		/// _IsActive is true only between Shown and hide or close, and the key handlers ignore
		/// input while it is false. _ShowingPreview blocks hover from reselecting while a preview
		/// is up.
		/// </summary>
		private bool _HandlingKeyPressed, _IsActive, _ShowingPreview;
		private SuppressionsHint _SuppressionsHint;
		private System.Windows.Forms.Timer tmrClose;
		/// <summary>
		/// _CTRLKeyIsDown and _InnerHide are set together while Ctrl is held. _InnerHide makes Hide
		/// skip its cleanup and makes the hover and leave handlers ignore the events that the
		/// temporary hide causes.
		/// </summary>
		private bool _CTRLKeyIsDown;
		private bool _InnerHide;
		/// <summary>
		/// Passed by ref to the duplicate-code button factory, so one counter carries across every
		/// issue in this window.
		/// </summary>
		private int _DupCodeButtonIndex;
		/// <summary>
		/// Extra hint windows registered through AddPreviewHint; they are hidden and shown together
		/// with this window while Ctrl is held.
		/// </summary>
		private List<MessageHintBase> _PreviewWindows;
		public event EventHandler SuppressionsHintShow;
		public event EventHandler SuppressionsHintHide;
		internal SuppressionsHint SuppressionsHint { get { return _SuppressionsHint; } }

		/// <summary>
		/// InitializeComponent must run first because AddDragControl needs lblCaption. The
		/// suppression hint is created and hooked once here, and ShowSuppressionHint later re-hooks
		/// it without adding a second subscription.
		/// </summary>
		CodeFixHint() {
			InitializeComponent();
			AddDragControl(lblCaption);
			_SuppressionsHint = new SuppressionsHint();
			_PreviewWindows = new List<MessageHintBase>();
			HookSuppressionsHintEvents();
		}
		/// <summary>
		/// A single issue is wrapped in a one-element array, so the rest of the class only deals
		/// with arrays.
		/// </summary>
		public CodeFixHint(CodeIssue issue) : this(new CodeIssue[] { issue }) { }
		public CodeFixHint(CodeIssue[] issues) : this() {
			Initialize(issues);
		}
		/// <summary>
		/// Only the caption colour and the default link colour change here. DrawDefaultLabel reads
		/// _DefaultLinkColor at paint time, so links painted later pick up the new value.
		/// </summary>
		protected override void OnHintsAppearanceChanged(HintAppearance appearance) {
			base.OnHintsAppearanceChanged(appearance);
			if(lblCaption != null) {
				lblCaption.ForeColor = appearance.Messages.TitleText;
			}
			_DefaultLinkColor = appearance.Messages.Link;
		}
		/// <summary>
		/// Designer-style setup. The arrow buttons' Left values set here are replaced by
		/// SetNavigationButtonsPosition once the real width is known. The Shown, FormClosing,
		/// LocationChanged and MouseMove handlers wired at the end drive how key hooks and
		/// selection behave over the window's life.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.lblCaption = new System.Windows.Forms.Label();
			this.ctxSuppressMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.btnNextIssue = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnPrevIssue = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.SuspendLayout();
			// 
			// lblCaption
			// 
			this.lblCaption.Font = new System.Drawing.Font("Arial Black", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(153)))), ((int)(((byte)(104)))));
			this.lblCaption.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.lblCaption.Location = new System.Drawing.Point(6, 2);
			this.lblCaption.Margin = new System.Windows.Forms.Padding(0);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(153, 26);
			this.lblCaption.TabIndex = 8;
			this.lblCaption.Text = STR_Issues;
			// 
			// ctxSuppressMenu
			// 
			this.ctxSuppressMenu.Name = "ctxSuppressMenu";
			this.ctxSuppressMenu.Size = new System.Drawing.Size(61, 4);
			this.ctxSuppressMenu.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.ctxSuppressMenu_Closing);
			// 
			// btnNextIssue
			// 
			this.btnNextIssue.AllowFocus = false;
			this.btnNextIssue.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnNextIssue.Appearance.Options.UseBackColor = true;
			this.btnNextIssue.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.btnNextIssue.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnNextIssue.ImageIndex = 6;
			this.btnNextIssue.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
			this.btnNextIssue.Location = new System.Drawing.Point(105, 3);
			this.btnNextIssue.LookAndFeel.Style = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelStyle.UltraFlat;
			this.btnNextIssue.Name = "btnNextIssue";
			this.btnNextIssue.Size = new System.Drawing.Size(16, 16);
			this.btnNextIssue.TabIndex = 10;
			this.btnNextIssue.TabStop = false;
			this.btnNextIssue.ToolTip = "Next issue";
			this.btnNextIssue.Click += new System.EventHandler(this.btnNextIssue_Click);
			// 
			// btnPrevIssue
			// 
			this.btnPrevIssue.AllowFocus = false;
			this.btnPrevIssue.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnPrevIssue.Appearance.Options.UseBackColor = true;
			this.btnPrevIssue.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.btnPrevIssue.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnPrevIssue.ImageIndex = 5;
			this.btnPrevIssue.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
			this.btnPrevIssue.Location = new System.Drawing.Point(83, 3);
			this.btnPrevIssue.LookAndFeel.Style = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelStyle.UltraFlat;
			this.btnPrevIssue.Name = "btnPrevIssue";
			this.btnPrevIssue.Size = new System.Drawing.Size(16, 16);
			this.btnPrevIssue.TabIndex = 9;
			this.btnPrevIssue.TabStop = false;
			this.btnPrevIssue.ToolTip = "Previous issue";
			this.btnPrevIssue.Click += new System.EventHandler(this.btnPrevIssue_Click);
			// 
			// CodeFixHint
			// 
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(205)))), ((int)(((byte)(175)))));
			this.ClientSize = new System.Drawing.Size(127, 30);
			this.Controls.Add(this.btnNextIssue);
			this.Controls.Add(this.btnPrevIssue);
			this.Controls.Add(this.lblCaption);
			this.DisplayTime = -1;
			this.HasShadow = true;
			this.Name = "CodeFixHint";
			this.Padding = new Padding(0, 0, 0, 17);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CodeFixHint_FormClosing);
			this.Shown += new System.EventHandler(this.CodeFixHint_Shown);
			this.LocationChanged += new System.EventHandler(CodeFixHint_LocationChanged);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CodeFixHint_MouseMove);
			this.ResumeLayout(false);

		}
		/// <summary>
		/// UnsubscribeEvents runs whether or not disposing is true. tmrClose is not part of the
		/// components container, so it is disposed separately.
		/// </summary>
		protected override void Dispose(bool disposing) {
			UnsubscribeEvents();
			if(disposing) {
				if(components != null)
					components.Dispose();
				if(tmrClose != null)
					tmrClose.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The collections must exist before CreateControls, which fills them. UpdateCaption
		/// depends on _Issues being assigned, and the close timer is created only after layout.
		/// </summary>
		private void Initialize(CodeIssue[] issues) {
			_TabNavigation = new List<Control>();
			_ArrowsNavigation = new List<Control>();
			_Fixes = new Dictionary<Control, ContentProvider>();
			_FixesSubMenus = new Dictionary<Control, SubMenuItem>();
			_IssuesList = new Dictionary<Control, CodeIssue>();
			_Issues = issues;
			_MaxWidth = 10;
			UpdateCaption();
			CreateControls();
			tmrClose = new System.Windows.Forms.Timer();
			tmrClose.Tick += new EventHandler(tmrClose_Tick);
		}
		/// <summary>
		/// Rows start 5 px below the caption label.
		/// </summary>
		private int GetStartYOffset() {
			return lblCaption.Top + lblCaption.Height + 5;
		}
		/// <summary>
		/// Measures the uppercase alphabet in Arial 10 and rounds to the nearest pixel, so 16.4
		/// becomes 16 and 16.6 becomes 17. If any exception occurs while creating the font or the
		/// graphics, the fixed height of 20 is used.
		/// </summary>
		private int CalculateMaxLineHeight() {
			try {
				using(Font f = new Font("Arial", 10)) {
					using(Graphics g = this.CreateGraphics()) {
						g.PageUnit = GraphicsUnit.Pixel;
						SizeF s = g.MeasureString("QWERTYUIOPASDFGHJKLZXCVBNM", f, 1000, StringFormat.GenericTypographic);
						return (int)(s.Height + 0.5f);
					}
				}
			}
			catch {
				return 20;
			}
		}
		/// <summary>
		/// Right-aligns the two buttons. With Width 200 and 16 px buttons, Next goes to 179 and
		/// Previous to 200 - 32 - 10 = 158. Each button is disabled when no adjacent issue exists,
		/// and its tooltip shows the bound keys.
		/// </summary>
		private void SetNavigationButtonsPosition() {
			btnNextIssue.Left = (Width - btnNextIssue.Width) - 5;
			btnPrevIssue.Left = (Width - (btnNextIssue.Width * 2)) - 10;
			btnNextIssue.Enabled = GetNextIssue() != null;
			btnPrevIssue.Enabled = GetPreviousIssue() != null;
			btnNextIssue.ToolTip = GetNavigationButtonToolTip(NavigateDirection.Forward);
			btnPrevIssue.ToolTip = GetNavigationButtonToolTip(NavigateDirection.Backward);
		}
		/// <summary>
		/// All rows use one line height, measured before the first issue. Issues are separated by
		/// 10 px, and the final height adds 10 px plus one more line. The width is the rightmost
		/// edge plus 9, so a 250 px edge gives a 259 px window. With no issues, the height is based
		/// on the starting offset.
		/// </summary>
		private void CreateControls() {
			int yOffset = GetStartYOffset();
			INT_NewLineIncreaseStep = CalculateMaxLineHeight();
			int newYOffset = yOffset;
			for(int i = 0; i < _Issues.Length; i++) {
				CreateIssueControls(_Issues[i], yOffset, out newYOffset);
				yOffset = newYOffset + 10;
			}
			int width = _MaxWidth + INT_XStartOffset;
			int height = newYOffset + 10 + INT_NewLineIncreaseStep;
			this.Width = width;
			this.Height = height;
			SetNavigationButtonsPosition();
		}
		/// <summary>
		/// A null issue adds nothing and returns the offset unchanged. Otherwise the steps run as
		/// icon, title row, description, then fixes.
		/// </summary>
		private void CreateIssueControls(CodeIssue issue, int yOffset, out int newYOffset) {
			newYOffset = yOffset;
			if(issue == null)
				return;
			ImageWithOpactiy imgBmp = CreateIssueBitmap(issue, yOffset);
			Control suppressLink = CreateIssueTextAndSuppressLink(issue, yOffset, imgBmp, out newYOffset);
			yOffset = newYOffset;
			CreateIssueDescriptionLabel(issue, yOffset, out newYOffset);
			yOffset = newYOffset;
			CreateIssueFixesLinks(issue, yOffset, imgBmp, out newYOffset);
			yOffset = newYOffset;
			// The suppress link is added to both navigation lists only after the fix, why and
			// report links, so keyboard order visits an issue's fixes before its suppress link.
			if(suppressLink != null) {
				_TabNavigation.Add(suppressLink);
				_ArrowsNavigation.Add(suppressLink);
			}
		}
		/// <summary>
		/// Centres the icon against the label height. For a 16 px label and a 12 px icon, y = (16 -
		/// 12) / 2 + yOffset + 1 = yOffset + 3, which is the same position CreateIssueBitmap gave
		/// it.
		/// </summary>
		private Control CreateIssueTextAndSuppressLink(CodeIssue issue, int yOffset, ImageWithOpactiy pictureBox, out int newYOffset) {
			LabelControl lblIssue = CreateIssueLabel(issue, yOffset);
			Controls.Add(lblIssue);
			int y = (lblIssue.Height - pictureBox.Size.Height) / 2 + yOffset + 1;
			pictureBox.Location = new Point(pictureBox.Location.X, y);
			AddDragControl(lblIssue);
			// Only DuplicateCode-provider titles go into _IssuesList, so
			// lblIssueCaption_MouseHover starts highlighting for those titles and ignores the
			// rest.
			if(issue.Provider != null && issue.Provider.ProviderName == "DuplicateCode")
				_IssuesList.Add(lblIssue, issue);
			// The icon is kept in Tag so SetIssueIconOpacity can find it when the pointer enters
			// or leaves the title.
			lblIssue.Tag = pictureBox;
			lblIssue.MouseEnter += new EventHandler(lblIssueCaption_MouseEnter);
			lblIssue.MouseHover += new EventHandler(lblIssueCaption_MouseHover);
			lblIssue.MouseLeave += new EventHandler(lblIssueCaption_MouseLeave);
			// The suppress link sits 10 px right of the title. Its returned offset is replaced two
			// lines below, so the title row is always exactly one line high.
			Control suppressLink = CreateSuppressLink(issue, lblIssue.Right + 10, yOffset, lblIssue.Height, out newYOffset);
			AddDuplicateCodeNavButtons(issue, suppressLink);
			newYOffset = yOffset + INT_NewLineIncreaseStep;
			return suppressLink;
		}
		/// <summary>
		/// A null or empty description adds no row and leaves the offset unchanged.
		/// </summary>
		private void CreateIssueDescriptionLabel(CodeIssue issue, int yOffset, out int newYOffset) {
			newYOffset = yOffset;
			if(string.IsNullOrEmpty(issue.Description)) {
				return;
			}
			CreateNonClickableLabel(issue.Description, null, INT_DescriptionXOffset, yOffset, out newYOffset);
		}
		/// <summary>
		/// Null Items counts as no fixes. In that case the row shows "(no fixes available)", with a
		/// why link when a reason string is given, followed by a report link.
		/// </summary>
		private void CreateIssueFixesLinks(CodeIssue issue, int yOffset, ImageWithOpactiy pictureBox, out int newYOffset) {
			ContentServicesExtensions ext = new ContentServicesExtensions();
			CodeIssueAvailableFixesResult availableFixes = ext.GetAvailableCodeIssueFixItems(issue, this);
			List<CodeIssueFixItem> fixes = new List<CodeIssueFixItem>();
			if(availableFixes.Items != null) {
				fixes.AddRange(availableFixes.Items);
			}
			newYOffset = yOffset;
			if(fixes.Count == 0) {
				CreateNoFixesLabel(availableFixes.LastUnavailableReason, yOffset, out newYOffset);
				AddReportIssueLabel(issue, newYOffset, ref newYOffset);
				return;
			}
			for(int i = 0; i < fixes.Count; i++) {
				CodeIssueFixItem item = fixes[i];
				// A fix that requires a sub-menu choice gets a plain, unclickable caption. This
				// check is independent of HasSubMenuItems, so either branch can be followed by the
				// sub-menu links.
				if(item.RequiresSubMenuChoice) {
					CreateCodeFixLabel(item.DisplayName, null, yOffset, out newYOffset);
					yOffset = newYOffset;
				} else {
					ActionLink lblIssueFix = CreateIssueFixLink(item.ContentProvider, item.DisplayName, yOffset, pictureBox, out newYOffset);
					if(lblIssueFix != null) {
						// Each link is a new control, so these Add calls never meet an existing
						// key.
						_Fixes.Add(lblIssueFix, item.ContentProvider);
						_IssuesList.Add(lblIssueFix, issue);
					}
					yOffset = newYOffset;
				}
				if(item.HasSubMenuItems) {
					AddLinksForSubMenuItems(issue, pictureBox, ref yOffset, ref newYOffset, item.ContentProvider);
				}
			}
		}
		/// <summary>
		/// Matches the message text exactly. The buttons are placed 5 px right of and 2 px above
		/// the given control, and SetDupCodeButtonPosition later recomputes their Left.
		/// </summary>
		private void AddDuplicateCodeNavButtons(CodeIssue issue, Control suppressTriangle) {
			if(issue.Message != "Duplicate code")
				return;
			int x = suppressTriangle.Right + 5;
			int y = suppressTriangle.Top - 2;
			Point p = new Point(x, y);
			DuplicateCodeNavButtonFactory.AddButtons(this, issue, p, ref _DupCodeButtonIndex);
		}
		/// <summary>
		/// Appends the bound key names in parentheses, separated by commas; for keys F6 and
		/// Shift+F6 the result is "Next issue (F6, Shift+F6)". With no bound keys the plain text is
		/// returned, and a direction other than Forward or Backward gives an empty string.
		/// </summary>
		private string GetNavigationButtonToolTip(NavigateDirection direction) {
			string toolTip = string.Empty;
			string actionName = string.Empty;
			if(direction == NavigateDirection.Forward) {
				toolTip = "Next issue";
				actionName = "NextIssue";
			} else if(direction == NavigateDirection.Backward) {
				toolTip = "Previous issue";
				actionName = "PreviousIssue";
			}
			if(!string.IsNullOrEmpty(actionName)) {
				string[] keys = CodeRush.Key.ActionToKeyNames(actionName);
				if(keys != null && keys.Length > 0) {
					int size = keys.Length;
					string keyString = " (";
					for(int i = 0; i < size; i++) {
						keyString += keys[i];
						if(i < size - 1)
							keyString += ", ";
					}
					keyString += ")";
					toolTip += keyString;
				}
			}
			return toolTip;
		}
		/// <summary>
		/// Keeps the largest right edge so that CreateControls can size the window to fit every
		/// control.
		/// </summary>
		private void UpdateMaxWidth(Control control) {
			int width = control.Left + control.Width;
			if(width > _MaxWidth) {
				_MaxWidth = width;
			}
		}
		/// <summary>
		/// Retargets the shared fix context at the given issue's range, the same step that preview
		/// and execution perform.
		/// </summary>
		void IPrepareCodeIssueFixContext.PrepareContext(CodeIssue issue) {
			PrepareContextForIssue(issue);
		}
		SmartTagContext IPrepareCodeIssueFixContext.GetContext() {
			return CodeRush.SmartTags.CodeFixContext;
		}
		/// <summary>
		/// Adds nothing when the issue is null or cannot be reported, and then newYOffset keeps the
		/// value the caller passed. The link sits at x 43 and is widened to its measured text when
		/// needed.
		/// </summary>
		private void AddReportIssueLabel(CodeIssue issue, int yOffset, ref int newYOffset) {
			if(issue == null) {
				return;
			}
			if(!issue.CanReportIssue) {
				return;
			}
			const string caption = "Report issue";
			ActionLink lbl = new ActionLink(caption);
			lbl.Location = new Point(43, yOffset + 1);
			Size s = GetTextSize(caption, lbl.Font);
			int width = s.Width;
			if(lbl.Width < width) {
				lbl.Size = new Size(width, lbl.Height);
			}
			lbl.Margin = new Padding(0, 0, INT_DescriptionXOffset, 0);
			lbl.MouseClick += delegate (object sender, MouseEventArgs e) {
				// CleanUp nulls the maps before Hide runs, so the selection reset inside Hide
				// finds no provider whose preview it would need to hide.
				CleanUp();
				this.Hide();
				issue.ReportIssue();
			};
			Controls.Add(lbl);
			this.UpdateMaxWidth(lbl);
			_TabNavigation.Add(lbl);
			_ArrowsNavigation.Add(lbl);
			newYOffset = yOffset + INT_NewLineIncreaseStep;
		}
		/// <summary>
		/// The counter is post-incremented, so 8 items produce 8 links, while 10 items produce 8
		/// links and a "..." label. The sub-menu item is selected on the shared provider before
		/// each link is created from it.
		/// </summary>
		private void AddLinksForSubMenuItems(CodeIssue issue, ImageWithOpactiy pictureBox, ref int yOffset, ref int newYOffset, ContentProvider fix) {
			int counter = 0;
			var subMenuItems = fix.GetSubMenuItems();
			foreach(SubMenuItem subMenuItem in subMenuItems) {
				if(counter++ >= MAX_SUBMENUITEMS) {
					CreateCodeFixLabel("...", null, yOffset, out newYOffset);
					yOffset = newYOffset;
					break;
				}
				fix.SetSelectedSubMenuItem(subMenuItem);
				ActionLink lblIssueFix = CreateIssueFixLink(fix, subMenuItem.Caption, yOffset, pictureBox, out newYOffset);
				// Sub-menu links are indented 15 px past the fix column, which puts them at x 43.
				lblIssueFix.Location = new Point(lblIssueFix.Location.X + INT_SubmenuXOffset, lblIssueFix.Location.Y);
				if(lblIssueFix != null) {
					_Fixes.Add(lblIssueFix, fix);
					_FixesSubMenus.Add(lblIssueFix, subMenuItem);
					_IssuesList.Add(lblIssueFix, issue);
				}
				yOffset = newYOffset;
			}
		}
		/// <summary>
		/// Fix links start at x 28 and are widened only when the measured text is wider than the
		/// control. Hovering selects the link and clicking runs it.
		/// </summary>
		private ActionLink CreateIssueFixLink(ContentProvider fix, string displayName, int yOffset, ImageWithOpactiy pictureBox, out int newYOffset) {
			ActionLink lbl = new ActionLink(fix, displayName);
			lbl.Location = new Point(INT_FixXOffset, yOffset);
			Size s = GetTextSize(displayName, lbl.Font);
			int width = s.Width;
			if(lbl.Width < width) {
				lbl.Size = new Size(width, lbl.Height);
			}
			lbl.MouseEnter += new EventHandler(LinkLabel_MouseEnter);
			lbl.MouseLeave += new EventHandler(LinkLabel_MouseLeave);
			lbl.MouseHover += new EventHandler(LinkLabel_MouseHover);
			lbl.MouseClick += new MouseEventHandler(LinkLabel_LinkClicked);
			lbl.Margin = new Padding(0, 0, INT_DescriptionXOffset, 0);
			Controls.Add(lbl);
			this.UpdateMaxWidth(lbl);
			_TabNavigation.Add(lbl);
			_ArrowsNavigation.Add(lbl);
			newYOffset = yOffset + INT_NewLineIncreaseStep;
			return lbl;
		}
		/// <summary>
		/// Measures in pixels with typographic format and a maximum width of 1000. SizeF.ToSize
		/// truncates the fractional part.
		/// </summary>
		private Size GetTextSize(string displayText, Font font) {
			using(Graphics g = CreateGraphics()) {
				g.PageUnit = GraphicsUnit.Pixel;
				return g.MeasureString(displayText, font, 1000, StringFormat.GenericTypographic).ToSize();
			}
		}
		/// <summary>
		/// AutoSize is turned on, and then the size is set explicitly to the measured text. The +1
		/// shifts the label down one pixel within its row.
		/// </summary>
		private void SetLabelProperties(Control label, string displayText, int xPosition, int yOffset, Font font) {
			label.AutoSize = true;
			label.Font = font;
			label.ForeColor = CodeRush.Hints.Appearance.Messages.Foreground;
			label.Location = new Point(xPosition, yOffset + 1);
			label.Text = displayText;
			Size s = GetTextSize(displayText, font);
			label.Size = s;
		}
		/// <summary>
		/// Sets up a LinkLabel that repaints itself through LinkLabel_Paint and uses the same hover
		/// and click handlers as the action links.
		/// </summary>
		private void SetLinkLabelProperties(LinkLabel lblFix, string displayText, int xPosition, int yOffset) {
			SetLabelProperties(lblFix, displayText, xPosition, yOffset, new Font("Arial", 10));
			lblFix.LinkColor = _DefaultLinkColor;
			lblFix.MouseEnter += new EventHandler(LinkLabel_MouseEnter);
			lblFix.MouseLeave += new EventHandler(LinkLabel_MouseLeave);
			lblFix.MouseHover += new EventHandler(LinkLabel_MouseHover);
			lblFix.LinkClicked += new LinkLabelLinkClickedEventHandler(LinkLabel_LinkClicked);
			lblFix.Paint += new PaintEventHandler(LinkLabel_Paint);
		}
		private void CreateNoFixesLabel(object lastUnavailableReason, int yOffset, out int newYOffset) {
			CreateCodeFixLabel(STR_NoFixesAvailable, lastUnavailableReason, yOffset, out newYOffset);
		}
		private void CreateCodeFixLabel(string caption, object lastUnavailableReason, int yOffset, out int newYOffset) {
			CreateNonClickableLabel(caption, lastUnavailableReason, INT_FixXOffset, yOffset, out newYOffset);
		}
		/// <summary>
		/// These labels are never added to the navigation lists, so keyboard focus skips them. A
		/// why link is attached only when the reason is a non-empty string.
		/// </summary>
		private void CreateNonClickableLabel(string caption, object lastUnavailableReason, int xOffset, int yOffset, out int newYOffset) {
			Label notFixesAvailableLink = new Label();
			SetLabelProperties(notFixesAvailableLink, caption, xOffset, yOffset, new Font("Arial", 9));
			notFixesAvailableLink.ForeColor = CodeRush.Hints.Appearance.Messages.Description;
			if((lastUnavailableReason is String) && !string.IsNullOrEmpty((string)lastUnavailableReason)) {
				AddTheWhyUnavailableLink(lastUnavailableReason, notFixesAvailableLink);
			}
			Controls.Add(notFixesAvailableLink);
			UpdateMaxWidth(notFixesAvailableLink);
			newYOffset = yOffset + INT_NewLineIncreaseStep;
		}
		/// <summary>
		/// The why link is placed 20 px right of its label on the same row and becomes reachable by
		/// both Tab and the arrow keys.
		/// </summary>
		private void AddTheWhyUnavailableLink(object lastUnavailableReason, Label notFixesAvailableLink) {
			string msg = lastUnavailableReason as string;
			if(!string.IsNullOrEmpty(msg)) {
				WhyLinkLabel whyUnavailableLink = new WhyLinkLabel(msg);
				whyUnavailableLink.Location = new Point(notFixesAvailableLink.Location.X + notFixesAvailableLink.Width + 20, notFixesAvailableLink.Location.Y);
				UpdateMaxWidth(whyUnavailableLink);
				Controls.Add(whyUnavailableLink);
				UpdateMaxWidth(whyUnavailableLink);
				_TabNavigation.Add(whyUnavailableLink);
				_ArrowsNavigation.Add(whyUnavailableLink);
			}
		}
		/// <summary>
		/// The link is centred vertically on the title's height and sized to the exact text width.
		/// Tag holds the issue, which ShowSuppressionHint needs.
		/// </summary>
		private ActionLink CreateSuppressLink(CodeIssue issue, int xOffset, int yOffset, int issueLabelHeight, out int newYOffset) {
			const string caption = "suppress";
			ActionLink lblSuppress = new ActionLink(issue, caption);
			lblSuppress.Font = new Font("Arial", 8);
			lblSuppress.Location = new Point(xOffset, (issueLabelHeight - lblSuppress.Height) / 2 + yOffset);
			int width = GetTextSize(caption, lblSuppress.Font).Width;
			if(lblSuppress.Width != width) {
				lblSuppress.Size = new Size(width, lblSuppress.Height);
			}
			lblSuppress.MouseClick += (object s, MouseEventArgs e) => {
				ShowSuppressionHint(lblSuppress);
			};
			lblSuppress.Margin = new Padding(0, 0, INT_DescriptionXOffset, 0);
			lblSuppress.Tag = issue;
			Controls.Add(lblSuppress);
			UpdateMaxWidth(lblSuppress);
			newYOffset = yOffset + INT_NewLineIncreaseStep;
			return lblSuppress;
		}
		/// <summary>
		/// Placed at the given x and centred vertically on the text height minus one pixel. It is
		/// registered for Tab navigation and in _IssuesList but never in _Fixes, so Enter on it
		/// opens the suppression hint.
		/// </summary>
		private Control CreateSupressTriangle(CodeIssue issue, int issueCaptionOffset, int yOffset, int textHeight) {
			SuppressTriangle imgTriangle = new SuppressTriangle();
			int y = (textHeight - imgTriangle.Height) / 2 + yOffset - 1;
			imgTriangle.Location = new Point(issueCaptionOffset, y);
			imgTriangle.Click += new EventHandler(imgTriangle_Click);
			imgTriangle.MouseEnter += new EventHandler(LinkLabel_MouseEnter);
			imgTriangle.MouseLeave += new EventHandler(LinkLabel_MouseLeave);
			imgTriangle.MouseHover += new EventHandler(LinkLabel_MouseHover);
			imgTriangle.Tag = issue;
			Controls.Add(imgTriangle);
			UpdateMaxWidth(imgTriangle);
			_TabNavigation.Add(imgTriangle);
			_IssuesList.Add(imgTriangle, issue);
			return imgTriangle;
		}
		/// <summary>
		/// Does nothing unless the control's Tag is a CodeIssue. The unhook and hook pair leaves
		/// exactly one subscription, whether or not HideSuppressionsHint removed the earlier one.
		/// </summary>
		private void ShowSuppressionHint(Control control) {
			if(control == null) {
				return;
			}
			try {
				CodeIssue issue = control.Tag as CodeIssue;
				if(issue == null)
					return;
				_SelectedControl = control;
				UnhookSuppressionsHintEvents();
				HookSuppressionsHintEvents();
				_SuppressionsHint.Show(control, issue);
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		private void imgTriangle_Click(object sender, EventArgs e) {
			ShowSuppressionHint(sender as Control);
		}
		/// <summary>
		/// SetLabelProperties adds 1 to the y passed in, so y - 1 puts the title on the row's own
		/// offset. The measured size then replaces the typographic one.
		/// </summary>
		LabelControl CreateIssueLabel(CodeIssue issue, int yOffset) {
			LabelControl lblIssue = new LabelControl();
			lblIssue.ToolTip = issue.Provider.Description;
			lblIssue.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Horizontal;
			SetLabelProperties(lblIssue, issue.Message, INT_FixXOffset, yOffset - 1, new Font("Arial", 9));
			lblIssue.Size = MeasureString(lblIssue);
			return lblIssue;
		}
		/// <summary>
		/// Uses default string formatting rather than typographic, and falls back to PreferredSize
		/// when no Graphics is returned.
		/// </summary>
		private Size MeasureString(LabelControl control) {
			if(control == null)
				return Size.Empty;
			using(var g = control.CreateGraphics()) {
				if(g != null)
					return g.MeasureString(control.Text, control.Font).ToSize();
				return control.PreferredSize;
			}
		}
		/// <summary>
		/// The icon is 12 px square at x 9, 3 px below the row top. Its 0.7 opacity matches the
		/// value UnHighlightIssueIcon restores.
		/// </summary>
		ImageWithOpactiy CreateIssueBitmap(CodeIssue issue, int yOffset) {
			Point point = new Point(INT_XStartOffset, yOffset + 3);
			Size size = new Size(INT_IconSize, INT_IconSize);
			ImageWithOpactiy pictureBox = new ImageWithOpactiy(IssueImages.GetIssueImage(issue.Type));
			pictureBox.Location = point;
			pictureBox.Size = size;
			pictureBox.Opacity = 0.7F;
			Controls.Add(pictureBox);
			AddDragControl(pictureBox);
			return pictureBox;
		}
		/// <summary>
		/// The plural caption is used only for more than one issue.
		/// </summary>
		void UpdateCaption() {
			string caption;
			if(_Issues.Length > 1) {
				caption = STR_Issues;
			}
			else {
				caption = STR_Issue;
			}
			lblCaption.Text = caption;
		}
		/// <summary>
		/// The selected link and the other links are drawn differently; exceptions are logged
		/// instead of being thrown out of the paint event.
		/// </summary>
		private void LinkLabel_Paint(object sender, PaintEventArgs e) {
			try {
				LinkLabel label = sender as LinkLabel;
				if(label == null) {
					return;
				}
				if(label == _SelectedControl) {
					DrawSelectedLabel(e, label.Text, label.ClientRectangle);
				}
				else {
					DrawDefaultLabel(e, label.Text, label.ClientRectangle);
				}
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Clears the clip area to the back colour, draws the text, and adds two underlines 2 px
		/// apart. For text measuring 60 by 15, the lines run from (2,14) to (56,14) and from (2,16)
		/// to (56,16).
		/// </summary>
		private void DrawSelectedLabel(PaintEventArgs e, string text, Rectangle bounds) {
			using(Brush greenBrush = new SolidBrush(_SelectedLinkColor)) {
				using(Brush backgroundBrush = new SolidBrush(this.BackColor)) {
					e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);
				}
				using(Font font = new Font("Arial", 9)) {
					e.Graphics.DrawString(text, font, greenBrush, bounds);
					using(Pen underLine = new Pen(greenBrush)) {
						SizeF textSize = e.Graphics.MeasureString(text, font);
						Point capStart = new Point(2, (int)textSize.Height - 1);
						Point capEnd = new Point((int)textSize.Width - 4, (int)textSize.Height - 1);
						e.Graphics.DrawLine(underLine, capStart, capEnd);   //under the text
						capStart.Y += 2;
						capEnd.Y += 2;
						e.Graphics.DrawLine(underLine, capStart, capEnd);   //under the text
					}
				}
			}
		}
		/// <summary>
		/// Same as DrawSelectedLabel but with the default link colour and a single underline.
		/// </summary>
		private void DrawDefaultLabel(PaintEventArgs e, string text, Rectangle bounds) {
			using(Brush grayBrush = new SolidBrush(_DefaultLinkColor)) {
				using(Brush backgroundBrush = new SolidBrush(this.BackColor)) {
					e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);
				}
				using(Font font = new Font("Arial", 9)) {
					e.Graphics.DrawString(text, font, grayBrush, bounds);
					using(Pen underLine = new Pen(grayBrush)) {
						SizeF textSize = e.Graphics.MeasureString(text, font);
						Point capStart = new Point(2, (int)textSize.Height - 1);
						Point capEnd = new Point((int)textSize.Width - 4, (int)textSize.Height - 1);
						e.Graphics.DrawLine(underLine, capStart, capEnd);   //under the text
					}
				}
			}
		}
		void InvalidateLabel(Control linkLabel) {
			if(linkLabel != null) {
				linkLabel.Invalidate();
			}
		}
		/// <summary>
		/// Clears the preview flag even when there is nothing to hide. The control's provider is
		/// asked to hide the preview tied to this window's bounds.
		/// </summary>
		private void HidePreview(Control oldSelected) {
			_ShowingPreview = false;
			if(oldSelected == null) {
				return;
			}
			ContentProvider fix = GetContentProvider(oldSelected);
			if(fix == null) {
				return;
			}
			fix.HideContentPreview(new Rectangle(Location, Size), CodeRush.SmartTags.CodeFixContext);
		}
		/// <summary>
		/// Has a side effect: it selects the link's sub-menu item on the shared provider, or clears
		/// it for a plain link, so a later preview or execute acts on that choice. It returns null
		/// once CleanUp has cleared the maps.
		/// </summary>
		private ContentProvider GetContentProvider(Control label) {
			if(_Fixes == null || !(_Fixes.ContainsKey(label))) {
				return null;
			}
			ContentProvider fix = _Fixes[label];
			if(fix != null) {
				SubMenuItem subMenuItem;
				if(_FixesSubMenus.ContainsKey(label)) {
					subMenuItem = _FixesSubMenus[label];
				}
				else {
					subMenuItem = null;
				}
				fix.SetSelectedSubMenuItem(subMenuItem);
			}
			return fix;
		}
		CodeIssue GetCodeIssue(Control label) {
			if(_IssuesList == null || !(_IssuesList.ContainsKey(label))) {
				return null;
			}
			return _IssuesList[label];
		}
		/// <summary>
		/// Points the shared fix context at the issue's range in the text view held by the manager,
		/// with the caret at the range start.
		/// </summary>
		void PrepareContextForIssue(CodeIssue issue) {
			TextView initialTextView = CodeFixHintManager.Instance.InitialTextView;
			CodeRush.SmartTags.UpdateCodeFixContext(initialTextView, issue.Range.Start, issue.Range);
		}
		/// <summary>
		/// Needs both a provider and an issue; otherwise it returns and leaves the flag as it was.
		/// The context is prepared before the preview so the provider previews against the right
		/// issue.
		/// </summary>
		private void ShowPreview(Control selectedLabel) {
			if(selectedLabel == null) {
				_ShowingPreview = false;
				return;
			}
			ContentProvider fix = GetContentProvider(selectedLabel);
			CodeIssue issue = GetCodeIssue(selectedLabel);
			if(fix == null || issue == null) {
				return;
			}
			PrepareContextForIssue(issue);
			_ShowingPreview = true;
			SourceRange[] previewRanges;
			fix.ShowContentPreview(new Rectangle(Location, Size), CodeRush.SmartTags.CodeFixContext, out previewRanges);
			CorrectLocationIfNeeded(issue, previewRanges);
		}
		/// <summary>
		/// Makes the window topmost when it overlaps a code preview. It then moves to the best
		/// position around the preview ranges plus the issue range, shifting the cursor by the same
		/// amount: a window at (100,100) with the cursor at (130,120) moved to (300,50) puts the
		/// cursor at (330,70).
		/// </summary>
		void CorrectLocationIfNeeded(CodeIssue issue, SourceRange[] previewRanges) {
			if(IntersectsWithCodePreview()) {
				ChangeZOrder();
			}
			List<SourceRange> ranges = new List<SourceRange>(previewRanges);
			if(!ranges.Contains(issue.Range)) {
				ranges.Add(issue.Range);
			}
			Point best = CodePreviewWindowManager.GetNearestBestPosition(ranges, Bounds);
			if(Location != best) {
				int oldMouseX = Cursor.Position.X - this.Location.X;
				int oldMouseY = Cursor.Position.Y - this.Location.Y;
				this.Location = best;
				Cursor.Position = new Point(oldMouseX + best.X, oldMouseY + best.Y);
			}
		}
		bool IntersectsWithCodePreview() {
			return CodePreviewWindowManager.IntersectsWith(Bounds);
		}
		/// <summary>
		/// Makes the window topmost without moving, resizing or activating it.
		/// </summary>
		void ChangeZOrder() {
			DevExpress.CodeRush.Win32.NativeMethods.SetWindowPos((DevExpress.CodeRush.Win32.HWND)this.Handle, DevExpress.CodeRush.Win32.Constants.HWND_TOPMOST, 0, 0, 0, 0, DevExpress.CodeRush.Win32.WindowPosFlags.SWP_SHOWWINDOW | DevExpress.CodeRush.Win32.WindowPosFlags.SWP_NOACTIVATE | DevExpress.CodeRush.Win32.WindowPosFlags.SWP_NOSIZE | DevExpress.CodeRush.Win32.WindowPosFlags.SWP_NOMOVE);
		}
		private void ActivateViewIfNeeded(TextView textView) {
			if(textView == null)
				return;
			if(!textView.IsActive) {
				textView.Activate();
			}
		}
		/// <summary>
		/// Returns true when nothing is selected, when a fix ran, or when the control has neither
		/// fix nor issue. It returns false when the suppression hint opened or an exception was
		/// logged. The provider and issue are read before CleanUp clears the maps, and the window
		/// is hidden before the fix runs.
		/// </summary>
		private bool ExecuteSelectedAndHideIfNeeded() {
			try {
				if(_SelectedControl == null) {
					return true;
				}
				HidePreview(_SelectedControl);
				ContentProvider fix = GetContentProvider(_SelectedControl);
				CodeIssue issue = GetCodeIssue(_SelectedControl);
				if(fix != null && issue != null) {
					PrepareContextForIssue(issue);
					CleanUp();
					this.Hide();
					ActivateViewIfNeeded(CodeRush.SmartTags.CodeFixContext.TextView);
					fix.Execute(CodeRush.SmartTags.CodeFixContext);
					CodeRush.Issues.RemoveCodeIssue(issue);
				} else if(fix == null && issue != null) {
					_SuppressionsHint.Show(_SelectedControl, issue);
					return false;
				}
				return true;
			}
			catch(Exception ex) {
				Log.SendException(ex);
				return false;
			}
		}
		/// <summary>
		/// Clears the old control's selected or focused flag and sets it on the new one. Both are
		/// repainted, and the old preview is hidden before the new one is shown. Passing null only
		/// clears the selection.
		/// </summary>
		public void UpdateSelectedLabel(Control linkSender) {
			try {
				Control oldSelectedControl = _SelectedControl;
				if(oldSelectedControl is ActionLink) {
					(oldSelectedControl as ActionLink).Selected = false;
				}
				if(oldSelectedControl is SuppressTriangle) {
					(oldSelectedControl as SuppressTriangle).IsFocused = false;
				}
				_SelectedControl = linkSender;
				if(_SelectedControl is ActionLink) {
					(_SelectedControl as ActionLink).Selected = true;
				} else if(_SelectedControl is SuppressTriangle) {
					(_SelectedControl as SuppressTriangle).IsFocused = true;
				}
				InvalidateLabel(oldSelectedControl);
				HidePreview(oldSelectedControl);
				InvalidateLabel(_SelectedControl);
				ShowPreview(_SelectedControl);
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Hover selects only when no preview is showing and the window is not hidden by Ctrl, so
		/// moving over other links does not replace an open preview.
		/// </summary>
		private void LinkLabel_MouseHover(object sender, System.EventArgs e) {
			if(_InnerHide) {
				return;
			}
			if(!_ShowingPreview) {
				UpdateSelectedLabel(sender as Control);
			}
		}
		private void LinkLabel_MouseEnter(object sender, EventArgs e) {
			try {
				HighlightIssueIcon(sender);
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// While a preview is shown, the selection is kept if the cursor has moved onto a preview
		/// window, tested with a 1 by 1 rectangle at the cursor.
		/// </summary>
		private void LinkLabel_MouseLeave(object sender, EventArgs e) {
			try {
				UnHighlightIssueIcon(sender);
				if(_InnerHide) {
					return;
				}
				if(_ShowingPreview) {
					bool intersects = CodePreviewWindowManager.IntersectsWith(new Rectangle(Cursor.Position, new Size(1, 1)));
					if(intersects) {
						return;
					}
				}
				UpdateSelectedLabel(null);
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Sets the selection directly, without UpdateSelectedLabel, so no preview is shown before
		/// the fix runs.
		/// </summary>
		private void LinkLabel_LinkClicked(object sender, EventArgs e) {
			try {
				_SelectedControl = sender as Control;
				ExecuteSelectedAndHideIfNeeded();
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		private void HighlightIssueIcon(object sender) {
			SetIssueIconOpacity(sender as Control, 1.0f);
		}
		private void UnHighlightIssueIcon(object sender) {
			SetIssueIconOpacity(sender as Control, 0.7f);
		}
		/// <summary>
		/// Issue icons are used directly, while titles find their icon through Tag; any other
		/// control is left unchanged. The value 1.0 highlights the icon and 0.7 restores it.
		/// </summary>
		private void SetIssueIconOpacity(Control control, float opacity) {
			if(control == null)
				return;
			ImageWithOpactiy imgTransparent = control as ImageWithOpactiy;
			if(imgTransparent == null) {
				imgTransparent = control.Tag as ImageWithOpactiy;
			}
			if(imgTransparent != null) {
				imgTransparent.Opacity = opacity;
			}
		}
		private void lblIssueCaption_MouseEnter(object sender, EventArgs e) {
			try {
				HighlightIssueIcon(sender);
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		private void lblIssueCaption_MouseLeave(object sender, EventArgs e) {
			try {
				UnHighlightIssueIcon(sender);
				IssueHighlighter.Instance.Stop();
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Highlighting starts only for titles mapped in _IssuesList, which are the DuplicateCode
		/// ones, and is not restarted when that issue is already the active one.
		/// </summary>
		private void lblIssueCaption_MouseHover(object sender, EventArgs e) {
			try {
				LabelControl label = sender as LabelControl;
				if(label == null)
					return;
				CodeIssue issue;
				if(_IssuesList == null || !_IssuesList.TryGetValue(label, out issue) || issue == null)
					return;
				if(issue != null && IssueHighlighter.Instance.ActiveIssue != issue) {
					IssueHighlighter.Instance.Start(issue);
				}
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Returns the first issue in CodeIssueRangeSorter order, or null when there are none.
		/// </summary>
		private CodeIssue GetFirstIssue() {
			CodeIssue[] sortedIssues = GetSortedByRangeIssues(_Issues);
			if(sortedIssues == null || sortedIssues.Length == 0) {
				return null;
			}
			return sortedIssues[0];
		}
		private CodeIssue GetLastIssue() {
			CodeIssue[] sortedIssues = GetSortedByRangeIssues(_Issues);
			if(sortedIssues == null || sortedIssues.Length == 0) {
				return null;
			}
			int size = sortedIssues.Length;
			return sortedIssues[size - 1];
		}
		/// <summary>
		/// Sorts a copy, so _Issues keeps its order; null or empty input gives an empty array.
		/// </summary>
		private CodeIssue[] GetSortedByRangeIssues(CodeIssue[] issues) {
			if(issues == null || issues.Length == 0) {
				return new CodeIssue[0];
			}
			List<CodeIssue> sortedIssues = new List<CodeIssue>(issues);
			sortedIssues.Sort(new CodeIssueRangeSorter());
			return sortedIssues.ToArray();
		}
		/// <summary>
		/// Previous starts from the first issue by range and Next from the last, so the Prev and
		/// Next buttons step outward from this hint's group.
		/// </summary>
		private CodeIssue GetPreviousIssue() {
			CodeIssue topIssue = GetFirstIssue();
			return CodeRush.Issues.GetPreviousIssue(topIssue);
		}
		private CodeIssue GetNextIssue() {
			CodeIssue topIssue = GetLastIssue();
			return CodeRush.Issues.GetNextIssue(topIssue);
		}
		/// <summary>
		/// Every NavigateToIssue overload passes its arguments straight to the manager singleton.
		/// </summary>
		public void NavigateToIssue(CodeIssue nextIssue) {
			CodeFixHintManager.Instance.NavigateToIssue(nextIssue);
		}
		public void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, bool setMouseCursorPos, bool moveHintAboveTheCode) {
			CodeFixHintManager.Instance.NavigateToIssue(targetFilePath, targetPoint, setMouseCursorPos, moveHintAboveTheCode);
		}
		public void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, CodeIssue issue, bool setMouseCursorPos, bool moveHintAboveTheCode) {
			CodeFixHintManager.Instance.NavigateToIssue(targetFilePath, targetPoint, issue, setMouseCursorPos, moveHintAboveTheCode);
		}
		public void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, CodeIssue issue, bool moveHintAboveTheCode, TargetButtonMouseCursorPosition mouseCursorPosition) {
			CodeFixHintManager.Instance.NavigateToIssue(targetFilePath, targetPoint, issue, moveHintAboveTheCode, mouseCursorPosition);
		}
		/// <summary>
		/// Finds the next Tab entry after the selection that also exists in the arrow list,
		/// wrapping to the start, and returns its index in the arrow list. With Tab list [A, T, B],
		/// arrow list [A, B] and T selected, B is found and 1 is returned.
		/// </summary>
		private int GetNextSelectedPositionFromTabList() {
			int oldTabIndex = _TabNavigation.IndexOf(_SelectedControl);
			int newPosition = 0;
			for(int i = oldTabIndex + 1; i < _TabNavigation.Count; i++) {
				newPosition = _ArrowsNavigation.IndexOf(_TabNavigation[i]);
				if(newPosition != -1) {
					return newPosition;
				}
			}
			for(int i = 0; i < oldTabIndex; i++) {
				newPosition = _ArrowsNavigation.IndexOf(_TabNavigation[i]);
				if(newPosition != -1) {
					return newPosition;
				}
			}
			return newPosition;
		}
		/// <summary>
		/// Mirror of the next-position search: it walks backward from the selection, then wraps
		/// from the end.
		/// </summary>
		private int GetPreviousSelectedPositionFromTabList() {
			int oldTabIndex = _TabNavigation.IndexOf(_SelectedControl);
			int newPosition = 0;
			for(int i = oldTabIndex - 1; i > -1; i--) {
				newPosition = _ArrowsNavigation.IndexOf(_TabNavigation[i]);
				if(newPosition != -1) {
					return newPosition;
				}
			}
			for(int i = _TabNavigation.Count - 1; i > oldTabIndex; i--) {
				newPosition = _ArrowsNavigation.IndexOf(_TabNavigation[i]);
				if(newPosition != -1) {
					return newPosition;
				}
			}
			return newPosition;
		}
		/// <summary>
		/// An empty or cleared list hides the window. With nothing selected it picks the first
		/// entry; a selection that only exists in the Tab list is mapped through
		/// GetNextSelectedPositionFromTabList; past the last entry it wraps to the first.
		/// </summary>
		private void NavigateNext(bool tabIsUsed) {
			List<Control> list = GetNavigationList(tabIsUsed);
			if(list == null || list.Count < 1) {
				Hide();
				return;
			}
			if(_SelectedControl == null) {
				UpdateSelectedLabel(list[0]);
				return;
			}
			int index = list.IndexOf(_SelectedControl);
			if(index == -1 && !tabIsUsed) {
				index = GetNextSelectedPositionFromTabList();
				UpdateSelectedLabel(list[index]);
				return;
			}
			if(index == list.Count - 1) {
				UpdateSelectedLabel(list[0]);
				return;
			}
			UpdateSelectedLabel(list[index + 1]);
		}
		/// <summary>
		/// Mirror of NavigateNext: with nothing selected it picks the last entry, and before the
		/// first entry it wraps to the last.
		/// </summary>
		private void NavigatePrevious(bool tabIsUsed) {
			List<Control> list = GetNavigationList(tabIsUsed);
			if(list == null || list.Count < 1) {
				Hide();
				return;
			}
			if(_SelectedControl == null) {
				UpdateSelectedLabel(list[list.Count - 1]);
				return;
			}
			int index = list.IndexOf(_SelectedControl);
			if(index == -1 && !tabIsUsed) {
				index = GetPreviousSelectedPositionFromTabList();
				UpdateSelectedLabel(list[index]);
				return;
			}
			if(index == 0) {
				UpdateSelectedLabel(list[list.Count - 1]);
				return;
			}
			UpdateSelectedLabel(list[index - 1]);
		}
		private List<Control> GetNavigationList(bool tabIsUsed) {
			if(tabIsUsed) {
				return _TabNavigation;
			}
			return _ArrowsNavigation;
		}
		private bool CanNavigate(bool tabIsUsed) {
			List<Control> list = GetNavigationList(tabIsUsed);
			return list != null && list.Count > 0;
		}
		/// <summary>
		/// A normal hide deactivates the window, drops the key handlers and clears state. A hide
		/// caused by Ctrl only hides the window, so the selection and previews survive until Ctrl
		/// is released.
		/// </summary>
		public override void Hide() {
			if(!_InnerHide) {
				_IsActive = false;
				UnsubscribeEventsCore();
				base.Hide();
				ClearOnHide();
			} else {
				base.Hide();
			}
		}
		void HideSuppressionsHint() {
			UnhookSuppressionsHintEvents();
			_SuppressionsHint.HideSupressionMenuIfNeeded();
		}
		/// <summary>
		/// Resetting the selection to null also hides any open preview. The timer's Tick handler is
		/// removed so a pending close check cannot run after the window hides.
		/// </summary>
		private void ClearOnHide() {
			HideSuppressionsHint();
			UpdateSelectedLabel(null);
			UnsubscribeEvents();
			tmrClose.Tick -= new EventHandler(tmrClose_Tick);
			IssueHighlighter.Instance.Stop();
		}
		private void UnsubscribeEvents() {
			if(_HandlingKeyPressed) {
				_HandlingKeyPressed = false;
				UnsubscribeEventsCore();
			}
		}
		/// <summary>
		/// Removes all three key handlers. Removing a handler that was never added is a no-op for
		/// .NET events, so this can run more than once.
		/// </summary>
		private void UnsubscribeEventsCore() {
			EventNexus.KeyPressed -= new KeyPressedEventHandler(ehKeyPressed);
			EventNexus.KeyDown -= new KeyDownEventHandler(ehKeyDown);
			EventNexus.KeyUp -= new KeyUpEventHandler(ehKeyUp);
		}
		private void HookSuppressionsHintEvents() {
			if(_SuppressionsHint == null) {
				return;
			}
			_SuppressionsHint.SuppressionsShow += new EventHandler(_SuppressionsHint_SuppressionsShow);
			_SuppressionsHint.SuppressionsHide += new EventHandler(_SuppressionsHint_SuppressionsHide);
		}
		private void UnhookSuppressionsHintEvents() {
			if(_SuppressionsHint == null) {
				return;
			}
			_SuppressionsHint.SuppressionsShow -= new EventHandler(_SuppressionsHint_SuppressionsShow);
			_SuppressionsHint.SuppressionsHide -= new EventHandler(_SuppressionsHint_SuppressionsHide);
		}
		/// <summary>
		/// Checks the mouse position once, 250 ms from now, through tmrClose_Tick.
		/// </summary>
		public void HideIfMouseNotInArea() {
			tmrClose.Interval = 250;
			tmrClose.Start();
		}
		/// <summary>
		/// After this call, the lookups return null and the navigation lists are null, so keyboard
		/// navigation hides the window instead of moving.
		/// </summary>
		public void CleanUp() {
			_TabNavigation = null;
			_ArrowsNavigation = null;
			_Fixes = null;
			_IssuesList = null;
			_Issues = null;
			if(_PreviewWindows != null) {
				_PreviewWindows.Clear();
				_PreviewWindows = null;
			}
		}
		public void AddPreviewHint(MessageHintBase hint) {
			if(_PreviewWindows != null) {
				_PreviewWindows.Add(hint);
			}
		}
		public NavigateDirection NavigateDirection { get { return _NavigateDirection; } }
		/// <summary>
		/// Cursor tracking is on only while the window is visible and Ctrl is not held.
		/// </summary>
		public bool CursorTrackingEnabled {
			get {
				return Visible && !(_CTRLKeyIsDown);
			}
		}
		void _SuppressionsHint_SuppressionsHide(object sender, EventArgs e) {
			if(SuppressionsHintShow != null) {
				SuppressionsHintShow(sender, EventArgs.Empty);
			}
		}
		void _SuppressionsHint_SuppressionsShow(object sender, EventArgs e) {
			if(SuppressionsHintHide != null) {
				SuppressionsHintHide(sender, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Moving the window closes the suppression hint, which would otherwise stay at its old
		/// position.
		/// </summary>
		void CodeFixHint_LocationChanged(object sender, EventArgs e) {
			HideSuppressionsHint();
		}
		/// <summary>
		/// Keys are ignored while the window is hidden or inactive, or while the suppression hint
		/// is active. Navigation keys are eaten only when the relevant list has entries. Enter with
		/// nothing selected selects the first control. Esc is eaten and hides the window; any other
		/// key hides it and passes through.
		/// </summary>
		private void ehKeyPressed(KeyPressedEventArgs ea) {
			if(!Visible || !_IsActive) {
				return;
			}
			if(_SuppressionsHint.IsActive) {
				return;
			}
			switch(ea.KeyCode) {
				case 9://Tab
					if(CanNavigate(true)) {
						ea.EatKey();
					}
					if(ea.ShiftKeyDown) {
						NavigatePrevious(true);
					}
					else {
						NavigateNext(true);
					}
					break;
				case 13://Enter
					if(CanNavigate(false)) {
						ea.EatKey();
					}
					if(_SelectedControl == null) {
						NavigateNext(false);
					}
					else {
						ExecuteSelectedAndHideIfNeeded();
					}
					break;
				case 37:
				case 38://left, up arrows
					if(CanNavigate(false)) {
						ea.EatKey();
					}
					NavigatePrevious(false);
					break;
				case 39:
				case 40://right, down arrows
					if(CanNavigate(false)) {
						ea.EatKey();
					}
					NavigateNext(false);
					break;
				case 27://Esc
					ea.EatKey();
					Hide();
					break;
				default:
					Hide();
					break;
			}
		}
		/// <summary>
		/// The timer fires once. The window stays open while the mouse is over it or over the
		/// active suppression hint, and hides otherwise.
		/// </summary>
		void tmrClose_Tick(object sender, EventArgs e) {
			try {
				tmrClose.Stop();
				Point pt = MousePosition;
				Rectangle bounds = new Rectangle(Location, Size);
				if(bounds.Contains(pt)) {
					return;
				}
				if(_SuppressionsHint.IsActive) {
					if(_SuppressionsHint.Bounds.Contains(pt)) {
						return;
					}
				}
				Hide();
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// The direction is stored before navigating and is exposed through the NavigateDirection
		/// property.
		/// </summary>
		private void btnPrevIssue_Click(object sender, EventArgs e) {
			_NavigateDirection = NavigateDirection.Backward;
			CodeIssue previousIssue = GetPreviousIssue();
			NavigateToIssue(previousIssue);
		}
		private void btnNextIssue_Click(object sender, EventArgs e) {
			_NavigateDirection = NavigateDirection.Forward;
			CodeIssue nextIssue = GetNextIssue();
			NavigateToIssue(nextIssue);
		}
		/// <summary>
		/// The menu's items are cleared each time it closes.
		/// </summary>
		private void ctxSuppressMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e) {
			ctxSuppressMenu.Items.Clear();
		}
		/// <summary>
		/// Resets the Ctrl and activity flags and detaches the key handlers, whichever way the form
		/// was closed.
		/// </summary>
		private void CodeFixHint_FormClosing(object sender, FormClosingEventArgs e) {
			HidePreview(_SelectedControl);
			_CTRLKeyIsDown = false;
			_InnerHide = false;
			_IsActive = false;
			UnsubscribeEvents();
			UnsubscribeEventsCore();
		}

		/// <summary>
		/// The controls are repositioned here because the final width is known only once the window
		/// is shown. _IsActive is set last, after the key handlers are attached.
		/// </summary>
		private void CodeFixHint_Shown(object sender, EventArgs e) {
			EventNexus.KeyPressed += new KeyPressedEventHandler(ehKeyPressed);
			EventNexus.KeyDown += new KeyDownEventHandler(ehKeyDown);
			EventNexus.KeyUp += new KeyUpEventHandler(ehKeyUp);
			RepositionControls();
			_IsActive = true;
		}
		public void RepositionControls() {
			SetNavigationButtonsPosition();
			SetDupCodeButtonPosition();
		}
		/// <summary>
		/// Puts each duplicate-code button at Width - 21 * multiplier. With Width 200, multiplier 1
		/// gives 179 and multiplier 2 gives 158.
		/// </summary>
		private void SetDupCodeButtonPosition() {
			foreach(Control control in this.Controls) {
				DuplicateCodeNavButton duplCodeButton = control as DuplicateCodeNavButton;
				if(duplCodeButton != null) {
					int multiplier = duplCodeButton.GetMiltiplierPosition();
					duplCodeButton.Left = this.Width - (16 * multiplier) - (5 * multiplier);
				}
			}
		}
		/// <summary>
		/// Releasing Ctrl after it was held shows this window and its preview windows again.
		/// </summary>
		private void ehKeyUp(KeyUpEventArgs ea) {
			if(!_IsActive) {
				return;
			}
			if(!ea.CtrlKeyDown && _CTRLKeyIsDown) {
				_CTRLKeyIsDown = false;
				_InnerHide = false;
				SetHintWindowsVisibility(true);
			}
		}
		/// <summary>
		/// The first Ctrl press while active hides this window and its preview windows; repeated
		/// key-downs while Ctrl is held change nothing.
		/// </summary>
		private void ehKeyDown(KeyDownEventArgs ea) {
			if(!_IsActive) {
				return;
			}
			if(ea.CtrlKeyDown && !_CTRLKeyIsDown) {
				_CTRLKeyIsDown = true;
				_InnerHide = true;
				SetHintWindowsVisibility(false);
			}
		}
		/// <summary>
		/// Disposed preview windows are skipped.
		/// </summary>
		private void SetHintWindowsVisibility(bool visible) {
			this.Visible = visible;
			if(_PreviewWindows != null) {
				foreach(MessageHintBase hint in _PreviewWindows) {
					if(!hint.IsDisposed) {
						hint.Visible = visible;
					}
				}
			}
		}

		/// <summary>
		/// Moving over the window background is treated like leaving a link, so the selection
		/// clears unless the cursor is over a preview.
		/// </summary>
		private void CodeFixHint_MouseMove(object sender, MouseEventArgs e) {
			LinkLabel_MouseLeave(sender, e);
		}
		public SimpleButton ButtonPrevIssue {
			get { return this.btnPrevIssue; }
		}
		public SimpleButton ButtonNextIssue {
			get { return this.btnNextIssue; }
		}
	}
}
