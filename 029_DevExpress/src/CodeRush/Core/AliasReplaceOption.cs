/*
 * Lists the ways an alias can be handled; aroDiscard is zero, which is the value of an unset
 * field.
 */
namespace DevExpress.CodeRush.Core {
	#region AliasReplaceOption Enumeration
	public enum AliasReplaceOption { aroDiscard, aroKeep, aroThrowException }
	#endregion
}
