/*
 * Lists three kinds of change; Addition is zero, which is the value of an unset field.
 */
namespace DevExpress.CodeRush.Core {
	#region ChangeType Enumeration
	public enum ChangeType { Addition, Removal, Modification }
	#endregion
}
