/*
 * Contract for a window that raises commit, cancel, disable and dialog-mode-change events, and
 * reports whether its context menu is active.
 */
using System;

namespace CybeNia {
    internal interface IConfirmChangesWindow {
        event EventHandler Committed;
        event EventHandler Canceled;
        event EventHandler<ChangeDialogModeEventArgs> ChangeDialogMode;
        event EventHandler Disabled;
        bool IsContextMenuActive { get; }
    }
}
