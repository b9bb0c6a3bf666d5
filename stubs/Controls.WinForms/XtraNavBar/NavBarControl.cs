// Stand-in for the Windows Forms control suite that can't be had (no registry serves it): the
// navigation bar, with only the members the parts call (Organize Members' options page lists its
// scopes in one group). Each group is a caption over a list of its item links; a click on a link
// selects it and raises the group's ItemChanged.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraNavBar {
	/// <summary>An item of the bar: its caption, image and tag.</summary>
	public class NavBarItem {
		public string Caption { get; set; }
		public object Tag { get; set; }
		public int SmallImageIndex { get; set; } = -1;
	}

	/// <summary>An item shown in a group.</summary>
	public class NavBarItemLink {
		internal NavBarItemLink(NavBarGroup group, NavBarItem item) { Group = group; Item = item; }
		public NavBarGroup Group { get; private set; }
		public NavBarItem Item { get; private set; }
		public override string ToString() { return Item.Caption; }
	}

	/// <summary>The links of a group, in the order they are shown.</summary>
	public class NavLinkCollection : List<NavBarItemLink> {
	}

	/// <summary>A group of links under a caption; one link of it is selected.</summary>
	public class NavBarGroup : Component {
		readonly NavLinkCollection links = new NavLinkCollection();
		int selectedLinkIndex = -1;

		public string Caption { get; set; }
		public bool Expanded { get; set; }
		public string Name { get; set; }
		public NavLinkCollection ItemLinks { get { return links; } }
		internal NavBarControl NavBar { get; set; }

		/// <summary>Adds a new item and its link at the end of the group.</summary>
		public NavBarItemLink AddItem() {
			NavBarItemLink link = new NavBarItemLink(this, new NavBarItem());
			links.Add(link);
			if(NavBar != null) NavBar.GroupChanged(this);
			return link;
		}
		/// <summary>The index of the selected link; -1 for none (an index out of the links selects none).</summary>
		public int SelectedLinkIndex {
			get { return selectedLinkIndex >= 0 && selectedLinkIndex < links.Count ? selectedLinkIndex : -1; }
			set { SetSelected(value); }
		}
		public NavBarItemLink SelectedLink {
			get { int i = SelectedLinkIndex; return i < 0 ? null : links[i]; }
			set { SetSelected(links.IndexOf(value)); }
		}
		void SetSelected(int index) {
			if(index == selectedLinkIndex) return;
			selectedLinkIndex = index;
			if(NavBar != null) NavBar.GroupChanged(this);
			ItemChanged?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>The selected link changed.</summary>
		public event EventHandler ItemChanged;
	}

	public class NavBarGroupCollection : List<NavBarGroup> {
		readonly NavBarControl owner;
		internal NavBarGroupCollection(NavBarControl owner) { this.owner = owner; }
		public new void AddRange(IEnumerable<NavBarGroup> groups) { foreach(NavBarGroup g in groups) Add(g); }
		public new void Add(NavBarGroup group) {
			base.Add(group);
			group.NavBar = owner;
			owner.GroupChanged(group);
		}
	}

	public class OptionsNavPane {
		public int ExpandedWidth { get; set; }
	}

	/// <summary>The bar: its groups one below another, each a caption and the list of its links.</summary>
	public class NavBarControl : Panel, ISupportInitialize {
		readonly Dictionary<NavBarGroup, ListBox> lists = new Dictionary<NavBarGroup, ListBox>();
		bool updating;

		public NavBarControl() {
			Groups = new NavBarGroupCollection(this);
			OptionsNavPane = new OptionsNavPane();
			AutoScroll = true;
		}
		public NavBarGroupCollection Groups { get; private set; }
		public NavBarGroup ActiveGroup { get; set; }
		public bool AllowSelectedLink { get; set; }
		public object ContentButtonHint { get; set; }
		public OptionsNavPane OptionsNavPane { get; private set; }
		/// <summary>The images the links take by their SmallImageIndex.</summary>
		public object SmallImages { get; set; }
		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }

		/// <summary>Shows the group's links again (added, or another one selected).</summary>
		internal void GroupChanged(NavBarGroup group) {
			ListBox list;
			if(!lists.TryGetValue(group, out list)) {
				Label caption = new Label { Text = group.Caption, Dock = DockStyle.Top, Font = new Font(Font, FontStyle.Bold), Height = Font.Height + 6 };
				list = new ListBox { Dock = DockStyle.Top, IntegralHeight = false, BorderStyle = BorderStyle.None, DrawMode = DrawMode.OwnerDrawFixed, ItemHeight = 20 };
				list.DrawItem += DrawLink;
				list.SelectedIndexChanged += (s, e) => { if(!updating) group.SelectedLinkIndex = ((ListBox)s).SelectedIndex; };
				lists[group] = list;
				Controls.Add(list);
				Controls.Add(caption);
			}
			updating = true;
			try {
				list.Items.Clear();
				foreach(NavBarItemLink link in group.ItemLinks) list.Items.Add(link);
				list.Height = Math.Max(1, group.ItemLinks.Count) * list.ItemHeight + 2;
				list.SelectedIndex = AllowSelectedLink ? group.SelectedLinkIndex : -1;
			} finally {
				updating = false;
			}
		}
		void DrawLink(object sender, DrawItemEventArgs e) {
			e.DrawBackground();
			if(e.Index < 0) return;
			NavBarItemLink link = (NavBarItemLink)((ListBox)sender).Items[e.Index];
			Image image = ImageCollectionBase.GetImageListImage(SmallImages, link.Item.SmallImageIndex);
			int x = e.Bounds.X + 2;
			if(image != null) {
				e.Graphics.DrawImage(image, x, e.Bounds.Y + (e.Bounds.Height - 16) / 2, 16, 16);
				x += 20;
			}
			TextRenderer.DrawText(e.Graphics, link.Item.Caption, e.Font, new Point(x, e.Bounds.Y + 3), e.ForeColor);
		}
	}
}
