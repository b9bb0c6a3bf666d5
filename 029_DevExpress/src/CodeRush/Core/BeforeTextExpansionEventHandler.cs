/*
 * Declares a callback that receives the before-text-expansion arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region BeforeTextExpansionEventHandler Event Arguments
	public delegate void BeforeTextExpansionEventHandler(BeforeTextExpansionEventArgs ea);
	#endregion
}
