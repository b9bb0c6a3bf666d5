/*
 * Handler for events carrying SolutionItemsChangedEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void SolutionItemsChangedEventHandler(SolutionItemsChangedEventArgs ea);
}
