/*
 * Three grid element-painter sets, each fixing one look-and-feel style and overriding factory
 * methods of GridElementsPainter so that the indicator, filter buttons and other grid parts are
 * built from that style's object painters. The classes have no state of their own beyond the view
 * passed to the base constructor. Any factory a class does not override keeps the base behaviour.
 */
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.XtraGrid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraGrid.Drawing;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.ViewInfo;
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.Drawing {
	/// <summary>
	/// Flat style set: column headers, the header filter button, the row indicator and the filter
	/// panel button are all built on web flat button painters, and sort glyphs use the flat shape
	/// painter.
	/// </summary>
	public class GridWebElementsPainter : GridElementsPainter {
		public GridWebElementsPainter(BaseView view) : base(view) { }
		protected override HeaderObjectPainter CreateColumnPainter() { return new HeaderObjectPainter(new HeaderWebButtonObjectPainter()); }
		protected override DevExpress.ZenmeRix.Controls.LookAndFeel.ActiveLookAndFeelStyle ElementsStyle { get { return DevExpress.ZenmeRix.Controls.LookAndFeel.ActiveLookAndFeelStyle.Flat; } }
		protected override ObjectPainter CreateHeaderFilterButtonPainter() {
			// The header filter button wraps an EditorButtonPainter around a
			// WebFlatButtonObjectPainter, the same combination the filter panel uses below.
			return new GridFilterButtonPainter(new EditorButtonPainter(new WebFlatButtonObjectPainter()));
		}
		protected override IndicatorObjectPainter CreateIndicatorPainter() { return new IndicatorObjectPainter(new WebIndicatorButtonObjectPainter()); }
		protected override ObjectPainter CreateColumnSortedShapePainter() { return new FlatSortedShapeObjectPainter(); }
		/// <summary>
		/// The check painter for the filter panel comes from ElementsLookAndFeel, so it follows the
		/// look-and-feel exposed by the base class rather than a fixed style.
		/// </summary>
		protected override DevExpress.ZenmeRix.Controls.XtraGrid.Drawing.GridFilterPanelPainter CreateFilterPanelPainter() { return new GridFilterPanelPainter(new EditorButtonPainter(new WebFlatButtonObjectPainter()), CheckPainterHelper.GetPainter(ElementsLookAndFeel)); }
	}
	/// <summary>
	/// Style3D set: the indicator, header filter button and group footer panel use 3D painters, and
	/// group footer cells are drawn with a sunken 3D border.
	/// </summary>
	public class GridStyle3DElementsPainter : GridElementsPainter {
		public GridStyle3DElementsPainter(BaseView view) : base(view) { }
		protected override DevExpress.ZenmeRix.Controls.LookAndFeel.ActiveLookAndFeelStyle ElementsStyle { get { return DevExpress.ZenmeRix.Controls.LookAndFeel.ActiveLookAndFeelStyle.Style3D; } }
		protected override IndicatorObjectPainter CreateIndicatorPainter() { return new Style3DIndicatorObjectPainter(); }
		protected override ObjectPainter CreateHeaderFilterButtonPainter() {
			// The button painter is looked up from EditorButtonHelper by border style instead of
			// being constructed here.
			return new GridFilterButtonPainter(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButtonHelper.GetPainter(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Style3D));
		}
		protected override DevExpress.ZenmeRix.Controls.Utils.Drawing.FooterCellPainter CreateGroupFooterCellPainter() { return new GridGroupFooterCellPainter(new Border3DSunkenPainter()); }
		protected override DevExpress.ZenmeRix.Controls.Utils.Drawing.FooterPanelPainter CreateGroupFooterPanelPainter() { return new GridGroupFooterPanelPainter(new Style3DButtonObjectPainter()); }
	}
	/// <summary>
	/// UltraFlat set: like the 3D set, but it uses simple borders for footer cells and also
	/// replaces the special top-row painter.
	/// </summary>
	public class GridUltraFlatElementsPainter : GridElementsPainter {
		public GridUltraFlatElementsPainter(BaseView view) : base(view) { }
		protected override DevExpress.ZenmeRix.Controls.LookAndFeel.ActiveLookAndFeelStyle ElementsStyle { get { return DevExpress.ZenmeRix.Controls.LookAndFeel.ActiveLookAndFeelStyle.UltraFlat; } }
		protected override IndicatorObjectPainter CreateIndicatorPainter() { return new UltraFlatIndicatorObjectPainter(); }
		protected override ObjectPainter CreateHeaderFilterButtonPainter() {
			return new GridFilterButtonPainter(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButtonHelper.GetPainter(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat));
		}
		protected override DevExpress.ZenmeRix.Controls.Utils.Drawing.FooterCellPainter CreateGroupFooterCellPainter() {
			return new GridGroupFooterCellPainter(new SimpleBorderPainter());
		}
		protected override DevExpress.ZenmeRix.Controls.Utils.Drawing.FooterPanelPainter CreateGroupFooterPanelPainter() { return new GridGroupFooterPanelPainter(new GridUltraFlatButtonPainter()); }
		protected override ObjectPainter CreateSpecialTopRowPainter() { return new GridSpecialTopRowIndentUltraFlatPainter(); }
	}
}
