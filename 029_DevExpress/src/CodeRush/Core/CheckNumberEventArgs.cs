/*
 * Declares a callback that answers for a number's text through its ref bool result.
 */
namespace DevExpress.CodeRush.Core {
	#region CheckNumberEventHandler Event Arguments
	public delegate void CheckNumberEventHandler(string number, ref bool result);
	#endregion
}
