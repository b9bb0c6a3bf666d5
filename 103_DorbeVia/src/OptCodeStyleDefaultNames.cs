/*
 * Provides an options page where the user keeps a list of type-name and value pairs, plus an
 * enabled flag, for each language. On PreparePage or an options change, Reload builds a fresh
 * DefaultNameLanguages from storage, and LoadList fills the tree list from the collection for the
 * current LanguageID, tagging each node with its record. Edits in the two text boxes write
 * straight into the focused node's record. UpdateUI copies the focused record back into the boxes,
 * guarded by _UpdatingUI so its own writes do not echo back. On a language change the tree is
 * saved into the old language's collection before the new one loads, and CommitChanges saves the
 * tree and then stores all languages.
 */
namespace DorbeVia
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.CodeRush.Core;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.ZenmeRix.Controls.XtraTreeList;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

    [UserLevel(UserLevel.NewUser)]
    public class OptCodeStyleDefaultNames : OptionsPage
    {
        private LabelControl lblTypeName;
        private LabelControl lblValue;
        private SimpleButton btnNew;
        private SimpleButton btnDelete;
        private TextEdit txtTypeName;
        private TextEdit txtValue;
        private TreeList tlDefaults;
        private CheckEdit chkEnabled;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colTypeName;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colValue;
        private IContainer components = null;
        /// <summary>
        /// Created by Reload; CommitChanges and LanguageChange index it by language ID, so a page
        /// must have been prepared before either of them runs.
        /// </summary>
        private DefaultNameLanguages _LanguageCollection;
        /// <summary>
        /// Set while controls are filled from records or nodes are appended, so UpdateUI and the
        /// TextChanged handlers return early instead of writing back or recursing.
        /// </summary>
        private bool _UpdatingUI;

        public OptCodeStyleDefaultNames()
            : base()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        public static string GetCategory()
        {
            string Result = "Editor\\Code Style";
            return Result;
        }

        public static string GetPageName()
        {
            string Result = "Default Names";
            return Result;
        }

        /// <summary>
        /// Uses the same category and page name the page reports, so other code can read these
        /// settings without an instance of the page.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get
            {
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
        }

        public override string Category
        {
            get
            {
                return GetCategory();
            }
        }

        public override string PageName
        {
            get
            {
                return GetPageName();
            }
        }

        private void InitializeComponent()
        {
            this.lblTypeName = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblValue = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.btnNew = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnDelete = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.txtTypeName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.txtValue = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.tlDefaults = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.colTypeName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.colValue = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTypeName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtValue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlDefaults)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTypeName
            // 
            this.lblTypeName.AutoSize = true;
            this.lblTypeName.Location = new System.Drawing.Point(256, 32);
            this.lblTypeName.Name = "lblTypeName";
            this.lblTypeName.Size = new System.Drawing.Size(65, 13);
            this.lblTypeName.TabIndex = 4;
            this.lblTypeName.Text = "&Type Name:";
            // 
            // lblValue
            // 
            this.lblValue.AutoSize = true;
            this.lblValue.Location = new System.Drawing.Point(256, 64);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(37, 13);
            this.lblValue.TabIndex = 6;
            this.lblValue.Text = "&Value:";
            // 
            // btnNew
            // 
            this.btnNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnNew.Location = new System.Drawing.Point(8, 304);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(75, 23);
            this.btnNew.TabIndex = 2;
            this.btnNew.Text = "&New";
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDelete.Location = new System.Drawing.Point(176, 304);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(72, 23);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.Text = "&Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // txtTypeName
            // 
            this.txtTypeName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTypeName.EditValue = "";
            this.txtTypeName.Location = new System.Drawing.Point(336, 29);
            this.txtTypeName.Name = "txtTypeName";
            this.txtTypeName.Size = new System.Drawing.Size(160, 20);
            this.txtTypeName.TabIndex = 5;
            this.txtTypeName.TextChanged += new System.EventHandler(this.txtTypeName_TextChanged);
            // 
            // txtValue
            // 
            this.txtValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtValue.EditValue = "";
            this.txtValue.Location = new System.Drawing.Point(336, 61);
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new System.Drawing.Size(160, 20);
            this.txtValue.TabIndex = 7;
            this.txtValue.TextChanged += new System.EventHandler(this.txtValue_TextChanged);
            // 
            // tlDefaults
            // 
            this.tlDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.tlDefaults.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.colTypeName,
            this.colValue});
            this.tlDefaults.Location = new System.Drawing.Point(8, 32);
            this.tlDefaults.Name = "tlDefaults";
            this.tlDefaults.OptionsBehavior.AutoChangeParent = false;
            this.tlDefaults.OptionsBehavior.AutoNodeHeight = false;
            this.tlDefaults.OptionsBehavior.AutoSelectAllInEditor = false;
            this.tlDefaults.OptionsBehavior.CloseEditorOnLostFocus = false;
            this.tlDefaults.OptionsBehavior.Editable = false;
            this.tlDefaults.OptionsBehavior.ExpandNodeOnDrag = false;
            this.tlDefaults.OptionsBehavior.KeepSelectedOnClick = false;
            this.tlDefaults.OptionsBehavior.MoveOnEdit = false;
            this.tlDefaults.OptionsBehavior.ShowToolTips = false;
            this.tlDefaults.OptionsMenu.EnableColumnMenu = false;
            this.tlDefaults.OptionsMenu.EnableFooterMenu = false;
            this.tlDefaults.OptionsView.ShowButtons = false;
            this.tlDefaults.OptionsView.ShowFocusedFrame = false;
            this.tlDefaults.OptionsView.ShowHorzLines = false;
            this.tlDefaults.OptionsView.ShowIndicator = false;
            this.tlDefaults.OptionsView.ShowRoot = false;
            this.tlDefaults.Size = new System.Drawing.Size(240, 271);
            this.tlDefaults.TabIndex = 1;
            this.tlDefaults.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlDefaults_FocusedNodeChanged);
            this.tlDefaults.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlDefaults_CustomDrawNodeCell);
            // 
            // colTypeName
            // 
            this.colTypeName.Caption = "Type Name";
            this.colTypeName.FieldName = "TypeName";
            this.colTypeName.Name = "colTypeName";
            this.colTypeName.Visible = true;
            this.colTypeName.VisibleIndex = 0;
            // 
            // colValue
            // 
            this.colValue.Caption = "Value";
            this.colValue.FieldName = "Value";
            this.colValue.Name = "colValue";
            this.colValue.Visible = true;
            this.colValue.VisibleIndex = 1;
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(8, 8);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "&Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(120, 18);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // OptCodeStyleDefaultNames
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.tlDefaults);
            this.Controls.Add(this.txtValue);
            this.Controls.Add(this.txtTypeName);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnNew);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.lblTypeName);
            this.Name = "OptCodeStyleDefaultNames";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.Size = new System.Drawing.Size(504, 336);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCodeStyleDefaultNames_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCodeStyleDefaultNames_PreparePage);
            this.LanguageChange += new DevExpress.CodeRush.Core.OptionsPage.LanguageChangeEventHandler(this.OptCodeStyleDefaultNames_LanguageChange);
            ((System.ComponentModel.ISupportInitialize)(this.txtTypeName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtValue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlDefaults)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            // Rebuilds from the new storage, so any unsaved edits in the tree for the current
            // language are dropped.
            Reload(ea.Storage);
        }

        private void Reload(DecoupledStorage storage)
        {
            // Replaces any earlier collection wholesale; LoadList then clears the tree and shows
            // the current language's records.
            _LanguageCollection = new DefaultNameLanguages(this, storage);
            LoadList(_LanguageCollection[this.LanguageID]);
        }

