// Stand-in for DevExpress.Xpf.Editors (ProgressBarEdit, TrackBarEdit) of the maker's WPF suite (not
// served by any registry), built on WPF's ProgressBar and Slider. A track bar's EditValue follows its
// Value both ways.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors {
    public class ProgressBarEdit : ProgressBar {
    }
    public class TrackBarEdit : Slider {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(TrackBarEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TrackBarEdit)d).OnEditValueChanged(e.NewValue)));
        bool syncing;
        public object EditValue {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }
        void OnEditValueChanged(object value) {
            if(syncing || value == null)
                return;
            syncing = true;
            try { Value = Convert.ToDouble(value); } finally { syncing = false; }
        }
        protected override void OnValueChanged(double oldValue, double newValue) {
            base.OnValueChanged(oldValue, newValue);
            if(syncing)
                return;
            syncing = true;
            try { EditValue = EditValue == null ? (object)newValue : Convert.ChangeType(newValue, EditValue.GetType()); } finally { syncing = false; }
        }
    }
}
// The parts import these two namespaces and use nothing from them; a namespace exists for the
// compiler only where some type lives in it.
namespace DevExpress.Xpf.Editors.Helpers {
    static class NamespaceHolder { }
}
namespace DevExpress.Xpf.Editors.Localization {
    static class NamespaceHolder { }
}
