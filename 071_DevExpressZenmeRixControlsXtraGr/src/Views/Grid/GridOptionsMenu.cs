/*
 * Stores the grid view's menu options: switches for the column, footer and group-panel menus and
 * for which items those menus offer. Each property setter ignores an equal value and otherwise
 * stores the new value, then reports the change through OnChanged with the property name, the old
 * value and the new value. Assign copies all nine settings from another GridOptionsMenu inside one
 * BeginUpdate/EndUpdate pair.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid {
	public class GridOptionsMenu : ViewBaseOptions {
		/// <summary>
		/// Backing fields are written only by the constructor, the property setters and Assign.
		/// </summary>
		bool enableColumnMenu, enableFooterMenu, enableGroupPanelMenu;
		bool showGroupSortSummaryItems, showDateTimeGroupIntervalItems, showGroupSummaryEditorItem, showAutoFilterRowItem;
		bool showSplitItem;
		/// <summary>
		/// Three-state value: Default is kept as is alongside True and False, and this class never
		/// resolves it to a plain bool.
		/// </summary>
		DefaultBoolean showAddNewSummaryItem;
		/// <summary>
		/// These starting values must match each property's DefaultValue attribute: true everywhere
		/// except ShowGroupSummaryEditorItem (false) and ShowAddNewSummaryItem (Default). If they
		/// differ, serialization and designers treat an untouched value as changed.
		/// </summary>
		public GridOptionsMenu() : base() {
			this.enableColumnMenu = this.enableFooterMenu = this.enableGroupPanelMenu = true;
			this.showGroupSortSummaryItems = true;
			this.showDateTimeGroupIntervalItems = true;
			this.showGroupSummaryEditorItem = false;
			this.showAutoFilterRowItem = true;
			this.showAddNewSummaryItem = DefaultBoolean.Default;
			this.showSplitItem = true;
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsMenu,EnableColumnMenu")]
		public virtual bool EnableColumnMenu {
			get { return enableColumnMenu; }
			set {
				// The equality guard makes repeated assignments silent; setting true when the
				// value is already true raises no OnChanged.
				if(EnableColumnMenu == value) return;
				bool oldValue = EnableColumnMenu;
				enableColumnMenu = value;
				// The property name is passed as a string literal, so renaming the property
				// without updating this string would report the old name.
				OnChanged(new DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptionChangedEventArgs("EnableColumnMenu", oldValue, EnableColumnMenu));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsMenu,ShowGroupSortSummaryItems")]
		public virtual bool ShowGroupSortSummaryItems {
			get { return showGroupSortSummaryItems; }
			set {
				if(ShowGroupSortSummaryItems == value) return;
				// oldValue is read from the field here, while the other setters read the property;
				// the two agree unless a subclass overrides the getter.
				bool oldValue = showGroupSortSummaryItems;
				showGroupSortSummaryItems = value;
				OnChanged(new DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptionChangedEventArgs("ShowGroupSortSummaryItems", oldValue, ShowGroupSortSummaryItems));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsMenu,ShowDateTimeGroupIntervalItems")]
		public virtual bool ShowDateTimeGroupIntervalItems {
			get { return showDateTimeGroupIntervalItems; }
			set {
				if(ShowDateTimeGroupIntervalItems == value) return;
				bool oldValue = ShowDateTimeGroupIntervalItems;
				showDateTimeGroupIntervalItems = value;
				OnChanged(new DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptionChangedEventArgs("ShowDateTimeGroupIntervalItems", oldValue, ShowDateTimeGroupIntervalItems));
			}
		}
		[XtraSerializableProperty, DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsMenu,ShowGroupSummaryEditorItem")]
		public virtual bool ShowGroupSummaryEditorItem {
			get { return showGroupSummaryEditorItem; }
			set {
				if(ShowGroupSummaryEditorItem == value) return;
				bool oldValue = ShowGroupSummaryEditorItem;
				showGroupSummaryEditorItem = value;
				OnChanged(new DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptionChangedEventArgs("ShowGroupSummaryEditorItem", oldValue, ShowGroupSummaryEditorItem));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsMenu,ShowAutoFilterRowItem")]
		public virtual bool ShowAutoFilterRowItem {
			get { return showAutoFilterRowItem; }
			set {
				if(ShowAutoFilterRowItem == value) return;
				bool oldValue = ShowAutoFilterRowItem;
				showAutoFilterRowItem = value;
				OnChanged(new DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptionChangedEventArgs("ShowAutoFilterRowItem", oldValue, ShowAutoFilterRowItem));
			}
		}
		/// <summary>
		/// DefaultValue is DefaultBoolean.Default rather than true or false, so only an explicit
		/// True or False counts as a change from the default.
		/// </summary>
		[XtraSerializableProperty, DefaultValue(DefaultBoolean.Default), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsMenu,ShowAddNewSummaryItem")]
		public virtual DefaultBoolean ShowAddNewSummaryItem {
			get { return showAddNewSummaryItem; }
			set {
				// Equality compares enum members, so switching from Default to True is reported
				// even if Default later resolves to true.
				if(ShowAddNewSummaryItem == value) return;
				DefaultBoolean oldValue = ShowAddNewSummaryItem;
				showAddNewSummaryItem = value;
				OnChanged(new DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptionChangedEventArgs("ShowAddNewSummaryItem", oldValue, ShowAddNewSummaryItem));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsMenu,ShowSplitItem")]
		public virtual bool ShowSplitItem {
			get { return showSplitItem; }
			set {
				if(ShowSplitItem == value) return;
				bool oldValue = ShowSplitItem;
				showSplitItem = value;
				OnChanged(new DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptionChangedEventArgs("ShowSplitItem", oldValue, ShowSplitItem));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsMenu,EnableFooterMenu")]
		public virtual bool EnableFooterMenu {
			get { return enableFooterMenu; }
			set {
				if(EnableFooterMenu == value) return;
				bool oldValue = EnableFooterMenu;
				enableFooterMenu = value;
				OnChanged(new DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptionChangedEventArgs("EnableFooterMenu", oldValue, EnableFooterMenu));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsMenu,EnableGroupPanelMenu")]
		public virtual bool EnableGroupPanelMenu {
			get { return enableGroupPanelMenu; }
			set {
				if(EnableGroupPanelMenu == value) return;
				bool oldValue = EnableGroupPanelMenu;
				enableGroupPanelMenu = value;
				OnChanged(new DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptionChangedEventArgs("EnableGroupPanelMenu", oldValue, EnableGroupPanelMenu));
			}
		}
		/// <summary>
		/// Copies another options object's menu settings after base.Assign has copied the inherited
		/// ones, all inside one update bracket.
		/// </summary>
		public override void Assign(DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptions options) {
			// BeginUpdate and EndUpdate bracket the whole copy, including base.Assign, so the
			// transfer is handled as a single update.
			BeginUpdate();
			try {
				base.Assign(options);
				GridOptionsMenu opt = options as GridOptionsMenu;
				// A non-GridOptionsMenu argument keeps only what base.Assign copied; the return
				// still passes through finally, so EndUpdate runs and the bracket is closed.
				if(opt == null) return;
				// Fields are written directly rather than through the setters, so no per-property
				// OnChanged event or equality check happens during the copy.
				this.showGroupSortSummaryItems = opt.ShowGroupSortSummaryItems;
				this.showDateTimeGroupIntervalItems = opt.ShowDateTimeGroupIntervalItems;
				this.showGroupSummaryEditorItem = opt.ShowGroupSummaryEditorItem;
				this.enableColumnMenu = opt.EnableColumnMenu;
				this.enableFooterMenu = opt.EnableFooterMenu;
				this.enableGroupPanelMenu = opt.EnableGroupPanelMenu;
				this.showAutoFilterRowItem = opt.ShowAutoFilterRowItem;
				this.showAddNewSummaryItem = opt.ShowAddNewSummaryItem;
				this.showSplitItem = opt.ShowSplitItem;
			}
			finally {
				// Running in finally keeps BeginUpdate and EndUpdate paired even when base.Assign
				// or a property read throws.
				EndUpdate();
			}
		}
	}
}
