/*
 * Popup with transparency enabled that calls WPFHelper.SetForegroundWindow on its child each time
 * it opens.
 */
using DevExpress.CodeRush.Wpf;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace DevExpress.CodeRush.Intellisense.SmartTag {

    class TopmostPopup : Popup {
        public TopmostPopup() {
            AllowsTransparency = true;
        }
        protected override void OnOpened(EventArgs e) {
            base.OnOpened(e);
            WPFHelper.SetForegroundWindow(Child);
        }
    }
}
