using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Platform.Collections;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.Foundation.Clipboard {
	/// <summary>
	/// The clipboard histories: each change reported to ClipboardChanged is handed to every entry factory of the
	/// composition, and the entry it makes is kept in the history of its entry type, newest first, by the
	/// factory's options.
	/// </summary>
	[Export(typeof(IClipboardService))]
	public class ClipboardService : IClipboardService {
		readonly Dictionary<Type, RecentItemsHistory<IClipboardEntry>> histories = new Dictionary<Type, RecentItemsHistory<IClipboardEntry>>();

		[ImportMany]
		public IEnumerable<IClipboardEntryFactory> Factories { get; set; }
		[Import(AllowDefault = true)]
		public IClipboardAccessor Clipboard { get; set; }

		public string GetText() {
			return Clipboard?.GetText() ?? string.Empty;
		}

		public IEnumerable<IClipboardEntry> GetHistory<T>() where T : IClipboardEntry {
			lock (histories) {
				RecentItemsHistory<IClipboardEntry> history;
				return histories.TryGetValue(typeof(T), out history) ? history.ToArray() : new IClipboardEntry[0];
			}
		}

		/// <summary>Keeps the clipboard's new content in each factory's history; a factory that fails is logged and skipped.</summary>
		public void ClipboardChanged(IClipboardContext context) {
			if (Clipboard == null || Factories == null)
				return;
			foreach (IClipboardEntryFactory factory in Factories) {
				try {
					IClipboardEntry entry = factory.Create(context, Clipboard);
					if (entry == null)
						continue;
					lock (histories) {
						RecentItemsHistory<IClipboardEntry> history;
						if (!histories.TryGetValue(factory.GetEntryType(), out history))
							histories.Add(factory.GetEntryType(), history = new RecentItemsHistory<IClipboardEntry>(factory.HistoryOptions));
						history.Add(entry);
					}
				}
				catch (Exception ex) {
					Log.SendException(ex);
				}
			}
		}
	}
}
