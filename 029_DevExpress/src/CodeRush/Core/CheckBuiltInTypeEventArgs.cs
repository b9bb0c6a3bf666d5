/*
 * Declares a callback that answers for a type name through its ref bool result.
 */
namespace DevExpress.CodeRush.Core {
	#region CheckBuiltInTypeEventHandler Event Arguments
	public delegate void CheckBuiltInTypeEventHandler(string typeName, ref bool result);
	#endregion
}
