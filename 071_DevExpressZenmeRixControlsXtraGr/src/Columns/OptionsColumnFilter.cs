/*
 * Holds a grid column's filtering settings: four three-state DefaultBoolean values, four plain
 * bools, and two enums for the auto-filter condition and the filter popup mode. Every public
 * property follows one setter pattern. A value equal to the current one is ignored. Any other
 * value is stored, and the change is reported through OnChanged with the property name, the old
 * value and the new value. Assign copies another instance's settings field by field between
 * BeginUpdate and EndUpdate.
 */
using DevExpress.ZenmeRix.Controls.Utils.Serializing;
using XtraGrid = DevExpress.ZenmeRix.Controls.XtraGrid;
using DevExpress.ZenmeRix.Controls.Utils.Controls;
using DevExpress.ZenmeRix.Controls.Utils;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Columns {
	/// <summary>
	/// BeginUpdate, EndUpdate, OnChanged and Assign's base part are not defined here, so they come
	/// from the ViewBaseOptions chain; this class only adds the filter fields.
	/// </summary>
	public class OptionsColumnFilter : DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ViewBaseOptions {
		 /// <summary>
		 /// Three-state settings. The constructor sets each one to DefaultBoolean.Default, which is
		 /// a third value distinct from both True and False.
		 /// </summary>
		 DefaultBoolean immediateUpdatePopupDateFilterOnCheck;
		 DefaultBoolean immediateUpdatePopupDateFilterOnDateChange;
		 DefaultBoolean allowFilterModeChanging;
		 DefaultBoolean filterBySortField;
		 bool allowFilter;
		 bool allowAutoFilter;
		 bool immediateUpdateAutoFilter;
		 bool showEmptyDateFilter;
		 AutoFilterCondition autoFilterCondition;
		 FilterPopupMode filterPopupMode;

		/// <summary>
		/// Starting values. Each one equals the DefaultValue attribute on its property: true for
		/// AllowFilter, AllowAutoFilter and ImmediateUpdateAutoFilter, false for
		/// ShowEmptyDateFilter, and Default for the rest. If one is changed, the attribute must be
		/// changed to match. Fields are written directly, so construction raises no OnChanged.
		/// </summary>
		public OptionsColumnFilter() {
			this.filterBySortField = DefaultBoolean.Default;
			this.showEmptyDateFilter = false;
			this.autoFilterCondition = AutoFilterCondition.Default;
			this.filterPopupMode = FilterPopupMode.Default;
			this.allowFilter = true;
			// A chained assignment puts both date-popup update fields at DefaultBoolean.Default.
			this.immediateUpdatePopupDateFilterOnDateChange = this.immediateUpdatePopupDateFilterOnCheck = DefaultBoolean.Default;
			this.allowAutoFilter = true;
			this.immediateUpdateAutoFilter = true;
			this.allowFilterModeChanging = DefaultBoolean.Default;
		}
		/// <summary>
		/// Copies all ten filter settings from another options object.
		/// </summary>
		public override void Assign(BaseOptions options) {
			BeginUpdate();
			try {
				// The base part is copied before the type check, so a source that is not an
				// OptionsColumnFilter still has its base settings taken over.
				base.Assign(options);
				OptionsColumnFilter val = options as OptionsColumnFilter;
				// Returning inside the try still runs the finally block, so EndUpdate stays paired
				// with BeginUpdate when the source is another options type.
				if(val == null) return;
				// Fields are written directly, not through the setters, so none of the
				// per-property OnChanged calls below fire for these ten values.
				this.filterBySortField = val.FilterBySortField;
				this.showEmptyDateFilter = val.ShowEmptyDateFilter;
				this.immediateUpdatePopupDateFilterOnDateChange = val.ImmediateUpdatePopupDateFilterOnDateChange;
				this.immediateUpdatePopupDateFilterOnCheck = val.ImmediateUpdatePopupDateFilterOnCheck;
				this.autoFilterCondition = val.AutoFilterCondition;
				this.filterPopupMode = val.FilterPopupMode;
				this.allowFilter = val.AllowFilter;
				this.allowAutoFilter = val.AllowAutoFilter;
				this.immediateUpdateAutoFilter = val.ImmediateUpdateAutoFilter;
				this.allowFilterModeChanging = val.AllowFilterModeChanging;
			} finally {
				EndUpdate();
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Columns.OptionsColumnFilter,AllowFilter")]
		public virtual bool AllowFilter {
			get { return allowFilter; }
			set {
				// An equal value returns before anything else, so assigning the current value
				// raises no change notification.
				if(AllowFilter == value) return;
				bool prev = AllowFilter;
				allowFilter = value;
				// The property is read again after storing. For example, changing true to false
				// passes ("AllowFilter", true, false).
				OnChanged(new BaseOptionChangedEventArgs("AllowFilter", prev, AllowFilter));
			}
		}
		[XtraSerializableProperty, DefaultValue(AutoFilterCondition.Default), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Columns.OptionsColumnFilter,AutoFilterCondition")]
		public virtual AutoFilterCondition AutoFilterCondition {
			get { return autoFilterCondition; }
			set {
				// Same guard as AllowFilter: setting the value already held returns without
				// notification.
				if(AutoFilterCondition == value) return;
				AutoFilterCondition prev = AutoFilterCondition;
				autoFilterCondition = value;
				// The event carries the enum values before and after the change.
				OnChanged(new BaseOptionChangedEventArgs("AutoFilterCondition", prev, AutoFilterCondition));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Columns.OptionsColumnFilter,AllowAutoFilter")]
		public virtual bool AllowAutoFilter {
			get { return allowAutoFilter; }
			set {
				if(AllowAutoFilter == value) return;
				bool prev = AllowAutoFilter;
				allowAutoFilter = value;
				// Reported under the name "AllowAutoFilter", with prev and the newly stored value.
				OnChanged(new BaseOptionChangedEventArgs("AllowAutoFilter", prev, AllowAutoFilter));
			}
		}
		[XtraSerializableProperty, DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Columns.OptionsColumnFilter,ImmediateUpdateAutoFilter")]
		public virtual bool ImmediateUpdateAutoFilter {
			get { return immediateUpdateAutoFilter; }
			set {
				if(ImmediateUpdateAutoFilter == value) return;
				bool prev = ImmediateUpdateAutoFilter;
				immediateUpdateAutoFilter = value;
				// Reported only when the bool actually flips, since equal values returned above.
				OnChanged(new BaseOptionChangedEventArgs("ImmediateUpdateAutoFilter", prev, ImmediateUpdateAutoFilter));
			}
		}
		[XtraSerializableProperty, DefaultValue(DefaultBoolean.Default), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Columns.OptionsColumnFilter,FilterBySortField")]
		public virtual DefaultBoolean FilterBySortField {
			get { return filterBySortField; }
			set {
				// A DefaultBoolean compares by value, so going from Default to True counts as a
				// change, while setting Default again does not.
				if(FilterBySortField == value) return;
				DefaultBoolean prev = FilterBySortField;
				filterBySortField = value;
				OnChanged(new BaseOptionChangedEventArgs("FilterBySortField", prev, FilterBySortField));
			}
		}
		[DefaultValue(DefaultBoolean.Default), XtraSerializableProperty, DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Columns.OptionsColumnFilter,ImmediateUpdatePopupDateFilterOnCheck")]
		public virtual DefaultBoolean ImmediateUpdatePopupDateFilterOnCheck {
			get { return immediateUpdatePopupDateFilterOnCheck; }
			set {
				if(ImmediateUpdatePopupDateFilterOnCheck == value) return;
				DefaultBoolean prev = ImmediateUpdatePopupDateFilterOnCheck;
				immediateUpdatePopupDateFilterOnCheck = value;
				// The notification name string matches the property name, as in every setter in
				// this class.
				OnChanged(new BaseOptionChangedEventArgs("ImmediateUpdatePopupDateFilterOnCheck", prev, ImmediateUpdatePopupDateFilterOnCheck));
			}
		}
		[XtraSerializableProperty, DefaultValue(DefaultBoolean.Default), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Columns.OptionsColumnFilter,ImmediateUpdatePopupDateFilterOnDateChange")]
		public virtual DefaultBoolean ImmediateUpdatePopupDateFilterOnDateChange {
			get { return immediateUpdatePopupDateFilterOnDateChange; }
			set {
				if(ImmediateUpdatePopupDateFilterOnDateChange == value) return;
				DefaultBoolean prev = ImmediateUpdatePopupDateFilterOnDateChange;
				immediateUpdatePopupDateFilterOnDateChange = value;
				// Reported like the check variant above but under its own name, so the two
				// date-popup settings change independently.
				OnChanged(new BaseOptionChangedEventArgs("ImmediateUpdatePopupDateFilterOnDateChange", prev, ImmediateUpdatePopupDateFilterOnDateChange));
			}
		}
		[XtraSerializableProperty, DefaultValue(FilterPopupMode.Default), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Columns.OptionsColumnFilter,FilterPopupMode")]
		public virtual FilterPopupMode FilterPopupMode {
			get { return filterPopupMode; }
			set {
				if(FilterPopupMode == value) return;
				FilterPopupMode prev = FilterPopupMode;
				filterPopupMode = value;
				// Old and new popup modes go out together in one OnChanged call.
				OnChanged(new BaseOptionChangedEventArgs("FilterPopupMode", prev, FilterPopupMode));
			}
		}
		[XtraSerializableProperty, DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Columns.OptionsColumnFilter,ShowEmptyDateFilter")]
		public virtual bool ShowEmptyDateFilter {
			get { return showEmptyDateFilter; }
			set {
				// False is both the constructor value and the DefaultValue here, unlike the other
				// three plain bools, which start true.
				if(ShowEmptyDateFilter == value) return;
				bool prev = ShowEmptyDateFilter;
				showEmptyDateFilter = value;
				OnChanged(new BaseOptionChangedEventArgs("ShowEmptyDateFilter", prev, ShowEmptyDateFilter));
			}
		}
		[XtraSerializableProperty, DefaultValue(DefaultBoolean.Default), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Columns.OptionsColumnFilter,AllowFilterModeChanging")]
		public virtual DefaultBoolean AllowFilterModeChanging {
			get { return allowFilterModeChanging; }
			set {
				if(AllowFilterModeChanging == value) return;
				DefaultBoolean prev = AllowFilterModeChanging;
				allowFilterModeChanging = value;
				// This is the last of the ten settings; Assign copies it too, as its last field.
				OnChanged(new BaseOptionChangedEventArgs("AllowFilterModeChanging", prev, AllowFilterModeChanging));
			}
		}
	}
}
