/*
 * A dialog that lets the user pick a template from a tree whose nodes carry TemplateWrapper
 * objects in their Tag. Typing in the search box runs DoSearch, which walks the tree with a find
 * operation, expands the match's parent and focuses it. FocusedNodeChanged then enables OK only
 * for template nodes, and records Result and _SelectedTemplateWrapper, which the double-click
 * handler reads to accept the dialog. The tree's event handlers also set a custom sort order, the
 * folder and template icons, and owner-drawn template cells.
 */
#region Using statements
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.Operations;

using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Templates;
#endregion

namespace CR_Templates
{
    public class SelectTemplateForm : ZenmeRixForm
    {
        #region Private Const
        //---------------------------------------------------------
        private const int IMG_FolderClosed = 0;
        private const int IMG_FolderOpen   = 1;
        //---------------------------------------------------------
        private const int IMG_TemplateNodeSelected = 2;
        private const int IMG_TemplateNode         = 3;

        /// <summary>
        /// Finds the first non-category node whose column text contains the search text, ignoring
        /// case. For example, "for" matches "ForEach" because both sides are upper-cased, and "FOR"
        /// is found at index 0 of "FOREACH".
        /// </summary>
        private class TreeListOperationFindNodeByText : TreeListOperation
        {
            private TreeListNode _FoundNode;
            private TreeListColumn _Column;
            private string _Text;

            public TreeListOperationFindNodeByText(TreeListColumn column, string text)
            {
                _FoundNode = null;
                _Column    = column;
                // The search text is upper-cased once here, so each Execute call only has to
                // upper-case the cell value.
                _Text      = text.ToUpper();
            }

            public override void Execute(TreeListNode node)
            {
                // Category nodes are skipped, so a match can only land on a template.
                TemplateWrapper wrapper = TemplateWrapper.FromNode(node);
                if((wrapper != null) && (wrapper.IsCategory == true))
                    return;

                // The null check keeps the first match in iteration order; any later match never
                // replaces it.
                if((_FoundNode == null) && (node[_Column].ToString().ToUpper().IndexOf(_Text) != -1)) 
                    _FoundNode = node; 
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                // Once a node is found, returning false stops descent into further children, which
                // shortens the walk.
                return (_FoundNode == null);
            }

            public TreeListNode Node{ get{ return _FoundNode; } }
        }
        #endregion Private Const

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList SelectImages;

