/*
 * Behavior that lets the user drag a window by pressing a mouse button on the attached Border: the
 * handler finds the enclosing Window and calls DragMove on it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core.Native;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    public class MouseDownToWindowDragMoveBehavior : Behavior<Border> {
        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.MouseDown += ehMouseDown;
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.MouseDown -= ehMouseDown;
        }

        void ehMouseDown(object sender, MouseButtonEventArgs e) {
            try {
                Window window = LayoutHelper.GetParent(AssociatedObject, x => x is Window) as Window;
                // With no enclosing Window there is nothing to move.
                if(window == null)
                    return;
                // DragMove throws unless the left button is down. The exception is logged rather
                // than propagated.
                window.DragMove();
            }
            catch(Exception ex) {
                Log.SendException(ex);
            }
        }
    }
}
