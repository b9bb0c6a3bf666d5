/*
 * Reports a commit of a multi-document linked identifier container with the text before and after,
 * all fixed at construction and exposed through read-only properties.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class MultiDocumentLidContainerCommittedEventArgs : EventArgs
	{
		private IMultiDocumentLinkedIdentifierContainter _Container;
		private string _OldText;
		private string _NewText;
		public MultiDocumentLidContainerCommittedEventArgs(IMultiDocumentLinkedIdentifierContainter container, string oldText, string newText)
		{
			_Container = container;
			_OldText = oldText;
			_NewText = newText;
		}
		public IMultiDocumentLinkedIdentifierContainter Container { get { return _Container; }}
		public string OldText { get { return _OldText; } }
		public string NewText { get { return _NewText; } }
	}
}
