/*
 * Exposes an inner expander and two content hosts from the markup through three dependency
 * properties, so callers can set or bind them on this control. Each property's static change
 * callback casts the sender and forwards old and new values to a protected virtual handler. That
 * handler copies only the new value onto the named element: expander, headerControl or
 * contentControl.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.CodeRush.Formatting.UI.Options.View {
    /// <summary>
    /// Interaction logic for ExpanderUC.xaml
    /// </summary>
    public partial class ExpanderUc : UserControl {
        /// <summary>
        /// The true default lives only in metadata; WPF runs no change callback for it, so the
        /// inner expander keeps its markup state until a different value is set.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(nameof(IsExpanded),
            typeof(bool), typeof(ExpanderUc),
            new PropertyMetadata(true, OnIsExpandedChanged));

        public static readonly DependencyProperty HeaderContentProperty = DependencyProperty.Register(nameof(HeaderContent),
            typeof(object), typeof(ExpanderUc),
            new PropertyMetadata(null, OnHeaderContentChanged));

        public static readonly DependencyProperty ExpanderContentProperty = DependencyProperty.Register(nameof(ExpanderContent),
            typeof(object), typeof(ExpanderUc),
            new PropertyMetadata(null, OnExpanderContentChanged));

        public ExpanderUc() {
            InitializeComponent();
        }

        static void OnIsExpandedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            (o as ExpanderUc)?.OnIsExpandedChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Only this direction is copied; nothing here writes the inner expander's state back to
        /// IsExpanded.
        /// </summary>
        protected virtual void OnIsExpandedChanged(bool oldValue, bool newValue) {
            this.expander.IsExpanded = newValue;
        }

        /// <summary>
        /// XAML and bindings call SetValue directly and skip this setter, so side effects belong in
        /// the change handler.
        /// </summary>
        public bool IsExpanded {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }
        static void OnHeaderContentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            (o as ExpanderUc)?.OnHeaderChanged(e.OldValue, e.NewValue);
        }

        protected virtual void OnHeaderChanged(object oldValue, object newValue) {
            this.headerControl.Content = newValue;
        }
        public object HeaderContent {
            get { return GetValue(HeaderContentProperty); }
            set { SetValue(HeaderContentProperty, value); }
        }


        static void OnExpanderContentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            (o as ExpanderUc)?.OnExpanderContentChanged(e.OldValue, e.NewValue);
        }

        protected virtual void OnExpanderContentChanged(object oldValue, object newValue) {
            this.contentControl.Content = newValue;
        }

        public object ExpanderContent {
            get { return GetValue(ExpanderContentProperty); }
            set { SetValue(ExpanderContentProperty, value); }
        }
    }
}
