/*
 * Adds the identifier text before and after a commit, held in public fields that any code can
 * overwrite.
 */
namespace DevExpress.CodeRush.Core
{
	public class LinkedIdentifierCommittedEventArgs : LinkedIdentifierEventArgs
	{
		public string OldText;
		public string NewText;
		public LinkedIdentifierCommittedEventArgs(ILinkedIdentifier linkedIdentifier, string oldText, string newText) : base(linkedIdentifier)
		{
			OldText = oldText;
			NewText = newText;
		}
	}
}
