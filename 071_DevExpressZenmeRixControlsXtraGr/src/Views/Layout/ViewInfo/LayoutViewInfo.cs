/*
 * Defines the contracts between a layout view and its view info. The owner supplies cards from
 * CloneCardFromTemplate, the record count and a settable visible record index. The view info
 * exposes its mode, scroll and pan needs, collapsing direction, the visible cards and the view
 * rectangles. A separate interface in the Layout namespace gives access to card difference
 * tracking, card selection and an arrange lock flag.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.ViewInfo {
	using System.Collections.Generic;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using DevExpress.ZenmeRix.LookAndFeel;
	using DevExpress.ZenmeRix.Utils;
	using DevExpress.ZenmeRix.Utils.Drawing;
	using DevExpress.ZenmeRix.Utils.Paint;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Scrolling;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Drawing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Internal;
	using DevExpress.ZenmeRix.Controls.Data;
	using DevExpress.XtraPrinting;
	using DevExpress.XtraPrinting.Drawing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.GridInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Filter;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.Events;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.Painter;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout;

	#region enums
	/// <summary>
	/// Vertical = 0 is the default for an unset field.
	/// </summary>
	public enum CardCollapsingMode { Vertical, Horisontal }
	#endregion

	#region Interfaces
	public interface ILayoutViewInfoOwner {
		LayoutViewCard CloneCardFromTemplate();
		int VisibleRecordIndex { get; set; }
		int RecordCount { get; }
	}
	public interface ILayoutViewInfo {
		ILayoutViewInfoOwner Owner { get; }
		LayoutViewMode ViewMode { get; }
		bool NavigationHScrollNeed { get; }
		bool NavigationVScrollNeed { get; }
		bool CanCardAreaPan { get; }
		CardCollapsingMode CardCollapsingMode { get; }
		/// <summary>
		/// The only settable member of this interface, so a caller can request a forced arrange
		/// through it.
		/// </summary>
		bool NeedArrangeForce { get; set; }
		void UpdateView();
		/// <summary>
		/// Takes a record index and returns a LayoutViewCard. The interface does not say whether
		/// the card is new or reused.
		/// </summary>
		LayoutViewCard InitializeCard(int recordIndex);
		List<LayoutViewCard> VisibleCards { get; }
		LayoutViewRects ViewRects { get; }
	}
	#endregion	
}
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout {
	using DevExpress.ZenmeRix.Controls.Data.Selection;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.ViewInfo;

	/// <summary>
	/// IsArrangeLocked is read-only here, so locking and unlocking happen outside this interface.
	/// </summary>
	public interface ILayoutViewDataController {
		CardDifferencesController CardDifferences { get; }
		CardSelectionController Selection { get; }
		bool IsArrangeLocked { get; }
	}
}