#region EVENTS
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // The record leaves the saved list at the next StoreList, which rebuilds from the
            // remaining nodes; Delete is enabled only while a node has focus.
            tlDefaults.Nodes.Remove(tlDefaults.FocusedNode);
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            DefaultNameRecord NewRecord = new DefaultNameRecord();
            // Appending may move focus and raise FocusedNodeChanged; the guard makes that UpdateUI
            // return early, and the explicit call after the finally refreshes the controls once.
            _UpdatingUI = true;
            try
            {
                TreeListNode Node = tlDefaults.AppendNode(new object[] { NewRecord.TypeName, NewRecord.DefaultValue }, null);
                // StoreList saves the tag, and the editors and drawing read it; the node values
                // are only an initial copy.
                Node.Tag = NewRecord;
            }
            finally
            {
                _UpdatingUI = false;
            }
            this.UpdateUI();
        }

        private void chkEnabled_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void OptCodeStyleDefaultNames_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            // Edits live only in the nodes' records and the tree until StoreList copies them into
            // the collection, so it must come before Store.
            StoreList(_LanguageCollection[this.LanguageID]);
            _LanguageCollection.Store();
        }

        private void OptCodeStyleDefaultNames_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void OptCodeStyleDefaultNames_LanguageChange(object sender, LanguageChangedEventArgs ea)
        {
            // Saves under the old language first; loading first would clear the tree and lose the
            // old language's edits.
            StoreList(_LanguageCollection[ea.OldLanguageID]);
            LoadList(_LanguageCollection[ea.LanguageID]);
        }

        private void tlDefaults_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            Rectangle CellRect = e.Bounds;
            Graphics Graph = e.Graphics;

            // Paints the whole cell itself: background, text, and for the focused node a
            // translucent lavender tint with lines on the top and bottom edges; Handled suppresses
            // the default drawing.
            Graph.FillRectangle(SystemBrushes.Window, CellRect);
            DrawText(e);
            if (e.Node == tlDefaults.FocusedNode)
            {
                DrawOverlayTransparentRect(Graph, Color.Lavender, CellRect);
                Graph.DrawLine(Pens.LightSteelBlue, CellRect.Left, CellRect.Top, CellRect.Right, CellRect.Top);
                Graph.DrawLine(Pens.LightSteelBlue, CellRect.Left, CellRect.Bottom - 1, CellRect.Right, CellRect.Bottom - 1);
            }
            e.Handled = true;
        }

        private void tlDefaults_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            UpdateUI();
        }

        private void txtTypeName_TextChanged(object sender, EventArgs e)
        {
            if (_UpdatingUI)
                return;

            // Relies on a focused node existing, which holds because UpdateUI disables this box
            // when none has focus; InvalidateNode repaints the row so the custom draw shows the
            // new text.
            DefaultNameRecord Record = (DefaultNameRecord)tlDefaults.FocusedNode.Tag;
            Record.TypeName = txtTypeName.Text;
            tlDefaults.InvalidateNode(tlDefaults.FocusedNode);
        }

        private void txtValue_TextChanged(object sender, EventArgs e)
        {
            if (_UpdatingUI)
                return;

            DefaultNameRecord Record = (DefaultNameRecord)tlDefaults.FocusedNode.Tag;
            // Same pattern as the type name box, writing to DefaultValue and repainting the row.
            Record.DefaultValue = txtValue.Text;
            tlDefaults.InvalidateNode(tlDefaults.FocusedNode);
        }

