/*
 * Delegates for text buffer events: added, renamed, removing, removed, changing, changed, change
 * cancelled, changes committed and disposing. Unlike the refactoring delegates, they take no
 * sender, so handlers receive only the event argument.
 */
namespace DevExpress.ZenmeRix.TextBuffers {
	public delegate void TextBufferAddedEventHandler(TextBufferAddedEventArgs ea);
	public delegate void TextBufferChangeCancelledEventHandler(TextBufferChangeCancelledEventArgs ea);
	public delegate void TextBufferChangedEventHandler(TextBufferChangedEventArgs ea);
	public delegate void TextBufferChangesCommittedEventHandler(TextBufferChangesCommittedEventArgs ea);
	public delegate void TextBufferChangingEventHandler(TextBufferChangingEventArgs ea);
	public delegate void TextBufferDisposingEventHandler(TextBufferDisposingEventArgs ea);
	public delegate void TextBufferRemovedEventHandler(TextBufferRemovedEventArgs ea);
	public delegate void TextBufferRemovingEventHandler(TextBufferRemovingEventArgs ea);
	public delegate void TextBufferRenamedEventHandler(TextBufferRenamedEventArgs ea);
}
