/*
 * Lists three selection adjustments; Extend is zero, which is the value of an unset field.
 */
namespace DevExpress.CodeRush.Core {
	#region AdjustSelection Enumeration
	public enum AdjustSelection { Extend, Clear, Leave }
	#endregion
}
