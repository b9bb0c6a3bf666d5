/*
 * Declares a callback that rewrites an identifier in place through its ref parameter.
 */
namespace DevExpress.CodeRush.Core {
	#region EscapeIdentifierEventHandler Event Arguments
	public delegate void EscapeIdentifierEventHandler(ref string identifier);
	#endregion
}
