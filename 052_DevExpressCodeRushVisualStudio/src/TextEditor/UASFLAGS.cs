/*
 * Flags enum; UAS_MASK (3) covers both the BLOCKED and NOPARENTENABLE bits.
 */
using System;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
    [Flags]
    public enum UASFLAGS {
        UAS_NORMAL = 0,
        UAS_BLOCKED = 1,
        UAS_NOPARENTENABLE = 2,
        UAS_MASK = 1 + 2,
    }
}
