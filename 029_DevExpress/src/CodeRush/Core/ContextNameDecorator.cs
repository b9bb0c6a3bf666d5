/*
 * Declares a callback that returns a decorated string, given a context name and path.
 */
namespace DevExpress.CodeRush.Core {
	#region ContextNameDecoratorEventHandler Event Arguments
	public delegate string ContextNameDecorator(string name, string path);
	#endregion
}