#endregion

        private void LoadList(DefaultNameRecordCollection collection)
        {
            // Batches the node changes; the finally makes sure the tree leaves load mode even if
            // reading a record throws.
            tlDefaults.BeginUnboundLoad();
            try
            {
                tlDefaults.Nodes.Clear();
                for (int i = 0; i < collection.Count; i++)
                {
                    DefaultNameRecord Record = collection[i];
                    // The third argument makes the record the node's tag.
                    TreeListNode Node = tlDefaults.AppendNode(new object[] { Record.TypeName, Record.DefaultValue }, null, Record);
                }
            }
            finally
            {
                tlDefaults.EndUnboundLoad();
            }
            // Setting Checked raises CheckedChanged only when the value changes, so the explicit
            // UpdateUI covers the unchanged case.
            chkEnabled.Checked = collection.Enabled;
            UpdateUI();
        }

        private void StoreList(DefaultNameRecordCollection collection)
        {
            // Rebuilds the collection in node order from each node's tagged record; only top-level
            // nodes are visited, which are the only kind AppendNode with a null parent creates.
            collection.Clear();
            IEnumerator Enumerator = tlDefaults.Nodes.GetEnumerator();
            while (Enumerator.MoveNext())
            {
              TreeListNode Node = (TreeListNode)Enumerator.Current;
                collection.Add((DefaultNameRecord)Node.Tag);
            }
            collection.Enabled = chkEnabled.Checked;
        }

        private void UpdateUI()
        {
            // Setting the text boxes below raises TextChanged, which without this guard would
            // write the same text back into the record.
            if (_UpdatingUI)
                return;

            _UpdatingUI = true;
            try
            {
                // Unchecked disables the list and New and clears the editors; checked shows the
                // focused record, or clears and disables the editors when no node has focus.
                bool UIEnabled = chkEnabled.Checked;
                tlDefaults.Enabled = UIEnabled;
                btnNew.Enabled = UIEnabled;
                if (UIEnabled && (tlDefaults.FocusedNode != null))
                {
                    DefaultNameRecord NameRecord = (DefaultNameRecord)tlDefaults.FocusedNode.Tag;
                    txtTypeName.Text = NameRecord.TypeName;
                    txtValue.Text = NameRecord.DefaultValue;
                    btnDelete.Enabled = true;
                    lblTypeName.Enabled = true;
                    lblValue.Enabled = true;
                    txtTypeName.Enabled = true;
                    txtValue.Enabled = true;
                }
                else
                {
                    txtTypeName.Text = String.Empty;
                    txtValue.Text = String.Empty;
                    btnDelete.Enabled = false;
                    lblTypeName.Enabled = false;
                    lblValue.Enabled = false;
                    txtTypeName.Enabled = false;
                    txtValue.Enabled = false;
                }
            }
            finally
            {
                _UpdatingUI = false;
            }
        }

