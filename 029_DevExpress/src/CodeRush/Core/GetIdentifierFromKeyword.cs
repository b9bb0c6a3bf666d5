/*
 * The handler may rewrite the keyword string it receives by reference.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetIdentifierFromKeywordEventHandler(ref string keyword);
}
#pragma warning restore 1591
