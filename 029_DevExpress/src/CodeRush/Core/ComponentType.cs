/*
 * Lists component kinds; Unknown is zero, which is the value of an unset field.
 */
namespace DevExpress.CodeRush.Core {
	#region ComponentType Enumeration
	public enum ComponentType { Unknown, ByReference, ByValue }
	#endregion
}
