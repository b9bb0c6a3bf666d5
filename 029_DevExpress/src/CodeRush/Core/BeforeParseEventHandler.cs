/*
 * Declares a callback that receives the before-parse arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region BeforeParseEventHandler Event Arguments
	public delegate void BeforeParseEventHandler(BeforeParseEventArgs ea);
	#endregion
}
