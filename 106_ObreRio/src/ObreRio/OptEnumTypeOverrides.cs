/*
 * An options page for editing a list of records, each pairing a type full name, a property name
 * and an enum value, plus one enabled flag for the whole list. When the page is prepared or the
 * options change, the records are read from storage into a fresh collection and shown as tree list
 * nodes, with each node's Tag holding its record. On commit, the nodes are copied back into the
 * collection in list order before it is saved. New, Replace and Delete act on the list through the
 * three text boxes, and focusing a node copies its record into those boxes. A reentrancy flag
 * keeps UpdateUI from running while the controls are already being changed, and the cells are
 * owner-drawn from the records.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.CodeRush.UserControls;

namespace ObreRio {
    [UserLevel(UserLevel.NewUser)]
    public class OptEnumTypeOverrides : OptionsPage {
        public OptEnumTypeOverrides() {
            InitializeComponent();
        }
        protected override void Initialize() {
            base.Initialize();
        }
        public static string GetCategory() {
            return "Core";
        }
        public static string GetPageName() {
            return "Enumerable Type Overrides";
        }

        /// <summary>
        /// Looks up this page's storage under the same category and page name that Category and
        /// PageName report, so all three must keep using the same two static methods.
        /// </summary>
        public static DecoupledStorage Storage {
            get {
                return CodeRush.Options.GetStorage(OptEnumTypeOverrides.GetCategory(), OptEnumTypeOverrides.GetPageName());
            }
        }
        public override string Category {
            get {
                return OptEnumTypeOverrides.GetCategory();
            }
        }
        public override string PageName {
            get {
                return OptEnumTypeOverrides.GetPageName();
            }
        }

        #region InitializeComponent
        private void InitializeComponent() {
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.tlDefaults = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.colTypeName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.colProperty = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.colValue = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.tbProperty = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.tbTypeName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.btnDelete = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnNew = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.lblProperty = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblTypeName = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.tbValue = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.lblValue = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.btnReplace = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlDefaults)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbProperty.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbTypeName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbValue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnabled
            // 
            this.chkEnabled.EditValue = true;
            this.chkEnabled.Location = new System.Drawing.Point(8, 8);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "&Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(240, 18);
            this.chkEnabled.TabIndex = 1;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // tlDefaults
            // 
            this.tlDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlDefaults.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.colTypeName,
            this.colProperty,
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
            this.tlDefaults.Size = new System.Drawing.Size(512, 312);
            this.tlDefaults.TabIndex = 2;
            this.tlDefaults.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlDefaults_FocusedNodeChanged);
            this.tlDefaults.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlDefaults_CustomDrawNodeCell);
            // 
            // colTypeName
            // 
            this.colTypeName.Caption = "Type FullName";
            this.colTypeName.FieldName = "TypeName";
            this.colTypeName.Name = "colTypeName";
            this.colTypeName.VisibleIndex = 0;
            // 
            // colProperty
            // 
            this.colProperty.Caption = "Property";
            this.colProperty.FieldName = "Property";
            this.colProperty.Name = "colProperty";
            this.colProperty.VisibleIndex = 1;
            // 
            // colValue
            // 
            this.colValue.Caption = "Value";
            this.colValue.FieldName = "Value";
            this.colValue.Name = "colValue";
            this.colValue.VisibleIndex = 2;
            // 
            // tbProperty
            // 
            this.tbProperty.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbProperty.EditValue = "";
            this.tbProperty.Location = new System.Drawing.Point(120, 384);
            this.tbProperty.Name = "tbProperty";
            this.tbProperty.Size = new System.Drawing.Size(400, 20);
            this.tbProperty.TabIndex = 4;
            this.tbProperty.TextChanged += new System.EventHandler(this.tbProperty_TextChanged);
            // 
            // tbTypeName
            // 
            this.tbTypeName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbTypeName.EditValue = "";
            this.tbTypeName.Location = new System.Drawing.Point(120, 352);
            this.tbTypeName.Name = "tbTypeName";
            this.tbTypeName.Size = new System.Drawing.Size(400, 20);
            this.tbTypeName.TabIndex = 3;
            this.tbTypeName.TextChanged += new System.EventHandler(this.tbTypeName_TextChanged);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDelete.Location = new System.Drawing.Point(200, 448);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.TabIndex = 7;
            this.btnDelete.Text = "&Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnNew
            // 
            this.btnNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnNew.Location = new System.Drawing.Point(120, 448);
            this.btnNew.Name = "btnNew";
            this.btnNew.TabIndex = 6;
            this.btnNew.Text = "&New";
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // lblProperty
            // 
            this.lblProperty.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProperty.AutoSize = true;
            this.lblProperty.Location = new System.Drawing.Point(16, 392);
            this.lblProperty.Name = "lblProperty";
            this.lblProperty.Size = new System.Drawing.Size(50, 16);
            this.lblProperty.TabIndex = 14;
            this.lblProperty.Text = "&Property:";
            // 
            // lblTypeName
            // 
            this.lblTypeName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTypeName.AutoSize = true;
            this.lblTypeName.Location = new System.Drawing.Point(16, 360);
            this.lblTypeName.Name = "lblTypeName";
            this.lblTypeName.Size = new System.Drawing.Size(84, 16);
            this.lblTypeName.TabIndex = 12;
            this.lblTypeName.Text = "&Type FullName:";
            // 
            // tbValue
            // 
            this.tbValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbValue.EditValue = "";
            this.tbValue.Location = new System.Drawing.Point(120, 416);
            this.tbValue.Name = "tbValue";
            this.tbValue.Size = new System.Drawing.Size(400, 20);
            this.tbValue.TabIndex = 5;
            this.tbValue.TextChanged += new System.EventHandler(this.tbValue_TextChanged);
            // 
            // lblValue
            // 
            this.lblValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblValue.AutoSize = true;
            this.lblValue.Location = new System.Drawing.Point(16, 424);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(36, 16);
            this.lblValue.TabIndex = 17;
            this.lblValue.Text = "&Value:";
            // 
            // btnReplace
            // 
            this.btnReplace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnReplace.Location = new System.Drawing.Point(280, 448);
            this.btnReplace.Name = "btnReplace";
            this.btnReplace.TabIndex = 8;
            this.btnReplace.Text = "&Replace";
            this.btnReplace.Click += new System.EventHandler(this.btnReplace_Click);
            // 
            // OptEnumTypeOverrides
            // 
            this.Controls.Add(this.btnReplace);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.tbValue);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.tlDefaults);
            this.Controls.Add(this.tbProperty);
            this.Controls.Add(this.tbTypeName);
            this.Controls.Add(this.lblProperty);
            this.Controls.Add(this.lblTypeName);
            this.Controls.Add(this.btnNew);
            this.Controls.Add(this.btnDelete);
            this.Name = "OptEnumTypeOverrides";
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptEnumTypeOverrides_PreparePage);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptEnumTypeOverrides_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlDefaults)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbProperty.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbTypeName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbValue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion InitializeComponent

        private System.ComponentModel.Container components;
        private CheckEdit chkEnabled;
        private TreeList tlDefaults;
        private TreeListColumn colTypeName;
        private TextEdit tbProperty;
        private TextEdit tbTypeName;
        private SimpleButton btnDelete;
        private SimpleButton btnNew;
        private LabelControl lblProperty;
        private LabelControl lblTypeName;
        private TextEdit tbValue;
        private TreeListColumn colProperty;
        private TreeListColumn colValue;
        private LabelControl lblValue;
        /// <summary>
        /// Replaced on every Reload. The tree nodes hold references to these same record objects,
        /// so in-place edits reach this collection, while added or deleted nodes only change it
        /// when StoreList rebuilds it at commit.
        /// </summary>
        private EnumTypeRecordCollection _Collection;
        private SimpleButton btnReplace;
        /// <summary>
        /// Set while controls are being changed in code, so that events raised by those changes do
        /// not re-enter UpdateUI or trigger Replace.
        /// </summary>
        private bool _UpdatingUI = false;
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Discards any unsaved edits on the page by building a new collection from storage and
        /// repopulating the list from it.
        /// </summary>
        private void Reload(DecoupledStorage storage) {
            _Collection = new EnumTypeRecordCollection();
            _Collection.Load(storage);
            LoadList(_Collection);
        }
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
            Reload(ea.Storage);
        }
        /// <summary>
        /// Replace is not handled here; UpdateUI enables it according to whether the focused node
        /// has a record.
        /// </summary>
        private void EnableControls(bool enable) {
            btnNew.Enabled = enable;
            btnDelete.Enabled = enable;
            lblTypeName.Enabled = enable;
            lblProperty.Enabled = enable;
            lblValue.Enabled = enable;
            tbTypeName.Enabled = enable;
            tbProperty.Enabled = enable;
            tbValue.Enabled = enable;
        }
        private void SetTextBoxValues(string typeFullName, string propertyName, string enumValue) {
            tbTypeName.Text = typeFullName;
            tbProperty.Text = propertyName;
            tbValue.Text = enumValue;
        }
        /// <summary>
        /// Syncs control state with the check box and the focused node. When no node is focused,
        /// the text boxes and the Replace button keep their current values.
        /// </summary>
        private void UpdateUI() {
            if (_UpdatingUI)
                return;
            _UpdatingUI = true;
            try {
                bool enabled = chkEnabled.Checked;
                tlDefaults.Enabled = enabled;
                if (enabled)
                    EnableControls(true);
                else
                    EnableControls(false);
                if (tlDefaults.FocusedNode != null) {
                    EnumTypeRecord record = (EnumTypeRecord)tlDefaults.FocusedNode.Tag;
                    if (record != null) {
                        SetTextBoxValues(record.TypeFullName, record.PropertyName, record.EnumValue);
                        btnReplace.Enabled = true;
                    } else {
                        SetTextBoxValues(string.Empty, string.Empty, string.Empty);
                        btnReplace.Enabled = false;
                    }
                }
            } finally {
                _UpdatingUI = false;
            }
        }
        /// <summary>
        /// The unbound load brackets batch the node rebuild. Setting Checked afterwards can raise
        /// CheckedChanged, but the explicit UpdateUI call refreshes the controls whether or not the
        /// check state changed.
        /// </summary>
        private void LoadList(EnumTypeRecordCollection collection) {
            tlDefaults.BeginUnboundLoad();
            try {
                tlDefaults.Nodes.Clear();
                for (int i = 0; i < collection.Count; i++) {
                    EnumTypeRecord record = collection[i];
                    TreeListNode node = tlDefaults.AppendNode(new object[] { record.TypeFullName, record.PropertyName, record.EnumValue }, null);
                    node.Tag = record;
                }
            } finally {
                tlDefaults.EndUnboundLoad();
            }
            chkEnabled.Checked = collection.Enabled;
            UpdateUI();
        }
        /// <summary>
        /// Only top-level nodes are enumerated, and their Tag objects are added as they are, so the
        /// saved order matches the displayed order.
        /// </summary>
        private void StoreList(EnumTypeRecordCollection collection) {
            collection.Clear();
            System.Collections.IEnumerator e = tlDefaults.Nodes.GetEnumerator();
            while (e.MoveNext()) {
                TreeListNode node = (TreeListNode)e.Current;
                collection.Add((EnumTypeRecord)node.Tag);
            }
            collection.Enabled = chkEnabled.Checked;
        }
        /// <summary>
        /// Returns the measured bounds of the whole string laid out in rect. It returns an empty
        /// rectangle for a null graphics, font or format, and a zero-size rectangle at rect's
        /// position for empty text. The format is cloned so that setting measurable ranges does not
        /// alter the caller's format.
        /// </summary>
        private RectangleF StringRectF(Graphics g, string text, Font font, Rectangle rect, StringFormat format) {
            if (g == null || font == null || format == null)
                return RectangleF.Empty;
            RectangleF rectF = new RectangleF((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
            if (text == null || text == string.Empty) {
                rectF.Width = 0;
                rectF.Height = 0;
                return rectF;
            }
            using (StringFormat tempCloneFormat = new StringFormat(format)) {
                tempCloneFormat.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, text.Length) });

                Region[] regions = new Region[1];
                regions = g.MeasureCharacterRanges(text, font, rectF, tempCloneFormat);
                RectangleF bounds = regions[0].GetBounds(g);
                // MeasureCharacterRanges returns one region per range, and each region holds a
                // GDI+ handle that is released here.
                foreach (Region region in regions)
                    region.Dispose();
                return bounds;
            }
        }
        private void DrawOverlayTransparentRect(Graphics g, Color color, Rectangle boundsRect) {
            if (g == null)
                return;
            // An alpha of 80 out of 255 tints the cell while the background underneath still shows
            // through.
            using (Brush brush = new SolidBrush(Color.FromArgb(80, color))) {
                g.FillRectangle(brush, boundsRect);
            }
        }
        /// <summary>
        /// Draws text at rect and then moves rect's left edge past it, so a later call on the same
        /// rect continues to the right. For example, a measured width of 37.2 rounds up to 38, so X
        /// grows by 38 and Width shrinks by 38.
        /// </summary>
        private void DrawSubText(CustomDrawNodeCellEventArgs e, string text, Font font, Brush brush, ref Rectangle rect) {
            if (CodeRush.StrUtil.IsNullOrEmpty(text))
                return;
            if (e == null || font == null || brush == null)
                return;
            Graphics g = e.Graphics;
            g.DrawString(text, font, brush, rect, e.Appearance.GetStringFormat());
            RectangleF rectF = StringRectF(g, text, font, rect, e.Appearance.GetStringFormat());
            int subWidth = (int)Math.Ceiling(rectF.Width);
            rect.X += subWidth;
            rect.Width -= subWidth;
        }
        /// <summary>
        /// Cell text comes from the record in Tag, not from the node's values. The rectangle is
        /// inset one pixel top and bottom, so an 18-pixel cell draws text in 16 pixels starting at
        /// Top + 1. Handled is set even without a record, which leaves only the background showing.
        /// </summary>
        private void DrawText(CustomDrawNodeCellEventArgs e) {
            if (e == null)
                return;
            EnumTypeRecord record = (EnumTypeRecord)e.Node.Tag;
            Rectangle r = new Rectangle(e.Bounds.Left, e.Bounds.Top + 1, e.Bounds.Width, e.Bounds.Height - 2);
            if (record != null) {
                Font font = e.Appearance.GetFont();
                Brush brush = SystemBrushes.WindowText;
                if (e.Column == colTypeName)
                    DrawSubText(e, record.TypeFullName, font, brush, ref r);
                else if (e.Column == colProperty)
                    DrawSubText(e, record.PropertyName, font, brush, ref r);
                else if (e.Column == colValue)
                    DrawSubText(e, record.EnumValue, font, brush, ref r);
            }
            e.Handled = true;
        }
        /// <summary>
        /// The node list must be copied into the collection before saving, or additions and
        /// deletions made on the page would be lost.
        /// </summary>
        private void OptEnumTypeOverrides_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
            StoreList(_Collection);
            _Collection.Save(ea.Storage);
        }
        private void OptEnumTypeOverrides_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            Reload(ea.Storage);
        }
        /// <summary>
        /// Paints every cell itself. The focused row gets a lavender tint with a line on its top
        /// and bottom edges, and the bottom line uses Bottom - 1 because Bottom lies just outside
        /// the rectangle.
        /// </summary>
        private void tlDefaults_CustomDrawNodeCell(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventArgs e) {
            Rectangle r = e.Bounds;
            Graphics g = e.Graphics;
            g.FillRectangle(SystemBrushes.Window, r);
            if (e.Node == tlDefaults.FocusedNode) {
                DrawOverlayTransparentRect(g, Color.Lavender, r);
                g.DrawLine(Pens.LightSteelBlue, r.Left, r.Top, r.Right, r.Top);
                g.DrawLine(Pens.LightSteelBlue, r.Left, r.Bottom - 1, r.Right, r.Bottom - 1);
            }
            DrawText(e);
            e.Handled = true;
        }
        private void tlDefaults_FocusedNodeChanged(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventArgs e) {
            UpdateUI();
        }
        /// <summary>
        /// Does nothing unless all three boxes are non-empty. The guard keeps the
        /// FocusedNodeChanged raised by focusing the new node from running UpdateUI in the middle
        /// of the change, and the final UpdateUI call then shows the new record once.
        /// </summary>
        private void btnNew_Click(object sender, EventArgs e) {
            string typeFullName = tbTypeName.Text;
            string propertyName = tbProperty.Text;
            string enumValue = tbValue.Text;
            if ((CodeRush.StrUtil.IsNullOrEmpty(typeFullName)) || (CodeRush.StrUtil.IsNullOrEmpty(propertyName)) || (CodeRush.StrUtil.IsNullOrEmpty(enumValue)))
                return;
            EnumTypeRecord record = new EnumTypeRecord();
            record.TypeFullName = typeFullName;
            record.PropertyName = propertyName;
            record.EnumValue = enumValue;
            _UpdatingUI = true;
            try {
                TreeListNode node = tlDefaults.AppendNode(
                                          new object[] {
                                              record.TypeFullName,
                                              record.PropertyName,
                                              record.EnumValue
                                          }, null);
                node.Tag = record;
                tlDefaults.FocusedNode = node;
            } finally {
                _UpdatingUI = false;
            }
            UpdateUI();
        }
        /// <summary>
        /// Removes only the node; its record leaves the collection when StoreList runs at commit.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e) {
            if (tlDefaults.FocusedNode == null)
                return;
            tlDefaults.Nodes.Remove(tlDefaults.FocusedNode);
        }
        private void chkEnabled_CheckedChanged(object sender, EventArgs e) {
            UpdateUI();
        }
        private void tbTypeName_TextChanged(object sender, EventArgs e) {

        }
        private void tbProperty_TextChanged(object sender, EventArgs e) {

        }
        private void tbValue_TextChanged(object sender, EventArgs e) {

        }
        /// <summary>
        /// Edits the focused record in place, so the commit step saves the change through the
        /// node's Tag. Because cells are drawn from the record, invalidating the node is enough to
        /// show the new text.
        /// </summary>
        private void btnReplace_Click(object sender, EventArgs e) {
            if (_UpdatingUI)
                return;
            if (tlDefaults.FocusedNode == null)
                return;
            EnumTypeRecord record = (EnumTypeRecord)tlDefaults.FocusedNode.Tag;
            if (record == null)
                return;
            record.TypeFullName = tbTypeName.Text;
            record.PropertyName = tbProperty.Text;
            record.EnumValue = tbValue.Text;
            tlDefaults.InvalidateNode(tlDefaults.FocusedNode);
        }
    }
}
