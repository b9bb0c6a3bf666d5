using System;
using DevExpress.CodeRush.Platform.Collections;

namespace DevExpress.CodeRush.Foundation.Clipboard {
	/// <summary>
	/// Makes the entries of one clipboard history (exported to the composition): on each clipboard change it
	/// makes an entry of its type (null for none), which the history keeps by its options.
	/// </summary>
	public interface IClipboardEntryFactory {
		RecentItemsHistoryOptions HistoryOptions { get; }
		IClipboardEntry Create(IClipboardContext context, IClipboardAccessor clipboard);
		Type GetEntryType();
	}
}
