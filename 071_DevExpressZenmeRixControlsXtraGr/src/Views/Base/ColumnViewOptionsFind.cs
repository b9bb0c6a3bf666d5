/*
 * Holds a view's find-panel settings: whether the panel is allowed and always shown, which buttons
 * show, whether results are highlighted, whether the search is cleared on close, the search delay,
 * the find mode and the columns to search. Setters ignore a value equal to the current one, and
 * report any other through OnChanged with the name, old value and new value. FindDelay and
 * FindFilterColumns first normalise their input. Assign copies all ten fields from another
 * instance inside a BeginUpdate/EndUpdate pair.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.Utils.Controls;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	public class ColumnViewOptionsFind : ViewBaseOptions {
		int findDelay;
		/// <summary>
		/// The constructor sets each of these to true except alwaysVisible, which starts false,
		/// matching their DefaultValue attributes.
		/// </summary>
		bool allowFindPanel, showCloseButton, alwaysVisible, clearFindOnClose, highlightFindResults, showClearButton, showFindButton;
		/// <summary>
		/// The constructor does not set this field, so it starts at the enum's zero value.
		/// </summary>
		FindMode findMode;
		string findFilterColumns;
		public ColumnViewOptionsFind() {
			this.highlightFindResults = true;
			this.clearFindOnClose = true;
			this.findDelay = 1000;
			this.alwaysVisible = false;
			this.allowFindPanel = true;
			// A chained assignment turns on all three panel buttons at once.
			this.showCloseButton = this.showFindButton = this.showClearButton = true;
			// "*" matches DefaultValue("*") on FindFilterColumns.
			this.findFilterColumns = "*";
		}
		/// <summary>
		/// Unlike the other properties, this one is not virtual, carries no
		/// XtraSerializableProperty, and is placed in the "Data" category.
		/// </summary>
		[DefaultValue(FindMode.Default), Category("Data"), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ColumnViewOptionsFind,FindMode")]
		public FindMode FindMode {
			get { return findMode; }
			set {
				if(FindMode == value) return;
				FindMode prev = FindMode;
				findMode = value;
				OnChanged(new BaseOptionChangedEventArgs("FindMode", prev, FindMode));
			}
		}
		[XtraSerializableProperty, DefaultValue(1000), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ColumnViewOptionsFind,FindDelay")]
		public virtual int FindDelay {
			get { return findDelay; }
			set {
				// Values below 100 are raised to 100. For example, setting 50 stores 100, so the
				// stored delay is never under 100.
				if(value < 100) value = 100;
				// The comparison runs after clamping. Setting 50 when the delay is already 100
				// therefore returns with no event.
				if(FindDelay == value) return;
				int prev = FindDelay;
				findDelay = value;
				OnChanged(new BaseOptionChangedEventArgs("FindDelay", prev, FindDelay));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ColumnViewOptionsFind,AllowFindPanel")]
		public virtual bool AllowFindPanel {
			get { return allowFindPanel; }
			set {
				if(AllowFindPanel == value) return;
				bool prev = AllowFindPanel;
				allowFindPanel = value;
				OnChanged(new BaseOptionChangedEventArgs("AllowFindPanel", prev, AllowFindPanel));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ColumnViewOptionsFind,HighlightFindResults")]
		public virtual bool HighlightFindResults {
			get { return highlightFindResults; }
			set {
				if(HighlightFindResults == value) return;
				bool prev = HighlightFindResults;
				highlightFindResults = value;
				OnChanged(new BaseOptionChangedEventArgs("HighlightFindResults", prev, HighlightFindResults));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ColumnViewOptionsFind,ClearFindOnClose")]
		public virtual bool ClearFindOnClose {
			get { return clearFindOnClose; }
			set {
				if(ClearFindOnClose == value) return;
				bool prev = ClearFindOnClose;
				clearFindOnClose = value;
				OnChanged(new BaseOptionChangedEventArgs("ClearFindOnClose", prev, ClearFindOnClose));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ColumnViewOptionsFind,ShowCloseButton")]
		public virtual bool ShowCloseButton {
			get { return showCloseButton; }
			set {
				if(ShowCloseButton == value) return;
				bool prev = ShowCloseButton;
				showCloseButton = value;
				OnChanged(new BaseOptionChangedEventArgs("ShowCloseButton", prev, ShowCloseButton));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ColumnViewOptionsFind,ShowFindButton")]
		public virtual bool ShowFindButton {
			get { return showFindButton; }
			set {
				if(ShowFindButton == value) return;
				bool prev = ShowFindButton;
				showFindButton = value;
				OnChanged(new BaseOptionChangedEventArgs("ShowFindButton", prev, ShowFindButton));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ColumnViewOptionsFind,ShowClearButton")]
		public virtual bool ShowClearButton {
			get { return showClearButton; }
			set {
				if(ShowClearButton == value) return;
				bool prev = ShowClearButton;
				showClearButton = value;
				OnChanged(new BaseOptionChangedEventArgs("ShowClearButton", prev, ShowClearButton));
			}
		}
		[XtraSerializableProperty, DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ColumnViewOptionsFind,AlwaysVisible")]
		public virtual bool AlwaysVisible {
			get { return alwaysVisible; }
			set {
				if(AlwaysVisible == value) return;
				bool prev = AlwaysVisible;
				alwaysVisible = value;
				OnChanged(new BaseOptionChangedEventArgs("AlwaysVisible", prev, AlwaysVisible));
			}
		}
		[XtraSerializableProperty, DefaultValue("*"), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ColumnViewOptionsFind,FindFilterColumns")]
		public virtual string FindFilterColumns {
			get { return findFilterColumns; }
			set {
				// Null is turned into an empty string, so the getter never returns null.
				if(value == null) value = "";
				// Uses string equality, so an identical text raises no notification.
				if(FindFilterColumns == value) return;
				string prev = FindFilterColumns;
				findFilterColumns = value;
				OnChanged(new BaseOptionChangedEventArgs("FindFilterColumns", prev, FindFilterColumns));
			}
		}
		/// <summary>
		/// Copies every find setting from another options object without going through the setters.
		/// </summary>
		public override void Assign(BaseOptions options) {
			BeginUpdate();
			try {
				base.Assign(options);
				ColumnViewOptionsFind val = options as ColumnViewOptionsFind;
				// Returning here still reaches the finally block, so EndUpdate runs even when the
				// source is not a ColumnViewOptionsFind.
				if(val == null) return;
				this.findMode = val.FindMode;
				this.alwaysVisible = val.AlwaysVisible;
				this.allowFindPanel = val.AllowFindPanel;
				this.showCloseButton = val.ShowCloseButton;
				this.showFindButton = val.ShowFindButton;
				this.showClearButton = val.ShowClearButton;
				// No null check is needed: the source's getter cannot return null, because the
				// constructor sets "*" and the setter maps null to "".
				this.findFilterColumns = val.FindFilterColumns;
				this.highlightFindResults = val.HighlightFindResults;
				this.clearFindOnClose = val.ClearFindOnClose;
				// The field is copied past the 100 floor. The source's value already meets it,
				// since it came from its own clamping setter, the constructor's 1000, or a
				// previous Assign.
				this.findDelay = val.FindDelay;
			} finally {
				EndUpdate();
			}
		}
	}
}
