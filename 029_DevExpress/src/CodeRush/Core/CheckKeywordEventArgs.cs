/*
 * Declares a callback that answers for a keyword string through its ref bool result.
 */
namespace DevExpress.CodeRush.Core {
	#region CheckKeywordEventHandler Event Arguments
	public delegate void CheckKeywordEventHandler(string keyword, ref bool result);
	#endregion
}
