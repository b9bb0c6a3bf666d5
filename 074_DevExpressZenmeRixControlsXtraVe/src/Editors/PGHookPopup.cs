/*
 * Message filter for vertical grid popups that decides from window messages when an open popup
 * must close. Mouse presses go to one of two click checks, depending on whether they arrive
 * directly or through WM_PARENTNOTIFY. App deactivation, window hiding and activation go to close
 * logic instead. Both click checks and the deactivation path first ask KeepPopupFromClosing.
 * PGHookPopupController wraps each popup shown through it in this filter.
 */
using System;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.Utils.Win;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Editors {
    internal class PGHookPopup : DevExpress.ZenmeRix.Controls.XtraEditors.Controls.HookPopup {
        private const int WM_ACTIVATEAPP = 0x001C;
        private const int WM_ACTIVATE = 0x0006;
        private const int WA_INACTIVE = 0;
        private const int WM_PARENTNOTIFY = 0x0210;
        private const int WM_SHOWWINDOW = 0x0018;
        private const int WM_MOUSEACTIVATE = 0x0021;
        private const int WM_NCLBUTTONDOWN = 0x00A1;
        private const int WM_NCRBUTTONDOWN = 0x00A4;
        private const int WM_NCMBUTTONDOWN = 0x00A7;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;

        public PGHookPopup(IPopupControl popup) : base(popup) { }

        /// <summary>
        /// True when no form of this application is active, as after switching to another program,
        /// or when the active form is modal; the popup is then kept open.
        /// </summary>
        private bool KeepPopupFromClosing(Control popup) {
            if (Form.ActiveForm == null) return true;
            return Form.ActiveForm.Modal;
        }
        /// <summary>
        /// Returns true only after a click check has closed the popup; every other path returns
        /// false.
        /// </summary>
        protected override bool PreFilterMessageCore(int Msg, IntPtr HWnd, IntPtr WParam) {
            switch (Msg) {
                case WM_PARENTNOTIFY:
                    // For a child window's notice, WParam is compared whole with the mouse message
                    // values, and a match goes to the check against the popup itself.
                    switch ((int)WParam) {
                        case WM_MOUSEACTIVATE:
                        case WM_NCLBUTTONDOWN:
                        case WM_NCRBUTTONDOWN:
                        case WM_NCMBUTTONDOWN:
                        case WM_LBUTTONDOWN:
                        case WM_RBUTTONDOWN:
                        case WM_MBUTTONDOWN:
                            return PGCheckMouseDown(GetControl(HWnd), Control.MousePosition);
                    }
                    break;
                case WM_MOUSEACTIVATE:
                case WM_NCLBUTTONDOWN:
                case WM_NCRBUTTONDOWN:
                case WM_NCMBUTTONDOWN:
                case WM_LBUTTONDOWN:
                case WM_RBUTTONDOWN:
                case WM_MBUTTONDOWN:
                    return PGCheckMouseDownOnForm(GetControl(HWnd), Control.MousePosition);

                case WM_ACTIVATEAPP: {
                        // Losing activation to another application closes all popups unless
                        // KeepPopupFromClosing holds.
                        if (WParam.ToInt32() == WA_INACTIVE) {
                            if (!KeepPopupFromClosing(Popup as Control))
                                ClosePopups();
                        }
                        break;
                    }
                case WM_SHOWWINDOW: {
                        // A zero WParam means the window is being hidden.
                        if (WParam == IntPtr.Zero) {
                            if (PopupEx != null) PopupEx.WindowHidden(GetControl(HWnd));
                        }
                        break;
                    }
                case WM_ACTIVATE: {
                        // The low word of WParam is the activation state; any active state lets
                        // the popup check whether to close.
                        if (PopupEx != null && (WParam.ToInt32() & 0xFFFF) != WA_INACTIVE)
                            PopupEx.CheckClosePopup(GetControl(HWnd));
                        break;
                    }
            }
            return false;
        }
        private bool PGCheckMouseDown(Control control, Point mousePosition) {
            Control popupControl = Popup as Control;
            IPopupControl popup = Popup;
            // Nothing is done unless the popup and its window are created and visible.
            if (popup == null || !popupControl.Created || !popupControl.Visible || popup.PopupWindow == null || !popup.PopupWindow.Visible) return false;
            if (KeepPopupFromClosing(popupControl))
                return false;
            // Presses on the popup or its child controls never close it.
            if (popupControl == control || popupControl.Contains(control))
                return false;
            if (!popup.AllowMouseClick(control, mousePosition)) {
                popup.ClosePopup();
                return true;
            }
            return false;
        }
        private bool PGCheckMouseDownOnForm(Control control, Point mousePosition) {
            Control popupControl = Popup as Control;
            if (KeepPopupFromClosing(popupControl))
                return false;
            // A press on a control that contains the popup, such as its parent form, closes the
            // popup.
            if (control != null && control.Contains(popupControl)) {
                Popup.ClosePopup();
                return true;
            }
            return false;
        }
    }
    internal class PGHookPopupController : HookPopupController {
        public PGHookPopupController() { }
        public override void PopupShowing(IPopupControl popup) {
            Popups.Add(new PGHookPopup(popup));
        }
    }
}