#region CUSTOM DRAW HELPERS
        private RectangleF StringRectF(Graphics grfx, String text, Font font, Rectangle rect, StringFormat format)
        {
            // Measures the text laid out in rect with the given format; null or empty text gives a
            // zero-size rectangle at rect's origin.
            RectangleF rectF = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
            if ((text == null) || (text == string.Empty))
            {
                rectF.Width = 0;
                rectF.Height = 0;
                return rectF;
            }
            // Works on a copy so setting the character range leaves the caller's format untouched;
            // the returned regions are disposed after the first one's bounds are read.
            using (StringFormat newStrF = new StringFormat(format))
            {
                newStrF.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, text.Length) });
                Region[] regionArray = new Region[1];
                regionArray = grfx.MeasureCharacterRanges(text, font, rectF, newStrF);
                RectangleF bounds = regionArray[0].GetBounds(grfx);
                foreach (Region region in regionArray)
                    region.Dispose();
                return bounds;
            }
        }

        private void DrawOverlayTransparentRect(Graphics grfx, Color color, Rectangle boundsRect)
        {
            // Alpha 80 out of 255 lets the cell text show through the tint.
            using (Brush Brush = new SolidBrush(Color.FromArgb(80, color)))
                grfx.FillRectangle(Brush, boundsRect);
        }

        private void DrawSubText(CustomDrawNodeCellEventArgs e, string text, Font font, Brush brush, ref Rectangle rect)
        {
            // Draws the text, then moves rect past its measured width rounded up. For example, a
            // string 42.3 pixels wide moves X right by 43 and shrinks Width by 43, so a later call
            // would draw just after it.
            if ((text == null) || (text == String.Empty))
                return;
            Graphics Graphics = e.Graphics;
            Graphics.DrawString(text, font, brush, rect, e.Appearance.GetStringFormat());
            RectangleF TextRectF = this.StringRectF(Graphics, text, font, rect, e.Appearance.GetStringFormat());
            int Width = (int)Math.Ceiling(TextRectF.Width);
            rect.X += Width;
            rect.Width -= Width;
        }

        private void DrawText(CustomDrawNodeCellEventArgs e)
        {
            DefaultNameRecord Record = (DefaultNameRecord)e.Node.Tag;
            // Insets one pixel at top and bottom so the text stays clear of the focus lines drawn
            // on those edges.
            Rectangle Rect = new Rectangle(e.Bounds.Left, e.Bounds.Top + 1, e.Bounds.Width, e.Bounds.Height - 2);
            // A node without a record leaves the cell with only its background.
            if (Record != null)
            {
                if (e.Column == colTypeName)
                    DrawSubText(e, Record.TypeName, e.Appearance.GetFont(), SystemBrushes.WindowText, ref Rect);
                else if (e.Column == colValue)
                    DrawSubText(e, Record.DefaultValue, e.Appearance.GetFont(), SystemBrushes.WindowText, ref Rect);
            }
            e.Handled = true;
        }
#endregion
    }
}
