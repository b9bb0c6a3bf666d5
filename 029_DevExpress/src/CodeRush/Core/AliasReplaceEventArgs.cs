/*
 * Declares a callback that hands back an alias's replacement through its out parameter.
 */
namespace DevExpress.CodeRush.Core {
	#region AliasReplaceEventHandler Event Arguments
	public delegate void AliasReplaceEventHandler(string name, AliasReplaceOption option, out string value);
	#endregion
}
