// Stand-in for the Windows Forms control suite that can't be had (no registry serves it):
// tool bars, menus and popup menus, built on Windows Forms tool strips, with only the members
// the parts call. Each link of an item on a bar or menu is one tool strip item; clicking it
// raises the item's ItemClick and the manager's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	public class RepositoryItemProgressBar : RepositoryItem {
		public int Minimum { get; set; }
		public int Maximum { get; set; } = 100;
		public int Step { get; set; } = 10;
		public bool ShowTitle { get; set; }
		public bool PercentView { get; set; } = true;
		public ProgressViewStyle ProgressViewStyle { get; set; }
		protected override BaseEdit CreateEditorCore() { return new ProgressBarControl(); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>A progress bar editor over a Windows Forms progress bar.</summary>
	public class ProgressBarControl : BaseEdit {
		readonly ProgressBar bar = new ProgressBar { Dock = DockStyle.Fill };
		public ProgressBarControl() { Controls.Add(bar); base.EditValue = 0; }
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemProgressBar(); }
		public new RepositoryItemProgressBar Properties { get { return (RepositoryItemProgressBar)base.Properties; } }
		public int Position { get { return EditValue == null ? 0 : Convert.ToInt32(EditValue); } set { EditValue = value; } }
		public void PerformStep() { Position = Math.Min(Properties.Maximum, Position + Properties.Step); }
		protected override void OnEditValueChanged() {
			bar.Minimum = Properties.Minimum;
			bar.Maximum = Math.Max(Properties.Minimum, Properties.Maximum);
			bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, Position));
			base.OnEditValueChanged();
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraBars {
	public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
	public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
	public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
	[Flags] public enum BarCanDockStyle { Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }
	public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }
	public enum BarItemLinkAlignment { Default, Left, Right }
	[Flags] public enum BarLinkUserDefines { None = 0, Caption = 1, Glyph = 2, PaintStyle = 4, Width = 8, KeyTip = 16 }

	public class BarManagerCategory {
		public BarManagerCategory() { }
		public BarManagerCategory(string name) { Name = name; }
		public BarManagerCategory(string name, Guid guid) { Name = name; Guid = guid; }
		public string Name { get; set; }
		public Guid Guid { get; set; }
		public bool Visible { get; set; } = true;
	}
	public class BarManagerCategoryCollection : CollectionBase {
		public BarManagerCategory this[int index] { get { return (BarManagerCategory)List[index]; } }
		public int Add(BarManagerCategory category) { return List.Add(category); }
		public void AddRange(BarManagerCategory[] categories) { foreach(BarManagerCategory c in categories) List.Add(c); }
	}

	public class ItemClickEventArgs : EventArgs {
		public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
		public BarItem Item { get; private set; }
		public BarItemLink Link { get; private set; }
	}
	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public class HighlightedLinkChangedEventArgs : EventArgs {
		public HighlightedLinkChangedEventArgs(BarItemLink link, BarItemLink prevLink) { Link = link; PrevLink = prevLink; }
		public BarItemLink Link { get; private set; }
		public BarItemLink PrevLink { get; private set; }
	}
	public delegate void HighlightedLinkChangedEventHandler(object sender, HighlightedLinkChangedEventArgs e);

	/// <summary>An item and the place it gets on a bar or menu.</summary>
	public class LinkPersistInfo {
		public LinkPersistInfo(BarItem item) : this(item, false) { }
		public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; Visible = true; }
		public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, BarItemPaintStyle paintStyle) : this(item) { UserDefine = userDefine; UserPaintStyle = paintStyle; }
		public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string caption, bool beginGroup, bool mostRecentlyUsed, bool visible, int width)
			: this(item, beginGroup) { UserDefine = userDefine; UserCaption = caption; Visible = visible; UserWidth = width; }
		public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string caption, bool beginGroup, bool mostRecentlyUsed, bool visible, int width, object glyph, BarItemPaintStyle paintStyle)
			: this(userDefine, item, caption, beginGroup, mostRecentlyUsed, visible, width) { UserPaintStyle = paintStyle; }
		public BarItem Item { get; private set; }
		public bool BeginGroup { get; set; }
		public bool Visible { get; set; }
		public BarLinkUserDefines UserDefine { get; set; }
		public string UserCaption { get; set; }
		public int UserWidth { get; set; }
		public BarItemPaintStyle UserPaintStyle { get; set; }
	}

	/// <summary>The links listed by a bar, sub menu or popup menu; adding them adds the links.</summary>
	public class LinksInfo : CollectionBase {
		readonly BarLinksHolder owner;
		internal LinksInfo(BarLinksHolder owner) { this.owner = owner; }
		public LinkPersistInfo this[int index] { get { return (LinkPersistInfo)List[index]; } }
		public int Add(LinkPersistInfo info) { return List.Add(info); }
		public void AddRange(LinkPersistInfo[] infos) { foreach(LinkPersistInfo i in infos) List.Add(i); }
		protected override void OnInsertComplete(int index, object value) {
			LinkPersistInfo info = (LinkPersistInfo)value;
			if(info.Item == null) return;
			BarItemLink link = owner.ItemLinks.Add(info.Item, info.BeginGroup);
			link.Visible = info.Visible;
			if((info.UserDefine & BarLinkUserDefines.Width) != 0) link.Width = info.UserWidth;
			if((info.UserDefine & BarLinkUserDefines.Caption) != 0) link.UserCaption = info.UserCaption;
		}
		protected override void OnClearComplete() { owner.ItemLinks.Clear(); }
	}

	/// <summary>One showing of an item on a bar or menu.</summary>
	public class BarItemLink {
		bool beginGroup;
		internal BarItemLink(BarItem item, BarLinksHolder holder) { Item = item; Holder = holder; Visible = true; }
		/// <summary>A link of the item among the links of linkedObject, the bar, menu or sub item that holds it.</summary>
		public BarItemLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject) : this(item, (BarLinksHolder)linkedObject) { }
		public BarItem Item { get; private set; }
		internal BarLinksHolder Holder { get; private set; }
		internal ToolStripItem StripItem { get; set; }
		public string Caption { get { return UserCaption ?? Item.Caption; } }
		public string UserCaption { get; set; }
		public int Width { get; set; }
		public string DisplayCaption { get { return Item.Caption; } }
		public bool BeginGroup { get { return beginGroup; } set { beginGroup = value; Holder.OnLinksChanged(); } }
		public bool Visible { get; set; }
		public bool Enabled { get { return Item.Enabled; } }
		public object Data { get; set; }
		public BarManager Manager { get { return Item.Manager; } }
		public Bar Bar { get { return Holder as Bar; } }
		/// <summary>The links this link is one of.</summary>
		public BarItemLinkReadOnlyCollection Links { get { BarItemLinkReadOnlyCollection c = new BarItemLinkReadOnlyCollection(); foreach(BarItemLink l in Holder.ItemLinks) c.List.Add(l); return c; } }
		/// <summary>The control that shows the link: the tool strip of a bar or the drop-down of a menu.</summary>
		public Controls.CustomControl BarControl { get { return StripItem == null ? null : StripItem.Owner as Controls.CustomControl; } }
		public BarItemLink OwnerItemLink { get { return Holder is BarSubItem ? null : null; } }
		public BarItem OwnerItem { get { return Holder as BarItem; } }
		public object LinkedObject { get { return Holder; } }
		/// <summary>The bounds of the link in the control that shows it.</summary>
		public Rectangle Bounds { get { return StripItem == null ? Rectangle.Empty : StripItem.Bounds; } }
		public Rectangle ScreenBounds {
			get {
				if(StripItem == null || StripItem.Owner == null) return Rectangle.Empty;
				return StripItem.Owner.RectangleToScreen(StripItem.Bounds);
			}
		}
		public void Focus() { if(StripItem != null) StripItem.Select(); }
		public void Invalidate() { if(StripItem != null) StripItem.Invalidate(); }
		public void PerformClick() { Item.OnClick(this); }
	}

	public class BarItemLinkCollection : IEnumerable {
		readonly List<BarItemLink> links = new List<BarItemLink>();
		readonly BarLinksHolder owner;
		internal BarItemLinkCollection(BarLinksHolder owner) { this.owner = owner; }
		public int Count { get { return links.Count; } }
		public BarItemLink this[int index] { get { return links[index]; } }
		public BarItemLink Add(BarItem item) { return Add(item, false); }
		public BarItemLink Add(BarItem item, bool beginGroup) { return Insert(links.Count, item, beginGroup); }
		public BarItemLink Insert(int index, BarItem item) { return Insert(index, item, false); }
		BarItemLink Insert(int index, BarItem item, bool beginGroup) {
			BarManager manager = item.Manager ?? GetManager(owner);
			BarItemLinkReadOnlyCollection readOnlyLinks = new BarItemLinkReadOnlyCollection();
			readOnlyLinks.List.AddRange(links);
			BarItemLink link = manager != null ? manager.Helpers.CreateLink(readOnlyLinks, item, owner) : new BarItemLink(item, owner);
			links.Insert(index, link);
			item.AddLink(link);
			link.BeginGroup = beginGroup;
			owner.OnLinksChanged();
			return link;
		}
		static BarManager GetManager(BarLinksHolder owner) {
			if(owner is Bar) return ((Bar)owner).Manager;
			if(owner is PopupMenu) return ((PopupMenu)owner).Manager;
			if(owner is BarItem) return ((BarItem)owner).Manager;
			return null;
		}
		public void Remove(BarItemLink link) { if(links.Remove(link)) { link.Item.RemoveLink(link); owner.OnLinksChanged(); } }
		public void RemoveAt(int index) { Remove(links[index]); }
		public int IndexOf(BarItemLink link) { return links.IndexOf(link); }
		public void Clear() { foreach(BarItemLink l in links) l.Item.RemoveLink(l); links.Clear(); owner.OnLinksChanged(); }
		public IEnumerator GetEnumerator() { return links.GetEnumerator(); }
	}

	public class BarItemLinkReadOnlyCollection : IEnumerable {
		internal readonly List<BarItemLink> List = new List<BarItemLink>();
		public int Count { get { return List.Count; } }
		public BarItemLink this[int index] { get { return List[index]; } }
		public int IndexOf(BarItemLink link) { return List.IndexOf(link); }
		public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
	}

	/// <summary>What holds links: a bar, a sub menu or a popup menu.</summary>
	public interface BarLinksHolder {
		BarItemLinkCollection ItemLinks { get; }
		void OnLinksChanged();
	}

	/// <summary>A command of a bar manager; each of its links shows it on a bar or menu.</summary>
	[DesignTimeVisible(false), ToolboxItem(false)]
	public class BarItem : Component {
		string caption = string.Empty;
		bool enabled = true;
		BarItemVisibility visibility;
		Image glyph;
		int imageIndex = -1;
		BarManager manager;
		internal readonly BarItemLinkReadOnlyCollection links = new BarItemLinkReadOnlyCollection();
		public event ItemClickEventHandler ItemClick;
		public event ItemClickEventHandler ItemPress;
		public string Name { get; set; }
		public int Id { get; set; }
		public object Tag { get; set; }
		public string Hint { get; set; }
		public string Description { get; set; }
		public BarItemPaintStyle PaintStyle { get; set; }
		public BorderStyles Border { get; set; }
		public StringAlignment TextAlignment { get; set; }
		public Keys ItemShortcut { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public Guid CategoryGuid { get; set; }
		public int ImageIndexDisabled { get; set; } = -1;
		public BarItemLinkAlignment Alignment { get; set; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public BarItemLinkReadOnlyCollection Links { get { return links; } }
		public BarManager Manager {
			get { return manager; }
			set {
				if(manager == value) return;
				if(manager != null) manager.Items.Remove(this);
				manager = value;
				if(value != null && !value.Items.Contains(this)) value.Items.Add(this);
			}
		}
		internal void SetManager(BarManager value) { manager = value; }
		public string Caption { get { return caption; } set { caption = value ?? string.Empty; Update(); } }
		public bool Enabled { get { return enabled; } set { enabled = value; Update(); } }
		public BarItemVisibility Visibility { get { return visibility; } set { visibility = value; Update(); } }
		public Image Glyph { get { return glyph; } set { glyph = value; Update(); } }
		public Image LargeGlyph { get; set; }
		public int ImageIndex { get { return imageIndex; } set { imageIndex = value; Update(); } }
		public int LargeImageIndex { get; set; }
		public bool IsVisible { get { return visibility == BarItemVisibility.Always || visibility == BarItemVisibility.OnlyInRuntime; } }
		internal void AddLink(BarItemLink link) { links.List.Add(link); }
		internal void RemoveLink(BarItemLink link) { links.List.Remove(link); }
		/// <summary>Makes the tool strip item that shows one link of this item.</summary>
		protected internal virtual ToolStripItem CreateStripItem(BarItemLink link, bool inMenu) {
			ToolStripItem stripItem = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
			stripItem.Click += delegate { OnClick(link); };
			return stripItem;
		}
		/// <summary>Puts the caption, image, state and visibility of this item on a link's strip item.</summary>
		protected internal virtual void UpdateStripItem(ToolStripItem stripItem) {
			stripItem.Text = caption;
			stripItem.ToolTipText = Hint;
			stripItem.Enabled = enabled;
			stripItem.Visible = IsVisible;
			Image image = glyph;
			if(image == null && manager != null) image = ImageCollectionBase.GetImageListImage(manager.Images, imageIndex);
			stripItem.Image = image;
			stripItem.Alignment = Alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
			bool inMenu = stripItem.Owner is ToolStripDropDown;
			stripItem.DisplayStyle = PaintStyle == BarItemPaintStyle.Caption || image == null || inMenu || PaintStyle == BarItemPaintStyle.CaptionGlyph
				? (image == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText) : ToolStripItemDisplayStyle.Image;
			ToolStripMenuItem menuItem = stripItem as ToolStripMenuItem;
			if(menuItem != null && ItemShortcut != Keys.None) menuItem.ShortcutKeys = ItemShortcut;
		}
		protected void Update() {
			foreach(BarItemLink link in links) if(link.StripItem != null) UpdateStripItem(link.StripItem);
		}
		/// <summary>Runs the item as a click on its first link would.</summary>
		public void PerformClick() { OnClick(links.Count > 0 ? links[0] : null); }
		protected internal virtual void OnClick(BarItemLink link) {
			if(!enabled) return;
			ItemClickEventArgs e = new ItemClickEventArgs(this, link);
			if(ItemPress != null) ItemPress(this, e);
			if(ItemClick != null) ItemClick(this, e);
			if(manager != null) manager.RaiseItemClick(e);
		}
	}

	public class BarButtonItem : BarItem {
		bool down;
		public BarButtonItem() { }
		public BarButtonItem(BarManager manager, string caption) { Manager = manager; Caption = caption; }
		public BarButtonItem(BarManager manager, string caption, int imageIndex) : this(manager, caption) { ImageIndex = imageIndex; }
		public event ItemClickEventHandler DownChanged;
		public BarButtonStyle ButtonStyle { get; set; }
		public bool AllowAllUp { get; set; }
		public int GroupIndex { get; set; }
		public IDXDropDownControl DropDownControl { get; set; }
		public bool ActAsDropDown { get; set; }
		/// <summary>Whether a check button is pressed; buttons of one group let one be down.</summary>
		public bool Down {
			get { return down; }
			set {
				if(down == value) return;
				down = value;
				if(value && GroupIndex > 0 && Manager != null)
					foreach(BarItem item in Manager.Items) {
						BarButtonItem other = item as BarButtonItem;
						if(other != null && other != this && other.GroupIndex == GroupIndex) other.Down = false;
					}
				Update();
				if(DownChanged != null) DownChanged(this, new ItemClickEventArgs(this, null));
			}
		}
		protected internal override void UpdateStripItem(ToolStripItem stripItem) {
			base.UpdateStripItem(stripItem);
			ToolStripButton button = stripItem as ToolStripButton;
			if(button != null) button.Checked = down;
			ToolStripMenuItem menuItem = stripItem as ToolStripMenuItem;
			if(menuItem != null) menuItem.Checked = down;
		}
		protected internal override void OnClick(BarItemLink link) {
			if(ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown)
				Down = GroupIndex > 0 && !AllowAllUp ? true : !Down;
			base.OnClick(link);
			if(ActAsDropDown && DropDownControl != null && link != null) DropDownControl.ShowPopup(link.ScreenBounds.Location + new Size(0, link.Bounds.Height));
		}
	}

	public class BarCheckItem : BarItem {
		bool isChecked;
		public BarCheckItem() { }
		public BarCheckItem(BarManager manager, bool check) { Manager = manager; isChecked = check; }
		public event ItemClickEventHandler CheckedChanged;
		public int GroupIndex { get; set; }
		public bool Checked {
			get { return isChecked; }
			set {
				if(isChecked == value) return;
				isChecked = value;
				if(value && GroupIndex > 0 && Manager != null)
					foreach(BarItem item in Manager.Items) {
						BarCheckItem other = item as BarCheckItem;
						if(other != null && other != this && other.GroupIndex == GroupIndex) other.Checked = false;
					}
				Update();
				if(CheckedChanged != null) CheckedChanged(this, new ItemClickEventArgs(this, null));
			}
		}
		protected internal override void UpdateStripItem(ToolStripItem stripItem) {
			base.UpdateStripItem(stripItem);
			ToolStripButton button = stripItem as ToolStripButton;
			if(button != null) button.Checked = isChecked;
			ToolStripMenuItem menuItem = stripItem as ToolStripMenuItem;
			if(menuItem != null) menuItem.Checked = isChecked;
		}
		protected internal override void OnClick(BarItemLink link) {
			if(!Enabled) return;
			Checked = GroupIndex > 0 ? true : !isChecked;
			base.OnClick(link);
		}
	}

	/// <summary>Text on a bar, such as a status line.</summary>
	public class BarStaticItem : BarItem {
		public BarStaticItemSize AutoSize { get; set; }
		public bool AllowRightClickInMenu { get; set; }
		protected internal override ToolStripItem CreateStripItem(BarItemLink link, bool inMenu) {
			ToolStripLabel label = new ToolStripLabel();
			label.Click += delegate { OnClick(link); };
			return label;
		}
		protected internal override void UpdateStripItem(ToolStripItem stripItem) {
			base.UpdateStripItem(stripItem);
			stripItem.TextAlign = TextAlignment == StringAlignment.Center ? ContentAlignment.MiddleCenter : TextAlignment == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
		}
	}

	/// <summary>An editor on a bar; Edit says which editor, EditValue is its value.</summary>
	public partial class BarEditItem : BarItem {
		object editValue;
		readonly List<BaseEdit> editors = new List<BaseEdit>();
		public event EventHandler EditValueChanged;
		public event EventHandler ShownEditor;
		public RepositoryItem Edit { get; set; }
		public int EditHeight { get; set; }
		public bool AutoFillWidth { get; set; }
		public object EditValue {
			get { return editValue; }
			set {
				if(object.Equals(editValue, value)) return;
				editValue = value;
				foreach(BaseEdit editor in editors) editor.EditValue = value;
				if(EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
			}
		}
		protected internal override ToolStripItem CreateStripItem(BarItemLink link, bool inMenu) {
			BaseEdit editor = Edit == null ? new TextEdit() : Edit.CreateEditor();
			editor.EditValue = editValue;
			editor.EditValueChanged += delegate { EditValue = editor.EditValue; };
			editors.Add(editor);
			ToolStripControlHost host = new ToolStripControlHost(editor);
			if(Width > 0) host.Width = Width;
			if(ShownEditor != null) ShownEditor(this, EventArgs.Empty);
			return host;
		}
		protected internal override void UpdateStripItem(ToolStripItem stripItem) {
			stripItem.Enabled = Enabled;
			stripItem.Visible = IsVisible;
			stripItem.ToolTipText = Caption;
		}
	}

	/// <summary>An item that opens a menu of further links.</summary>
	public class BarSubItem : BarItem, BarLinksHolder {
		public BarSubItem() {
			ItemLinks = new BarItemLinkCollection(this);
			LinksPersistInfo = new LinksInfo(this);
		}
		public BarSubItem(BarManager manager, string caption) : this() { Manager = manager; Caption = caption; }
		public event EventHandler Popup;
		public event EventHandler CloseUp;
		public event EventHandler GetItemData;
		public BarItemLinkCollection ItemLinks { get; private set; }
		public LinksInfo LinksPersistInfo { get; private set; }
		public string MenuCaption { get; set; }
		public bool ShowMenuCaption { get; set; }
		public BarItemLink AddItem(BarItem item) { return ItemLinks.Add(item); }
		public void AddItems(BarItem[] items) { foreach(BarItem i in items) ItemLinks.Add(i); }
		public void ClearLinks() { ItemLinks.Clear(); }
		public void OnLinksChanged() { Update(); }
		internal void RaisePopup() {
			if(GetItemData != null) GetItemData(this, EventArgs.Empty);
			if(Popup != null) Popup(this, EventArgs.Empty);
		}
		internal void RaiseCloseUp() { if(CloseUp != null) CloseUp(this, EventArgs.Empty); }
		protected internal override ToolStripItem CreateStripItem(BarItemLink link, bool inMenu) {
			BarSubItemLink subLink = link as BarSubItemLink;
			if(inMenu && subLink != null && subLink.HostedInPopup)
				return new ToolStripMenuItem();
			ToolStripDropDownItem dropDownItem = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
			dropDownItem.DropDownOpening += delegate { RaisePopup(); BarManager.FillStripItems(dropDownItem.DropDownItems, ItemLinks, true); };
			dropDownItem.DropDownClosed += delegate { RaiseCloseUp(); };
			dropDownItem.DropDownItems.Add(new ToolStripSeparator());
			return dropDownItem;
		}
		protected internal override void UpdateStripItem(ToolStripItem stripItem) {
			base.UpdateStripItem(stripItem);
			ToolStripDropDownItem d = (ToolStripDropDownItem)stripItem;
			// A link shown in a popup control opens its menu itself and has no drop-down items.
			if(d.DropDownItems.Count > 0 && !d.DropDown.Visible) BarManager.FillStripItems(d.DropDownItems, ItemLinks, true);
		}
	}

	public class OptionsBar {
		public bool AllowQuickCustomization { get; set; } = true;
		public bool DrawDragBorder { get; set; } = true;
		public bool MultiLine { get; set; }
		public bool UseWholeRow { get; set; }
		public bool DrawSizeGrip { get; set; }
		public bool DisableCustomization { get; set; }
		public bool AllowRename { get; set; }
		public bool DisableClose { get; set; }
		public bool AllowDelete { get; set; }
		public bool RotateWhenVertical { get; set; }
	}

	/// <summary>A tool bar, main menu or status bar; shown as a tool strip on its manager's form.</summary>
	[DesignTimeVisible(false), ToolboxItem(false)]
	public partial class Bar : Component, BarLinksHolder {
		bool visible = true;
		string text = string.Empty;
		internal ToolStrip Strip;
		public Bar() {
			ItemLinks = new BarItemLinkCollection(this);
			LinksPersistInfo = new LinksInfo(this);
			OptionsBar = new OptionsBar();
			DockStyle = BarDockStyle.Top;
			CanDockStyle = BarCanDockStyle.All;
		}
		public Bar(BarManager manager) : this() { if(manager != null) manager.Bars.Add(this); }
		public Bar(BarManager manager, string name) : this(manager) { BarName = name; Text = name; }
		public BarManager Manager { get; internal set; }
		public string BarName { get; set; }
		public string Text { get { return text; } set { text = value ?? string.Empty; if(Strip != null) Strip.Text = text; } }
		public BarDockStyle DockStyle { get; set; }
		public BarCanDockStyle CanDockStyle { get; set; }
		public int DockCol { get; set; }
		public int DockRow { get; set; }
		public Point FloatLocation { get; set; }
		public int Offset { get; set; }
		public OptionsBar OptionsBar { get; private set; }
		public BarItemLinkCollection ItemLinks { get; private set; }
		public LinksInfo LinksPersistInfo { get; private set; }
		public bool Visible { get { return visible; } set { visible = value; if(Strip != null) Strip.Visible = value; } }
		public bool IsMainMenu { get { return Manager != null && Manager.MainMenu == this; } }
		public bool IsStatusBar { get { return Manager != null && Manager.StatusBar == this; } }
		public BarItemLink AddItem(BarItem item) { return ItemLinks.Add(item); }
		public void AddItems(BarItem[] items) { foreach(BarItem i in items) ItemLinks.Add(i); }
		public void ClearLinks() { ItemLinks.Clear(); }
		public void OnLinksChanged() { if(Manager != null) Manager.UpdateBar(this); }
		internal ToolStrip CreateStrip() {
			ToolStrip strip = IsMainMenu ? new MenuStrip() : (ToolStrip)(barControl = new Controls.CustomBarControl());
			strip.Text = text;
			strip.Visible = visible;
			strip.GripStyle = OptionsBar.DrawDragBorder ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden;
			// A tool bar across its whole row wraps what doesn't fit to a next line (Mono's overflow drew such an item over the first).
			if(!IsMainMenu && !IsStatusBar && (OptionsBar.MultiLine || OptionsBar.UseWholeRow)) strip.LayoutStyle = ToolStripLayoutStyle.Flow;
			strip.Dock = DockStyle == BarDockStyle.Bottom ? System.Windows.Forms.DockStyle.Bottom : DockStyle == BarDockStyle.Left ? System.Windows.Forms.DockStyle.Left
				: DockStyle == BarDockStyle.Right ? System.Windows.Forms.DockStyle.Right : System.Windows.Forms.DockStyle.Top;
			return strip;
		}
	}

	/// <summary>The area at one side of a form where bars dock.</summary>
	[ToolboxItem(false)]
	public class BarDockControl : Panel {
		public AppearanceObject Appearance { get; private set; }
		public BarDockControl() {
			Appearance = new AppearanceObject();
			Appearance.Bind(this);
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
		}
		public BarManager Manager { get; set; }
	}

	public class BarManagerBars : CollectionBase {
		readonly BarManager manager;
		internal BarManagerBars(BarManager manager) { this.manager = manager; }
		public Bar this[int index] { get { return (Bar)List[index]; } }
		public Bar this[string name] { get { foreach(Bar b in List) if(b.BarName == name) return b; return null; } }
		public int Add(Bar bar) { return List.Add(bar); }
		public void AddRange(Bar[] bars) { foreach(Bar b in bars) List.Add(b); }
		public void Remove(Bar bar) { List.Remove(bar); }
		protected override void OnInsertComplete(int index, object value) { ((Bar)value).Manager = manager; manager.UpdateBar((Bar)value); }
		protected override void OnRemoveComplete(int index, object value) { manager.RemoveStrip((Bar)value); }
	}

	public class BarManagerItems : CollectionBase {
		readonly BarManager manager;
		internal BarManagerItems(BarManager manager) { this.manager = manager; }
		public BarItem this[int index] { get { return (BarItem)List[index]; } }
		public BarItem this[string name] { get { foreach(BarItem i in List) if(i.Name == name) return i; return null; } }
		public int Add(BarItem item) { return List.Add(item); }
		public void AddRange(BarItem[] items) { foreach(BarItem i in items) if(!List.Contains(i)) List.Add(i); }
		public bool Contains(BarItem item) { return List.Contains(item); }
		public void Remove(BarItem item) { List.Remove(item); }
		public int IndexOf(BarItem item) { return List.IndexOf(item); }
		protected override void OnInsertComplete(int index, object value) { ((BarItem)value).SetManager(manager); }
		protected override void OnRemoveComplete(int index, object value) { ((BarItem)value).SetManager(null); }
	}

	public class BarManagerDockControls : CollectionBase {
		readonly BarManager manager;
		internal BarManagerDockControls(BarManager manager) { this.manager = manager; }
		public BarDockControl this[int index] { get { return (BarDockControl)List[index]; } }
		public int Add(BarDockControl control) { return List.Add(control); }
		protected override void OnInsertComplete(int index, object value) { ((BarDockControl)value).Manager = manager; manager.UpdateBars(); }
		internal BarDockControl Find(DockStyle dock) { foreach(BarDockControl c in List) if(c.Dock == dock) return c; return null; }
	}

	public class BarAndDockingControllerPropertiesBar {
		public bool AllowLinkLighting { get; set; } = true;
		public bool ScaleDesignTimeImages { get; set; }
	}

	/// <summary>The shared look of bars.</summary>
	public class BarAndDockingControllerAppearances {
		public Font ItemsFont { get; set; } = Control.DefaultFont;
	}
	public partial class BarAndDockingController : Component {
		public string PaintStyleName { get; set; } = "Default";
		public static BarAndDockingController Default { get; } = new BarAndDockingController();
		public BarAndDockingControllerAppearances AppearancesBar { get; } = new BarAndDockingControllerAppearances();
		public BarAndDockingController() { LookAndFeel = new UserLookAndFeel(); PropertiesBar = new BarAndDockingControllerPropertiesBar(); }
		public BarAndDockingController(IContainer container) : this() { container.Add(this); }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public BarAndDockingControllerPropertiesBar PropertiesBar { get; private set; }
		public BarManagerPaintStyle PaintStyle { get; } = new BarManagerPaintStyle();
	}

	/// <summary>A component whose controller is the default one that bars and docking follow.</summary>
	public class DefaultBarAndDockingController : Component {
		public DefaultBarAndDockingController() { }
		public DefaultBarAndDockingController(IContainer container) { container.Add(this); }
		public BarAndDockingController Controller { get { return BarAndDockingController.Default; } }
	}

	/// <summary>
	/// Owns the items and bars of a form. Each bar becomes a tool strip in the dock control of its
	/// side (or on the form itself); a popup menu set for a control opens on its right click.
	/// </summary>
	public class BarManager : DevExpress.ZenmeRix.Controls.XtraEditors.Container.ComponentEditorContainer, ISupportInitialize {
		Control form;
		Bar mainMenu, statusBar;
		int lockUpdate;
		readonly Dictionary<Control, PopupMenu> popupMenus = new Dictionary<Control, PopupMenu>();
		public BarManager() {
			Bars = new BarManagerBars(this);
			Items = new BarManagerItems(this);
			DockControls = new BarManagerDockControls(this);
		}
		public BarManager(IContainer container) : this() { container.Add(this); }
		public event ItemClickEventHandler ItemClick;
		public event ItemClickEventHandler ItemPress;
		public event HighlightedLinkChangedEventHandler HighlightedLinkChanged;
		public BarManagerBars Bars { get; private set; }
		public BarManagerItems Items { get; private set; }
		public BarManagerDockControls DockControls { get; private set; }
		public BarManagerCategoryCollection Categories { get; } = new BarManagerCategoryCollection();
		public BarAndDockingController Controller { get; set; }
		/// <summary>The controller the bars follow: the manager's own, else the default one.</summary>
		public BarAndDockingController GetController() { return Controller ?? BarAndDockingController.Default; }
		Utils.BarManagerHelpers helpers;
		/// <summary>The helpers that make the links of the items; made once, by CreateHelpers.</summary>
		internal Utils.BarManagerHelpers Helpers { get { return helpers ?? (helpers = CreateHelpers()); } }
		protected virtual Utils.BarManagerHelpers CreateHelpers() { return new Utils.BarManagerHelpers(this); }
		public bool AllowItemAnimatedHighlighting { get; set; } = true;
		/// <summary>The link under the mouse or chosen by the keyboard.</summary>
		public BarItemLink HighlightedLink { get; private set; }
		public void SelectLink(BarItemLink link) {
			BarItemLink prev = HighlightedLink;
			HighlightedLink = link;
			if(link != null) link.Focus();
			if(prev != link) RaiseHighlightedLinkChanged(link, prev);
		}
		public object Images { get; set; }
		public object LargeImages { get; set; }
		public int MaxItemId { get; set; }
		public bool AllowCustomization { get; set; } = true;
		public bool AllowQuickCustomization { get; set; } = true;
		public bool AllowMoveBarOnToolbar { get; set; } = true;
		public bool AllowShowToolbarsPopup { get; set; } = true;
		public bool ShowFullMenus { get; set; }
		public bool ShowScreenTipsInToolbars { get; set; }
		public bool CloseButtonAffectAllTabs { get; set; }
		public Control Form { get { return form; } set { form = value; UpdateBars(); } }
		public Bar MainMenu { get { return mainMenu; } set { mainMenu = value; RecreateStrip(value); } }
		public Bar StatusBar { get { return statusBar; } set { statusBar = value; RecreateStrip(value); } }
		public int GetNewItemId() { return MaxItemId++; }
		public void BeginUpdate() { lockUpdate++; }
		public void EndUpdate() { if(--lockUpdate == 0) UpdateBars(); }
		public void BeginInit() { BeginUpdate(); }
		public void EndInit() { EndUpdate(); }
		public void ForceInitialize() { UpdateBars(); }
		/// <summary>Opens the popup menu at the mouse when the control is right-clicked.</summary>
		public void SetPopupContextMenu(Control control, PopupMenu menu) {
			if(control == null) return;
			if(!popupMenus.ContainsKey(control))
				control.MouseUp += delegate(object s, MouseEventArgs e) {
					PopupMenu m;
					if(e.Button == MouseButtons.Right && popupMenus.TryGetValue(control, out m) && m != null) m.ShowPopup(Control.MousePosition);
				};
			popupMenus[control] = menu;
			if(menu != null) menu.Manager = this;
		}
		public PopupMenu GetPopupContextMenu(Control control) { PopupMenu m; return popupMenus.TryGetValue(control, out m) ? m : null; }
		internal void RaiseItemClick(ItemClickEventArgs e) {
			if(ItemPress != null) ItemPress(this, e);
			if(ItemClick != null) ItemClick(this, e);
		}
		internal void RaiseHighlightedLinkChanged(BarItemLink link, BarItemLink prev) {
			HighlightedLink = link;
			if(HighlightedLinkChanged != null) HighlightedLinkChanged(this, new HighlightedLinkChangedEventArgs(link, prev));
		}
		internal void UpdateBars() { foreach(Bar bar in Bars) UpdateBar(bar); }
		void RecreateStrip(Bar bar) { if(bar == null) return; RemoveStrip(bar); UpdateBar(bar); }
		internal void RemoveStrip(Bar bar) {
			if(bar.Strip == null) return;
			if(bar.Strip.Parent != null) bar.Strip.Parent.Controls.Remove(bar.Strip);
			bar.Strip.Dispose();
			bar.Strip = null;
		}
		/// <summary>Puts the bar's tool strip in place and fills it with one item per link.</summary>
		internal void UpdateBar(Bar bar) {
			if(lockUpdate > 0 || form == null || bar.Manager != this) return;
			if(bar.Strip == null) {
				bar.Strip = bar.CreateStrip();
				Control host = (Control)DockControls.Find(bar.Strip.Dock) ?? form;
				host.Controls.Add(bar.Strip);
				if(host == form && bar.Strip is MenuStrip && form is Form && ((Form)form).MainMenuStrip == null) ((Form)form).MainMenuStrip = (MenuStrip)bar.Strip;
			}
			FillStripItems(bar.Strip.Items, bar.ItemLinks, false);
		}
		internal static void FillStripItems(ToolStripItemCollection target, BarItemLinkCollection links, bool inMenu) {
			target.Clear();
			foreach(BarItemLink link in links) {
				if(!link.Visible) continue;
				if(link.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
				ToolStripItem stripItem = link.Item.CreateStripItem(link, inMenu);
				link.StripItem = stripItem;
				stripItem.Tag = link;
				target.Add(stripItem);
				link.Item.UpdateStripItem(stripItem);
				if(link.UserCaption != null) stripItem.Text = link.UserCaption;
				if(link.Width > 0) { stripItem.AutoSize = false; stripItem.Width = link.Width; }
				BarManager manager = link.Item.Manager;
				stripItem.MouseEnter += delegate { if(manager != null) manager.RaiseHighlightedLinkChanged(link, manager.HighlightedLink); };
				stripItem.MouseLeave += delegate { if(manager != null && manager.HighlightedLink == link) manager.RaiseHighlightedLinkChanged(null, link); };
			}
		}
		protected override void Dispose(bool disposing) {
			if(disposing) foreach(Bar bar in Bars) RemoveStrip(bar);
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// A context menu of links, shown by a popup bar control (SubControl) in a popup form at a point
	/// of the screen. A click on a link or outside the menu closes it.
	/// </summary>
	public partial class PopupMenu : Component, BarLinksHolder, IDXDropDownControl {
		Controls.PopupMenuBarControl subControl;
		public PopupMenu() {
			ItemLinks = new BarItemLinkCollection(this);
			LinksPersistInfo = new LinksInfo(this);
		}
		public PopupMenu(IContainer container) : this() { container.Add(this); }
		public PopupMenu(BarManager manager) : this() { Manager = manager; }
		public event EventHandler Popup;
		public event EventHandler CloseUp;
		public event CancelEventHandler BeforePopup;
		public BarManager Manager { get; set; }
		public string Name { get; set; }
		public BarItemLinkCollection ItemLinks { get; private set; }
		public LinksInfo LinksPersistInfo { get; private set; }
		public string MenuCaption { get; set; }
		public bool ShowCaption { get; set; }
		/// <summary>The control that shows the menu's links while it is open; null before the first opening.</summary>
		public Controls.CustomPopupBarControl SubControl { get { return subControl; } }
		public bool Visible { get { return subControl != null && subControl.IsOpened; } }
		/// <summary>The screen bounds of the open menu.</summary>
		public Rectangle Bounds { get { return Visible ? subControl.Form.Bounds : Rectangle.Empty; } }
		/// <summary>True from the menu's opening until it closes.</summary>
		public bool Opened { get; private set; }
		int updateCount;
		/// <summary>Link changes made until EndUpdate reach an open menu together, at EndUpdate.</summary>
		public void BeginUpdate() { updateCount++; }
		public void EndUpdate() {
			if(updateCount > 0) updateCount--;
			if(updateCount == 0 && Opened) subControl.FillLinks(ItemLinks);
		}
		public BarItemLink AddItem(BarItem item) { return ItemLinks.Add(item); }
		public void AddItems(BarItem[] items) { foreach(BarItem i in items) ItemLinks.Add(i); }
		/// <summary>Adds the item before the link (at the end when the link is not the menu's).</summary>
		public BarItemLink InsertItem(BarItemLink beforeLink, BarItem item) {
			int index = beforeLink == null ? -1 : ItemLinks.IndexOf(beforeLink);
			return ItemLinks.Insert(index < 0 ? ItemLinks.Count : index, item);
		}
		public void ClearLinks() { ItemLinks.Clear(); }
		public void OnLinksChanged() { }
		/// <summary>The form the menu's control shows in.</summary>
		protected virtual Forms.SubMenuControlForm CreateForm(BarManager manager, Controls.PopupMenuBarControl pc) {
			return new Forms.SubMenuControlForm(manager, pc);
		}
		/// <summary>Opens the menu at a point of the screen.</summary>
		public void ShowPopup(Point screenPoint) {
			CancelEventArgs e = new CancelEventArgs();
			if(BeforePopup != null) BeforePopup(this, e);
			if(e.Cancel) return;
			HidePopup();
			if(subControl != null) subControl.Dispose();
			subControl = new Controls.PopupMenuBarControl(Manager, this);
			subControl.Form = CreateForm(Manager, subControl);
			subControl.FillLinks(ItemLinks);
			OnPopup();
			subControl.OpenPopup(new ViewInfo.LocationInfo(screenPoint), null);
		}
		public void ShowPopup(BarManager manager, Point screenPoint) { Manager = manager; ShowPopup(screenPoint); }
		public void HidePopup() { if(subControl != null) subControl.ClosePopup(); }
		internal void OnClosed(Controls.PopupMenuBarControl control) { if(control == subControl) OnCloseUp(); }
		protected virtual void OnPopup() { Opened = true; if(Popup != null) Popup(this, EventArgs.Empty); }
		protected virtual void OnCloseUp() { Opened = false; if(CloseUp != null) CloseUp(this, EventArgs.Empty); }
		protected override void Dispose(bool disposing) { if(disposing && subControl != null) subControl.Dispose(); base.Dispose(disposing); }
	}

	/// <summary>A control that a bar item shows in a drop-down.</summary>
	public partial class PopupControlContainer : Panel, IDXDropDownControl {
		ToolStripDropDown dropDown;
		BorderStyles borderStyle;
		public new BorderStyles BorderStyle {
			get { return borderStyle; }
			set { borderStyle = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
		}
		public PopupControlContainer() { }
		public PopupControlContainer(IContainer container) { container.Add(this); }
		public BarManager Manager { get; set; }
		public event EventHandler CloseUp;
		public event EventHandler Popup;
		public bool ShowCloseButton { get; set; }
		public bool ShowSizeGrip { get; set; }
		public void ShowPopup(Point screenPoint) {
			dropDown = new ToolStripDropDown { Padding = Padding.Empty };
			dropDown.Items.Add(new ToolStripControlHost(this) { AutoSize = false, Size = Size, Margin = Padding.Empty, Padding = Padding.Empty });
			dropDown.Closed += delegate { if(CloseUp != null) CloseUp(this, EventArgs.Empty); };
			if(Popup != null) Popup(this, EventArgs.Empty);
			dropDown.Show(screenPoint);
		}
		public void ShowPopup(BarManager manager, Point screenPoint) { Manager = manager; ShowPopup(screenPoint); }
		public void HidePopup() { if(dropDown != null) dropDown.Close(); }
	}
}
