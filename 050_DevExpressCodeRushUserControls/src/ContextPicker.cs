/*
 * Builds a tree of contexts from the backslash-separated paths of context providers and lets the
 * user cycle each node's check state by clicking its state image. A node's state is kept only in
 * its StateImageIndex, because the CheckState values double as indices into Images16x16; the
 * legend labels use the same indices. Each state change is pushed down to all descendants and up
 * through the ancestors, and an ancestor becomes Mixed when its children differ. GetData and
 * SetData round-trip the selected and excluded paths, with optional parameters in parentheses. A
 * static clipboard lets the context menu copy that data between pickers, and a hint controller
 * shows provider descriptions on hover.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Text;
using System.IO;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;
using System.ComponentModel;

namespace DevExpress.CodeRush.UserControls
{
	///<summary>
	/// A UserControl that contains a <see cref="TreeList"/> for displaying a list of <see cref="IContextProvider">contexts</see> with 
	/// the ability to pick a <see cref="CheckState">selected</see> and <see cref="CheckState">excluded</see>.
	///</summary>
	public class ContextPicker : ZenmeRixUserControlInternal, IContextPicker
	{
		#region Constants...
		///<summary>
		/// Start of context command.
		///</summary>
		const char TextCommandBegin = '«';
		///<summary>
		/// End of context command.
		///</summary>
		const char TextCommandEnd = '»';
		#endregion
		#region Variables...
		/// <summary>
		/// Single-column tree in which every node created by Add carries a ContextPickerNodeData in
		/// its Tag and its check state in StateImageIndex.
		/// </summary>
		private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList contextTree;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn _Column;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl legend;
		private System.Windows.Forms.ContextMenu cmContext;
		private System.Windows.Forms.MenuItem miContextCopyContext;
		private System.Windows.Forms.MenuItem miContextParameters;
		private System.Windows.Forms.MenuItem miPasteContext;
		private System.Windows.Forms.MenuItem menuItem1;
		/// <summary>
		/// Shared by every ContextPicker in the process; it stays null until CopyContext runs, so
		/// PasteContext does nothing before that.
		/// </summary>
		private static CodeRush.Core.ContextPickerData _Clipboard;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl4;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl3;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
		/// <summary>
		/// When false, toggling goes from Selected straight back to Ignored and the Excluded legend
		/// label is hidden.
		/// </summary>
		private bool _FourState = true;
		private bool _ShowLegend = true;
		private string _IgnoredLegend = "Ignored";
		private string _MixedLegend = "Mixed";
		private string _SelectedLegend = "Selected";
		private string _ExcludedLegend = "Excluded";
		/// <summary>
		/// Path prefixes that Add uses to filter providers; they are stored without a trailing
		/// directory separator.
		/// </summary>
		private StringCollection _RootContexts = new StringCollection();
		private DescriptionHintController _HintController;
		#endregion

		#region Constructors...
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ContextPicker()
		{
			// The hint controller is created after the designer setup; the mouse handlers read it
			// without a null check, so it must exist before the control gets mouse input.
			InitializeComponent();
			InitializeVariables();
		}
		#endregion
		#region Methods...
		#region Designer generated methods
		/// <summary>
		/// Designer layout. The legend labels' ImageIndex values equal the CheckState enum values,
		/// so each legend icon matches the state image drawn on the nodes; the column sorts
		/// ascending through contextTree_CompareNodeValues.
		/// </summary>
		private void InitializeComponent()
		{
			this.contextTree = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this._Column = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.cmContext = new System.Windows.Forms.ContextMenu();
			this.miContextCopyContext = new System.Windows.Forms.MenuItem();
			this.miPasteContext = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miContextParameters = new System.Windows.Forms.MenuItem();
			this.legend = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			this.labelControl4 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.labelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.contextTree)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.legend)).BeginInit();
			this.legend.SuspendLayout();
			this.SuspendLayout();
			// 
			// contextTree
			// 
			this.contextTree.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this._Column});
			this.contextTree.ContextMenu = this.cmContext;
			this.contextTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.contextTree.Location = new System.Drawing.Point(0, 0);
			this.contextTree.LookAndFeel.Style = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelStyle.UltraFlat;
			this.contextTree.Name = "contextTree";
			this.contextTree.OptionsBehavior.Editable = false;
			this.contextTree.OptionsBehavior.ShowToolTips = false;
			this.contextTree.OptionsView.ShowColumns = false;
			this.contextTree.OptionsView.ShowHorzLines = false;
			this.contextTree.OptionsView.ShowIndicator = false;
			this.contextTree.OptionsView.ShowVertLines = false;
			this.contextTree.Size = new System.Drawing.Size(337, 200);
			this.contextTree.StateImageList = this.Images16x16;
			this.contextTree.TabIndex = 0;
			this.contextTree.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.contextTree_CompareNodeValues);
			this.contextTree.CustomDrawNodeButton += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeButtonEventHandler(this.contextTree_CustomDrawNodeButton);
			this.contextTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.contextTree_MouseDown);
			this.contextTree.MouseLeave += new System.EventHandler(this.contextTree_MouseLeave);
			this.contextTree.MouseHover += new System.EventHandler(this.contextTree_MouseHover);
			this.contextTree.MouseMove += new System.Windows.Forms.MouseEventHandler(this.contextTree_MouseMove);
			// 
			// _Column
			// 
			this._Column.MinWidth = 33;
			this._Column.Name = "_Column";
			this._Column.OptionsColumn.AllowFocus = false;
			this._Column.OptionsColumn.AllowMove = false;
			this._Column.OptionsColumn.AllowMoveToCustomizationForm = false;
			this._Column.SortOrder = System.Windows.Forms.SortOrder.Ascending;
			this._Column.Visible = true;
			this._Column.VisibleIndex = 0;
			// 
			// cmContext
			// 
			this.cmContext.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miContextCopyContext,
            this.miPasteContext,
            this.menuItem1,
            this.miContextParameters});
			// 
			// miContextCopyContext
			// 
			this.miContextCopyContext.Index = 0;
			this.miContextCopyContext.Text = "Copy Context";
			this.miContextCopyContext.Click += new System.EventHandler(this.miContextCopyContext_Click);
			// 
			// miPasteContext
			// 
			this.miPasteContext.Index = 1;
			this.miPasteContext.Text = "Paste Context";
			this.miPasteContext.Click += new System.EventHandler(this.miPasteContext_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.Text = "-";
			// 
			// miContextParameters
			// 
			this.miContextParameters.Index = 3;
			this.miContextParameters.Text = "Parameters...";
			this.miContextParameters.Click += new System.EventHandler(this.miContextParameters_Click);
			// 
			// legend
			// 
			this.legend.Controls.Add(this.labelControl4);
			this.legend.Controls.Add(this.labelControl3);
			this.legend.Controls.Add(this.labelControl2);
			this.legend.Controls.Add(this.labelControl1);
			this.legend.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.legend.Location = new System.Drawing.Point(0, 200);
			this.legend.Name = "legend";
			this.legend.Size = new System.Drawing.Size(337, 27);
			this.legend.TabIndex = 2;
			// 
			// labelControl4
			// 
			this.labelControl4.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelControl4.Appearance.ImageIndex = 166;
			this.labelControl4.Appearance.ImageList = this.Images16x16;
			this.labelControl4.Dock = System.Windows.Forms.DockStyle.Left;
			this.labelControl4.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftCenter;
			this.labelControl4.Location = new System.Drawing.Point(209, 4);
			this.labelControl4.Name = "labelControl4";
			this.labelControl4.Size = new System.Drawing.Size(59, 20);
			this.labelControl4.TabIndex = 3;
			this.labelControl4.Text = "Ignored";
			// 
			// labelControl3
			// 
			this.labelControl3.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelControl3.Appearance.ImageIndex = 168;
			this.labelControl3.Appearance.ImageList = this.Images16x16;
			this.labelControl3.Dock = System.Windows.Forms.DockStyle.Left;
			this.labelControl3.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftCenter;
			this.labelControl3.Location = new System.Drawing.Point(150, 4);
			this.labelControl3.Name = "labelControl3";
			this.labelControl3.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
			this.labelControl3.Size = new System.Drawing.Size(59, 20);
			this.labelControl3.TabIndex = 2;
			this.labelControl3.Text = "Mixed";
			// 
			// labelControl2
			// 
			this.labelControl2.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelControl2.Appearance.ImageIndex = 167;
			this.labelControl2.Appearance.ImageList = this.Images16x16;
			this.labelControl2.Dock = System.Windows.Forms.DockStyle.Left;
			this.labelControl2.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftCenter;
			this.labelControl2.Location = new System.Drawing.Point(76, 4);
			this.labelControl2.Name = "labelControl2";
			this.labelControl2.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
			this.labelControl2.Size = new System.Drawing.Size(74, 20);
			this.labelControl2.TabIndex = 1;
			this.labelControl2.Text = "Excluded";
			// 
			// labelControl1
			// 
			this.labelControl1.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelControl1.Appearance.ImageIndex = 165;
			this.labelControl1.Appearance.ImageList = this.Images16x16;
			this.labelControl1.Dock = System.Windows.Forms.DockStyle.Left;
			this.labelControl1.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftCenter;
			this.labelControl1.Location = new System.Drawing.Point(4, 4);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
			this.labelControl1.Size = new System.Drawing.Size(72, 20);
			this.labelControl1.TabIndex = 0;
			this.labelControl1.Text = "Selected";
			// 
			// ContextPicker
			// 
			this.Controls.Add(this.contextTree);
			this.Controls.Add(this.legend);
			this.Name = "ContextPicker";
			this.Size = new System.Drawing.Size(337, 227);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.contextTree)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.legend)).EndInit();
			this.legend.ResumeLayout(false);
			this.legend.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		private void InitializeVariables()
		{
			_HintController = new DescriptionHintController();
		}
		#region Custom Draw Nodes
		/// <summary>
		/// Replaces the expand button with an 8x8 box one pixel in from the bounds, with a minus
		/// when expanded and a plus when collapsed; setting Handled suppresses the default drawing.
		/// </summary>
		private void contextTree_CustomDrawNodeButton(object sender, CustomDrawNodeButtonEventArgs e)
		{
			TreeList lTree = (TreeList)sender;
			// With XP themes active the handler leaves Handled false, so the themed button is
			// drawn as usual.
			if (lTree.LookAndFeel.UseWindowsXPTheme && WXPaint.Painter.ThemesEnabled)
				return;

			Rectangle lRect = e.Bounds;

			lRect.X++;
			lRect.Y++;
			lRect.Height = 8;
			lRect.Width = 8;

			Pen lFrame = SystemPens.ControlDark;
			Pen lSymbols = SystemPens.WindowFrame;
			Brush lBackground = SystemBrushes.Window;
			var g = e.Graphics;
			g.FillRectangle(lBackground, lRect);
			g.DrawRectangle(lFrame, lRect);
			// The horizontal bar from X+2 to X+6 at the box's middle row is the minus; the
			// vertical bar added for collapsed nodes turns it into a plus.
			g.DrawLine(lSymbols, lRect.X + 2, lRect.Y + 4, lRect.X + 6, lRect.Y + 4);
			if (!e.Expanded)
				g.DrawLine(lSymbols, lRect.X + 4, lRect.Y + 2, lRect.X + 4, lRect.Y + 6);
			e.Handled = true;
		}
		#endregion
		/// <summary>
		/// Joins the parts with commas, for example ["Editor","Tools"] gives "Editor,Tools"; an
		/// empty array gives an empty string and a null array throws. The only caller shown passes
		/// false for quoteCommas.
		/// </summary>
		private string ConvertToCSV(string[] parts, bool quoteCommas)
		{
			if (parts == null)
				throw new ArgumentNullException("parts");
			if (parts.Length == 0)
				return string.Empty;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < parts.Length; i++)
			{
				if (i > 0)
					sb.Append(',');
				if (quoteCommas && parts[i].IndexOf(',') < 0)
					sb.Append("\"" + parts[i] + "\"");
				else
					sb.Append(parts[i]);
			}
			return sb.ToString();
		}
		/// <summary>
		/// Splits on commas outside quoted runs. A part that begins with a double quote runs
		/// through commas up to an unescaped closing quote, and the quotes stay in the part. With
		/// lookForCmdQuote, a part that begins with « likewise runs to ». Example: a,"b,c",d gives
		/// [a, "b,c", d].
		/// </summary>
		private string[] ParseCSV(string commaSeparatedString, bool lookForCmdQuote)
		{
			StringCollection parts = new StringCollection();
			StringBuilder sb = new StringBuilder();
			bool parsingQuote = false;
			bool parsingCmdQuote = false;
			for (int i = 0; i < commaSeparatedString.Length; i++)
			{
				// Quotes are recognised only at the start of a part, when the builder is empty, so
				// a quote in the middle of a part is ordinary text.
				if ((sb.Length == 0) && (commaSeparatedString[i] == '"'))
				{
					sb.Append(commaSeparatedString[i]);
					parsingQuote = true;
				}
				else if ((sb.Length == 0) && (commaSeparatedString[i] == TextCommandBegin) && lookForCmdQuote)
				{
					sb.Append(commaSeparatedString[i]);
					parsingCmdQuote = true;
				}
				else if (parsingQuote)
				{
					// A quote preceded by a backslash keeps the quoted run open; both characters
					// stay in the output. Index i-1 is valid here because the opening quote was
					// consumed at an earlier index.
					if ((commaSeparatedString[i] == '"') && (commaSeparatedString[i - 1] != '\\'))
						parsingQuote = false;
					sb.Append(commaSeparatedString[i]);
				}
				else if (parsingCmdQuote)
				{
					if (commaSeparatedString[i] == TextCommandEnd)
						parsingCmdQuote = false;
					sb.Append(commaSeparatedString[i]);
				}
				else if (commaSeparatedString[i] == ',')
				{
					parts.Add(sb.ToString());
					sb.Length = 0;
				}
				else
					sb.Append(commaSeparatedString[i]);
			}
			// The last part is added unconditionally, so "" yields [""] and "a," yields ["a", ""].
			parts.Add(sb.ToString());

			string[] result = new string[parts.Count];
			parts.CopyTo(result, 0);
			return result;
		}
		private string[] ParseCSV(string commaSeparatedString)
		{
			return ParseCSV(commaSeparatedString, false);
		}
		/// <summary>
		/// The result reports whether parentheses were found. Without them paramsStr is empty and
		/// ParseCSV returns a single empty string, not an empty array.
		/// </summary>
		private bool SeparateParams(ref string text, out string[] parameters)
		{
			string paramsStr;
			bool result = SeparateParams(ref text, out paramsStr);
			parameters = ParseCSV(paramsStr, true);
			return result;
		}
		/// <summary>
		/// Splits at the first '(' when the text ends with ')'. For example, "Editor\Code(x,y)"
		/// leaves text as "Editor\Code" and returns "x,y". Because the first '(' is used, any later
		/// parentheses stay inside the parameters. When there is no match, text is unchanged and
		/// parameters is empty.
		/// </summary>
		private bool SeparateParams(ref string text, out string parameters)
		{
			int paramsStart = text.IndexOf("(");
			if ((paramsStart > -1) && text.EndsWith(")"))
			{
				parameters = text.Substring(paramsStart + 1);
				parameters = parameters.Substring(0, parameters.Length - 1);
				text = text.Substring(0, paramsStart);
				return true;
			}
			parameters = string.Empty;
			return false;
		}
		///<summary>
		/// Keeps the tree's enabled state in sync with the control.
		///</summary>
		/// <param name="ea"></param>
		protected override void OnEnabledChanged(EventArgs ea)
		{
			base.OnEnabledChanged(ea);
			// The tree is a child control, so it is set explicitly to follow the user control's
			// Enabled value.
			contextTree.Enabled = this.Enabled;
		}
		#endregion
		#region Properties...
		/// <summary>
		/// If true, there will be 4 checkbox states (ignored, mixed, selected, and excluded), otherwise there will be only the first 3.
		/// </summary>
		[Description("If true, there will be 4 checkbox states (ignored, mixed, selected, and excluded), otherwise there will be only the first 3."), DefaultValue(true)]
		public bool FourState
		{
			get
			{
				return _FourState;
			}
			set
			{
				_FourState = value;
				// Refreshing the legend shows or hides the Excluded label to match the new mode.
				LegendChanged();
			}
		}
		/// <summary>
		/// Shows or hides the legend panel directly; unlike the legend text properties it does not
		/// call LegendChanged.
		/// </summary>
		public bool ShowLegend
		{
			get
			{
				return _ShowLegend;
			}
			set
			{
				_ShowLegend = value;
				legend.Visible = _ShowLegend;
			}
		}
		[Description("Legend text for the Ignored state"), DefaultValue("Ignored")]
		public string IgnoredLegend
		{
			get
			{
				return _IgnoredLegend;
			}
			set
			{
				_IgnoredLegend = value;
				LegendChanged();
			}
		}
		/// <summary>
		/// Legend text for the Mixed state.
		/// </summary>
		[Description("Legend text for the Mixed state."), DefaultValue("Mixed")]
		public string MixedLegend
		{
			get
			{
				return _MixedLegend;
			}
			set
			{
				_MixedLegend = value;
				LegendChanged();
			}
		}
		/// <summary>
		/// Legend text for the Selected state.
		/// </summary>
		[Description("Legend text for the Selected state."), DefaultValue("Selected")]
		public string SelectedLegend
		{
			get
			{
				return _SelectedLegend;
			}
			set
			{
				_SelectedLegend = value;
				LegendChanged();
			}
		}
		/// <summary>
		/// Legend text for the Excluded state.
		/// </summary>
		[Description("Legend text for the Excluded state."), DefaultValue("Excluded")]
		public string ExcludedLegend
		{
			get
			{
				return _ExcludedLegend;
			}
			set
			{
				_ExcludedLegend = value;
				LegendChanged();
			}
		}
		/// <summary>
		/// Getter joins the roots with commas. Setter replaces the list: "Editor\,Tools" becomes
		/// [Editor, Tools]. An empty string leaves the list empty, which makes Add accept every
		/// provider.
		/// </summary>
		public string RootContext
		{
			get
			{
				string[] temp = new string[_RootContexts.Count];
				_RootContexts.CopyTo(temp, 0);
				return ConvertToCSV(temp, false);
			}
			set
			{
				_RootContexts.Clear();
				if (value != string.Empty)
				{
					string[] temp = ParseCSV(value);
					_RootContexts.AddRange(temp);
				}
				for (int i = 0; i < _RootContexts.Count; i++)
				{
					string item = _RootContexts[i];
					// Only one trailing separator is removed. Add then appends a backslash itself
					// when it tests a root as a prefix.
					if ((item.EndsWith(Path.DirectorySeparatorChar.ToString())) || (item.EndsWith(Path.AltDirectorySeparatorChar.ToString())))
						_RootContexts[i] = _RootContexts[i].Substring(0, _RootContexts[i].Length - 1);
				}
			}
		}
		public Color LegendBackground
		{
			get
			{
				return legend.BackColor;
			}
			set
			{
				legend.BackColor = value;
				// The labels are rewritten and the legend height recomputed after a colour change.
				LegendChanged();
			}
		}
		public Font LegendFont
		{
			get
			{
				// Only the first label's font is read. The setter gives the same font to all four
				// labels so they stay identical.
				return labelControl1.Font;
			}
			set
			{
				labelControl1.Font = value;
				labelControl2.Font = value;
				labelControl3.Font = value;
				labelControl4.Font = value;
				// A new font can change the label height, and LegendChanged sets the legend panel
				// to that height plus 6 pixels.
				LegendChanged();
			}
		}
		#endregion
		#region Events...
		/// <summary>
		/// Occurs when the node's <see cref="CheckState"/> has been changed.
		/// </summary>
		public event EventHandler CheckStateChanged;
		/// <summary>
		/// Raised after a user toggle, a paste or a parameter edit; SetData and Clear do not raise
		/// it on their own.
		/// </summary>
		private void TriggerCheckStateChanged()
		{
			if (CheckStateChanged != null)
				CheckStateChanged(this, EventArgs.Empty);
		}
		#endregion
		#region Event Trappers
		/// <summary>
		/// labelControl1 to labelControl4 show Selected, Excluded, Mixed and Ignored, matching
		/// their ImageIndex values; the Excluded label is visible only in four-state mode.
		/// </summary>
		private void LegendChanged()
		{
			labelControl1.Text = _SelectedLegend;
			labelControl2.Text = _ExcludedLegend;
			labelControl2.Visible = _FourState;
			labelControl3.Text = _MixedLegend;
			labelControl4.Text = _IgnoredLegend;
			legend.Height = labelControl1.Height + 6;
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Scans only the direct children of the given collection, with no recursion. If several
		/// children share a NodeName the last one wins; null means no match.
		/// </summary>
		public TreeListNode FindNode(TreeListNodes nodes, string nodeName)
		{
			TreeListNode result = null;
			foreach (TreeListNode node in nodes)
				if (node.Tag is ContextPickerNodeData)
					if (((ContextPickerNodeData)node.Tag).NodeName == nodeName)
						result = node;
			return result;
		}
		/// <summary>
		/// Adds a given context to the list.
		/// </summary>
		/// <param name="iContextProvider"></param>
		public void Add(IContextProvider iContextProvider)
		{
			// Works out the path to insert. With a single matching root the root prefix is
			// stripped, so roots [Editor] and "Editor\Code\InComment" give "Code\InComment". With
			// several roots the full path is kept. A provider that matches no root is skipped.
			string temp = "";
			string contextPath = iContextProvider.ContextPath;
			if (_RootContexts.Count > 0)
			{
				foreach (string context in _RootContexts)
				{
					// The backslash after the root is required, so root "Edit" does not match
					// "Editor\Code", and a path equal to the root itself is skipped.
					if (contextPath.StartsWith(context + "\\"))
					{
						if (_RootContexts.Count == 1)
						{
							temp = contextPath.Substring(context.Length + 1);
							break;
						}
						else
						{
							temp = contextPath;
							break;
						}
					}
				}
				if (temp == "")
					return;
			}
			else
				temp = contextPath;
			string[] lSplitPath = temp.Split('\\');
			string[] lDisplayText = iContextProvider.DisplayPath.Split('\\');
			// Display segments are used only when their count matches the path's; otherwise the
			// path segments double as display text.
			if (lDisplayText.Length != lSplitPath.Length)
				lDisplayText = lSplitPath;
			TreeListNode lParent = null;
			TreeListNodes lParentCollection = contextTree.Nodes;
			// Walks down one level per segment, reusing existing nodes. At the first missing
			// segment it creates that node and every remaining one as a chain, tags the deepest
			// one and returns. If every segment already exists, the loop ends with no change.
			for (int i = 0; i < lSplitPath.Length; i++)
			{
				lParent = FindNode(lParentCollection, lSplitPath[i]);
				if (lParent == null)
				{
					TreeListNode lParentNode = lParentCollection.ParentNode;
					for (int j = i; j < lSplitPath.Length; j++)
					{
						if (lParentNode == null)
							lParentNode = contextTree.AppendNode(new object[] { lDisplayText[j] }, -1, 0, -1, 0);
						else
							lParentNode = contextTree.AppendNode(new object[] { lDisplayText[j] }, lParentNode.Id, 0, -1, 0);
						lParentNode.Tag = new ContextPickerNodeData(lSplitPath[j], lDisplayText[j]);
					}
					// Only the deepest new node receives DataPath and Description. Intermediate
					// nodes keep an empty DataPath, so they are never reported by WalkTreePaths
					// and cannot take parameters; an existing node reached again by a later
					// provider does not gain a DataPath.
					ContextPickerNodeData lData = (ContextPickerNodeData)lParentNode.Tag;
					lData.DataPath = contextPath;
					lData.Description = iContextProvider.Description;
					lParentNode.Tag = lData;
					return;
				}
				lParentCollection = lParent.Nodes;
			}
		}
		/// <summary>
		/// Appends the NodeName of each node in the given state. Because of the else-if, a matching
		/// node's children are not visited, so a fully selected parent reports only its own name. A
		/// Mixed parent is descended into. lResult must start empty to avoid a leading separator.
		/// </summary>
		public void WalkTree(TreeListNodes aNodes, int aStateIndex, ref string lResult, string aSeparator)
		{
			foreach (TreeListNode lNode in aNodes)
			{
				if (lNode.Tag is ContextPickerNodeData &&
					lNode.StateImageIndex == aStateIndex)
				{
					ContextPickerNodeData lData = (ContextPickerNodeData)lNode.Tag;
					if (lResult != "")
						lResult = lResult + aSeparator;
					lResult = lResult + lData.NodeName;
				}
				else if (lNode.Nodes != null)
					WalkTree(lNode.Nodes, aStateIndex, ref lResult, aSeparator);
			}
		}
		/// <summary>
		/// Returns the currently selected nodes as a comma-delimitted string.
		/// </summary>
		/// <returns></returns>
		public string GetSelected()
		{
			string result = "";
			const string aSeparator = ", ";

			WalkTree(contextTree.Nodes, (int)CheckState.Selected, ref result, aSeparator);

			return result;
		}
		/// <summary>
		///  Returns the currently excluded nodes as a comma-delimitted string.
		/// </summary>
		/// <returns></returns>
		public string GetExcluded()
		{
			string result = "";
			const string aSeparator = ", ";

			WalkTree(contextTree.Nodes, (int)CheckState.Excluded, ref result, aSeparator);

			return result;
		}
		///<summary>
		/// Returns an empty string.
		///</summary>
		/// <returns></returns>
		public string GetDescription()
		{
			return GetDescription(contextTree.Nodes);
		}
		private string GetDescription(TreeListNodes aNodes)
		{
			return "";
		}

		/// <summary>
		/// Unlike WalkTree, this visits every node, including children of matching ones, but
		/// collects only nodes with a non-empty DataPath. Parameters are appended as
		/// DataPath(params), for example "Editor\Code(x)", the form SeparateParams splits again in
		/// SetData.
		/// </summary>
		public void WalkTreePaths(TreeListNodes nodes, int stateIndex, StringCollection paths)
		{
			foreach (TreeListNode node in nodes)
			{
				if (node.Tag is ContextPickerNodeData &&
					node.StateImageIndex == stateIndex)
				{
					ContextPickerNodeData data = (ContextPickerNodeData)node.Tag;
					if (data.DataPath != "")
					{
						string tempPath = data.DataPath;
						string parameters = data.Parameters;
						if (parameters != "")
							tempPath = tempPath + "(" + parameters + ")";
						paths.Add(tempPath);
					}
				}
				if (node.Nodes != null)
					WalkTreePaths(node.Nodes, stateIndex, paths);
			}
		}
		/// <summary>
		/// Returns the currently selected nodes as a <see cref="StringCollection"/>.
		/// </summary>
		/// <returns></returns>
		public StringCollection GetSelectedPaths()
		{
			StringCollection result = new StringCollection();
			WalkTreePaths(contextTree.Nodes, (int)CheckState.Selected, result);
			return result;
		}
		/// <summary>
		/// Returns the currently excluded nodes as a <see cref="StringCollection"/>.
		/// </summary>
		/// <returns></returns>
		public StringCollection GetExcludedPaths()
		{
			StringCollection result = new StringCollection();
			WalkTreePaths(contextTree.Nodes, (int)CheckState.Excluded, result);
			return result;
		}
		/// <summary>
		/// Casts the Tag directly, so the node must carry ContextPickerNodeData; column 0 then
		/// shows the display name with any parameters.
		/// </summary>
		private void UpdateNodeText(TreeListNode node)
		{
			ContextPickerNodeData data = (ContextPickerNodeData)node.Tag;
			node.SetValue(0, data.NodeDisplayName);
		}
		/// <summary>
		/// Depth-first search for the first node whose DataPath equals the path exactly. That node
		/// gets the parameters, its text and the state, with the state pushed to its children and
		/// ancestors. Returning true stops the search; a path not in the tree changes nothing and
		/// returns false.
		/// </summary>
		private bool SetNodeState(TreeListNodes nodes, string dataPath, string parameters, CheckState checkState)
		{
			foreach (TreeListNode node in nodes)
			{
				if (node.Tag is ContextPickerNodeData)
				{
					ContextPickerNodeData data = (ContextPickerNodeData)node.Tag;
					if (data.DataPath == dataPath)
					{
						contextTree.BeginUpdate();
						data.Parameters = parameters;
						UpdateNodeText(node);
						try
						{
							SetNodeCheckState(node, checkState);
							SetChildNodeCheckState(node, checkState);
							// Ancestors are updated last, so their sibling scan sees the node's
							// new state.
							SetParentNodeCheckState(node, checkState);
						}
						finally
						{
							contextTree.EndUpdate();
						}
						return true;
					}
				}
				if ((node.Nodes != null) && SetNodeState(node.Nodes, dataPath, parameters, checkState))
					return true;
			}
			return false;
		}
		/// <summary>
		/// The result holds new collections built on each call, in the same form SetData reads.
		/// </summary>
		public ContextPickerData GetData()
		{
			ContextPickerData result = new ContextPickerData();
			result.Selected = GetSelectedPaths();
			result.Excluded = GetExcludedPaths();

			return result;
		}

		private ContextPickerNodeData GetNodeData()
		{
			return GetNodeData(contextTree.FocusedNode);
		}
		private ContextPickerNodeData GetNodeData(TreeListNode treeListNode)
		{
			if (treeListNode != null && treeListNode.Tag != null && treeListNode.Tag is ContextPickerNodeData)
				return treeListNode.Tag as ContextPickerNodeData;
			return null;
		}
		private ContextPickerNodeData GetNodeDataUnderCursor(TreeList list, out TreeListNode node)
		{
			node = null;

			if (list == null) return null;
			// Cursor.Position is in screen coordinates, so it is converted to the tree's client
			// coordinates before hit testing.
			System.Drawing.Point point = list.PointToClient(System.Windows.Forms.Cursor.Position);
			TreeListHitInfo hitInfo = list.CalcHitInfo(point);
			if (hitInfo == null) return null;
			node = hitInfo.Node;
			return GetNodeData(hitInfo.Node);
		}
		/// <summary>
		/// Recurses through the whole subtree. It relies on every node carrying
		/// ContextPickerNodeData, as Add gives to each node it creates; otherwise GetNodeData
		/// returns null.
		/// </summary>
		private void ClearParams(TreeListNode aNode)
		{
			GetNodeData(aNode).Parameters = "";
			UpdateNodeText(aNode);
			foreach (TreeListNode node in aNode.Nodes)
				ClearParams(node);
		}
		/// <summary>
		/// Only the focused node with a DataPath, which is the deepest node created by Add, can
		/// take parameters.
		/// </summary>
		public bool CurrentNodeCanHaveParams()
		{
			ContextPickerNodeData data = GetNodeData();
			return (data != null) && (data.DataPath != "");
		}
		/// <summary>
		/// Clears the list. All nodes will be <see cref="CheckState.Ignored"/>.
		/// </summary>
		public void Clear()
		{
			// Calling SetFamilyCheckState on a root sets every descendant; the parent step returns
			// at once because a root has no parent.
			contextTree.BeginUnboundLoad();
			try
			{
				foreach (TreeListNode node in contextTree.Nodes)
				{
					SetFamilyCheckState(node, CheckState.Ignored);
					ClearParams(node);
				}
			}
			finally
			{
				contextTree.EndUnboundLoad();
			}
		}
		public void SetData(ContextPickerData data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			// Clearing first means any state not listed in the data ends up Ignored. Selected
			// entries are applied before Excluded ones, so a path listed in both ends Excluded;
			// each entry can also turn its ancestors Mixed.
			Clear();

			string paramsStr;

			for (int i = 0; i < data.Selected.Count; i++)
			{
				string selected = data.Selected[i];
				// The return value is not needed: without parentheses the path is left unchanged
				// and paramsStr is empty, which SetNodeState stores as no parameters.
				SeparateParams(ref selected, out paramsStr);
				SetNodeState(contextTree.Nodes, selected, paramsStr, CheckState.Selected);
			}

			for (int i = 0; i < data.Excluded.Count; i++)
			{
				string excluded = data.Excluded[i];
				SeparateParams(ref excluded, out paramsStr);
				SetNodeState(contextTree.Nodes, excluded, paramsStr, CheckState.Excluded);
			}

			// With nothing checked the whole tree is opened; otherwise only branches leading to
			// Selected or Mixed nodes are opened.
			if ((data.Selected.Count == 0) && (data.Excluded.Count == 0))
				contextTree.ExpandAll();
			else
				ExpandMinimum(contextTree.Nodes);

			// Focuses the first root and scrolls to the top so the view starts at the beginning
			// after loading.
			if (contextTree.Nodes.Count > 0)
			{
				contextTree.SetFocusedNode(contextTree.Nodes[0]);
				contextTree.TopVisibleNodeIndex = 0;
			}
		}
		/// <summary>
		/// Selected and Mixed nodes are expanded and searched further. Any other node is collapsed
		/// without visiting its children, so their own expansion is left as it was.
		/// </summary>
		private void ExpandMinimum(TreeListNodes aNodes)
		{
			foreach (TreeListNode lNode in aNodes)
			{
				CheckState lCheckState = GetNodeCheckState(lNode);

				if (lCheckState == CheckState.Mixed || lCheckState == CheckState.Selected)
				{
					lNode.Expanded = true;
					ExpandMinimum(lNode.Nodes);
				}
				else
					lNode.Expanded = false;
			}

		}
		/// <summary>
		/// The point goes straight to CalcHitInfo; the caller passes the mouse event's coordinates,
		/// which are client coordinates of the tree.
		/// </summary>
		private TreeListNode GetNodeAtPosition(TreeList aTreeList, Point aScreenPos)
		{
			TreeListNode aNode = null;

			if (aTreeList != null)
			{
				TreeListHitInfo lHitInfo = aTreeList.CalcHitInfo(aScreenPos);

				if (lHitInfo != null)
					aNode = lHitInfo.Node;
			}
			return aNode;
		}
		#endregion
		#region Event Trappers
		private void contextTree_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A right click focuses the node under the mouse before the context menu opens, so
			// Parameters acts on that node through FocusedNode.
			if (e.Button == MouseButtons.Right)
			{
				TreeListNode lNode = GetNodeAtPosition(contextTree, new Point(e.X, e.Y));

				if (lNode != null)
				{
					contextTree.Focus();

					contextTree.SetFocusedNode(lNode);
				}
			}
			if (e.Button == MouseButtons.Left)
			{
				TreeListHitInfo hitInfo = contextTree.CalcHitInfo(new Point(e.X, e.Y));

				// Only a click on the state image toggles the state; a click on the text just
				// focuses the node as usual.
				if (hitInfo.HitInfoType == HitInfoType.StateImage)
				{
					ToggleNodeCheckStateOption(contextTree, hitInfo.Node);
				}
			}
		}
		private void contextTree_MouseHover(object sender, EventArgs e)
		{
			// Shows the description of the node under the cursor. It does nothing when hints are
			// off, the tree is empty, a hint is already showing, or the cursor is over no tagged
			// node.
			if (!_HintController.ShowHint) return;

			TreeList list = sender as TreeList;
			if (list == null || list.Nodes.Count == 0 || _HintController.HintIsShown) return;

			TreeListNode node;
			ContextPickerNodeData data = GetNodeDataUnderCursor(list, out node);
			if (data == null) return;

			_HintController.InitiateHint(data.Description);
		}
		private void contextTree_MouseLeave(object sender, EventArgs e)
		{
			if (!_HintController.ShowHint) return;
			_HintController.HideHint();
		}
		private void contextTree_MouseMove(object sender, MouseEventArgs e)
		{
			if (!_HintController.ShowHint) return;
			_HintController.HandleMouseMove(contextTree, e);
		}
		#endregion
		#region Private Methods
		private CheckState GetNodeCheckState(TreeListNode aTreeListNode)
		{
			// The cast works because the enum values are the image indices stored on the node.
			return (CheckState)aTreeListNode.StateImageIndex;
		}
		private void ToggleNodeCheckStateOption(TreeList aTreeList, TreeListNode aTreeListNode)
		{
			CheckState lNew;
			CheckState lOld = GetNodeCheckState(aTreeListNode);

			// Cycle: Ignored or Mixed goes to Selected, Selected goes to Excluded in four-state
			// mode, and everything else, including Selected in three-state mode and any unnamed
			// value, goes to Ignored.
			if (lOld == CheckState.Mixed || lOld == CheckState.Ignored)
				lNew = CheckState.Selected;
			else if (lOld == CheckState.Selected && _FourState)
				lNew = CheckState.Excluded;
			else
				lNew = CheckState.Ignored;

			aTreeList.BeginUpdate();
			try
			{
				SetFamilyCheckState(aTreeListNode, lNew);
			}
			finally
			{
				aTreeList.EndUpdate();
			}
			TriggerCheckStateChanged();
		}
		/// <summary>
		/// The node is set before its ancestors, so the parent's sibling scan includes the node's
		/// new state.
		/// </summary>
		private void SetFamilyCheckState(TreeListNode aTreeListNode, CheckState aCheckState)
		{
			SetNodeCheckState(aTreeListNode, aCheckState);
			SetChildNodeCheckState(aTreeListNode, aCheckState);
			SetParentNodeCheckState(aTreeListNode, aCheckState);

		}
		private void SetNodeCheckState(TreeListNode aTreeListNode, CheckState aCheckStateOption)
		{
			aTreeListNode.StateImageIndex = (int)aCheckStateOption;
		}
		private void SetChildNodeCheckState(TreeListNode aTreeListNode, CheckState aCheckStateOption)
		{
			for (int i = 0; i < aTreeListNode.Nodes.Count; i++)
			{
				SetNodeCheckState(aTreeListNode.Nodes[i], aCheckStateOption);
				SetChildNodeCheckState(aTreeListNode.Nodes[i], aCheckStateOption);
			}
		}
		/// <summary>
		/// A parent takes the state when all its children share it, and becomes Mixed otherwise.
		/// The climb compares each level with the original state, not the parent's new value.
		/// Example: P has children X and Y, Y is already Selected and X is set Selected, so P
		/// becomes Selected; P's siblings are then compared with Selected to decide its parent.
		/// </summary>
		private void SetParentNodeCheckState(TreeListNode aTreeListNode, CheckState aCheckStateOption)
		{
			TreeListNode aParentTreeListNode = aTreeListNode.ParentNode;

			if (aParentTreeListNode == null)
				return;

			bool aSetSameCheckStateToParentNode = true;

			int aSibblingNodesCount = aParentTreeListNode.Nodes.Count;

			for (int i = 0; i < aSibblingNodesCount; i++)
			{
				if(!aCheckStateOption.Equals(GetNodeCheckState(aParentTreeListNode.Nodes[i])))
				{
					aSetSameCheckStateToParentNode = false;
					break;
				}
			}
			if(aSetSameCheckStateToParentNode)
			{
				SetNodeCheckState(aParentTreeListNode, aCheckStateOption);
			}
			else
			{
				SetNodeCheckState(aParentTreeListNode, CheckState.Mixed);
			}
			SetParentNodeCheckState(aParentTreeListNode, aCheckStateOption);
		}
		#endregion
		#region Sort Order...
		/// <summary>
		/// Sorts by NodeName, not by the displayed text, with the culture-aware string CompareTo;
		/// both Tags are cast directly.
		/// </summary>
		private void contextTree_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
		{
			ContextPickerNodeData node1 = (ContextPickerNodeData)e.Node1.Tag;
			ContextPickerNodeData node2 = (ContextPickerNodeData)e.Node2.Tag;
			e.Result = node1.NodeName.CompareTo(node2.NodeName);
		}
		#endregion
		#region Context Clipboard...
		///<summary>
		/// Clipboard used for copying and pasting context and parameters using the <see cref="ContextPicker"/> context menu represented as a <see cref="ContextPickerData"/> object.
		///</summary>
		public static ContextPickerData Clipboard
		{
			get
			{
				// Read-only from outside; only CopyContext assigns it.
				return _Clipboard;
			}
		}
		private void miContextCopyContext_Click(object sender, System.EventArgs e)
		{
			CopyContext();
		}
		private void miPasteContext_Click(object sender, System.EventArgs e)
		{
			PasteContext();
		}
		/// <summary>
		/// Sets all nodes' parameters and checkstates based on the <see cref="Clipboard"/> if it isn't <see langword="null"/>.
		/// </summary>
		public void PasteContext()
		{
			if (_Clipboard != null)
			{
				// Paths on the clipboard that do not exist in this tree are ignored by
				// SetNodeState, and CheckStateChanged is raised even if nothing matched.
				SetData(_Clipboard);
				TriggerCheckStateChanged();
			}
		}
		/// <summary>
		/// Copies the checkstates and parameters of all nodes to the <see cref="Clipboard"/>.
		/// </summary>
		public void CopyContext()
		{
			// GetData builds new collections, so later changes in this picker do not change the
			// copied data.
			_Clipboard = GetData();
		}
		#endregion
		#region Parameters...
		private void miContextParameters_Click(object sender, EventArgs e)
		{
			// When GetValues returns true, the edited string is stored and the node text is
			// redrawn as Name(params).
			if (CurrentNodeCanHaveParams())
			{
				ContextPickerNodeData data = GetNodeData();
				string currentStr = data.Parameters;
				if (currentStr == null)
					currentStr = "";

				if (GetParamValueForm.GetValues(data.NodeName, null, ref currentStr))
				{
					data.Parameters = currentStr;
					UpdateNodeText(contextTree.FocusedNode);
					TriggerCheckStateChanged();
				}
			}
		}
		#endregion
		#region Hint
		/// <summary>Get or set the value indicating whether the hint should be shown</summary>
		[Browsable(true), Category("Hint"), Description("Determinies if ContextPicker should display the hint for the context Descriptions.")]
		public bool ShowHint
		{
			// Hint settings are read and written straight through to the hint controller.
			get { return _HintController.ShowHint; }
			set { _HintController.ShowHint = value; }
		}

		/// <summary>Get or set the amount of time that hint appears on the screen before closing</summary>
		[Browsable(true), Category("Hint"), Description("Defines display time for the hint")]
		public int HintDisplayTime
		{
			get { return _HintController.HintDisplayTime; }
			set { _HintController.HintDisplayTime = value; }
		}

		/// <summary>Get or set the width of the hint window</summary>
		[Browsable(true), Category("Hint"), Description("Defines the width of the hint window")]
		public int HintWindowWidth
		{
			get { return _HintController.HintWindowWidth; }
			set { _HintController.HintWindowWidth = value; }
		}
		#endregion
		#region ContextPickerNodeData Class
		///<summary>
		/// Stores the node's name, display name, data path, parameters and description.
		///</summary>
		public class ContextPickerNodeData
		{
			private string _NodeName;
			private string _DisplayName;
			private string _Description;
			private string _DataPath;
			private string _Params;

			///<summary>
			/// Stores the nodes name (just the node's name), a node's displayname (unless customized, is the same as nodename), and 
			/// a node's path (<see cref="DataPath"/>, <see cref="Parameters"/>).
			///</summary>
			///<param name="nodeName"></param>
			///<param name="displayName"></param>
			public ContextPickerNodeData(string nodeName, string displayName)
			{
				_DisplayName = displayName;
				_NodeName = nodeName;
				// DataPath and parameters start as empty strings, which NodeDisplayName,
				// WalkTreePaths and CurrentNodeCanHaveParams compare with ""; Description starts
				// null until Add sets it.
				_DataPath = "";
				_Params = "";
			}
			///<summary>
			/// Just the node's name.
			///</summary>
			public string NodeName
			{
				get
				{
					return _NodeName;
				}
				set
				{
					_NodeName = value;
				}
			}
			/// <summary>
			/// Example: DisplayName "Code" with Parameters "x" gives "Code(x)"; empty parameters
			/// give just "Code".
			/// </summary>
			public string NodeDisplayName
			{
				get
				{
					if (Parameters != "")
						return string.Format("{0}({1})", DisplayName, Parameters);
					else
						return DisplayName;
				}
			}
			public string DataPath
			{
				get
				{
					return _DataPath;
				}
				set
				{
					_DataPath = value;
				}
			}
			public string Parameters
			{
				get
				{
					return _Params;
				}
				set
				{
					_Params = value;
				}
			}
			/// <summary>
			/// Stores information added to provider.
			/// </summary>
			public string Description
			{
				get
				{
					return _Description;
				}
				set
				{
					if (_Description == value) 
						return;
					_Description = value;
				}
			}
			///<summary>
			/// Represents a friendly display name for the contexts (e.g. <c>Inspection</c> vs. <c>Inspections</c>)
			///</summary>
			public string DisplayName
			{
				get
				{
					return _DisplayName;
				}
				set
				{
					_DisplayName = value;
				}
			}
		}
		#endregion
		///<summary>
		/// Represents the state of the check box.
		///</summary>
		public enum CheckState
		{
			/// <summary>
			/// These numbers are indices into Images16x16 and are stored directly in
			/// StateImageIndex; changing one changes that state's icon and how existing node states
			/// are read back.
			/// </summary>
			Ignored = 166,
			Mixed = 168,
			Selected = 165,
			Excluded = 167
		}
	}
}
