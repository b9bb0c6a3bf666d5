// Stand-in for the Windows Forms control suite that can't be had (no registry serves it):
// tab pages over the Windows Forms tab control, with only the members the parts call.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraTab {
	[Flags] public enum TabButtons { None = 0, Prev = 1, Next = 2, Close = 4, Default = 3 }
	public enum ClosePageButtonShowMode { Default, InActiveTabPageHeader, InAllTabPageHeaders, InActiveTabPageAndTabControlHeader, InAllTabPagesAndTabControlHeader, InTabControlHeader }
	public enum TabHeaderLocation { Top, Bottom, Left, Right }

	public interface IXtraTabPage {
		string Text { get; }
		bool PageVisible { get; }
	}

	public class TabPageChangedEventArgs : EventArgs {
		public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
		public XtraTabPage PrevPage { get; private set; }
		public XtraTabPage Page { get; private set; }
	}
	public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

	/// <summary>A tab page; a page that is not PageVisible is taken out of its control's tabs.</summary>
	public class XtraTabPage : TabPage, IXtraTabPage {
		bool pageVisible = true;
		public XtraTabPage() { Appearance = new AppearanceObject(); Appearance.Bind(this); }
		public AppearanceObject Appearance { get; private set; }
		public Image Image { get; set; }
		public string Tooltip { get; set; }
		internal XtraTabControl Owner { get; set; }
		public bool PageVisible {
			get { return pageVisible; }
			set { if(pageVisible == value) return; pageVisible = value; if(Owner != null) Owner.UpdatePageVisibility(this); }
		}
	}

	/// <summary>The pages of a tab control, visible or not, in their order.</summary>
	public class XtraTabPageCollection : System.Collections.CollectionBase {
		readonly XtraTabControl owner;
		internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }
		public XtraTabPage this[int index] { get { return (XtraTabPage)List[index]; } }
		public int Add(XtraTabPage page) { return List.Add(page); }
		public XtraTabPage Add(string text) { XtraTabPage p = new XtraTabPage { Text = text }; Add(p); return p; }
		public void AddRange(XtraTabPage[] pages) { foreach(XtraTabPage p in pages) List.Add(p); }
		public void Remove(XtraTabPage page) { List.Remove(page); }
		public int IndexOf(XtraTabPage page) { return List.IndexOf(page); }
		public bool Contains(XtraTabPage page) { return List.Contains(page); }
		protected override void OnInsertComplete(int index, object value) { XtraTabPage p = (XtraTabPage)value; p.Owner = owner; owner.UpdatePageVisibility(p); }
		protected override void OnRemoveComplete(int index, object value) { XtraTabPage p = (XtraTabPage)value; p.Owner = null; owner.TabPagesCore.Remove(p); }
		protected override void OnClearComplete() { owner.TabPagesCore.Clear(); }
	}

	/// <summary>A tab control over the Windows Forms one; SelectedPageChanged tells of a new page.</summary>
	public partial class XtraTabControl : TabControl {
		XtraTabPage lastSelected;
		public XtraTabControl() {
			TabPages = new XtraTabPageCollection(this);
			LookAndFeel = new UserLookAndFeel();
			Appearance = new AppearanceObject();
			Appearance.Bind(this);
		}
		public event TabPageChangedEventHandler SelectedPageChanged;
		public event EventHandler CloseButtonClick;
		public new XtraTabPageCollection TabPages { get; private set; }
		internal TabPageCollection TabPagesCore { get { return base.TabPages; } }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public new AppearanceObject Appearance { get; private set; }
		public ClosePageButtonShowMode ClosePageButtonShowMode { get; set; }
		public TabButtons HeaderButtons { get; set; }
		public TabHeaderLocation HeaderLocation { get { return (TabHeaderLocation)Alignment; } set { Alignment = (TabAlignment)value; } }
		public bool ShowTabHeader { get; set; } = true;
		public DefaultBoolean HeaderAutoFill {
			get { return SizeMode == TabSizeMode.FillToRight ? DefaultBoolean.True : DefaultBoolean.Default; }
			set { SizeMode = value == DefaultBoolean.True ? TabSizeMode.FillToRight : TabSizeMode.Normal; }
		}
		public XtraTabPage SelectedTabPage { get { return SelectedTab as XtraTabPage; } set { if(value != null && base.TabPages.Contains(value)) SelectedTab = value; } }
		public int SelectedTabPageIndex { get { return SelectedTabPage == null ? -1 : TabPages.IndexOf(SelectedTabPage); } set { if(value >= 0 && value < TabPages.Count) SelectedTabPage = TabPages[value]; } }
		public void PerformCloseButtonClick() { if(CloseButtonClick != null) CloseButtonClick(this, EventArgs.Empty); }
		internal void UpdatePageVisibility(XtraTabPage page) {
			bool shown = base.TabPages.Contains(page);
			if(page.PageVisible && !shown) {
				int index = 0;
				foreach(XtraTabPage p in TabPages) { if(p == page) break; if(base.TabPages.Contains(p)) index++; }
				base.TabPages.Insert(index, page);
			} else if(!page.PageVisible && shown) base.TabPages.Remove(page);
		}
		protected override void OnSelectedIndexChanged(EventArgs e) {
			base.OnSelectedIndexChanged(e);
			XtraTabPage page = SelectedTabPage;
			if(page == lastSelected) return;
			XtraTabPage prev = lastSelected;
			lastSelected = page;
			if(SelectedPageChanged != null) SelectedPageChanged(this, new TabPageChangedEventArgs(prev, page));
		}
	}
}
