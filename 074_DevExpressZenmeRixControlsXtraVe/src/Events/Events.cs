/*
 * Handler delegate types for the grid's row, drawing, editing, validation, drag and focus events.
 * Every delegate follows the sender-plus-event-args pattern, so a handler gets the raising object
 * as sender and reads or sets data through the typed args. The using directives sit inside the
 * namespace, so they apply only within this block.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	using System.Windows.Forms;
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid;
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events;
	using DevExpress.ZenmeRix.Controls.Utils;

	public delegate void RowChangedEventHandler(object sender,RowChangedEventArgs e);
	public delegate void RowChangingEventHandler(object sender,RowChangingEventArgs e);
	/// <summary>
	/// Each of the five CustomDraw handlers takes its own args type, one per painted element: value
	/// cell, header indent, header cell, separator and tree button.
	/// </summary>
	public delegate void CustomDrawRowValueCellEventHandler(object sender,CustomDrawRowValueCellEventArgs e);
	public delegate void CustomDrawRowHeaderIndentEventHandler(object sender,CustomDrawRowHeaderIndentEventArgs e);
	public delegate void CustomDrawRowHeaderCellEventHandler(object sender,CustomDrawRowHeaderCellEventArgs e);
	public delegate void CustomDrawSeparatorEventHandler(object sender,CustomDrawSeparatorEventArgs e);
	public delegate void CustomDrawTreeButtonEventHandler(object sender,CustomDrawTreeButtonEventArgs e);
	public delegate void CellValueChangedEventHandler(object sender,CellValueChangedEventArgs e);
	public delegate void InvalidRecordExceptionEventHandler(object sender,InvalidRecordExceptionEventArgs e);
	public delegate void ValidateRecordEventHandler(object sender,ValidateRecordEventArgs e);
	public delegate void EndDragRowEventHandler(object sender,EndDragRowEventArgs e);
	/// <summary>
	/// This handler takes DragRowEventArgs rather than a type named after the delegate.
	/// </summary>
	public delegate void ProcessDragRowEventHandler(object sender,DragRowEventArgs e);
	public delegate void StartDragRowEventHandler(object sender,StartDragRowEventArgs e);
	public delegate void FocusedRowChangedEventHandler(object sender,FocusedRowChangedEventArgs e);
	public delegate void GetCustomRowCellEditEventHandler(object sender,GetCustomRowCellEditEventArgs e);
	public delegate void GetCustomRowCellStyleEventHandler(object sender,GetCustomRowCellStyleEventArgs e);
	public delegate void IndexChangedEventHandler(object sender,IndexChangedEventArgs e);
	public delegate void UnboundExpressionEditorEventHandler(object sender,UnboundExpressionEditorEventArgs e);
}
