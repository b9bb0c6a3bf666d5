/*
 * An options page for editing a collection of action groups, each holding items that are each tied
 * to an IDE command. The ActionGroups property loads the collection the first time it is read.
 * Each time the page is prepared, the cached collection is dropped, the command tree is rebuilt
 * from all key bindings, and the colors and opacity are copied into the controls. The list on the
 * left shows each group followed by its items in one flat sequence. Selecting an entry switches
 * between the group property grid and the command tree with the item name box. On commit, the
 * control values are copied back into the collection, which is then saved to the page storage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using Microsoft.Win32;
using Diag = DevExpress.CodeRush.Diagnostics;
using Media = System.Windows.Media;
using CellValueChangedEventArgs = DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events.CellValueChangedEventArgs;
using CellValueChangedEventHandler = DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events.CellValueChangedEventHandler;

namespace CR_KeyMappingsWindow
{
    [UserLevel(UserLevel.NewUser)]
    public class OptKeyMappingWindow : OptionsPage
    {
        #region Constructors
        /// <summary>
        /// The RestoreDefaults handler is attached only when ActionKeyInfoGroupCollection reports
        /// that defaults exist. Otherwise this page never responds to that event.
        /// </summary>
        public OptKeyMappingWindow()
        {
            InitializeComponent();

            if (ActionKeyInfoGroupCollection.DefaultsExist)
                RestoreDefaults += new RestoreDefaultsEventHandler(ehOptKeyMappingWindow_RestoreDefaults);
        }
        #endregion     
        #region Private variables
        /// <summary>
        /// Cached collection behind ActionGroups. OnPreparePage sets it to null so that the next
        /// read loads it again from storage.
        /// </summary>
        private ActionKeyInfoGroupCollection _ActionGroups;
        /// <summary>
        /// Set to true only while FillShortcutsTree rebuilds the tree, and reset in that method's
        /// finally block.
        /// </summary>
        private bool _InnerChange;
        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.UserControls.ColorSwatch clrBackGround;
        private LabelControl lblBackgroundColor;
        private PanelControl panel1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lOpacity;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trackOpacity;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label4;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label8;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl groupControl1;
        private DevExpress.CodeRush.UserControls.PropertyGrid propertyGrid1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lbxGroups;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnUp;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnDown;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnRemoveGroup;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SplitContainerControl splitContainer1;
        private DevExpress.CodeRush.UserControls.ColorSwatch clrCaptionColor;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label1;
        private TreeList trlsShortcuts;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label5;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit tbxDescription;
        private TreeListColumn colShortcut;
        private TreeListColumn colCommand;
        private DevExpress.ZenmeRix.Controls.XtraTab.XtraTabControl xtraTabControl1;
        private DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage xtraTabPage1;
        private DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage xtraTabPage2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnAddGroup;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnAddItem;
        #endregion 

        #region Initialization?
        /// <summary>
        /// Edits in the property grid change group values that DrawGroup and DrawActionInfo paint
        /// from, so a cell change has to trigger a repaint of the list.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            propertyGrid1.PropertyGridControl.CellValueChanged += new CellValueChangedEventHandler(propertyGrid1_PropertyValueChanged);
        }

        /// <summary>
        /// Storage and FullPath are both built from this value and GetPageName, so changing either
        /// one changes where settings are kept and how the page is opened.
        /// </summary>
        public static string GetCategory()
        {
            return "IDE";
        }

        public static string GetPageName()
        {
            return "Keyboard Mapping";
        }

        #endregion;
        #region Private methods
        /// <summary>
        /// Reading ActionGroups here loads the collection if the cache was cleared. The list
        /// refresh at the end uses the default overload, which selects index 1.
        /// </summary>
        private void TransferOptionsToControls()
        {
            clrCaptionColor.Color = Converter.ToGdiColor(ActionGroups.CaptionColor);
            clrBackGround.Color = Converter.ToGdiColor(ActionGroups.BackGroundColor);
            // Opacity is stored as a fraction from 0 to 1 and the track bar runs from 0 to 100, so
            // 0.75 shows as 75. The value is rounded, so 0.759 shows as 76.
            trackOpacity.Value = (int)Math.Round(ActionGroups.Opacity * 100);
            RefreshActionGroupsList();
        }

        /// <summary>
        /// Reverse of TransferOptionsToControls; a track value of 75 becomes 0.75. The cast to
        /// double matters: integer division would give 0 for every value below 100.
        /// </summary>
        private void TransferControlsToOptions()
        {
            ActionGroups.CaptionColor = Converter.ToMediaColor(clrCaptionColor.Color);
            ActionGroups.BackGroundColor = Converter.ToMediaColor(clrBackGround.Color);
            ActionGroups.Opacity = (double) trackOpacity.Value / 100;
        }

        /// <summary>
        /// A gradient angle of 0 runs from left to right, from the highlight color (when the row is
        /// selected or focused) or the chosen background color to white. The name is then drawn in
        /// the group's own color. Handled stops the list from drawing its default text.
        /// </summary>
        private void DrawGroup(ActionKeyInfoGroup group, ListBoxDrawItemEventArgs e)
        {
            e.Handled = true;
            Color fillColor = (e.State & DrawItemState.Selected) == DrawItemState.Selected || (e.State & DrawItemState.Focus) == DrawItemState.Focus
                              ? SystemColors.Highlight
                              : clrBackGround.Color;
            using (Brush fore = new LinearGradientBrush(e.Bounds, fillColor, Color.White, 0.0f))
            {
                e.Graphics.FillRectangle(fore, e.Bounds);
            }
            using (Brush fore = new SolidBrush(Converter.ToGdiColor(group.Color)))
            {
                e.Graphics.DrawString(group.Name, lbxGroups.Font, fore, e.Bounds);
            }
        }

        /// <summary>
        /// The whole row is first filled with the background color, then the drawing area is
        /// shifted 15 pixels right. This makes item rows look nested under their group, and the
        /// selection highlight covers only the shifted part.
        /// </summary>
        private void DrawActionInfo(ActionKeyInfo info, ListBoxDrawItemEventArgs e)
        {
            if (e == null)
                return;
            e.Handled = true;

            using (Brush fore = new SolidBrush(clrBackGround.Color))
                e.Graphics.FillRectangle(fore, e.Bounds);

            Rectangle rectangle = e.Bounds;
            rectangle.X += 15;

            bool isSelected = (e.State & DrawItemState.Selected) == DrawItemState.Selected || (e.State & DrawItemState.Focus) == DrawItemState.Focus;
            if (isSelected)
                using (Brush fore = new SolidBrush(SystemColors.Highlight))
                    e.Graphics.FillRectangle(fore, rectangle);

            // Selected rows use the system highlight text color; other rows use the parent group's
            // color, so items match their group.
            using (Brush fore = new SolidBrush(isSelected
                                                   ? SystemColors.HighlightText
                                                   : Converter.ToGdiColor(info.ParentGroup.Color)))
                e.Graphics.DrawString(info.Description, lbxGroups.Font, fore, rectangle);
        }

        /// <summary>
        /// A group moves within the collection, and an item moves within its parent group. The list
        /// is rebuilt with -1 so that nothing is auto-selected. Select then finds the same object
        /// at its new index. For example, moving the second group up puts it at index 0, followed
        /// by its items.
        /// </summary>
        private void MoveItem(bool up)
        {
            if (lbxGroups.SelectedIndex < 0)
                return;

            var item = lbxGroups.SelectedItem;
            var group = item as ActionKeyInfoGroup;
            var info = item as ActionKeyInfo;
            if (group != null)
            {
                if (up)
                    ActionGroups.MoveUp(group);
                else
                    ActionGroups.MoveDown(group);
            }
            if (info != null)
            {
                group = info.ParentGroup;
                if (up)
                    group.MoveUp(info);
                else
                    group.MoveDown(info);
            }
            RefreshActionGroupsList(-1);
            Select(item);

            lbxGroups.Invalidate();
        }

        /// <summary>
        /// IndexOf returns -1 when the object is no longer listed, and in that case the current
        /// selection is left as it is.
        /// </summary>
        private void Select(object item)
        {
            int index = lbxGroups.Items.IndexOf(item);
            if (index >= 0 && index < lbxGroups.ItemCount)
                lbxGroups.SelectedIndex = index;
        }

        /// <summary>
        /// An item is removed from its parent group, and a group is removed from the collection.
        /// Any other selection does nothing. After the rebuild, the default overload selects index
        /// 1. Exceptions are logged and not rethrown.
        /// </summary>
        private void RemoveItem()
        {
            try
            {
                if ( lbxGroups.SelectedIndex < 0 )
                    return;
                object item = lbxGroups.SelectedItem;
                var info = item as ActionKeyInfo;
                var group = item as ActionKeyInfoGroup;
                if ( info != null )
                    info.ParentGroup.Remove(info);
                else if ( group != null )
                    ActionGroups.Remove(group);
                else
                    return;
                RefreshActionGroupsList();
                lbxGroups.Invalidate();
            }
            catch ( Exception ex )
            {
                Diag.UserInterface.Log.SendException(ex);
            }
        }

        /// <summary>
        /// If GetUniqueGroupName gives null or an empty string, nothing is added. The new group is
        /// enabled, added to the collection, and selected after a rebuild that selects nothing by
        /// itself.
        /// </summary>
        private void AddGroup()
        {
            try
            {
                string name = ActionGroups.GetUniqueGroupName();
                if ( string.IsNullOrEmpty(name) )
                    return;
                var group = new ActionKeyInfoGroup(name);
                group.Enabled = true;
                ActionGroups.Add(group);
                RefreshActionGroupsList(-1);
                Select(group);
            }
            catch ( Exception ex )
            {
                Diag.UserInterface.Log.SendException(ex);
            }
        }

        /// <summary>
        /// Two things are required: a focused command node in the tree, and a selected list entry.
        /// The target group is the selected group, or the parent of the selected item. The new item
        /// is named "New item", linked to the node's display command, and selected after the
        /// rebuild.
        /// </summary>
        private void AddItem()
        {
            try
            {
                TreeListNode node = trlsShortcuts.FocusedNode;
                if ( node == null )
                    return;
                var info = node.Tag as CommandInfo;
                if ( info == null )
                    return;
                string name = string.Empty;
                var objActionKeyInfo = lbxGroups.SelectedItem as ActionKeyInfo;
                if ( objActionKeyInfo != null )
                    name = objActionKeyInfo.ParentGroup.Name;
                else
                {
                    var actionGroup = lbxGroups.SelectedItem as ActionKeyInfoGroup;
                    if ( actionGroup== null )
                        return;
                    name = actionGroup.Name;
                }
                if ( string.IsNullOrEmpty(name) )
                    return;

                ActionKeyInfo action = ActionGroups.AddShortcutInfo(info.DisplayCommand, name, "New item");
                RefreshActionGroupsList(-1);
                Select(action);
            }
            catch ( Exception ex )
            {
                Diag.UserInterface.Log.SendException(ex);
            }
        }

        /// <summary>
        /// Groups bindings by DisplayCommand and skips repeated bindings. For example, three
        /// bindings where two share "Edit.Copy" and one is "Edit.Paste" give two CommandInfo
        /// objects, the first built from two bindings. Returns null when there are no bindings at
        /// all.
        /// </summary>
        private List<CommandInfo> GetShortcutNodes()
        {
            var entries = CodeRush.Key.GetAllBindings();
            if ( entries == null || entries.Length == 0 )
                return null;
            var _entriesHash = new Dictionary<string, List<ICommandKeyBinding>>();
            foreach ( ICommandKeyBinding entry in entries )
            {
                if ( entry == null || string.IsNullOrEmpty(entry.DisplayCommand) )
                    continue;
                string displayCommand = entry.DisplayCommand;
                List<ICommandKeyBinding> list;
                if (_entriesHash.TryGetValue(displayCommand, out list)
                    && list != null)
                {
                    if (!list.Contains(entry))
                        list.Add(entry);
                }
                else
                {
                    list = new List<ICommandKeyBinding>();
                    list.Add(entry);
                    _entriesHash[displayCommand] = list;
                }
            }
            var result = new List<CommandInfo>();
            foreach ( string key in _entriesHash.Keys )
            {
                var list = _entriesHash[key];
                if ((list != null)
                    && (list.Count > 0))
                    result.Add(new CommandInfo(list));
            }
            return result;
        }

        /// <summary>
        /// If there are no bindings, the method returns before clearing, so the old nodes stay in
        /// the tree.
        /// </summary>
        private void FillShortcutsTree()
        {
            List<CommandInfo> shortcuts = GetShortcutNodes();
            if ( shortcuts == null || shortcuts.Count == 0 )
                return;
            try
            {
                _InnerChange = true;
                trlsShortcuts.ClearNodes();
                // BeginUnboundLoad and EndUnboundLoad batch the additions. Each node is a root
                // node (parent null) whose Tag holds its CommandInfo, which the drawing code and
                // GetNode depend on.
                trlsShortcuts.BeginUnboundLoad();
                foreach ( CommandInfo info in shortcuts )
                    trlsShortcuts.AppendNode(
                        new object[] { info.DisplayCommand, info.Shortcut },
                        null).Tag = info;

                trlsShortcuts.ExpandAll();
            }
            finally
            {
                // The finally block ends the batch load, applies the sort by command, and resets
                // the flag even if appending a node throws.
                trlsShortcuts.EndUnboundLoad();
                colCommand.SortOrder = SortOrder.Ascending;
                _InnerChange = false;
            }
        }

        /// <summary>
        /// Draws text at horizontal offset x and moves x forward by the measured width. The
        /// rectangle is a struct passed by value, so the Offset and Width changes stay local. For
        /// example, with x = 0, "Ctrl+C" measured at 40 is drawn at 0 and x becomes 40; then "  or
        /// " measured at 25 is drawn at 40 and x becomes 65.
        /// </summary>
        private void DrawText(string text, Font font, CustomDrawNodeCellEventArgs e, Brush brush, RectangleF rectangle, ref float x)
        {
            if ( string.IsNullOrEmpty(text) )
                return;
            // Spaces are measured as the letter A, so runs of spaces such as those in the
            // separator still add width to x.
            string test = text.Replace(" ", "A");
            rectangle.Offset(x, 0);
            rectangle.Width -= x;
            SizeF size = e.Graphics.MeasureString(test, font, rectangle.Size, e.Appearance.GetStringFormat());
            rectangle.Width = size.Width;
            e.Graphics.DrawString(text, font, brush, rectangle, e.Appearance.GetStringFormat());
            x += size.Width;
        }

        /// <summary>
        /// Fills the cell background, then draws the content. In the shortcut column, a single
        /// shortcut is drawn bold. Several shortcuts are drawn bold, one after another, separated
        /// by "  or " in the regular font. Every other cell, including a shortcut cell whose
        /// Shortcuts is null, shows the display command.
        /// </summary>
        private void DrawShortcut(CustomDrawNodeCellEventArgs e)
        {
            var info = e.Node.Tag as CommandInfo;
            if ( info == null )
                return;
            Brush backbrush = e.Appearance.GetBackBrush(e.Cache);
            Brush forebrush = e.Appearance.GetForeBrush(e.Cache);

            Rectangle rectangle = e.Bounds;
            
            e.Graphics.FillRectangle(backbrush, rectangle);
            if ( e.Column == colShortcut && info.Shortcuts != null )
            {
                int count = info.Shortcuts.Length;
                Font font = e.Appearance.GetFont();
                using (Font boldFont = new Font(font, FontStyle.Bold))
                if ( count == 1 )
                    e.Graphics.DrawString(info.Shortcut, boldFont, forebrush, rectangle, e.Appearance.GetStringFormat());
                else
                {
                    float x = 0;
                    for ( int i = 0; i < count; i++ )
                    {
                        if ( i > 0 )
                            DrawText("  or ", font, e, forebrush, rectangle, ref x);
                        DrawText(info.Shortcuts[i], boldFont, e, forebrush, rectangle, ref x);
                    }
                }
            }
            else
                e.Appearance.DrawString(e.Cache, info.DisplayCommand, rectangle);
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Creates and loads the collection on first read after the cache is cleared. The
        /// restore-defaults path creates it without calling Load.
        /// </summary>
        private ActionKeyInfoGroupCollection ActionGroups
        {
            get
            {
                if ( _ActionGroups == null )
                {
                    _ActionGroups = new ActionKeyInfoGroupCollection();
                    _ActionGroups.Load();
                }
                return _ActionGroups;
            }
        }

        /// <summary>
        /// Because groups come first, index 1 is the first group's first item, or the second group
        /// when the first group has no items.
        /// </summary>
        public void RefreshActionGroupsList()
        {
            RefreshActionGroupsList(1);
        }

        /// <summary>
        /// The list is flattened as group, its items, next group, and so on. The drawing code and
        /// MoveItem rely on these entries being the group and item objects themselves. A
        /// selectIndex outside the valid range, such as -1, leaves the selection for the caller to
        /// set.
        /// </summary>
        public void RefreshActionGroupsList(int selectIndex)
        {
            lbxGroups.Items.Clear();

            foreach ( ActionKeyInfoGroup group in ActionGroups )
            {
                lbxGroups.Items.Add(group);
                foreach ( ActionKeyInfo info in group )
                    lbxGroups.Items.Add(info);
            }

            if ( selectIndex >= 0 && selectIndex < lbxGroups.ItemCount )
                lbxGroups.SelectedIndex = selectIndex;
        }
        #endregion

        #region Private event handlers
        /// <summary>
        /// The controls are copied into the collection first so that the current colors and opacity
        /// are part of what gets saved.
        /// </summary>
        private void ehOptKeyMappingWindow_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            TransferControlsToOptions();
            ActionGroups.Save(ea.Storage);
        }

        private void ehOptKeyMappingWindow_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            OnPreparePage();
        }

        /// <summary>
        /// The tree must be filled before TransferOptionsToControls. Its list refresh selects index
        /// 1, which raises SelectedIndexChanged, and that handler looks up the matching command
        /// node in the tree.
        /// </summary>
        private void OnPreparePage()
        {
            _ActionGroups = null;
            FillShortcutsTree();
            TransferOptionsToControls();
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            OnPreparePage();
        }

        /// <summary>
        /// Keeps the existing collection if there is one and replaces its contents with the
        /// defaults. Nothing is saved until the page commits.
        /// </summary>
        private void ehOptKeyMappingWindow_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            if (_ActionGroups == null)
                _ActionGroups = new ActionKeyInfoGroupCollection();
            _ActionGroups.LoadDefaults();
            TransferOptionsToControls();
        }

        #endregion



        #region Windows Form Codegen
        protected override void Dispose(bool disposing)
        {
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the page layout and connects the event handlers. The opacity track bar runs from
        /// 0 to 100, which matches the divide and multiply by 100 used in the transfer methods.
        /// Only the background swatch has a change handler, so only that swatch repaints the list
        /// at once.
        /// </summary>
        private void InitializeComponent()
        {
            clrBackGround = new DevExpress.CodeRush.UserControls.ColorSwatch();
            lblBackgroundColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            panel1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            clrCaptionColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
            label1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            label4 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            label8 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            lOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            trackOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
            groupControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            splitContainer1 = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitContainerControl();
            lbxGroups = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
            flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            btnAddGroup = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            btnAddItem = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            btnRemoveGroup = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            btnUp = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            btnDown = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            xtraTabControl1 = new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabControl();
            xtraTabPage1 = new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage();
            propertyGrid1 = new DevExpress.CodeRush.UserControls.PropertyGrid();
            xtraTabPage2 = new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage();
            trlsShortcuts = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            colCommand = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            colShortcut = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            tbxDescription = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            label5 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)Images16x16).BeginInit();
            ((System.ComponentModel.ISupportInitialize)clrBackGround.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)panel1).BeginInit();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)clrCaptionColor.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)trackOpacity).BeginInit();
            ((System.ComponentModel.ISupportInitialize)trackOpacity.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)groupControl1).BeginInit();
            groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)lbxGroups).BeginInit();
            flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)xtraTabControl1).BeginInit();
            xtraTabControl1.SuspendLayout();
            xtraTabPage1.SuspendLayout();
            xtraTabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)trlsShortcuts).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tbxDescription.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this).BeginInit();
            SuspendLayout();
            // 
            // clrBackGround
            // 
            clrBackGround.Color = System.Drawing.SystemColors.Control;
            clrBackGround.Cursor = System.Windows.Forms.Cursors.Hand;
            clrBackGround.DropDownOnMouseHover = false;
            clrBackGround.InternalCloseOnLostFocus = true;
            clrBackGround.InternalCloseOnOuterMouseClick = true;
            clrBackGround.Location = new System.Drawing.Point(11, 22);
            clrBackGround.Name = "clrBackGround";
            clrBackGround.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] { new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo) });
            clrBackGround.Properties.PopupSizeable = false;
            clrBackGround.Properties.ShowPopupCloseButton = false;
            clrBackGround.ShowColorName = false;
            clrBackGround.Size = new System.Drawing.Size(156, 20);
            clrBackGround.TabIndex = 0;
            clrBackGround.ToolTip = null;
            clrBackGround.ColorChange += new System.EventHandler(clrBackGround_ColorChange);
            // 
            // lblBackgroundColor
            // 
            lblBackgroundColor.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            lblBackgroundColor.Location = new System.Drawing.Point(8, 6);
            lblBackgroundColor.Name = "lblBackgroundColor";
            lblBackgroundColor.Size = new System.Drawing.Size(104, 13);
            lblBackgroundColor.TabIndex = 6;
            lblBackgroundColor.Text = "Background color:";
            // 
            // panel1
            // 
            panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            panel1.Controls.Add(clrCaptionColor);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(label4);
            panel1.Controls.Add(label8);
            panel1.Controls.Add(lOpacity);
            panel1.Controls.Add(trackOpacity);
            panel1.Controls.Add(clrBackGround);
            panel1.Controls.Add(lblBackgroundColor);
            panel1.Dock = System.Windows.Forms.DockStyle.Top;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            panel1.Size = new System.Drawing.Size(556, 99);
            panel1.TabIndex = 0;
            // 
            // clrCaptionColor
            // 
            clrCaptionColor.Color = System.Drawing.SystemColors.Control;
            clrCaptionColor.Cursor = System.Windows.Forms.Cursors.Hand;
            clrCaptionColor.DropDownOnMouseHover = false;
            clrCaptionColor.InternalCloseOnLostFocus = true;
            clrCaptionColor.InternalCloseOnOuterMouseClick = true;
            clrCaptionColor.Location = new System.Drawing.Point(11, 68);
            clrCaptionColor.Name = "clrCaptionColor";
            clrCaptionColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] { new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo) });
            clrCaptionColor.Properties.PopupSizeable = false;
            clrCaptionColor.Properties.ShowPopupCloseButton = false;
            clrCaptionColor.ShowColorName = false;
            clrCaptionColor.Size = new System.Drawing.Size(156, 20);
            clrCaptionColor.TabIndex = 1;
            clrCaptionColor.ToolTip = null;
            // 
            // label1
            // 
            label1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            label1.Location = new System.Drawing.Point(8, 52);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(77, 13);
            label1.TabIndex = 38;
            label1.Text = "Header color:";
            // 
            // label4
            // 
            label4.Appearance.ForeColor = System.Drawing.SystemColors.ControlText;
            label4.Location = new System.Drawing.Point(314, 47);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(36, 13);
            label4.TabIndex = 36;
            label4.Text = "opaque";
            // 
            // label8
            // 
            label8.Appearance.ForeColor = System.Drawing.SystemColors.ControlDark;
            label8.Location = new System.Drawing.Point(210, 47);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(57, 13);
            label8.TabIndex = 35;
            label8.Text = "transparent";
            // 
            // lOpacity
            // 
            lOpacity.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            lOpacity.Location = new System.Drawing.Point(210, 4);
            lOpacity.Name = "lOpacity";
            lOpacity.Size = new System.Drawing.Size(47, 13);
            lOpacity.TabIndex = 20;
            lOpacity.Text = "Opacity:";
            // 
            // trackOpacity
            // 
            trackOpacity.EditValue = null;
            trackOpacity.Location = new System.Drawing.Point(204, 15);
            trackOpacity.Name = "trackOpacity";
            trackOpacity.Properties.AllowFocused = false;
            trackOpacity.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            trackOpacity.Properties.Maximum = 100;
            trackOpacity.Properties.SmallChange = 25;
            trackOpacity.Properties.TickFrequency = 15;
            trackOpacity.Size = new System.Drawing.Size(156, 45);
            trackOpacity.TabIndex = 2;
            // 
            // groupControl1
            // 
            groupControl1.Controls.Add(splitContainer1);
            groupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            groupControl1.Location = new System.Drawing.Point(0, 99);
            groupControl1.Name = "groupControl1";
            groupControl1.Size = new System.Drawing.Size(556, 535);
            groupControl1.TabIndex = 1;
            groupControl1.Text = "Action groups:";
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer1.Location = new System.Drawing.Point(4, 19);
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(lbxGroups);
            splitContainer1.Panel1.Controls.Add(flowLayoutPanel1);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(xtraTabControl1);
            splitContainer1.Size = new System.Drawing.Size(548, 511);
            splitContainer1.SplitterPosition = 217;
            splitContainer1.TabIndex = 18;
            // 
            // lbxGroups
            // 
            lbxGroups.Appearance.BackColor = System.Drawing.SystemColors.Window;
            lbxGroups.Appearance.Options.UseBackColor = true;
            lbxGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            lbxGroups.Location = new System.Drawing.Point(0, 30);
            lbxGroups.Name = "lbxGroups";
            lbxGroups.Size = new System.Drawing.Size(213, 473);
            lbxGroups.TabIndex = 0;
            lbxGroups.SelectedIndexChanged += new System.EventHandler(lbxGroups_SelectedIndexChanged);
            lbxGroups.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(lbxGroups_DrawItem);
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.Controls.Add(btnAddGroup);
            flowLayoutPanel1.Controls.Add(btnAddItem);
            flowLayoutPanel1.Controls.Add(btnRemoveGroup);
            flowLayoutPanel1.Controls.Add(btnUp);
            flowLayoutPanel1.Controls.Add(btnDown);
            flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.Size = new System.Drawing.Size(213, 30);
            flowLayoutPanel1.TabIndex = 0;
            // 
            // btnAddGroup
            // 
            btnAddGroup.AllowFocus = false;
            btnAddGroup.Appearance.BackColor = System.Drawing.Color.Transparent;
            btnAddGroup.Appearance.Options.UseBackColor = true;
            btnAddGroup.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            btnAddGroup.ImageIndex = 140;
            btnAddGroup.ImageList = Images16x16;
            btnAddGroup.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            btnAddGroup.Location = new System.Drawing.Point(3, 3);
            btnAddGroup.Name = "btnAddGroup";
            btnAddGroup.Size = new System.Drawing.Size(24, 24);
            btnAddGroup.TabIndex = 3;
            btnAddGroup.ToolTip = "Add New Action Group";
            btnAddGroup.Click += new System.EventHandler(btnAdd_Click);
            // 
            // btnAddItem
            // 
            btnAddItem.AllowFocus = false;
            btnAddItem.Appearance.BackColor = System.Drawing.Color.Transparent;
            btnAddItem.Appearance.Options.UseBackColor = true;
            btnAddItem.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            btnAddItem.ImageIndex = 146;
            btnAddItem.ImageList = Images16x16;
            btnAddItem.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            btnAddItem.Location = new System.Drawing.Point(33, 3);
            btnAddItem.Name = "btnAddItem";
            btnAddItem.Size = new System.Drawing.Size(24, 24);
            btnAddItem.TabIndex = 4;
            btnAddItem.ToolTip = "Add Item";
            btnAddItem.Click += new System.EventHandler(btnAddItem_Click);
            // 
            // btnRemoveGroup
            // 
            btnRemoveGroup.AllowFocus = false;
            btnRemoveGroup.Appearance.BackColor = System.Drawing.Color.Transparent;
            btnRemoveGroup.Appearance.Options.UseBackColor = true;
            btnRemoveGroup.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            btnRemoveGroup.ImageIndex = 242;
            btnRemoveGroup.ImageList = Images16x16;
            btnRemoveGroup.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            btnRemoveGroup.Location = new System.Drawing.Point(63, 3);
            btnRemoveGroup.Name = "btnRemoveGroup";
            btnRemoveGroup.Size = new System.Drawing.Size(24, 24);
            btnRemoveGroup.TabIndex = 2;
            btnRemoveGroup.ToolTip = "Remove focused Item or Action Group";
            btnRemoveGroup.Click += new System.EventHandler(btnRemove_Click);
            // 
            // btnUp
            // 
            btnUp.AllowFocus = false;
            btnUp.Appearance.BackColor = System.Drawing.Color.Transparent;
            btnUp.Appearance.Options.UseBackColor = true;
            btnUp.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            btnUp.ImageIndex = 13;
            btnUp.ImageList = Images16x16;
            btnUp.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            btnUp.Location = new System.Drawing.Point(93, 3);
            btnUp.Name = "btnUp";
            btnUp.Size = new System.Drawing.Size(24, 24);
            btnUp.TabIndex = 0;
            btnUp.ToolTip = "Move Up";
            btnUp.Click += new System.EventHandler(btnUp_Click);
            // 
            // btnDown
            // 
            btnDown.AllowFocus = false;
            btnDown.Appearance.BackColor = System.Drawing.Color.Transparent;
            btnDown.Appearance.Options.UseBackColor = true;
            btnDown.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            btnDown.ImageIndex = 14;
            btnDown.ImageList = Images16x16;
            btnDown.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            btnDown.Location = new System.Drawing.Point(123, 3);
            btnDown.Name = "btnDown";
            btnDown.Size = new System.Drawing.Size(24, 24);
            btnDown.TabIndex = 1;
            btnDown.ToolTip = "Move Down";
            btnDown.Click += new System.EventHandler(btnDown_Click);
            // 
            // xtraTabControl1
            // 
            xtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            xtraTabControl1.Location = new System.Drawing.Point(0, 0);
            xtraTabControl1.Name = "xtraTabControl1";
            xtraTabControl1.SelectedTabPage = xtraTabPage1;
            xtraTabControl1.Size = new System.Drawing.Size(319, 503);
            xtraTabControl1.TabIndex = 3;
            xtraTabControl1.TabPages.AddRange(new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage[] { xtraTabPage1, xtraTabPage2 });
            // 
            // xtraTabPage1
            // 
            xtraTabPage1.Controls.Add(propertyGrid1);
            xtraTabPage1.Name = "xtraTabPage1";
            xtraTabPage1.Size = new System.Drawing.Size(311, 475);
            xtraTabPage1.Text = "Group properties";
            // 
            // propertyGrid1
            // 
            propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            propertyGrid1.Location = new System.Drawing.Point(0, 0);
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.Size = new System.Drawing.Size(311, 475);
            propertyGrid1.TabIndex = 1;
            // 
            // xtraTabPage2
            // 
            xtraTabPage2.Controls.Add(trlsShortcuts);
            xtraTabPage2.Controls.Add(tbxDescription);
            xtraTabPage2.Controls.Add(label5);
            xtraTabPage2.Name = "xtraTabPage2";
            xtraTabPage2.Size = new System.Drawing.Size(311, 475);
            xtraTabPage2.Text = "Item properties";
            // 
            // trlsShortcuts
            // 
            trlsShortcuts.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            trlsShortcuts.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] { colCommand, colShortcut });
            trlsShortcuts.Location = new System.Drawing.Point(3, 30);
            trlsShortcuts.Name = "trlsShortcuts";
            trlsShortcuts.OptionsSelection.EnableAppearanceFocusedCell = false;
            trlsShortcuts.OptionsView.ShowHorzLines = false;
            trlsShortcuts.OptionsView.ShowIndicator = false;
            trlsShortcuts.OptionsView.ShowVertLines = false;
            trlsShortcuts.Size = new System.Drawing.Size(305, 440);
            trlsShortcuts.TabIndex = 2;
            trlsShortcuts.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(trlsShortcuts_FocusedNodeChanged);
            trlsShortcuts.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(trlsShortcuts_CustomDrawNodeCell);
            // 
            // colCommand
            // 
            colCommand.Caption = "Command";
            colCommand.FieldName = "Command";
            colCommand.Name = "colCommand";
            colCommand.OptionsColumn.AllowEdit = false;
            colCommand.Visible = true;
            colCommand.VisibleIndex = 0;
            colCommand.Width = 155;
            // 
            // colShortcut
            // 
            colShortcut.Caption = "Shortcut";
            colShortcut.FieldName = "Shortcut";
            colShortcut.Name = "colShortcut";
            colShortcut.OptionsColumn.AllowEdit = false;
            colShortcut.Visible = true;
            colShortcut.VisibleIndex = 1;
            colShortcut.Width = 156;
            // 
            // tbxDescription
            // 
            tbxDescription.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tbxDescription.Location = new System.Drawing.Point(115, 4);
            tbxDescription.Name = "tbxDescription";
            tbxDescription.Size = new System.Drawing.Size(192, 20);
            tbxDescription.TabIndex = 3;
            tbxDescription.EditValueChanged += new System.EventHandler(tbxDescription_EditValueChanged);
            // 
            // label5
            // 
            label5.Location = new System.Drawing.Point(32, 3);
            label5.Name = "label5";
            label5.Padding = new System.Windows.Forms.Padding(0, 4, 0, 4);
            label5.Size = new System.Drawing.Size(55, 21);
            label5.TabIndex = 5;
            label5.Text = "Item name:";
            // 
            // OptKeyMappingWindow
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            Controls.Add(groupControl1);
            Controls.Add(panel1);
            Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            Name = "OptKeyMappingWindow";
            Size = new System.Drawing.Size(556, 634);
            CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(ehOptKeyMappingWindow_CommitChanges);
            PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(ehOptKeyMappingWindow_PreparePage);
            ((System.ComponentModel.ISupportInitialize)Images16x16).EndInit();
            ((System.ComponentModel.ISupportInitialize)clrBackGround.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)panel1).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)clrCaptionColor.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)trackOpacity.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)trackOpacity).EndInit();
            ((System.ComponentModel.ISupportInitialize)groupControl1).EndInit();
            groupControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)lbxGroups).EndInit();
            flowLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)xtraTabControl1).EndInit();
            xtraTabControl1.ResumeLayout(false);
            xtraTabPage1.ResumeLayout(false);
            xtraTabPage2.ResumeLayout(false);
            xtraTabPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)trlsShortcuts).EndInit();
            ((System.ComponentModel.ISupportInitialize)tbxDescription.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)this).EndInit();
            ResumeLayout(false);
        }
        #endregion

        #region Public static properties
        /// <summary>
        /// Storage for this page, found by the category and page name.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        #endregion

        #region Public static methods

        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }
        /// <summary>
        /// Evaluates to "IDE\Keyboard Mapping".
        /// </summary>
        public static string FullPath { get { return GetCategory() + "\\" + GetPageName(); } }

        /// <summary>
        /// Runs the Options command with FullPath so that this page opens.
        /// </summary>
        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }
        #endregion

        /// <summary>
        /// Every entry that is not a group is passed to DrawActionInfo as an ActionKeyInfo.
        /// </summary>
        private void lbxGroups_DrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            if (e.Item is ActionKeyInfoGroup)
                DrawGroup((ActionKeyInfoGroup)e.Item, e);
            else
                DrawActionInfo(e.Item as ActionKeyInfo, e);
        }

        /// <summary>
        /// Both entry kinds are wrapped for the property grid. Selecting an item shows the item
        /// tab, fills the name box, and focuses the matching command node. Selecting a group shows
        /// the group tab instead.
        /// </summary>
        private void lbxGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lbxGroups.SelectedIndex < 0)
                return;

            object item = lbxGroups.SelectedItem;
            if (item is ActionKeyInfo || item is ActionKeyInfoGroup)
            {
                propertyGrid1.PropertyGridControl.SelectedObject = PropertyObjectWrapper.Create(item);
                propertyGrid1.PropertyGridControl.RetrieveFields();
            }
            var info = item as ActionKeyInfo;
            if (info != null)
            {
                tbxDescription.Text = info.Description;
                xtraTabPage2.PageVisible = true;
                xtraTabPage1.PageVisible = false;
                TreeListNode node = GetNode(info.DisplayCommand);
                // Focusing a node raises FocusedNodeChanged, which calls Assign on the selected
                // item. The Focused check skips this when the node already has focus.
                if (node != null
                    && !node.Focused) 
                    trlsShortcuts.SetFocusedNode(node);
            }
            if (item is ActionKeyInfoGroup)
            {
                xtraTabPage1.PageVisible = true;
                xtraTabPage2.PageVisible = false;
            }
        }

        /// <summary>
        /// Sets the list's back color and repaints it, so the new background shows right away.
        /// </summary>
        private void clrBackGround_ColorChange(object sender, EventArgs e)
        {
            lbxGroups.BackColor = clrBackGround.Color;
            lbxGroups.Invalidate();
        }

        private void propertyGrid1_PropertyValueChanged(object sender, CellValueChangedEventArgs e)
        {
            lbxGroups.Invalidate();
        }

        private void btnUp_Click(object sender, EventArgs e)
        {
            MoveItem(true);
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
            MoveItem(false);
        }

        /// <summary>
        /// Only nodes tagged with CommandInfo are drawn here; Handled is set only for them, so
        /// other nodes get default drawing.
        /// </summary>
        private void trlsShortcuts_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (e.Node.Tag is CommandInfo)
            {
                DrawShortcut(e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// When an item is selected in the list, focusing a command node assigns that command to
        /// the item. When a group or nothing is selected, this does nothing.
        /// </summary>
        private void trlsShortcuts_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            TreeListNode node = trlsShortcuts.FocusedNode;
            if (node == null)
                return;
            var info = node.Tag as CommandInfo;
            if (info == null)
                return;
            var item = lbxGroups.SelectedItem as ActionKeyInfo;
            if (item == null)
                return;
            item.Assign(info);
        }

        /// <summary>
        /// Checks the focused node first, then scans the root nodes, which hold every command
        /// because FillShortcutsTree appends them all at the top level. The comparison ignores
        /// case, so "edit.copy" matches "Edit.Copy".
        /// </summary>
        private TreeListNode GetNode(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            TreeListNode node = trlsShortcuts.FocusedNode;
            if (node != null)
            {
                var info = node.Tag as CommandInfo;
                if (info != null
                    && string.Compare(info.DisplayCommand, text, true) == 0) 
                    return node;
            }
            foreach (TreeListNode nod in trlsShortcuts.Nodes)
            {
                var info = nod.Tag as CommandInfo;
                if (info != null
                    && string.Compare(info.DisplayCommand, text, true) == 0)
                return nod;
            }
            return null;
        }

        /// <summary>
        /// EditValue that is not a string is stored as null. The list is repainted so the new
        /// description shows at once.
        /// </summary>
        private void tbxDescription_EditValueChanged(object sender, EventArgs e)
        {
            var info = lbxGroups.SelectedItem as ActionKeyInfo;
            if (info == null)
                return;
            info.Description = tbxDescription.EditValue as string;
            lbxGroups.Invalidate();
        }

        private void btnAddItem_Click(object sender, EventArgs e)
        {
            AddItem();
        }

        private void btnRemoveItem_Click(object sender, EventArgs e)
        {
            RemoveItem();
        }

        /// <summary>
        /// Wired to the remove button; removes either the selected item or the selected group.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            RemoveItem();
        }

        /// <summary>
        /// Wired to the add-group button.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            AddGroup();
        }
    }

}
