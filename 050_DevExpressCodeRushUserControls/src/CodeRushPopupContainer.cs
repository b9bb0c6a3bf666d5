/*
 * Popup container, hidden from the toolbox, that reports the Escape key through an EscapePressed
 * event. IsInputKey claims Escape so the control receives it. ProcessKeyPreview watches key-down
 * messages bound for child controls and raises the event when Escape is seen.
 */
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace DevExpress.CodeRush.UserControls
{
    [ToolboxItem(false)]
    public class CodeRushPopupContainer : PopupContainerControl
    {
        public CodeRushPopupContainer()
            : base()
        {
        }

        public override bool PreProcessMessage(ref Message msg)
        {
            return base.PreProcessMessage(ref msg);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
                return true;
            return base.IsInputKey(keyData);
        }

        protected override bool ProcessKeyPreview(ref Message m)
        {
            // 0x100 is the Windows WM_KEYDOWN message. Returning false after raising the event
            // leaves the message unhandled, so it still goes on to its target control.
            if (m.Msg == 0x100)
            {
                if (m.WParam.ToInt32() == (int)Keys.Escape)
                {
                    OnEscapePressed();
                    return false;
                }
            }
            return base.ProcessKeyPreview(ref m);
        }

        /// <summary>
        /// Public so owners can raise it directly. It does nothing when there are no subscribers.
        /// </summary>
        public void OnEscapePressed()
        {
            if (EscapePressed != null)
                EscapePressed(this, EventArgs.Empty);
        }

        public event EventHandler EscapePressed;
    }
}
