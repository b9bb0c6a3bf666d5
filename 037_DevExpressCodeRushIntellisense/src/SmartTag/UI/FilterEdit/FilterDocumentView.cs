/*
 * A document view that never takes keyboard focus itself and instead marks focus through a bool
 * dependency property. That property defaults to false and binds two-way by default, so bound
 * sources receive changes. `SetVirtualFocus` only sets it to true; nothing here clears it.
 */
using DevExpress.Xpf.CodeView.View;
using System.ComponentModel;
using System.Windows;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI.FilterEdit {
    public class FilterDocumentView : DocumentView {
        public static readonly DependencyProperty HasVirtualFocusProperty =
            DependencyProperty.Register("HasVirtualFocus", typeof(bool), typeof(FilterDocumentView),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public FilterDocumentView() {
            Focusable = false;
        }
        
        [Bindable(true)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasVirtualFocus {
            get {
                return (bool)GetValue(HasVirtualFocusProperty);
            }
            set {
                SetValue(HasVirtualFocusProperty, value);
            }
        }
        public void SetVirtualFocus() {
            HasVirtualFocus = true;
        }
    }
}
