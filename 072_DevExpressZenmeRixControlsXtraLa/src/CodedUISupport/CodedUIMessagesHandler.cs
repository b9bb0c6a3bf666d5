/*
 * Answers a Coded UI identify-control window message; any other message passes through unchanged.
 */
using System;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils.CodedUISupport;
namespace DevExpress.ZenmeRix.Controls.XtraLayout.CodedUISupport {
    class CodedUIMessagesHandler {
        public static void ProcessMessage(ref Message message, object sender) {
            if(CodedUIUtils.IsIdentifyControlMessage(ref message, sender)) {
                // The sender's type picks the reply: 23 for a LayoutControl and 1 for any other
                // control.
                if(sender is XtraLayout.LayoutControl) message.Result = new IntPtr(23);
                else message.Result = new IntPtr(1);
            }
        }
    }
}
