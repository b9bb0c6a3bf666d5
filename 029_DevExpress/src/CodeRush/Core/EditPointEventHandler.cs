/*
 * Declares a callback, given a sender and arguments, for an edit point.
 */
namespace DevExpress.CodeRush.Core {
	#region EditPointEventHandler Event Arguments
	public delegate void EditPointEventHandler(object sender, EditPointEventArgs ea);
	#endregion
}
