/*
 * Close-query callback; cancel is passed by reference, so handlers can set it.
 */
using EnvDTE80;
using EnvDTE;

namespace DevExpress.CodeRush.Core {
	public delegate void QueryCloseHandler(ref bool cancel);
}
