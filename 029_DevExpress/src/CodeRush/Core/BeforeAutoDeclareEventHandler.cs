/*
 * Declares a callback that receives the before-auto-declare arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region BeforeAutoDeclareEventHandler Event Arguments
	public delegate void BeforeAutoDeclareEventHandler(BeforeAutoDeclareEventArgs ea);
	#endregion
}
