/*
 * Declares a callback that answers for a parsed element through its ref bool result.
 */
namespace DevExpress.CodeRush.Core {
	#region CheckKeywordElementEventHandler Event Arguments
	public delegate void CheckKeywordElementEventHandler(DevExpress.CodeRush.StructuralParser.IElement element, ref bool result);
	#endregion
}
