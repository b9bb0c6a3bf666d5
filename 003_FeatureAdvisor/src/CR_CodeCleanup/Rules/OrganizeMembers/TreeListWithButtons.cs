/*
 * A tree list showing one column of values without headers, where each row carries an editor with
 * add, move-up, move-down and delete buttons. The constructor builds the column and its popup
 * editor, then applies view options. A button click first raises the matching public event, then
 * performs the built-in action on the focused node: reordering among siblings, showing the popup
 * control, or removing the node. AppendNode, GetValueFromNode and FocusedItem read and write row
 * values through the column's field name.
 */
using System;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using XTreeList = DevExpress.ZenmeRix.Controls.XtraTreeList;
namespace CR_CodeCleanup.Rules.OrganizeMembers
{
    public class TreeListWithButtons : TreeList
    {
        private const string STR_Values = "Values";
        private TreeListColumn _Column;
        private RepositoryItemPopupContainerEdit _Item;
        public TreeListWithButtons()
        {
            _Column = Columns.Add();
            _Column.FieldName = STR_Values;
            _Column.Visible = true;
            // One shared editor instance serves every row, so AllowDeleteNode changes the Delete
            // button for all rows at once.
            _Item = GetEditRepositoryItem();
            _Column.ColumnEdit = _Item;
            _Column.OptionsColumn.ShowInCustomizationForm = false;
            InitializeComponent();
        }

        /// <summary>
        /// Hides column headers, grid lines, the indicator and root lines, and turns on the preview
        /// section. The BeginInit/EndInit pair batches these option changes.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();

            this.OptionsView.AutoCalcPreviewLineCount = true;
            this.OptionsView.ShowColumns = false;
            this.OptionsView.ShowHorzLines = false;
            this.OptionsView.ShowIndicator = false;
            this.OptionsView.ShowPreview = true;
            this.OptionsView.ShowRoot = false;
            this.OptionsView.ShowVertLines = false;
            this.ShowButtonMode = ShowButtonModeEnum.Default;

            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        private RepositoryItemPopupContainerEdit GetEditRepositoryItem()
        {
            RepositoryItemPopupContainerEdit ed = new RepositoryItemPopupContainerEdit();
            ed.Buttons.Clear();
            ed.Buttons.Add(new EditorButton(ButtonPredefines.Plus));
            ed.Buttons.Add(new EditorButton(ButtonPredefines.Up));
            ed.Buttons.Add(new EditorButton(ButtonPredefines.Down));
            ed.Buttons.Add(new EditorButton(ButtonPredefines.Delete));
            ed.DoubleClick += new EventHandler(item_DblClick);
            ed.PopupBorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.PopupBorderStyles.NoBorder;
            ed.ShowPopupCloseButton = false;
            ed.PopupSizeable = false;
            // The editor never opens its own dropdown; the Plus button shows PopupControl directly
            // instead.
            ed.ShowDropDown = ShowDropDown.Never;

            ed.ButtonClick += new ButtonPressedEventHandler(item_ButtonClick);
            return ed;
        }

        private void FireHandler(ButtonPressedEventHandler handler, ButtonPressedEventArgs e)
        {
            if (handler == null) return;
            // Exceptions from subscribers are swallowed, so the built-in move, show or delete
            // still happens after the event.
            try { handler(this, e); }
            catch { }
        }

        private void item_DblClick(object sender, EventArgs e)
        {
            if (FocusedNode == null) return;
            // Double-clicks are forwarded only when some node has focus.
            if (RepositoryItemDoubleClick != null) RepositoryItemDoubleClick(sender, e);
        }

        private void item_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            TreeListNode node = FocusedNode;
            if (node == null) return;
            ButtonPredefines kind = e.Button.Kind;
            switch (kind)
            {
                case ButtonPredefines.Up:
                    {
                        FireHandler(ButtonUpClick, e);
                        TreeListNode Prev = node.PrevNode;
                        if (Prev != null)
                            SetNodeIndex(node, GetNodeIndex(Prev));
                        break;
                    }
                case ButtonPredefines.Down:
                    {
                        FireHandler(ButtonDownClick, e);
                        TreeListNode next = node.NextNode;
                        if (next != null)
                            SetNodeIndex(node, GetNodeIndex(next));
                        break;
                    }
                case ButtonPredefines.Plus:
                    {
                        FireHandler(ButtonEditClick, e);
                        // Returns, not breaks, when no popup control has been assigned through
                        // RepositoryItemPopup; the event has already fired.
                        if (_Item.PopupControl == null) return;
                        ((Control)_Item.PopupControl).Show();
                        break;
                    }
                case ButtonPredefines.Delete:
                    {
                        FireHandler(ButtonDeleteClick, e);
                        // The node is removed even if a ButtonDeleteClick subscriber threw.
                        Nodes.Remove(node);
                        break;
                    }
            }
        }

        public void AppendNode(object obj)
        {
            // The value becomes the single cell of the Values column, and the null parent puts the
            // node at the root level.
            AppendNode(new object[] { obj }, null);
        }
        public static object GetValueFromNode(XTreeList.Nodes.TreeListNode node)
        {
            if (node == null) return null;
            // Reads the cell by the same field name the constructor gave the column.
            return node.GetValue(STR_Values);
        }

        public object FocusedItem
        {
            get
            {
                if (FocusedNode == null) return null;
                return GetValueFromNode(FocusedNode);
            }
        }
        public bool AllowDeleteNode
        {
            set
            {
                foreach (EditorButton btn in _Item.Buttons)
                    if(btn.Kind == ButtonPredefines.Delete)
                        btn.Visible = value;
                
            }
        }

        public RepositoryItemPopupContainerEdit RepositoryItemPopup { get { return _Item; } }

        public event ButtonPressedEventHandler ButtonEditClick;
        public event ButtonPressedEventHandler ButtonUpClick;
        public event ButtonPressedEventHandler ButtonDownClick;
        public event ButtonPressedEventHandler ButtonDeleteClick;
        public event EventHandler RepositoryItemDoubleClick;
    }
}
