/*
 * Holds a grid view's end-user customization switches for filtering, grouping, row sizing,
 * sorting, column moving, column resizing and quick column hiding as serializable boolean options.
 * Each setter ignores a write that leaves the value unchanged. Otherwise it stores the value and
 * reports the option name with its old and new values through OnChanged. Assign copies all seven
 * switches from another instance inside a BeginUpdate/EndUpdate pair.
 */
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;
using DevExpress.ZenmeRix.Controls.Utils.Controls;
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid {
	public class GridOptionsCustomization : DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ViewBaseOptions {		
		bool allowFilter, allowGroup, allowRowSizing, allowSort, allowColumnMoving, allowColumnResizing, allowQuickHideColumns;
		/// <summary>
		/// These defaults must match the DefaultValue attributes below. All switches start true
		/// except row sizing, which starts false.
		/// </summary>
		public GridOptionsCustomization() {
			allowFilter = true;
			allowGroup = true;
			allowRowSizing = false;
			allowSort = true;
			allowColumnMoving = true;
			allowColumnResizing = true;
			allowQuickHideColumns = true;
		}
		[XtraSerializableProperty(), DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsCustomization,AllowFilter")]
		public virtual bool AllowFilter {
			get {  return allowFilter; }
			set {
				// The early return keeps a write of the current value from raising OnChanged. The
				// comparison reads the virtual getter, so an override of the getter decides what
				// counts as unchanged.
				if(AllowFilter == value) return;
				// The old value is captured before the field is overwritten so the event can carry
				// both states. For example, setting AllowFilter to false while it is true reports
				// old true and new false.
				bool oldValue = AllowFilter;
				allowFilter = value;
				OnChanged(new BaseOptionChangedEventArgs("AllowFilter", oldValue, AllowFilter)); 
			}
		}
		[XtraSerializableProperty(), DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsCustomization,AllowQuickHideColumns")]
		public virtual bool AllowQuickHideColumns {
			get {  return allowQuickHideColumns; }
			set {
				if(AllowQuickHideColumns == value) return;
				bool oldValue = AllowQuickHideColumns;
				allowQuickHideColumns = value;
				OnChanged(new BaseOptionChangedEventArgs("AllowQuickHideColumns", oldValue, AllowQuickHideColumns)); 
			}
		}
		[XtraSerializableProperty(), DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsCustomization,AllowColumnResizing")]
		public virtual bool AllowColumnResizing {
			get { return allowColumnResizing; }
			set {
				if(AllowColumnResizing == value) return;
				bool oldValue = AllowColumnResizing;
				allowColumnResizing = value;
				OnChanged(new BaseOptionChangedEventArgs("AllowColumnResizing", oldValue, AllowColumnResizing)); 
			}
		}
		[XtraSerializableProperty(), DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsCustomization,AllowColumnMoving")]
		public virtual bool AllowColumnMoving {
			get { return allowColumnMoving; }
			set {
				if(AllowColumnMoving == value) return;
				bool oldValue = AllowColumnMoving;
				allowColumnMoving = value;
				OnChanged(new BaseOptionChangedEventArgs("AllowColumnMoving", oldValue, AllowColumnMoving)); 
			}
		}
		[XtraSerializableProperty(), DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsCustomization,AllowGroup")]
		public virtual bool AllowGroup {
			get { return allowGroup; }
			set {
				if(AllowGroup == value) return;
				bool oldValue = AllowGroup;
				allowGroup = value;
				OnChanged(new BaseOptionChangedEventArgs("AllowGroup", oldValue, AllowGroup)); 
			}
		}
		/// <summary>
		/// This is the only switch whose default is false, matching the constructor.
		/// </summary>
		[XtraSerializableProperty(), DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsCustomization,AllowRowSizing")]
		public virtual bool AllowRowSizing {
			get { return allowRowSizing; }
			set {
				if(AllowRowSizing == value) return;
				bool oldValue = AllowRowSizing;
				allowRowSizing = value;
				OnChanged(new BaseOptionChangedEventArgs("AllowRowSizing", oldValue, AllowRowSizing)); 
			}
		}
		[XtraSerializableProperty(), DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsCustomization,AllowSort")]
		public virtual bool AllowSort {
			get { return allowSort; }
			set {
				if(AllowSort == value) return;
				bool oldValue = AllowSort;
				allowSort = value;
				OnChanged(new BaseOptionChangedEventArgs("AllowSort", oldValue, AllowSort)); 
			}
		}
		/// <summary>
		/// The base options are copied first. The switches are then written straight to their
		/// fields, so this method raises no per-property OnChanged calls.
		/// </summary>
		public override void Assign(BaseOptions options) {
			BeginUpdate();
			try {
				base.Assign(options);
				GridOptionsCustomization opt = options as GridOptionsCustomization;
				// A source of another options type keeps only what base.Assign copied and leaves
				// these switches as they were. The finally block still calls EndUpdate on this
				// return.
				if(opt == null) return;
				this.allowColumnResizing = opt.AllowColumnResizing;
				this.allowFilter = opt.AllowFilter;
				this.allowGroup = opt.AllowGroup;
				this.allowRowSizing = opt.AllowRowSizing;
				this.allowSort = opt.AllowSort;
				this.allowColumnMoving = opt.AllowColumnMoving;
				this.allowQuickHideColumns = opt.AllowQuickHideColumns;
			} finally {
				// Placing EndUpdate in finally pairs it with the BeginUpdate above even if
				// base.Assign throws.
				EndUpdate();
			}
		}
	}
}
