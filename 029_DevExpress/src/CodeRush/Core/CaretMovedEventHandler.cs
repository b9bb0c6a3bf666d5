/*
 * Declares a callback that receives the caret-moved arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region CaretMovedEventHandler Event Arguments
	public delegate void CaretMovedEventHandler(CaretMovedEventArgs ea);
	#endregion
}