        public DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlTemplates;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOK;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colName;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edtSearch;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Panel pnlSearch;
        private System.Windows.Forms.Label lblSearch;
        /// <summary>
        /// Holds the focused template's name. It keeps the last template name when focus moves to a
        /// category, because FocusedNodeChanged writes it only when OK is enabled.
        /// </summary>
        public string Result;
        /// <summary>
        /// The wrapper of the last focused node, which may be null or a category; the double-click
        /// handler relies on it.
        /// </summary>
        private TemplateWrapper _SelectedTemplateWrapper;
        //---------------------------------------------------------
        public SelectTemplateForm()
        {
            InitializeComponent();
        }
        //---------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }
        #region InitializeComponent
        //---------------------------------------------------------
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectTemplateForm));
            this.SelectImages = new System.Windows.Forms.ImageList(this.components);
            this.tlTemplates = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.colName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.lblSearch = new System.Windows.Forms.Label();
            this.edtSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.tlTemplates)).BeginInit();
            this.pnlButtons.SuspendLayout();
            this.pnlSearch.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edtSearch.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // SelectImages
            // 
            this.SelectImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SelectImages.ImageStream")));
            this.SelectImages.TransparentColor = System.Drawing.Color.Lime;
            this.SelectImages.Images.SetKeyName(0, "");
            this.SelectImages.Images.SetKeyName(1, "");
            this.SelectImages.Images.SetKeyName(2, "");
            this.SelectImages.Images.SetKeyName(3, "");
            this.SelectImages.Images.SetKeyName(4, "");
            this.SelectImages.Images.SetKeyName(5, "");
            this.SelectImages.Images.SetKeyName(6, "");
            this.SelectImages.Images.SetKeyName(7, "");
            // 
            // tlTemplates
            // 
            this.tlTemplates.AllowDrop = true;
            this.tlTemplates.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.colName});
            this.tlTemplates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlTemplates.Location = new System.Drawing.Point(4, 30);
            this.tlTemplates.Name = "tlTemplates";
            this.tlTemplates.OptionsBehavior.Editable = false;
            this.tlTemplates.OptionsBehavior.KeepSelectedOnClick = false;
            this.tlTemplates.OptionsBehavior.SmartMouseHover = false;
            this.tlTemplates.OptionsView.ShowColumns = false;
            this.tlTemplates.OptionsView.ShowHorzLines = false;
            this.tlTemplates.OptionsView.ShowIndicator = false;
            this.tlTemplates.OptionsView.ShowVertLines = false;
            this.tlTemplates.SelectImageList = this.SelectImages;
            this.tlTemplates.Size = new System.Drawing.Size(290, 311);
            this.tlTemplates.TabIndex = 3;
            this.tlTemplates.GetSelectImage += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetSelectImageEventHandler(this.tlTemplates_GetSelectImage);
            this.tlTemplates.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlTemplates_FocusedNodeChanged);
            this.tlTemplates.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.tlTemplates_CompareNodeValues);
            this.tlTemplates.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlTemplates_CustomDrawNodeCell);
            this.tlTemplates.DoubleClick += new System.EventHandler(this.tlTemplates_DoubleClick);
            // 
            // colName
            // 
            this.colName.Caption = "Name";
            this.colName.FieldName = "Name";
            this.colName.MinWidth = 33;
            this.colName.Name = "colName";
            this.colName.Visible = true;
            this.colName.VisibleIndex = 0;
            this.colName.Width = 91;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(4, 341);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(290, 39);
            this.pnlButtons.TabIndex = 4;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(214, 13);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "&Cancel";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(134, 13);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "&OK";
            // 
            // pnlSearch
            // 
            this.pnlSearch.Controls.Add(this.lblSearch);
            this.pnlSearch.Controls.Add(this.edtSearch);
            this.pnlSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSearch.Location = new System.Drawing.Point(4, 4);
            this.pnlSearch.Name = "pnlSearch";
            this.pnlSearch.Size = new System.Drawing.Size(290, 26);
            this.pnlSearch.TabIndex = 0;
            // 
            // lblSearch
            // 
            this.lblSearch.AutoSize = true;
            this.lblSearch.Location = new System.Drawing.Point(0, 3);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(44, 13);
            this.lblSearch.TabIndex = 2;
            this.lblSearch.Text = "&Search:";
            // 
            // edtSearch
            // 
            this.edtSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.edtSearch.EditValue = "";
            this.edtSearch.Location = new System.Drawing.Point(45, 0);
            this.edtSearch.Name = "edtSearch";
            this.edtSearch.Size = new System.Drawing.Size(243, 20);
            this.edtSearch.TabIndex = 2;
            this.edtSearch.TextChanged += new System.EventHandler(this.edtSearch_TextChanged);
            // 
            // SelectTemplateForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(298, 384);
            this.Controls.Add(this.tlTemplates);
            this.Controls.Add(this.pnlSearch);
            this.Controls.Add(this.pnlButtons);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(304, 416);
            this.Name = "SelectTemplateForm";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Template";
            ((System.ComponentModel.ISupportInitialize)(this.tlTemplates)).EndInit();
            this.pnlButtons.ResumeLayout(false);
            this.pnlSearch.ResumeLayout(false);
            this.pnlSearch.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edtSearch.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        //---------------------------------------------------------
        #endregion InitializeComponent

        private void edtSearch_TextChanged(object sender, EventArgs e)
        {
            // Every keystroke reruns the search from the start of the tree.
            DoSearch();
        }

        #region Private Handlers
        //---------------------------------------------------------
        private void tlTemplates_CompareNodeValues(object sender, CompareNodeValuesEventArgs ea)
        {
            // Nodes without a wrapper compare as equal. Categories sort before templates and
            // alphabetically among themselves, with "{Unfiled}" placed last, so "Beta",
            // "{Unfiled}", "Alpha" become Alpha, Beta, {Unfiled}.
            try
            {
                TemplateWrapper templateWrapper1;
                if(ea.Node1.Tag is TemplateWrapper)
                    templateWrapper1 = (TemplateWrapper)ea.Node1.Tag;
                else
                {
                    ea.Result = 0;
                    return;
                }

                TemplateWrapper templateWrapper2;
                if(ea.Node2.Tag is TemplateWrapper)
                    templateWrapper2 = (TemplateWrapper)ea.Node2.Tag;
                else
                {
                    ea.Result = 0;
                    return;
                }

                if(templateWrapper1.Category != null)
                {
                    if(templateWrapper2.Category != null)
                    {
                        if(templateWrapper1.Category.Name == "{Unfiled}")
                            ea.Result = 1;
                        else if(templateWrapper2.Category.Name == "{Unfiled}")
                            ea.Result = -1;
                        else
                            ea.Result = String.Compare(templateWrapper1.Category.Name, templateWrapper2.Category.Name);
                    }
                    else
                        ea.Result = -1;
                }
                else if(templateWrapper2.Template != null)
                {
                    // Data templates are ordered by Priority ascending; for example, priority 1
                    // sorts before priority 5.
                    if(templateWrapper1.IsData)
                    {
                        if(templateWrapper1.Data.Priority == templateWrapper2.Data.Priority)
                            ea.Result = 0;
                        else if(templateWrapper1.Data.Priority < templateWrapper2.Data.Priority)
                            ea.Result = -1;
                        else
                            ea.Result = 1;
                    }
                    else
                    {
                        // Names that differ only in case, such as "fe" and "FE", are tie-broken by
                        // the CaseSensitiveName flag below.
                        if(templateWrapper1.Template.Name.ToLower() == templateWrapper2.Template.Name.ToLower())
                        {
                            // A case-sensitive template sorts before a non-case-sensitive one with
                            // the same name.
                            if(templateWrapper1.Template.CaseSensitiveName)
                            {
                                if(templateWrapper2.Template.CaseSensitiveName)
                                {
                                    ea.Result = String.Compare(
                                        templateWrapper1.Template.Name, templateWrapper2.Template.Name);
                                }
                                else
                                {
                                    ea.Result = -1;
                                }				
                            }
                            else
                            {
                                if(templateWrapper2.Template.CaseSensitiveName)
                                {
                                    ea.Result = 1;
                                }
                                else
                                {
                                    ea.Result = String.Compare(templateWrapper1.Template.Name, templateWrapper2.Template.Name);
                                }
                            }
                        }
                        else
                        {
                            // The third argument makes the comparison ignore case, so distinct
                            // names sort alphabetically regardless of case.
                            ea.Result = String.Compare(
                                templateWrapper1.Template.Name, templateWrapper2.Template.Name, true);
                        }		
                    }
                }
                else
                    ea.Result = 1;
            }
            catch(Exception ex)
            {
                // The exception is logged and swallowed, and ea.Result keeps whatever value it
                // held before the failure.
                Log.SendException(ex);
            }
        }
        //---------------------------------------------------------
        private void tlTemplates_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            TemplateWrapper templateWrapper = null;
            // OK is enabled only when the node's tag wraps a Template, so categories, null nodes
            // and untagged nodes leave it disabled.
            bool okToEnable = (e.Node != null);
            if(okToEnable)
            {
                templateWrapper = e.Node.Tag as TemplateWrapper;
                okToEnable = (templateWrapper != null) && (templateWrapper.Template != null);
            }

            btnOK.Enabled = okToEnable;
            if(okToEnable)
                Result = templateWrapper.Template.Name;

            // This is stored even when it is null or a category, so a double-click can tell the
            // two cases apart.
            _SelectedTemplateWrapper = templateWrapper;
        }
        //---------------------------------------------------------
        private void tlTemplates_GetSelectImage(object sender, GetSelectImageEventArgs e)
        {
            // A null Tag leaves the tree's default image in place.
            TemplateWrapper templateWrapper = (TemplateWrapper)e.Node.Tag;
            if(templateWrapper != null)
            {
                if(templateWrapper.IsCategory)
                {
                    if(e.Node.Expanded)
                        e.NodeImageIndex = IMG_FolderOpen;
                    else
                        e.NodeImageIndex = IMG_FolderClosed;
                }
                else
                {
                    if(e.FocusedNode)
                        e.NodeImageIndex = IMG_TemplateNodeSelected;
                    else
                        e.NodeImageIndex = IMG_TemplateNode;
                }
            }
        }
        //---------------------------------------------------------
        #endregion Private Handlers
        // Searching Methods
        private void DoSearch()
        {
            // Empty search text returns early, so clearing the box leaves focus where it was.
            string text = edtSearch.Text;
            if((text == null) || (text == String.Empty))
                return;

            TreeListOperationFindNodeByText op = new TreeListOperationFindNodeByText(colName, text);
            tlTemplates.NodesIterator.DoOperation(op);

            if(op.Node != null)
            {
                // Only the direct parent is expanded before the node is focused.
                if(op.Node.ParentNode != null)
                    op.Node.ParentNode.Expanded = true;
				
                // Focusing the match raises FocusedNodeChanged, which updates the OK button and
                // Result.
                tlTemplates.SetFocusedNode(op.Node);
            }
        }

        // Custom Draw Methods
        private RectangleF StringRectF(Graphics g, string text, Font font, Rectangle rect, StringFormat format)
        {
            // Missing drawing inputs yield an empty rectangle, which makes the caller advance by
            // zero.
            if((g == null) || (font == null) || (format == null))
                return RectangleF.Empty;

            RectangleF layoutRect = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);

            // Empty text measures as a zero-size rectangle at the layout origin.
            if((text == null) || (text == String.Empty))
            {
                layoutRect.Width = 0;
                layoutRect.Height = 0;
                return layoutRect;
            }

            // The format is copied so that setting measurable ranges doesn't alter the
            // appearance's own format; the using block disposes the copy.
            using(StringFormat aFormat = new StringFormat(format))
            {
                // A single range covering the whole string makes MeasureCharacterRanges return
                // exactly one region, which is read at index 0.
                aFormat.SetMeasurableCharacterRanges(new CharacterRange[] {new CharacterRange(0, text.Length) });
                Region[] textRegions = g.MeasureCharacterRanges(text, font, layoutRect, aFormat);
                RectangleF textBounds = textRegions[0].GetBounds(g);
                // Regions hold GDI+ resources, so they are disposed once their bounds have been
                // read.
                foreach(Region region in textRegions)
                    region.Dispose();

                return textBounds;
            }
        }
        //---------------------------------------------------------
        private void DrawOverlayTransparentRect(Graphics g, Color color, Rectangle boundsRect)
        {
            if(g == null)
                return;

            // An alpha of 80 out of 255 gives a tint of roughly 31% opacity over the cell.
            using(Brush brush = new SolidBrush(Color.FromArgb(80, color)))
                g.FillRectangle(brush, boundsRect);
        }
        //---------------------------------------------------------
        private void DrawSubText(CustomDrawNodeCellEventArgs e, string text, Font font, Brush brush, ref Rectangle rect)
        {
            if((text == null) || (text == String.Empty))
                return;

            if((e == null) || (font == null) || (brush == null))
                return;

            Graphics g = e.Graphics;

            g.DrawString(
                text, 
                font, 
                brush, 
                rect, 
                e.Appearance.GetStringFormat());

            // The text is measured after drawing so the rectangle can be advanced past it.
            RectangleF textBounds = StringRectF(g, text, font, rect, e.Appearance.GetStringFormat());
            // Rounding up keeps following text from overlapping; for example, a width of 37.2
            // becomes 38.
            int textWidth = (int)Math.Ceiling(textBounds.Width);

            // Shrink the rectangle
            rect.X += textWidth;
            rect.Width -= textWidth;
        }
        //---------------------------------------------------------
        private void DrawText(CustomDrawNodeCellEventArgs e)
        {
            if(e == null)
                return;

            // The cell is inset one pixel at the top and bottom; for example, a bounds height of
            // 18 becomes 16, starting at Top+1.
            Rectangle cellRect = new Rectangle(
                e.Bounds.Left, e.Bounds.Top + 1, e.Bounds.Width, e.Bounds.Height - 2);

            Font font = e.Appearance.GetFont();
            Brush brush = SystemBrushes.WindowText;

            if(e.Column == colName)
                DrawSubText(e, e.Node.GetDisplayText(colName), font, brush, ref cellRect);

            // Marking the event handled suppresses the tree's default text drawing.
            e.Handled = true;
        }
        //---------------------------------------------------------
        private void tlTemplates_DoubleClick(object sender, EventArgs e)
        {
            // Only template wrappers accept on double-click; a double-click on a category or on
            // empty space does nothing.
            if((_SelectedTemplateWrapper != null) && (_SelectedTemplateWrapper.IsCategory == false))
            {
                Result = _SelectedTemplateWrapper.Template.Name;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
        //---------------------------------------------------------
        private void tlTemplates_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            // Handled is reset first so that category and unwrapped nodes fall back to the tree's
            // default drawing.
            e.Handled = false;

            TemplateWrapper wrapper = TemplateWrapper.FromNode(e.Node);
            if((wrapper == null) || (wrapper.IsCategory == true))
                return;

            Rectangle bounds = e.Bounds;
            Graphics g = e.Graphics;

            // The cell is cleared to the window colour, which replaces the built-in selection
            // look.
            g.FillRectangle(SystemBrushes.Window, bounds);

            if(e.Node == tlTemplates.FocusedNode)
            {
                DrawOverlayTransparentRect(g, Color.Lavender, bounds);
                g.DrawLine(Pens.LightSteelBlue, bounds.Left, bounds.Top, bounds.Right, bounds.Top);
                // Bottom is exclusive, so Bottom - 1 keeps the lower line inside the cell.
                g.DrawLine(Pens.LightSteelBlue, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
            }

            DrawText(e);

            e.Handled = true;
        }
        //---------------------------------------------------------
    }
}
