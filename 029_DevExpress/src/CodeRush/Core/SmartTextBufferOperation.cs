/*
 * Buffer operations; PastingText and DeletingText alias PasteText and RemoveText.
 */
namespace DevExpress.CodeRush.Core {
	public enum SmartTextBufferOperation {
		None,
		RemoveText,
		PasteText,
		// reorder parameters' names
		PastingText = PasteText, DeletingText = RemoveText
	}
}
