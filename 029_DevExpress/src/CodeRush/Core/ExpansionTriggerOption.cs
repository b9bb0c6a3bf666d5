/*
 * Either is an alias of Both, and Right is an alias of Secondary; None comes after Either, so it
 * is 3.
 */
namespace DevExpress.CodeRush.Core {
	#region ExpansionTriggerOption Enumeration
	public enum ExpansionTriggerOption { Primary, Secondary, Both, Either = Both, None, Right = Secondary }
	#endregion
}
