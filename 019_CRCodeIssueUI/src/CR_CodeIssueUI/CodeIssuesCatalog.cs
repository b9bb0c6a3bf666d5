/*
 * A user control that lists code issue providers in a tree list, one row per provider that has an
 * options item, with columns for name, enabled state, issue type, metric data and one check column
 * per supported language. Load builds TreeListElement wrappers from the options and providers,
 * adds any missing language columns, then refills the tree in unbound mode, skipping rows whose
 * names fail the text filter. Cell editors are chosen per cell in CustomNodeCellEdit, and each
 * editor's value-changed handler writes the new value back into the element tagged on the focused
 * node. The toolbar saves options to a file or loads them and reloads the tree, and both filter
 * controls go through ApplyFilter, which rebuilds the whole tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StaticAnalysisTools;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Container;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Data;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using RowStyle = System.Windows.Forms.RowStyle;

namespace CR_CodeIssueUI
{
    public class CodeIssuesCatalog : ZenmeRixUserControl
    {
        /// <summary>
        /// Language columns added so far. They are kept across Load calls so repeated loads reuse
        /// existing columns, and CustomNodeCellEdit and langCheckEdit use them to tell language
        /// cells from the fixed columns.
        /// </summary>
        private List<TreeListColumn> _LanguageColumns = new List<TreeListColumn>();
        /// <summary>
        /// Upper-cased filter text, or null when the box is empty; it is only consulted while
        /// _ApplyingFilter is true.
        /// </summary>
        private string _Filter = string.Empty;

        public CodeIssuesCatalog()
        {
            // The filter edit's events are hooked after InitializeComponent because txtFilter.Edit
            // is only assigned there; the issue type items are filled before any Load so the combo
            // can show every enum value.
            InitializeComponent();
            txtFilter.Edit.EditValueChanged += Edit_EditValueChanged;
            txtFilter.Edit.Enter += Edit_Enter;
            InitIssueTypeRepositoryItem();
            SetControlsState();
        }

        /// <summary>
        /// Sets the three read-only legend boxes to the check states they stand for: checked for
        /// Enabled, unchecked for Disabled, grayed for Not Supported.
        /// </summary>
        private void SetControlsState()
        {
            chDisabled.CheckState = CheckState.Unchecked;
            chEnabled.CheckState = CheckState.Checked;
            chNotSupported.CheckState = CheckState.Indeterminate;
        }

        /// <summary>
        /// Adds one combo item per CodeIssueType value, with an icon only when IssueImages returns
        /// a non-negative index.
        /// </summary>
        private void InitIssueTypeRepositoryItem()
        {
            foreach(CodeIssueType type in Enum.GetValues(typeof(CodeIssueType)))
            {
                var item = new ImageComboBoxItem(type);
                int imageIndex = IssueImages.GetIconIndex(type);
                if(imageIndex >= 0)
                    item.ImageIndex = imageIndex;
                riIssueTypeEdit.Items.Add(item);
            }
        }

        /// <summary>
        /// Returns null for a provider that has no item in the options, so LoadTreeListElements
        /// leaves it out of the tree.
        /// </summary>
        private TreeListElement GetTreeListElement(CodeIssueProviderOptions options, CodeIssueProvider provider)
        {
            var item = options.GetItemFor(provider);
            if(item == null) 
                return null;
            return new TreeListElement(provider, item, Languages);
        }

        private string[] _Languages;
        /// <summary>
        /// Computed once on first use and cached: the worker environment's supported languages
        /// mapped to language IDs, dropping any that map to null or empty.
        /// </summary>
        private string[] Languages
        {
            get
            {
                if(_Languages == null)
                {
                    _Languages = DevExpress.CodeRush.StaticAnalysisTools.CodeIssueWorkerEnvironment.SupportedLanguages
                       .Select(x => CodeRush.Language.GetLanguageID(x))
                       .Where(x => !string.IsNullOrEmpty(x)).ToArray();
                }
                return _Languages;
            }
        }

        /// <summary>
        /// Column names in the order the columns were added; GetNodeData receives them so each
        /// node's values line up with the language columns.
        /// </summary>
        private IEnumerable<string> LanguageColumnNames
        {
            get
            {
                if(_LanguageColumns == null)
                    yield break;
                foreach(var item in _LanguageColumns)
                    yield return item.Name;
            }
        }

        /// <summary>
        /// Linear match on column Name; returns null when no column has that name.
        /// </summary>
        private TreeListColumn FindColumnByName(string name)
        {
            foreach(TreeListColumn item in tlstProvidersTree.Columns)
            {
                if(item.Name == name)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Reuses an existing column with the same name without advancing columnIndex; otherwise
        /// appends a column with a centered header at columnIndex and increments it, so successive
        /// new columns sit side by side. Example: with Enabled at visible index 1, the first new
        /// language goes to 2 and the next to 3.
        /// </summary>
        private TreeListColumn AddColumn(string columnName, ref int columnIndex)
        {
            var result = FindColumnByName(columnName);
            if(result != null) return result;
            result = tlstProvidersTree.Columns.Add();
            result.Caption = columnName;
            result.Name = columnName;
            result.Visible = true;
            result.VisibleIndex = columnIndex;
            result.AppearanceHeader.Options.UseTextOptions = true;
            result.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            columnIndex++;
            return result;
        }

        private void LoadLanguageColumns()
        {
            // Depends on LoadTreeListElements having run first; with no element list it adds
            // nothing.
            if(_Elements == null)
                return;
            var langNames = new List<string>();
            // New language columns start right after the Enabled column.
            int nextColumnIndex = tlColumnEnabled.VisibleIndex + 1;
            foreach(var item in _Elements)
            {
                var supportedLangs = item.GetSupportedLanguages();
                foreach(var lang in supportedLangs)
                {
                    // langNames removes duplicates within this pass, so a language supported by
                    // many providers yields one column.
                    if(langNames.Contains(lang))
                        continue;
                    langNames.Add(lang);
                    var column = AddColumn(lang, ref nextColumnIndex);
                    if(!_LanguageColumns.Contains(column))
                        _LanguageColumns.Add(column);
                }               
            }
            // Placing new columns at visible indexes can shift Enabled, so it is put back at
            // position 1, next to Name.
            tlColumnEnabled.VisibleIndex = 1;
        }

        private List<TreeListElement> _Elements;

        private void LoadTreeListElements(CodeIssueProviderOptions options, IEnumerable<CodeIssueProvider> providers)
        {
            _Elements = new List<TreeListElement>();
            foreach(var item in providers)
            {
                var element = GetTreeListElement(options, item);
                if(element != null)
                    _Elements.Add(element);
            }
        }

        private CodeIssueProviderOptions _Options;
        private IEnumerable<CodeIssueProvider> _Providers;

        /// <summary>
        /// Order matters: elements are built first, then columns from them, then rows whose data
        /// follow LanguageColumnNames. Options and providers are kept so filtering and file loading
        /// can rebuild with the same providers.
        /// </summary>
        public void Load(CodeIssueProviderOptions options, IEnumerable<CodeIssueProvider> providers)
        {
            _Options = options;
            _Providers = providers;
            LoadTreeListElements(options, providers);
            LoadLanguageColumns();
            try
            {
                // Nodes are cleared and rebuilt between BeginUnboundLoad and EndUnboundLoad; the
                // finally block makes EndUnboundLoad run even if building a row throws.
                tlstProvidersTree.Nodes.Clear();
                tlstProvidersTree.BeginUnboundLoad();
                tlstProvidersTree.DataSource = null;
                foreach(var item in _Elements)
                {
                    if(!PassesThroughFilter(item.ProviderName))
                        continue;
                    var data = item.GetNodeData(LanguageColumnNames);
                    var node = tlstProvidersTree.AppendNode(data, -1);
                    // The element is stored in Tag; every edit handler reads it back from the
                    // focused node.
                    node.Tag = item;
                }
                tlstProvidersTree.BestFitColumns();
            }
            finally
            {
                tlstProvidersTree.EndUnboundLoad();
            }
        }

        public CodeIssueProviderOptions Options
        {
            get { return _Options; }
        }

        /// <summary>
        /// Issue type, metric type and enabled cells get their own editors. A language cell gets
        /// the read-only emptyCheckEdit when the node has no element or the element does not
        /// support that language, and the editable langCheckEdit otherwise; other columns keep
        /// their default editor.
        /// </summary>
        private void tlstProvidersList_CustomNodeCellEdit(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.GetCustomNodeCellEditEventArgs ea)
        {
            if(ea.Column == tlColumnIssueType)
            {
                ea.RepositoryItem = riIssueTypeEdit;
                return;
            }
            if(ea.Column == tlColumnMetricType)
            {
                // A new metric type editor is created on each request, and each one is subscribed
                // to the same handler.
                var metricTypeRepItem = new MetricTypeRepositoryItem();
                metricTypeRepItem.EditValueChanged += ehMetricTypeEditor_EditValueChanged;
                ea.RepositoryItem = metricTypeRepItem;
                return;
            }
            if(ea.Column == tlColumnEnabled)
            {
                ea.RepositoryItem = enabledCheckEdit;
                return;
            }
            if(_LanguageColumns.Contains(ea.Column) && (ea.Node != null))
            {
                var element = ea.Node.Tag as TreeListElement;
                if((element == null) || (!element.IsLanguageSupported(ea.Column.Name)))
                {
                    ea.RepositoryItem = emptyCheckEdit;
                    return;
                }
                ea.RepositoryItem = langCheckEdit;
            }
        }

        /// <summary>
        /// This and the following edit handlers act on the focused node's element and return
        /// quietly when there is no focused node, no element in its Tag, or the sender is not the
        /// expected editor type.
        /// </summary>
        private void ehMetricTypeEditor_EditValueChanged(object sender, EventArgs e)
        {
            TreeListNode focusedNode = this.tlstProvidersTree.FocusedNode;
            if(focusedNode == null) return;
            var element = focusedNode.Tag as TreeListElement;
            if(element == null) return;
            var ed = sender as ComboBoxEdit;
            if(ed == null)
                return;
            element.MetricType = (MetricType)ed.EditValue;
        }

        private void ehCodeIssueTypeEditor_EditValueChanged(object sender, EventArgs e)
        {
            TreeListNode focusedNode = this.tlstProvidersTree.FocusedNode;
            if(focusedNode == null) return;
            var element = focusedNode.Tag as TreeListElement;
            if(element == null) return;
            var ed = sender as ComboBoxEdit;
            if(ed == null) return;
            element.IssueType = (CodeIssueType)ed.EditValue;
            // The value is also written into the node's cell so the displayed issue type matches
            // the element.
            focusedNode.SetValue(tlColumnIssueType, element.IssueType);
        }

        private void langCheckEdit_EditValueChanged(object sender, EventArgs e)
        {
            var focusedColumn = this.tlstProvidersTree.FocusedColumn;
            // The change applies to the language named by the focused column, so a change while
            // any other column is focused is ignored.
            if((_LanguageColumns == null) || (!_LanguageColumns.Contains(focusedColumn)))
                return;
            TreeListNode focusedNode = this.tlstProvidersTree.FocusedNode;
            if(focusedNode == null) return;
            var element = focusedNode.Tag as TreeListElement;
            if(element == null) return;
            var ed = sender as CheckEdit;
            if(ed == null)
                return;
            var newState = ed.Checked;
            element.ChangeLanguageState(focusedColumn.Name, newState);
        }

        private void enabledCheckEdit_EditValueChanged(object sender, EventArgs e)
        {
            TreeListNode focusedNode = this.tlstProvidersTree.FocusedNode;
            if(focusedNode == null) return;
            var element = focusedNode.Tag as TreeListElement;
            if(element == null) return;
            var ed = sender as CheckEdit;
            if(ed == null)
                return;
            var newState = ed.Checked;
            element.Enabled = newState;
        }

        /// <summary>
        /// Does nothing until Load has set the options; exceptions from the dialog or from Save are
        /// logged and not rethrown.
        /// </summary>
        private void btnSaveToFile_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                if(_Options == null)
                    return;
                var dlg = new SaveFileDialog();
                if(dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                CodeIssueProviderOptions.Save(_Options, dlg.FileName);
            }
            catch(Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// A file that loads as null leaves the current view unchanged; otherwise defaults are
        /// filled from the current providers before the tree is rebuilt, and the loaded options
        /// become Options.
        /// </summary>
        private void btnLoadFrom_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                var dlg = new OpenFileDialog();
                if(dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                var loaded = CodeIssueProviderOptions.Load(dlg.FileName);
                if(loaded == null)
                    return;
                loaded.SetDefaultsFrom(_Providers);
                Load(loaded, _Providers);
            }
            catch(Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Filtering is active only when the check is on and the text is non-empty; in every case
        /// the whole tree is rebuilt through Load.
        /// </summary>
        private void ApplyFilter()
        {
            string txt = this.GetText(txtFilter);
            // Upper-casing both the filter and the names gives case-insensitive matching in
            // PassesThroughFilter and PaintNameCell.
            _Filter = string.IsNullOrEmpty(txt) ? null : txt.ToUpper();
            _ApplyingFilter = chkFilter.Checked && (!string.IsNullOrEmpty(_Filter));
            Load(_Options, _Providers);
        }

        /// <summary>
        /// Returns empty for a missing editor, and the edit value only when it is a string.
        /// </summary>
        private string GetText(BarEditItem editor)
        {
            if(editor == null) return string.Empty;
            string result = editor.EditValue as string;
            return result;
        }

        private bool _ApplyingFilter = false;

        /// <summary>
        /// Rows with null or empty names are always hidden. Otherwise every row passes while
        /// filtering is off; with it on, a row passes when its upper-cased name contains the
        /// filter, e.g. "NullCheck" with filter "CHE" matches at index 4.
        /// </summary>
        private bool PassesThroughFilter(string name)
        {
            if(string.IsNullOrEmpty(name)) return false;
            if(!_ApplyingFilter) return true;
            return name.ToUpper().IndexOf(_Filter) >= 0;
        }

        private Color _FilteredTextColor = Color.Red;

        /// <summary>
        /// The caller owns the returned brush and must dispose it, as PaintNameCell does with
        /// using.
        /// </summary>
        private Brush GetFilteredBrush()
        {
            return new SolidBrush(_FilteredTextColor);
        }

        /// <summary>
        /// Measures the text inside rect as a single character range and returns its bounds; empty
        /// text gives a zero-size rectangle at rect's location.
        /// </summary>
        private RectangleF StringRectF(string text, Graphics graphics, Font font, Rectangle rect, StringFormat stringFormat)
        {
            RectangleF result = rect;
            if(string.IsNullOrEmpty(text))
            {
                result.Width = 0;
                result.Height = 0;
                return result;
            }
            // A copy of the format is used so setting measurable ranges does not change the
            // caller's format.
            using(var newStringFormat = new StringFormat(stringFormat))
            {
                CharacterRange[] characterRanges = { new CharacterRange(0, text.Length) };
                newStringFormat.SetMeasurableCharacterRanges(characterRanges);
                var regions = graphics.MeasureCharacterRanges(text, font, result, newStringFormat);
                return regions[0].GetBounds(graphics);
            }
        }

        /// <summary>
        /// Draws the text, then advances rect by its measured width rounded up and adds that width
        /// to textWidth, so the next call draws just after it.
        /// </summary>
        private void DrawText(string text, Graphics graphics, StringFormat stringFormat, Font font, Brush brush, ref int textWidth, ref Rectangle rect )
        {
            if(CodeRush.StrUtil.IsNullOrEmpty(text)) return;
            graphics.DrawString(text, font, brush, rect, stringFormat);
            var bounds = StringRectF(text, graphics, font, rect, stringFormat);
            int stringLen = (int)Math.Ceiling(bounds.Width);
            textWidth += stringLen;
            rect.X += stringLen;
            rect.Width -= stringLen;
        }

        /// <summary>
        /// With filtering on, splits the name around the first case-insensitive match of the filter
        /// and draws the three parts in sequence, the match in the filter color. Example:
        /// "NullCheck" with filter "CHE" gives pos 4, so "Null", "Che" and "ck".
        /// </summary>
        private void PaintNameCell(string name, Graphics graphics, Brush foreBrush, Font font, StringFormat stringFormat, Rectangle bounds)
        {
            var rect = bounds;
            var text = name;
            int textWidth = 0;
            if(this._ApplyingFilter)
            {
                int pos = text.ToUpper().IndexOf(this._Filter);
                var afterPos = pos + this._Filter.Length;
                var beforeText = text.Substring(0, pos);
                var middleText = text.Substring(pos, this._Filter.Length);
                var afterText = text.Substring(afterPos, text.Length - afterPos);
                using(var filterBrush = this.GetFilteredBrush())
                {
                    DrawText(beforeText, graphics, stringFormat, font, foreBrush, ref textWidth, ref rect);
                    DrawText(middleText, graphics, stringFormat, font, filterBrush, ref textWidth, ref rect);
                    DrawText(afterText, graphics, stringFormat, font, foreBrush, ref textWidth, ref rect);
                }
            }
            else
            {
                DrawText(text, graphics, stringFormat, font, foreBrush, ref textWidth, ref rect);
            }
        }

        private int _FilterSelectionStart;
        private int _FilterSelectionLength;

        /// <summary>
        /// Copies the inner editor's value to the bar item, whose change txtFilter_EditValueChanged
        /// handles by rebuilding the tree. The saved caret and selection are then restored when the
        /// bar link is refocused with _FocusingFilter set.
        /// </summary>
        private void Edit_EditValueChanged(object sender, EventArgs e)
        {
            TextEdit txtEdit = sender as TextEdit;
            if(txtEdit == null) return;
            this._FilterSelectionStart = txtEdit.SelectionStart;
            this._FilterSelectionLength = txtEdit.SelectionLength;
            this.txtFilter.EditValue = txtEdit.EditValue;
            var link = txtFilter.Links[0];
            if(link != null)
            {
                this._FocusingFilter = true;
                try
                {
                    link.Focus();
                }
                finally
                {
                    this._FocusingFilter = false;
                }
            }
        }

        /// <summary>
        /// True only during the link.Focus call in Edit_EditValueChanged.
        /// </summary>
        private bool _FocusingFilter;

        private void Edit_Enter(object sender, EventArgs e)
        {
            TextEdit txtEdit = sender as TextEdit;
            if(txtEdit == null) return;
            // Outside that refocus, entering the editor leaves its selection alone.
            if(!this._FocusingFilter) return;
            txtEdit.SelectionStart = _FilterSelectionStart;
            txtEdit.SelectionLength = _FilterSelectionLength;
        }

        /// <summary>
        /// Turning the check on with empty text turns it back off and does not filter. Turning it
        /// off rebuilds the tree unfiltered, since ApplyFilter then clears _ApplyingFilter.
        /// </summary>
        private void chkFilter_CheckedChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
            if(this.chkFilter.Checked)
            {
                this.chkFilter.Checked = !string.IsNullOrEmpty(GetText(txtFilter));
                if(this.chkFilter.Checked)
                    ApplyFilter();
                return;
            }
            ApplyFilter();
        }

        private void txtFilter_EditValueChanged(object sender, EventArgs e)
        {
            // The check follows whether text is present, so clearing the box also switches
            // filtering off.
            this.chkFilter.Checked = !string.IsNullOrEmpty(GetText(txtFilter));
            ApplyFilter();
        }

        /// <summary>
        /// Updates the metric weight only when the text parses as a double in the current culture;
        /// empty or unparsable text leaves the element's weight unchanged.
        /// </summary>
        private void repositoryItemTextEdit2_EditValueChanged(object sender, EventArgs e)
        {
            TreeListNode focusedNode = this.tlstProvidersTree.FocusedNode;
            if(focusedNode == null) return;
            var element = focusedNode.Tag as TreeListElement;
            if(element == null) return;
            TextEdit txtEdt = sender as TextEdit;
            if((txtEdt == null) || (txtEdt.EditValue == null))
                return;
            string strValue = txtEdt.EditValue as string;
            if(string.IsNullOrEmpty(strValue)) return;
            double newValue = 0;
            if(double.TryParse(strValue, out newValue))
                element.MetricWeight = newValue;
        }

        private void tlstProvidersTree_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
        }

        private IContainer components;
        private TreeList tlstProvidersTree;
        private BarManager barManager;
        private Bar bar1;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private TreeListColumn tlColumnName;
        private TreeListColumn tlColumnIssueType;
        private TreeListColumn tlColumnMetricType;
        private RepositoryItemCheckEdit langCheckEdit;
        private RepositoryItemCheckEdit emptyCheckEdit;
        private TreeListColumn tlColumnEnabled;
        private RepositoryItemCheckEdit enabledCheckEdit;
        private BarButtonItem btnSaveToFile;
        private BarButtonItem btnLoadFrom;
        private BarEditItem txtFilter;
        private BarCheckItem chkFilter;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private TreeListColumn tlColumnMetricWeight;
        private RepositoryItemTextEdit repositoryItemTextEdit2;
        private RepositoryItemTextEdit riMetricWeightEdit;
        private RepositoryItemImageComboBox riIssueTypeEdit;
        private TableLayoutPanel tableLayoutPanel1;
        private CheckEdit chDisabled;
        private CheckEdit chNotSupported;
        private CheckEdit chEnabled;

        /// <summary>
        /// components owns the bar manager, so disposing it here releases the bar manager along
        /// with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the control: the tree fills it, a toolbar on top holds save, load, the filter
        /// check and the filter text, and the legend check boxes sit in a row along the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.tlstProvidersTree = new TreeList();
            this.tlColumnName = new TreeListColumn();
            this.tlColumnEnabled = new TreeListColumn();
            this.enabledCheckEdit = new RepositoryItemCheckEdit();
            this.tlColumnIssueType = new TreeListColumn();
            this.riIssueTypeEdit = new RepositoryItemImageComboBox();
            this.tlColumnMetricType = new TreeListColumn();
            this.tlColumnMetricWeight = new TreeListColumn();
            this.repositoryItemTextEdit2 = new RepositoryItemTextEdit();
            this.langCheckEdit = new RepositoryItemCheckEdit();
            this.emptyCheckEdit = new RepositoryItemCheckEdit();
            this.barManager = new BarManager(this.components);
            this.bar1 = new Bar();
            this.btnSaveToFile = new BarButtonItem();
            this.btnLoadFrom = new BarButtonItem();
            this.chkFilter = new BarCheckItem();
            this.txtFilter = new BarEditItem();
            this.riMetricWeightEdit = new RepositoryItemTextEdit();
            this.barDockControlTop = new BarDockControl();
            this.barDockControlBottom = new BarDockControl();
            this.barDockControlLeft = new BarDockControl();
            this.barDockControlRight = new BarDockControl();
            this.repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.chEnabled = new CheckEdit();
            this.chNotSupported = new CheckEdit();
            this.chDisabled = new CheckEdit();
            ((ISupportInitialize)(this.Images16x16)).BeginInit();
            ((ISupportInitialize)(this.tlstProvidersTree)).BeginInit();
            ((ISupportInitialize)(this.enabledCheckEdit)).BeginInit();
            ((ISupportInitialize)(this.riIssueTypeEdit)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemTextEdit2)).BeginInit();
            ((ISupportInitialize)(this.langCheckEdit)).BeginInit();
            ((ISupportInitialize)(this.emptyCheckEdit)).BeginInit();
            ((ISupportInitialize)(this.barManager)).BeginInit();
            ((ISupportInitialize)(this.riMetricWeightEdit)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.chEnabled.Properties)).BeginInit();
            ((ISupportInitialize)(this.chNotSupported.Properties)).BeginInit();
            ((ISupportInitialize)(this.chDisabled.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tlstProvidersTree
            // 
            this.tlstProvidersTree.Columns.AddRange(new TreeListColumn[] {
                this.tlColumnName,
                this.tlColumnEnabled,
                this.tlColumnIssueType,
                this.tlColumnMetricType,
                this.tlColumnMetricWeight});
            this.tlstProvidersTree.Dock = DockStyle.Fill;
            this.tlstProvidersTree.Location = new Point(0, 24);
            this.tlstProvidersTree.Name = "tlstProvidersTree";
            this.tlstProvidersTree.OptionsMenu.EnableColumnMenu = false;
            this.tlstProvidersTree.OptionsMenu.EnableFooterMenu = false;
            this.tlstProvidersTree.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.tlstProvidersTree.OptionsView.ShowHorzLines = false;
            this.tlstProvidersTree.OptionsView.ShowIndicator = false;
            this.tlstProvidersTree.OptionsView.ShowVertLines = false;
            this.tlstProvidersTree.RepositoryItems.AddRange(new RepositoryItem[] {
                this.langCheckEdit,
                this.emptyCheckEdit,
                this.enabledCheckEdit,
                this.repositoryItemTextEdit2,
                this.riIssueTypeEdit});
            this.tlstProvidersTree.Size = new Size(603, 401);
            this.tlstProvidersTree.TabIndex = 0;
            this.tlstProvidersTree.CustomNodeCellEdit += new GetCustomNodeCellEditEventHandler(this.tlstProvidersList_CustomNodeCellEdit);
            this.tlstProvidersTree.FocusedNodeChanged += new FocusedNodeChangedEventHandler(this.tlstProvidersTree_FocusedNodeChanged);
            // 
            // tlColumnName
            // 
            this.tlColumnName.Caption = "Name";
            this.tlColumnName.FieldName = "ProviderName";
            this.tlColumnName.Name = "tlColumnName";
            this.tlColumnName.OptionsColumn.AllowEdit = false;
            this.tlColumnName.SortOrder = SortOrder.Ascending;
            this.tlColumnName.UnboundType = UnboundColumnType.String;
            this.tlColumnName.Visible = true;
            this.tlColumnName.VisibleIndex = 0;
            this.tlColumnName.Width = 164;
            // 
            // tlColumnEnabled
            // 
            this.tlColumnEnabled.AppearanceHeader.Options.UseTextOptions = true;
            this.tlColumnEnabled.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            this.tlColumnEnabled.Caption = "Enabled";
            this.tlColumnEnabled.ColumnEdit = this.enabledCheckEdit;
            this.tlColumnEnabled.FieldName = "All";
            this.tlColumnEnabled.MinWidth = 16;
            this.tlColumnEnabled.Name = "tlColumnEnabled";
            this.tlColumnEnabled.Visible = true;
            this.tlColumnEnabled.VisibleIndex = 1;
            this.tlColumnEnabled.Width = 45;
            // 
            // enabledCheckEdit
            // 
            this.enabledCheckEdit.AutoHeight = false;
            this.enabledCheckEdit.AutoWidth = true;
            this.enabledCheckEdit.Name = "enabledCheckEdit";
            this.enabledCheckEdit.EditValueChanged += new EventHandler(this.enabledCheckEdit_EditValueChanged);
            // 
            // tlColumnIssueType
            // 
            this.tlColumnIssueType.Caption = "Issue Type";
            this.tlColumnIssueType.ColumnEdit = this.riIssueTypeEdit;
            this.tlColumnIssueType.FieldName = "Issue Type";
            this.tlColumnIssueType.Name = "tlColumnIssueType";
            this.tlColumnIssueType.OptionsColumn.AllowMove = false;
            this.tlColumnIssueType.SortOrder = SortOrder.Ascending;
            this.tlColumnIssueType.Visible = true;
            this.tlColumnIssueType.VisibleIndex = 2;
            this.tlColumnIssueType.Width = 121;
            // 
            // riIssueTypeEdit
            // 
            this.riIssueTypeEdit.AutoHeight = false;
            this.riIssueTypeEdit.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            this.riIssueTypeEdit.Name = "riIssueTypeEdit";
            this.riIssueTypeEdit.SmallImages = this.Images16x16;
            this.riIssueTypeEdit.EditValueChanged += new EventHandler(this.ehCodeIssueTypeEditor_EditValueChanged);
            // 
            // tlColumnMetricType
            // 
            this.tlColumnMetricType.Caption = "Metric Type";
            this.tlColumnMetricType.FieldName = "MetricType";
            this.tlColumnMetricType.Name = "tlColumnMetricType";
            this.tlColumnMetricType.SortOrder = SortOrder.Ascending;
            this.tlColumnMetricType.Width = 163;
            // 
            // tlColumnMetricWeight
            // 
            this.tlColumnMetricWeight.AppearanceCell.Options.UseTextOptions = true;
            this.tlColumnMetricWeight.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            this.tlColumnMetricWeight.AppearanceCell.TextOptions.VAlignment = VertAlignment.Center;
            this.tlColumnMetricWeight.AppearanceHeader.Options.UseTextOptions = true;
            this.tlColumnMetricWeight.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            this.tlColumnMetricWeight.AppearanceHeader.TextOptions.VAlignment = VertAlignment.Center;
            this.tlColumnMetricWeight.Caption = "Metric Weight";
            this.tlColumnMetricWeight.ColumnEdit = this.repositoryItemTextEdit2;
            this.tlColumnMetricWeight.FieldName = "Metric Weight";
            this.tlColumnMetricWeight.Name = "tlColumnMetricWeight";
            this.tlColumnMetricWeight.UnboundType = UnboundColumnType.Decimal;
            this.tlColumnMetricWeight.Width = 108;
            // 
            // repositoryItemTextEdit2
            // 
            this.repositoryItemTextEdit2.AutoHeight = false;
            this.repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
            this.repositoryItemTextEdit2.EditValueChanged += new EventHandler(this.repositoryItemTextEdit2_EditValueChanged);
            // 
            // langCheckEdit
            // 
            this.langCheckEdit.AutoHeight = false;
            this.langCheckEdit.AutoWidth = true;
            this.langCheckEdit.Name = "langCheckEdit";
            this.langCheckEdit.EditValueChanged += new EventHandler(this.langCheckEdit_EditValueChanged);
            // 
            // emptyCheckEdit
            // 
            this.emptyCheckEdit.AllowGrayed = true;
            this.emptyCheckEdit.AutoHeight = false;
            this.emptyCheckEdit.Name = "emptyCheckEdit";
            this.emptyCheckEdit.NullStyle = StyleIndeterminate.Inactive;
            this.emptyCheckEdit.ReadOnly = true;
            this.emptyCheckEdit.ValueChecked = null;
            this.emptyCheckEdit.ValueGrayed = false;
            this.emptyCheckEdit.ValueUnchecked = true;
            // 
            // barManager
            // 
            this.barManager.AllowCustomization = false;
            this.barManager.AllowMoveBarOnToolbar = false;
            this.barManager.AllowQuickCustomization = false;
            this.barManager.AllowShowToolbarsPopup = false;
            this.barManager.Bars.AddRange(new Bar[] {
                this.bar1});
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Images = this.Images16x16;
            this.barManager.Items.AddRange(new BarItem[] {
                this.btnSaveToFile,
                this.btnLoadFrom,
                this.txtFilter,
                this.chkFilter});
            this.barManager.MaxItemId = 5;
            this.barManager.RepositoryItems.AddRange(new RepositoryItem[] {
                this.riMetricWeightEdit,
                this.repositoryItemCheckEdit1});
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.CanDockStyle = BarCanDockStyle.Top;
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                new LinkPersistInfo(this.btnSaveToFile),
                new LinkPersistInfo(this.btnLoadFrom),
                new LinkPersistInfo(this.chkFilter, true),
                new LinkPersistInfo(BarLinkUserDefines.Width, this.txtFilter, "", false, true, true, 328)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.Text = "Tools";
            // 
            // btnSaveToFile
            // 
            this.btnSaveToFile.Caption = "btnSaveToFile";
            this.btnSaveToFile.Hint = "Save to file";
            this.btnSaveToFile.Id = 0;
            this.btnSaveToFile.ImageIndex = 92;
            this.btnSaveToFile.Name = "btnSaveToFile";
            this.btnSaveToFile.ItemClick += new ItemClickEventHandler(this.btnSaveToFile_ItemClick);
            // 
            // btnLoadFrom
            // 
            this.btnLoadFrom.Caption = "btnLoadFrom";
            this.btnLoadFrom.Hint = "Load from file";
            this.btnLoadFrom.Id = 1;
            this.btnLoadFrom.ImageIndex = 48;
            this.btnLoadFrom.Name = "btnLoadFrom";
            this.btnLoadFrom.ItemClick += new ItemClickEventHandler(this.btnLoadFrom_ItemClick);
            // 
            // chkFilter
            // 
            this.chkFilter.Caption = "Filter";
            this.chkFilter.Id = 3;
            this.chkFilter.Name = "chkFilter";
            this.chkFilter.CheckedChanged += new ItemClickEventHandler(this.chkFilter_CheckedChanged);
            // 
            // txtFilter
            // 
            this.txtFilter.Caption = "edFilter";
            this.txtFilter.Edit = this.riMetricWeightEdit;
            this.txtFilter.Id = 2;
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.EditValueChanged += new EventHandler(this.txtFilter_EditValueChanged);
            // 
            // riMetricWeightEdit
            // 
            this.riMetricWeightEdit.AutoHeight = false;
            this.riMetricWeightEdit.Name = "riMetricWeightEdit";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = DockStyle.Top;
            this.barDockControlTop.Location = new Point(0, 0);
            this.barDockControlTop.Size = new Size(603, 24);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = DockStyle.Bottom;
            this.barDockControlBottom.Location = new Point(0, 451);
            this.barDockControlBottom.Size = new Size(603, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = DockStyle.Left;
            this.barDockControlLeft.Location = new Point(0, 24);
            this.barDockControlLeft.Size = new Size(0, 427);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = DockStyle.Right;
            this.barDockControlRight.Location = new Point(603, 24);
            this.barDockControlRight.Size = new Size(0, 427);
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.Appearance.Options.UseTextOptions = true;
            this.repositoryItemCheckEdit1.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.chEnabled, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.chNotSupported, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.chDisabled, 1, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Bottom;
            this.tableLayoutPanel1.Location = new Point(0, 425);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(603, 26);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // chEnabled
            // 
            this.chEnabled.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.chEnabled.Location = new Point(3, 3);
            this.chEnabled.MenuManager = this.barManager;
            this.chEnabled.Name = "chEnabled";
            this.chEnabled.Properties.AllowFocused = false;
            this.chEnabled.Properties.AllowGrayed = true;
            this.chEnabled.Properties.AutoWidth = true;
            this.chEnabled.Properties.Caption = "Enabled";
            this.chEnabled.Properties.ReadOnly = true;
            this.chEnabled.Size = new Size(59, 18);
            this.chEnabled.TabIndex = 0;
            // 
            // chNotSupported
            // 
            this.chNotSupported.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.chNotSupported.Location = new Point(135, 3);
            this.chNotSupported.MenuManager = this.barManager;
            this.chNotSupported.Name = "chNotSupported";
            this.chNotSupported.Properties.AllowFocused = false;
            this.chNotSupported.Properties.AllowGrayed = true;
            this.chNotSupported.Properties.AutoWidth = true;
            this.chNotSupported.Properties.Caption = "Not Supported";
            this.chNotSupported.Properties.ReadOnly = true;
            this.chNotSupported.Size = new Size(91, 18);
            this.chNotSupported.TabIndex = 1;
            // 
            // chDisabled
            // 
            this.chDisabled.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.chDisabled.Location = new Point(68, 3);
            this.chDisabled.MenuManager = this.barManager;
            this.chDisabled.Name = "chDisabled";
            this.chDisabled.Properties.AllowFocused = false;
            this.chDisabled.Properties.AllowGrayed = true;
            this.chDisabled.Properties.AutoWidth = true;
            this.chDisabled.Properties.Caption = "Disabled";
            this.chDisabled.Properties.ReadOnly = true;
            this.chDisabled.Size = new Size(61, 18);
            this.chDisabled.TabIndex = 2;
            // 
            // CodeIssuesCatalog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tlstProvidersTree);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "CodeIssuesCatalog";
            this.Size = new Size(603, 451);
            ((ISupportInitialize)(this.Images16x16)).EndInit();
            ((ISupportInitialize)(this.tlstProvidersTree)).EndInit();
            ((ISupportInitialize)(this.enabledCheckEdit)).EndInit();
            ((ISupportInitialize)(this.riIssueTypeEdit)).EndInit();
            ((ISupportInitialize)(this.repositoryItemTextEdit2)).EndInit();
            ((ISupportInitialize)(this.langCheckEdit)).EndInit();
            ((ISupportInitialize)(this.emptyCheckEdit)).EndInit();
            ((ISupportInitialize)(this.barManager)).EndInit();
            ((ISupportInitialize)(this.riMetricWeightEdit)).EndInit();
            ((ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            ((ISupportInitialize)(this.chEnabled.Properties)).EndInit();
            ((ISupportInitialize)(this.chNotSupported.Properties)).EndInit();
            ((ISupportInitialize)(this.chDisabled.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
