/*
 * Supplies clipboard history entries to a MEF-composed clipboard service. Create wraps the
 * clipboard's current data object in a CustomClipboardEntry, GetAllEntries reads the service's
 * stored history of that type back as an array, and HistoryOptions sets how much history is kept.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows;
using DevExpress.CodeRush.Foundation.Clipboard;
using DevExpress.CodeRush.Platform.Collections;

namespace DevExpress.CodeRush.ClipboardHistoryGrid {

    [Export(typeof(IClipboardEntryFactory))]
    public class ClipboardHistoryGridEntryFactory : IClipboardEntryFactory {
        [Import]
        private IClipboardService ClipboardService { get; set; }

        /// <summary>
        /// Builds a new options object on every read: at most 30 items, with duplicates removed and
        /// skipped when enumerating.
        /// </summary>
        public RecentItemsHistoryOptions HistoryOptions
            => new RecentItemsHistoryOptions()
            {
                ItemsLimit = 30,
                Deduplicate = true,
                EnumerationMode = RecentItemsHistoryEnumerationMode.SkipDuplicateItems
            };
        public IClipboardEntry Create(IClipboardContext context, IClipboardAccessor clipboard) {

            IDataObject data = clipboard.GetDataObject();
            // No data object means no entry, so null is returned.
            if(data != null)
                return new CustomClipboardEntry(data);
            return null;
        }
        public Type GetEntryType() => typeof(CustomClipboardEntry);

        public CustomClipboardEntry[] GetAllEntries() {
            // ClipboardService is filled by MEF import, so this works only after composition.
            return ClipboardService.GetHistory<CustomClipboardEntry>().Cast<CustomClipboardEntry>().ToArray();
        }
    }
}
