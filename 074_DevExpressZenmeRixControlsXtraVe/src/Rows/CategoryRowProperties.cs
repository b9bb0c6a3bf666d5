/*
 * Holds the properties of a category row: it passes the caption to RowProperties and overrides the
 * data-related members so they return fixed values and ignore any assignment. The row is therefore
 * read-only, has no field name, editor or editor name, and is not bindable.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows {
	using System.ComponentModel;
	using System.Windows.Forms;
	using DevExpress.ZenmeRix.Controls.XtraEditors; 
	using System.Drawing.Design;
	using DevExpress.ZenmeRix.Controls.Data;
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils;
	using DevExpress.ZenmeRix.Controls.Utils;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Container;
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Designer;
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Commands;
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Adapter;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Internal;
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Layout.Text;
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Layout;
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Layout.Element;
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils.Serializing;

	public class CategoryRowProperties : RowProperties {
		/// <summary>
		/// The parameterless form uses an empty caption.
		/// </summary>
		public CategoryRowProperties() : this(string.Empty) {
		}
		public CategoryRowProperties(string fCaption) : base(fCaption) {
			// This is set once here, and the overridden ReadOnly setter ignores writes, so the
			// property cannot clear it.
			fReadOnly = true;
		}
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public override bool ReadOnly { get { return fReadOnly; } set {} }
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false) ]
		public override string FieldName { get { return string.Empty;} set {} }
		[ DXDescription("DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows.CategoryRowProperties,RowHandle") ]
		public override int RowHandle { get {return -1 ;}}
		[ Browsable(false) ]
		public override RepositoryItem RowEdit { get { return null; } set {} }
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DXDescription("DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows.CategoryRowProperties,RowEditName")]
		public override string RowEditName { get { return string.Empty; } set {} }
		[ Browsable(false)]
		public override bool Bindable { get { return false; } }
		/// <summary>
		/// For example, a caption of "Main" gives BaseCategoryRowName followed by "Main", and an
		/// empty caption gives BaseCategoryRowName alone.
		/// </summary>
		protected internal override string GetBaseName() { return BaseCategoryRowName + Caption; }
	}
}
