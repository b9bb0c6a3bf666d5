/*
 * Rename callback that receives the previous name as a string.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void RenamedHandler(string oldName);
}
