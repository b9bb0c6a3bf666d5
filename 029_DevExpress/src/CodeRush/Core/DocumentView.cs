/*
 * Lists two document views; Code is zero, which is the value of an unset field.
 */
namespace DevExpress.CodeRush.Core {
	#region DocumentView Enumeration
	public enum DocumentView { Code, Design }
	#endregion
}
