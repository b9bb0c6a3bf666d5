/*
 * Holds the per-column boolean switches of a tree list column: moving, sizing, sorting, focusing,
 * editing, read-only, fixed width and customization-form visibility. Each switch is a serializable
 * property whose setter ignores a value equal to the current one; otherwise it stores the value
 * and passes it to BooleanChanged under one of the name constants. The constructor sets the same
 * initial values that the DefaultValue attributes declare. Assign first lets the base class copy
 * its own state and then copies this class's settings from another instance, all between
 * BeginUpdate and EndUpdate.
 */
namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Columns {
	using System.ComponentModel;
	using DevExpress.ZenmeRix.Controls.Utils;
	using DevExpress.ZenmeRix.Controls.Utils.Controls;
	using DevExpress.ZenmeRix.Controls.Utils.Serializing;

	public class TreeListOptionsColumn : BaseTreeListOptions {
		/// <summary>
		/// Option names passed to BooleanChanged; each string equals the identifier of the property
		/// whose setter passes it.
		/// </summary>
		protected internal const string AllowMoveName = "AllowMove";
		protected internal const string ShowInCustomizationFormName = "ShowInCustomizationForm";
		protected internal const string AllowSortName = "AllowSort";
		protected internal const string AllowSizeName = "AllowSize";
		protected internal const string AllowFocusName = "AllowFocus";
		protected internal const string AllowMoveToCustomizationFormName = "AllowMoveToCustomizationForm";
		protected internal const string ReadOnlyName = "ReadOnly";
		protected internal const string FixedWidthName = "FixedWidth";
		protected internal const string AllowEditName = "AllowEdit";
		/// <summary>
		/// Backing fields; the constructor gives them their initial values and Assign writes most
		/// of them directly.
		/// </summary>
		bool allowMove;
		bool allowSize;
		bool allowSort;
		bool readOnly;
		bool fixedWidth;
		bool allowFocus;
		bool showInCustomizationForm;
		bool allowMoveToCustomizationForm;
		bool allowEdit;

		/// <summary>
		/// Seven options start as true. readOnly copies fixedWidth, which is still false at that
		/// point, so both ReadOnly and FixedWidth start as false, matching their
		/// DefaultValue(false) attributes.
		/// </summary>
		public TreeListOptionsColumn() {
			this.readOnly = this.fixedWidth;
			this.allowMoveToCustomizationForm = this.allowFocus = this.allowSize = this.allowEdit = this.allowSort = this.showInCustomizationForm = this.allowMove = true;
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumn,AllowMove"), XtraSerializableProperty(), DefaultValue(true)]
		public virtual bool AllowMove 
		{
			get { return allowMove; }
			set 
			{
				// The equality check makes assigning the current value a no-op, so BooleanChanged
				// runs only on a real change. The field is written before the call, so the value
				// passed is already the new one. Every setter in this class follows this pattern.
				if(AllowMove == value) return;
				this.allowMove = value;
				BooleanChanged(AllowMoveName, AllowMove);
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumn,ShowInCustomizationForm"), XtraSerializableProperty(), DefaultValue(true)]
		public virtual bool ShowInCustomizationForm 
		{
			get { return showInCustomizationForm; }
			set 
			{
				if(ShowInCustomizationForm == value) return;
				this.showInCustomizationForm = value;
				BooleanChanged(ShowInCustomizationFormName, ShowInCustomizationForm);
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumn,AllowSort"), XtraSerializableProperty(), DefaultValue(true)]
		public virtual bool AllowSort 
		{
			get { return this.allowSort; }
			set 
			{
				if(AllowSort == value) return;
				this.allowSort = value;
				BooleanChanged(AllowSortName, AllowSort);
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumn,AllowSize"), XtraSerializableProperty(), DefaultValue(true)]
		public virtual bool AllowSize 
		{
			get { return allowSize; }
			set 
			{
				if(AllowSize == value) return;
				this.allowSize = value;
				BooleanChanged(AllowSizeName, AllowSize);
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumn,AllowFocus"), XtraSerializableProperty(), DefaultValue(true)]
		public virtual bool AllowFocus 
		{
			get { return allowFocus; }
			set 
			{
				if(AllowFocus == value) return;
				this.allowFocus = value;
				BooleanChanged(AllowFocusName, AllowFocus);
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumn,AllowMoveToCustomizationForm"), XtraSerializableProperty(), DefaultValue(true)]
		public virtual bool AllowMoveToCustomizationForm 
		{
			get { return allowMoveToCustomizationForm; }
			set 
			{
				if(AllowMoveToCustomizationForm == value) return;
				this.allowMoveToCustomizationForm = value;
				BooleanChanged(AllowMoveToCustomizationFormName, AllowMoveToCustomizationForm);
			}
		}
		/// <summary>
		/// Unlike the seven permissive options above and below it, this one defaults to false.
		/// </summary>
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumn,ReadOnly"), XtraSerializableProperty(), DefaultValue(false)]
		public virtual bool ReadOnly 
		{
			get { return readOnly; }
			set 
			{
				if(ReadOnly == value) return;
				this.readOnly = value;
				BooleanChanged(ReadOnlyName, ReadOnly);
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumn,FixedWidth"), XtraSerializableProperty(), DefaultValue(false)]
		public virtual bool FixedWidth 
		{
			get { return fixedWidth; }
			set 
			{
				if(FixedWidth == value) return;
				this.fixedWidth = value;
				BooleanChanged(FixedWidthName, FixedWidth);
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListOptionsColumn,AllowEdit"), XtraSerializableProperty(), DefaultValue(true)]
		public virtual bool AllowEdit 
		{
			get { return allowEdit; }
			set 
			{
				if(AllowEdit == value) return;
				this.allowEdit = value;
				BooleanChanged(AllowEditName, AllowEdit);
			}
		}
		/// <summary>
		/// Copies settings from options. base.Assign runs first, so inherited state is copied even
		/// when options is not a TreeListOptionsColumn; in that case the method returns right after
		/// it and only the base part changes.
		/// </summary>
		public override void Assign(BaseOptions options) {
			// The try/finally makes EndUpdate pair with BeginUpdate even on the early return or if
			// base.Assign throws.
			this.BeginUpdate();
			try {
				base.Assign(options);
				TreeListOptionsColumn opt = options as TreeListOptionsColumn;
				if(opt == null) return;
				// Most values go straight into backing fields, which skips the setters' equality
				// checks and BooleanChanged calls for them.
				this.allowMove = opt.AllowMove;
				this.showInCustomizationForm = opt.ShowInCustomizationForm;
				this.allowSort = opt.AllowSort;
				this.allowSize = opt.AllowSize;
				this.allowFocus = opt.AllowFocus;
				this.AllowMoveToCustomizationForm = opt.AllowMoveToCustomizationForm;
				this.readOnly = opt.ReadOnly;
				this.fixedWidth = opt.FixedWidth;
				this.allowEdit = opt.AllowEdit;
			}
			finally {
				this.EndUpdate();
			}
		}
	}
}
