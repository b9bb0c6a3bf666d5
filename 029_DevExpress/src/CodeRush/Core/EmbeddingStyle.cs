/*
 * Lists embedding styles; None is zero, which is the value of an unset field.
 */
namespace DevExpress.CodeRush.Core {
	#region EmbeddingStyle Enumeration
	public enum EmbeddingStyle {
		None,
		TopBottom,
		LeftRight,
		Surround,
		LeftRightWithStartEnd,
		StartEnd
	}
	#endregion
}
