/*
 * Holds one clipboard data object as a history entry.
 */
using System;
using System.Windows;
using DevExpress.CodeRush.Foundation.Clipboard;

namespace DevExpress.CodeRush.ClipboardHistoryGrid {
    public class CustomClipboardEntry : IClipboardEntry, IEquatable<IClipboardEntry> {
        
        IDataObject data;

        public CustomClipboardEntry(IDataObject data ) {
            this.data = data;
        }

        /// <summary>
        /// Returns false for every argument, this entry itself included.
        /// </summary>
        public bool Equals(IClipboardEntry other) {
            return false;
        }
    }
}
