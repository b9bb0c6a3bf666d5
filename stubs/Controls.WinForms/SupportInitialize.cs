// Stand-in for the maker's Windows Forms control suite (see README, "Stand-ins"): the panels, editor properties, grid views and popup menus take part
// in a designer's BeginInit/EndInit batch, as the suite's do: layout and property changes wait until the batch ends.
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	partial class PanelControl : ISupportInitialize {
		public void BeginInit() { SuspendLayout(); }
		public void EndInit() { ResumeLayout(); }
	}
	partial class GroupControl : ISupportInitialize {
		public void BeginInit() { SuspendLayout(); }
		public void EndInit() { ResumeLayout(); }
	}
	/// <summary>A list box's items are drawn once its designer batch ends.</summary>
	partial class ListBoxControl : ISupportInitialize {
		void ISupportInitialize.BeginInit() { BeginUpdate(); }
		void ISupportInitialize.EndInit() { EndUpdate(); }
	}
	partial class PopupContainerControl : ISupportInitialize {
		public void BeginInit() { SuspendLayout(); }
		public void EndInit() { ResumeLayout(); }
	}
	partial class TrackBarControl : ISupportInitialize {
		public void BeginInit() { SuspendLayout(); }
		public void EndInit() { ResumeLayout(); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	/// <summary>An editor's properties batch their changes while the designer sets them.</summary>
	partial class RepositoryItem : ISupportInitialize {
		void ISupportInitialize.BeginInit() { BeginUpdate(); }
		void ISupportInitialize.EndInit() { EndUpdate(); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	/// <summary>A view's columns are laid out once its designer batch ends.</summary>
	partial class ColumnView : ISupportInitialize {
		void ISupportInitialize.BeginInit() { BeginUpdate(); }
		void ISupportInitialize.EndInit() { EndUpdate(); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraBars {
	/// <summary>A controller's settings are read by its bars when they draw, so its batch holds nothing back.</summary>
	partial class BarAndDockingController : ISupportInitialize {
		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}
	/// <summary>A menu's links reach it together once its designer batch ends.</summary>
	partial class PopupMenu : ISupportInitialize {
		void ISupportInitialize.BeginInit() { BeginUpdate(); }
		void ISupportInitialize.EndInit() { EndUpdate(); }
	}
}
