/*
 * Bit flags for the events that can start a parse; each trigger is its own bit, so triggers
 * combine with OR.
 */
using System;

namespace DevExpress.CodeRush.Core {
  [Flags]
  public enum ParseTriggers {
    TextChanged = 1 << 0,
    LineChangesCommitted = 1 << 1,
    DocumentSaved = 1 << 2,
    DocumentActivated = 1 << 3,
    DocumentOpened = 1 << 4,
    EditorIdle = 1 << 5,
    TextExpanded = 1 << 6,
    Undo = 1 << 7,
    Redo = 1 << 8,
    TextReloaded = 1 << 9,
    MultiLineTextChange = 1 << 10,
    DocumentRenamed = 1 << 11,
    /// <summary>
    /// Default leaves out TextChanged, LineChangesCommitted, DocumentActivated and EditorIdle; its
    /// value is 4+16+64+128+256+512+1024+2048 = 4052.
    /// </summary>
    Default = DocumentSaved | DocumentOpened | TextExpanded | Undo | Redo | TextReloaded | MultiLineTextChange | DocumentRenamed,
  }
}
