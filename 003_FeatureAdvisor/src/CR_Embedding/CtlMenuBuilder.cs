  /*
   * A list-editing user control for an ordered set of Embedding objects, shown in a list box with
   * toolbar and context-menu buttons to add, duplicate, delete, reorder and flag entries.
   * SetCollection loads the items from an EmbeddingCollection. After that, each add, delete or
   * move is applied to both the list box items and the collection at the same index, so both must
   * keep the same order. A nesting update counter (BeginUpdate, EndUpdate, IsUpdating) stops the
   * check-button handlers and the collection selection sync from reacting while the control sets
   * its own state. Selection changes refresh the buttons and raise SelectedItemChanged, and
   * changes reported by the collection are forwarded as EmbeddingChanged.
   */
  namespace CR_Embedding {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Diagnostics.General;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.ZenmeRix.Controls.XtraBars;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using PopupMenu = DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu;

    internal class CtlMenuBuilder : ZenmeRixUserControl {
        // Events
        public event EmbeddingHandler EmbeddingChanged;
        /// <summary>
        /// Raised on every list selection change with the previously selected item and the new one;
        /// either may be null.
        /// </summary>
        public event EmbeddingChangedHandler SelectedItemChanged;

        // Fields
        private BarManager BarManager;
        private BarDockControl barDockControl1;
        private BarDockControl barDockControl2;
        private BarDockControl barDockControl3;
        private BarDockControl barDockControl4;
        private Bar barStandard;
        private BarButtonItem btnDelete;
        private ListBoxControl lstMenu;
        private BarButtonItem btnMoveDown;
        private BarButtonItem btnMoveUp;
        private BarButtonItem btnBeginGroup;
        private BarButtonItem btnNewEmbedding;
        private PopupMenu popMenu;
        private BarButtonItem btnVisibleOnMenu;
        private BarButtonItem btnDuplicate;
        private BarAndDockingController Controller;
        private IContainer components = null;
        private EmbeddingCollection _Collection;
        /// <summary>
        /// Remembers the last selection so the next SelectedItemChanged can report it as the old
        /// item.
        /// </summary>
        private Embedding _SelectedItem;
        /// <summary>
        /// Nesting depth of BeginUpdate calls; IsUpdating is true while it is above zero.
        /// </summary>
        private int _UpdateCount;

        // Methods
        public CtlMenuBuilder() {
            this.InitializeComponent();
            this.BarManager.ForceInitialize();
            // Keeps the list box disabled whenever it holds no items.
            this.lstMenu.Items.ListChanged += new System.ComponentModel.ListChangedEventHandler(this.ehItemsListChanged);
        }

        private void btnBeginGroup_DownChanged(object aSender, ItemClickEventArgs ea) {
            // CheckButtonState sets Down inside BeginUpdate, which raises this event; the
            // IsUpdating guard stops that from writing the value back into the item.
            if (!this.IsUpdating && (this.SelectedItem != null)) {
                this.SelectedItem.BeginGroup = this.btnBeginGroup.Down;
                this.RefreshItems();
            }
        }

        private void btnDelete_ItemClick(object aSender, ItemClickEventArgs ea) {
            Embedding selectedItem = this.SelectedItem;
            // Relies on CheckButtonState having disabled this button when nothing is selected. The
            // item is removed from the collection first, then from the list at the same index; a
            // failure on the list side is only logged.
            if (MessageBox.Show(string.Format("Are you sure that you want to delete \"{0}\"?", selectedItem.Caption), "Delete Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
                int index = this.lstMenu.Items.IndexOf(selectedItem);
                this._Collection.RemoveAt(index);
                try {
                    this.lstMenu.Items.RemoveAt(index);
                } catch (Exception exception) {
                    Log.SendException(exception);
                }
            }
        }

        private void btnMoveDown_ItemClick(object aSender, ItemClickEventArgs ea) {
            this.lstMenu.Items.BeginUpdate();
            try {
                Embedding selectedItem = this.SelectedItem;
                int selectedIndex = this.lstMenu.SelectedIndex;
                // Example: with item 2 selected, the collection moves it to 3, the list removes it
                // at 2 and reinserts it at 3, and the selection follows to 3. The button is
                // disabled on the last row.
                this._Collection.Move(selectedIndex, selectedIndex + 1);
                this.lstMenu.Items.RemoveAt(selectedIndex);
                this.lstMenu.Items.Insert(selectedIndex + 1, selectedItem);
                this.lstMenu.SelectedIndex = selectedIndex + 1;
            } finally {
                this.lstMenu.Items.EndUpdate();
            }
        }

        private void btnMoveUp_ItemClick(object aSender, ItemClickEventArgs ea) {
            this.lstMenu.Items.BeginUpdate();
            try {
                Embedding selectedItem = this.SelectedItem;
                int selectedIndex = this.lstMenu.SelectedIndex;
                // Mirror of Move Down; the button is disabled on row 0, so the target index stays
                // at 0 or above.
                this._Collection.Move(selectedIndex, selectedIndex - 1);
                this.lstMenu.Items.RemoveAt(selectedIndex);
                this.lstMenu.Items.Insert(selectedIndex - 1, selectedItem);
                this.lstMenu.SelectedIndex = selectedIndex - 1;
            } finally {
                this.lstMenu.Items.EndUpdate();
            }
        }

        private void btnEmbedding_ItemClick(object aSender, ItemClickEventArgs ea) {
            this.NewEmbedding();
        }

        private void btnVisibleOnMenu_DownChanged(object aSender, ItemClickEventArgs ea) {
            if (!this.IsUpdating && (this.SelectedItem != null)) {
                this.SelectedItem.VisibleOnMenu = this.btnVisibleOnMenu.Down;
                this.RefreshItems();
            }
        }

        private void btnDuplicate_ItemClick(object sender, ItemClickEventArgs e) {
            // With nothing selected the cast yields null, and a fresh default embedding is created
            // instead of a clone.
            this.NewEmbedding((Embedding)this.lstMenu.SelectedValue);
        }

        /// <summary>
        /// Runs inside BeginUpdate so setting Down on the check buttons does not trigger their
        /// handlers.
        /// </summary>
        private void CheckButtonState() {
            this.BeginUpdate();
            try {
                Embedding selectedValue = (Embedding)this.lstMenu.SelectedValue;
                if (selectedValue == null) {
                    this.btnBeginGroup.Enabled = false;
                    this.btnDelete.Enabled = false;
                    this.btnMoveDown.Enabled = false;
                    this.btnMoveUp.Enabled = false;
                    this.btnVisibleOnMenu.Enabled = false;
                } else {
                    this.btnBeginGroup.Enabled = true;
                    this.btnBeginGroup.Down = selectedValue.BeginGroup;
                    this.btnDelete.Enabled = true;
                    // Example: with 4 items, index 3 disables Move Down and index 0 disables Move
                    // Up.
                    this.btnMoveDown.Enabled = this.lstMenu.SelectedIndex != (this.lstMenu.Items.Count - 1);
                    this.btnMoveUp.Enabled = this.lstMenu.SelectedIndex != 0;
                    this.btnVisibleOnMenu.Enabled = true;
                    this.btnVisibleOnMenu.Down = selectedValue.VisibleOnMenu;
                }
            } finally {
                this.EndUpdate();
            }
        }

        private void NewEmbedding() {
            this.NewEmbedding(null);
        }

        private void NewEmbedding(Embedding cloneFrom) {
            Embedding embedding;
            if (cloneFrom == null) {
                embedding = new Embedding(this._Collection.GetUniqueName("New Embedding"));
                embedding.Style = EmbeddingStyle.TopBottom;
            } else {
                embedding = cloneFrom.Clone();
            }
            int selectedIndex = this.lstMenu.SelectedIndex;
            // With no selection or the last row selected, the new item is appended. Otherwise it
            // is inserted at the selected index, pushing the selected item down. Example: 5 items
            // with row 1 selected puts the new item at 1 and the old one at 2; with row 4 selected
            // it goes to 5.
            if ((selectedIndex == -1) || (selectedIndex >= (this.lstMenu.Items.Count - 1))) {
                this.lstMenu.Items.Add(embedding);
                this._Collection.Add(embedding);
                this.lstMenu.SelectedIndex = this.lstMenu.Items.Count - 1;
            } else {
                this.lstMenu.Items.Insert(selectedIndex, embedding);
                this._Collection.Insert(selectedIndex, embedding);
                this.lstMenu.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Handler for the collection's EmbeddingChanged: repaints the control and forwards the
        /// change to this control's subscribers.
        /// </summary>
        private void ehEmbedding_Changed(object sender, Embedding embedding) {
            base.Refresh();
            this.OnEmbeddingChanged(embedding);
        }

        /// <summary>
        /// Designer setup. The same button items are linked into both the toolbar and the popup
        /// menu, and a true second argument to LinkPersistInfo starts a new group before that link.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.BarManager = new BarManager(this.components);
            this.barStandard = new Bar();
            this.btnNewEmbedding = new BarButtonItem();
            this.btnVisibleOnMenu = new BarButtonItem();
            this.btnBeginGroup = new BarButtonItem();
            this.btnDelete = new BarButtonItem();
            this.barDockControl1 = new BarDockControl();
            this.barDockControl2 = new BarDockControl();
            this.barDockControl3 = new BarDockControl();
            this.barDockControl4 = new BarDockControl();
            this.btnDuplicate = new BarButtonItem();
            this.btnMoveUp = new BarButtonItem();
            this.btnMoveDown = new BarButtonItem();
            this.lstMenu = new ListBoxControl();
            this.popMenu = new PopupMenu(this.components);
            this.Controller = new BarAndDockingController(this.components);
            ((ISupportInitialize)this.Images16x16).BeginInit();
            ((ISupportInitialize)this.BarManager).BeginInit();
            ((ISupportInitialize)this.lstMenu).BeginInit();
            ((ISupportInitialize)this.popMenu).BeginInit();
            ((ISupportInitialize)this.Controller).BeginInit();
            base.SuspendLayout();
            this.BarManager.Bars.AddRange(new Bar[] { this.barStandard });
            this.BarManager.Categories.AddRange(new BarManagerCategory[] { new BarManagerCategory("Standard", new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d")) });
            this.BarManager.DockControls.Add(this.barDockControl1);
            this.BarManager.DockControls.Add(this.barDockControl2);
            this.BarManager.DockControls.Add(this.barDockControl3);
            this.BarManager.DockControls.Add(this.barDockControl4);
            this.BarManager.Form = this;
            this.BarManager.Images = this.Images16x16;
            this.BarManager.Items.AddRange(new BarItem[] { this.btnNewEmbedding, this.btnDuplicate, this.btnVisibleOnMenu, this.btnBeginGroup, this.btnMoveUp, this.btnMoveDown, this.btnDelete });
            this.BarManager.MaxItemId = 9;
            this.barStandard.BarName = "Standard";
            this.barStandard.DockCol = 0;
            this.barStandard.DockRow = 0;
            this.barStandard.DockStyle = BarDockStyle.Top;
            this.barStandard.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(this.btnNewEmbedding), new LinkPersistInfo(this.btnVisibleOnMenu, true), new LinkPersistInfo(this.btnBeginGroup), new LinkPersistInfo(this.btnDelete, true) });
            this.barStandard.OptionsBar.AllowQuickCustomization = false;
            this.barStandard.OptionsBar.DisableClose = true;
            this.barStandard.OptionsBar.DisableCustomization = true;
            this.barStandard.OptionsBar.DrawDragBorder = false;
            this.barStandard.OptionsBar.RotateWhenVertical = false;
            this.barStandard.OptionsBar.UseWholeRow = true;
            this.barStandard.Text = "Standard";
            this.btnNewEmbedding.Caption = "&New Embedding";
            this.btnNewEmbedding.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnNewEmbedding.Hint = "New embedding";
            this.btnNewEmbedding.Id = 4;
            this.btnNewEmbedding.ImageIndex = 0x8c;
            this.btnNewEmbedding.ImageIndexDisabled = 0x8d;
            this.btnNewEmbedding.Name = "btnNewEmbedding";
            this.btnNewEmbedding.ItemClick += new ItemClickEventHandler(this.btnEmbedding_ItemClick);
            this.btnVisibleOnMenu.ButtonStyle = BarButtonStyle.Check;
            this.btnVisibleOnMenu.Caption = "&Visible on menu";
            this.btnVisibleOnMenu.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnVisibleOnMenu.Hint = "Visible on menu";
            this.btnVisibleOnMenu.Id = 7;
            this.btnVisibleOnMenu.ImageIndex = 0xf8;
            this.btnVisibleOnMenu.ImageIndexDisabled = 0xf9;
            this.btnVisibleOnMenu.Name = "btnVisibleOnMenu";
            this.btnVisibleOnMenu.DownChanged += new ItemClickEventHandler(this.btnVisibleOnMenu_DownChanged);
            this.btnBeginGroup.ButtonStyle = BarButtonStyle.Check;
            this.btnBeginGroup.Caption = "&Begin Group";
            this.btnBeginGroup.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnBeginGroup.Enabled = false;
            this.btnBeginGroup.Hint = "Begin group";
            this.btnBeginGroup.Id = 3;
            this.btnBeginGroup.ImageIndex = 0xf6;
            this.btnBeginGroup.ImageIndexDisabled = 0xf7;
            this.btnBeginGroup.Name = "btnBeginGroup";
            this.btnBeginGroup.DownChanged += new ItemClickEventHandler(this.btnBeginGroup_DownChanged);
            this.btnDelete.Caption = "&Delete";
            this.btnDelete.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnDelete.Enabled = false;
            this.btnDelete.Hint = "Delete";
            this.btnDelete.Id = 0;
            this.btnDelete.ImageIndex = 0xf2;
            this.btnDelete.ImageIndexDisabled = 0xf3;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.ItemClick += new ItemClickEventHandler(this.btnDelete_ItemClick);
            this.barDockControl1.CausesValidation = false;
            this.barDockControl1.Dock = DockStyle.Top;
            this.barDockControl1.Location = new Point(0, 0);
            this.barDockControl1.Size = new Size(200, 0x18);
            this.barDockControl2.CausesValidation = false;
            this.barDockControl2.Dock = DockStyle.Bottom;
            this.barDockControl2.Location = new Point(0, 0x138);
            this.barDockControl2.Size = new Size(200, 0);
            this.barDockControl3.CausesValidation = false;
            this.barDockControl3.Dock = DockStyle.Left;
            this.barDockControl3.Location = new Point(0, 0x18);
            this.barDockControl3.Size = new Size(0, 0x120);
            this.barDockControl4.CausesValidation = false;
            this.barDockControl4.Dock = DockStyle.Right;
            this.barDockControl4.Location = new Point(200, 0x18);
            this.barDockControl4.Size = new Size(0, 0x120);
            this.btnDuplicate.Caption = "&Duplicate Embedding";
            this.btnDuplicate.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnDuplicate.Hint = "Duplicatie Embedding";
            this.btnDuplicate.Id = 8;
            this.btnDuplicate.Name = "btnDuplicate";
            this.btnDuplicate.ItemClick += new ItemClickEventHandler(this.btnDuplicate_ItemClick);
            this.btnMoveUp.Caption = "Move &Up";
            this.btnMoveUp.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnMoveUp.Enabled = false;
            this.btnMoveUp.Hint = "Move up";
            this.btnMoveUp.Id = 2;
            this.btnMoveUp.ImageIndex = 15;
            this.btnMoveUp.ImageIndexDisabled = 0x10;
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.ItemClick += new ItemClickEventHandler(this.btnMoveUp_ItemClick);
            this.btnMoveDown.Caption = "Move Do&wn";
            this.btnMoveDown.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnMoveDown.Enabled = false;
            this.btnMoveDown.Hint = "Move down";
            this.btnMoveDown.Id = 1;
            this.btnMoveDown.ImageIndex = 0x11;
            this.btnMoveDown.ImageIndexDisabled = 0x12;
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.ItemClick += new ItemClickEventHandler(this.btnMoveDown_ItemClick);
            this.lstMenu.Dock = DockStyle.Fill;
            this.lstMenu.ItemHeight = 0x18;
            this.lstMenu.Location = new Point(0, 0x18);
            this.lstMenu.Name = "lstMenu";
            this.BarManager.SetPopupContextMenu(this.lstMenu, this.popMenu);
            this.lstMenu.Size = new Size(200, 0x120);
            this.lstMenu.TabIndex = 4;
            this.lstMenu.SelectedIndexChanged += new EventHandler(this.lstMenu_SelectedIndexChanged);
            this.lstMenu.DrawItem += new ListBoxDrawItemEventHandler(this.lstMenu_DrawItem);
            this.lstMenu.MeasureItem += new MeasureItemEventHandler(this.lstMenu_MeasureItem);
            this.popMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(this.btnNewEmbedding), new LinkPersistInfo(this.btnDuplicate), new LinkPersistInfo(this.btnVisibleOnMenu, true), new LinkPersistInfo(this.btnBeginGroup), new LinkPersistInfo(this.btnMoveUp, true), new LinkPersistInfo(this.btnMoveDown), new LinkPersistInfo(this.btnDelete, true) });
            this.popMenu.Manager = this.BarManager;
            this.popMenu.Name = "popMenu";
            this.Controller.PropertiesBar.AllowLinkLighting = false;
            base.Controls.Add(this.lstMenu);
            base.Controls.Add(this.barDockControl3);
            base.Controls.Add(this.barDockControl4);
            base.Controls.Add(this.barDockControl2);
            base.Controls.Add(this.barDockControl1);
            base.Name = "CtlMenuBuilder";
            base.Size = new Size(200, 0x138);
            ((ISupportInitialize)this.Images16x16).EndInit();
            ((ISupportInitialize)this.BarManager).EndInit();
            ((ISupportInitialize)this.lstMenu).EndInit();
            ((ISupportInitialize)this.popMenu).EndInit();
            ((ISupportInitialize)this.Controller).EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Owner-draws each row: the background is inset by one pixel at the top; a line is drawn
        /// above rows that begin a group (except row 0); the caption is drawn on one line,
        /// vertically centred and trimmed with an ellipsis. Handled suppresses the default drawing.
        /// </summary>
        private void lstMenu_DrawItem(object aSender, ListBoxDrawItemEventArgs ea) {
            Rectangle bounds = ea.Bounds;
            bounds.Height--;
            bounds.Y++;
            ea.Graphics.FillRectangle(ea.Appearance.GetBackBrush(ea.Cache), bounds);
            Embedding item = (Embedding)ea.Item;
            if (item.BeginGroup && (ea.Index != 0)) {
                Pen forePen = ea.Appearance.GetForePen(ea.Cache);
                ea.Graphics.DrawLine(forePen, bounds.X, bounds.Top - 1, bounds.Right, bounds.Top - 1);
            }
            Brush foreBrush = ea.Appearance.GetForeBrush(ea.Cache);
            // Cloned so that changing the format does not alter the shared GenericDefault
            // instance.
            StringFormat genericDefault = (StringFormat)StringFormat.GenericDefault.Clone();
            genericDefault.Alignment = StringAlignment.Near;
            genericDefault.FormatFlags |= StringFormatFlags.NoWrap;
            genericDefault.LineAlignment = StringAlignment.Center;
            genericDefault.Trimming |= StringTrimming.EllipsisCharacter;
            ea.Graphics.DrawString(item.Caption, this.Controller.AppearancesBar.ItemsFont, foreBrush, bounds, genericDefault);
            genericDefault.Dispose();
            ea.Handled = true;
        }

        /// <summary>
        /// Adds 3 pixels to group-starting rows other than row 0, matching the separator that
        /// lstMenu_DrawItem draws; both handlers must use the same condition.
        /// </summary>
        private void lstMenu_MeasureItem(object aSender, MeasureItemEventArgs ea) {
            if (((Embedding)this.lstMenu.Items[ea.Index]).BeginGroup && (ea.Index != 0)) {
                ea.ItemHeight += 3;
            }
        }

        private void lstMenu_SelectedIndexChanged(object aSender, EventArgs ea) {
            // While loading in SetCollection the selection comes from the collection, so it is not
            // written back.
            if (!this.IsUpdating) {
                this._Collection.SelectedIndex = this.lstMenu.SelectedIndex;
            }
            this.CheckButtonState();
            // The event must be raised before _SelectedItem is overwritten, or the old item would
            // be lost.
            this.OnSelectedItemChanged(this._SelectedItem, (Embedding)this.lstMenu.SelectedValue);
            this._SelectedItem = (Embedding)this.lstMenu.SelectedValue;
        }

        private void ehItemsListChanged(object sender, System.ComponentModel.ListChangedEventArgs e) {
            int itemCount = this.lstMenu.ItemCount;
            this.lstMenu.Enabled = itemCount > 0;
        }

        protected override void Dispose(bool aDisposing) {
            if (aDisposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(aDisposing);
        }

        protected void OnEmbeddingChanged(Embedding embedding) {
            if (this.EmbeddingChanged != null) {
                this.EmbeddingChanged(this, embedding);
            }
        }

        protected void OnSelectedItemChanged(Embedding aOldEmbedding, Embedding aNewEmbedding) {
            if (this.SelectedItemChanged != null) {
                this.SelectedItemChanged(this, aOldEmbedding, aNewEmbedding);
            }
        }

        /// <summary>
        /// Detaches from the previous collection's change event before switching. A null argument
        /// only detaches, and the list keeps its current items. Otherwise the list is refilled in
        /// collection order and the collection's stored selection is restored under BeginUpdate.
        /// </summary>
        public void SetCollection(EmbeddingCollection collection) {
            if (this._Collection != null) {
                this._Collection.EmbeddingChanged -= new EmbeddingHandler(this.ehEmbedding_Changed);
            }
            this._Collection = collection;
            if (this._Collection != null) {
                this._Collection.EmbeddingChanged += new EmbeddingHandler(this.ehEmbedding_Changed);
                this.BeginUpdate();
                try {
                    this.lstMenu.Items.Clear();
                    for (int i = 0; i < this._Collection.Count; i++) {
                        this.lstMenu.Items.Add(this._Collection[i]);
                    }
                    this.lstMenu.SelectedIndex = this._Collection.SelectedIndex;
                } finally {
                    this.EndUpdate();
                }
            }
        }

        /// <summary>
        /// An empty update pair on the item collection. Callers use it after changing BeginGroup or
        /// VisibleOnMenu so the rows are measured and drawn again.
        /// </summary>
        private void RefreshItems() {
            this.lstMenu.Items.BeginUpdate();
            this.lstMenu.Items.EndUpdate();
        }

        /// <summary>
        /// Calls must be paired with EndUpdate, normally in try/finally as done in this control.
        /// </summary>
        public void BeginUpdate() {
            this._UpdateCount++;
        }

        public void EndUpdate() {
            this._UpdateCount--;
        }

        // Properties
        [Browsable(false)]
        public Embedding SelectedItem {
            // Null when no row is selected.
            get {
                return (Embedding)this.lstMenu.SelectedValue;
            }
        }

        public int SelectedIndex {
            get {
                return this.lstMenu.SelectedIndex;
            }
            set {
                this.lstMenu.SelectedIndex = value;
            }
        }

        public bool IsUpdating {
            get {
                return (this._UpdateCount > 0);
            }
        }

        /// <summary>
        /// Reports whether the top toolbar is currently shown.
        /// </summary>
        public bool BarVisible {
            get {
                return this.barStandard.Visible;
            }
        }
    }
}
