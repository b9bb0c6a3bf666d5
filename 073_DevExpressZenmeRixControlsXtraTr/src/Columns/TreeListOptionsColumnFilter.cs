/*
 * Holds the filtering options of a tree list column: whether filtering and the auto filter are
 * allowed, the auto filter condition, whether the auto filter applies immediately, the filter
 * popup mode, and two date-filter settings. Boolean setters report a change through BooleanChanged
 * with only the new value. The three non-boolean setters first capture the old value and then
 * raise OnChanged with a BaseOptionChangedEventArgs carrying the name, the old value and the new
 * value. The constructor's values agree with each DefaultValue attribute, and Assign copies every
 * field from another instance between BeginUpdate and EndUpdate.
 */
namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Columns {
	using System.ComponentModel;
	using DevExpress.ZenmeRix.Controls.Utils;
	using DevExpress.ZenmeRix.Controls.Utils.Controls;
	using DevExpress.ZenmeRix.Controls.Utils.Serializing;
	using DevExpress.ZenmeRix.Controls.XtraTreeList;

	public class TreeListOptionsColumnFilter : BaseTreeListOptions {
		/// <summary>
		/// Option names used in change notifications; each equals the identifier of the property
		/// that reports it.
		/// </summary>
		protected internal const string AutoFilterConditionName = "AutoFilterCondition";
		protected internal const string AllowAutoFilterName = "AllowAutoFilter";
		protected internal const string ImmediateUpdateAutoFilterName = "ImmediateUpdateAutoFilter";
		protected internal const string AllowFilterName = "AllowFilter";
		protected internal const string FilterPopupModeName = "FilterPopupMode";
		protected internal const string ShowEmptyDateFilterName = "ShowEmptyDateFilter";
		protected internal const string ImmediateUpdatePopupDateFilterName = "ImmediateUpdatePopupDateFilter";
		/// <summary>
		/// Backing fields; all seven are set in the constructor and overwritten together by Assign.
		/// </summary>
		bool allowAutoFilter, immediateUpdateAutoFilter, allowFilter, showEmptyDateFilter;
		AutoFilterCondition autoFilterCondition;
		FilterPopupMode filterPopupMode;
		DefaultBoolean immediateUpdatePopupDateFilter;

		/// <summary>
		/// Filtering, the auto filter and immediate auto-filter updates start enabled, and
		/// empty-date filtering starts off. The three non-boolean options start at their Default
		/// members, so the initial state equals what the DefaultValue attributes declare.
		/// </summary>
		public TreeListOptionsColumnFilter() {
			this.autoFilterCondition = AutoFilterCondition.Default;
			// The chained assignment evaluates from the right: allowFilter gets true first, and
			// that result is passed leftward to allowAutoFilter and then to
			// immediateUpdateAutoFilter.
			this.immediateUpdateAutoFilter = 
				this.allowAutoFilter = 
				this.allowFilter = true;
			this.filterPopupMode = FilterPopupMode.Default;
			this.showEmptyDateFilter = false;
			this.immediateUpdatePopupDateFilter = DefaultBoolean.Default;
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumnFilter,AutoFilterCondition")]
		[DefaultValue(AutoFilterCondition.Default)]
		[XtraSerializableProperty]
		public virtual AutoFilterCondition AutoFilterCondition {
			get { return autoFilterCondition; }
			set {
				// Returns before capturing anything when the value is unchanged, so OnChanged
				// fires only for a real change.
				if(AutoFilterCondition == value) return;
				// The old value must be read before the field is overwritten. For example,
				// switching from Default to another condition sends Default as the previous value
				// and the new condition as the current one.
				AutoFilterCondition prev = AutoFilterCondition;
				this.autoFilterCondition = value;
				OnChanged(new BaseOptionChangedEventArgs(AutoFilterConditionName, prev, AutoFilterCondition));
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumnFilter,AllowFilter")]
		[DefaultValue(true)]
		[XtraSerializableProperty]
		public virtual bool AllowFilter {
			get { return allowFilter; }
			set {
				// The same early-return pattern is used by each boolean setter here;
				// BooleanChanged receives the value already stored in the field.
				if(AllowFilter == value) return;
				allowFilter = value;
				BooleanChanged(AllowFilterName, AllowFilter);
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumnFilter,AllowAutoFilter")]
		[DefaultValue(true)]
		[XtraSerializableProperty]
		public virtual bool AllowAutoFilter {
			get { return allowAutoFilter; }
			set {
				if(AllowAutoFilter == value) return;
				allowAutoFilter = value;
				BooleanChanged(AllowAutoFilterName, AllowAutoFilter);
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumnFilter,ImmediateUpdateAutoFilter")]
		[DefaultValue(true)]
		[XtraSerializableProperty]
		public virtual bool ImmediateUpdateAutoFilter {
			get { return immediateUpdateAutoFilter; }
			set {
				if(ImmediateUpdateAutoFilter == value) return;
				bool prev = ImmediateUpdateAutoFilter;
				this.immediateUpdateAutoFilter = value;
				BooleanChanged(ImmediateUpdateAutoFilterName, ImmediateUpdateAutoFilter);
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumnFilter,FilterPopupMode")]
		[DefaultValue(FilterPopupMode.Default)]
		[XtraSerializableProperty]
		public virtual FilterPopupMode FilterPopupMode {
			get { return filterPopupMode; }
			set {
				if(FilterPopupMode == value) return;
				FilterPopupMode prev = FilterPopupMode;
				this.filterPopupMode = value;
				OnChanged(new BaseOptionChangedEventArgs(FilterPopupModeName, prev, FilterPopupMode));
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumnFilter,ShowEmptyDateFilter")]
		[DefaultValue(false)]
		[XtraSerializableProperty]
		public virtual bool ShowEmptyDateFilter {
			get { return showEmptyDateFilter; }
			set {
				if(ShowEmptyDateFilter == value) return;
				showEmptyDateFilter = value;
				BooleanChanged(ShowEmptyDateFilterName, ShowEmptyDateFilter);
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumnFilter,ImmediateUpdatePopupDateFilterOnDateChange")]
		[DefaultValue(DefaultBoolean.Default)]
		[XtraSerializableProperty]
		public virtual DefaultBoolean ImmediateUpdatePopupDateFilter {
			get { return immediateUpdatePopupDateFilter; }
			set {
				if(ImmediateUpdatePopupDateFilter == value) return;
				DefaultBoolean prev = ImmediateUpdatePopupDateFilter;
				this.immediateUpdatePopupDateFilter = value;
				OnChanged(new BaseOptionChangedEventArgs(ImmediateUpdatePopupDateFilterName, prev, ImmediateUpdatePopupDateFilter));
			}
		}
		/// <summary>
		/// base.Assign runs first. If options is not a TreeListOptionsColumnFilter, the method
		/// returns after it, and the finally block still calls EndUpdate.
		/// </summary>
		public override void Assign(BaseOptions options) {
			this.BeginUpdate();
			try {
				base.Assign(options);
				TreeListOptionsColumnFilter opt = options as TreeListOptionsColumnFilter;
				if(opt == null) return;
				// All seven fields are written directly, so the setters' equality checks and their
				// BooleanChanged or OnChanged calls are bypassed for every field during the copy.
				this.autoFilterCondition = opt.AutoFilterCondition;
				this.allowAutoFilter = opt.AllowAutoFilter;
				this.immediateUpdateAutoFilter = opt.ImmediateUpdateAutoFilter;
				this.allowFilter = opt.AllowFilter;
				this.filterPopupMode = opt.FilterPopupMode;
				this.showEmptyDateFilter = opt.ShowEmptyDateFilter;
				this.immediateUpdatePopupDateFilter = opt.ImmediateUpdatePopupDateFilter;
			}
			finally {
				this.EndUpdate();
			}
		}
	}
}
