/*
 * Keeps one process-wide ExpressionTreeNodeFocus value and notifies PropertyChanged listeners when
 * it changes. Load raises the Focus notification again so listeners reread the current value.
 */
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using System.ComponentModel;

namespace DevExpress.CodeRush.DebugVisualizer.UI
{
    class EvaluatedValueVisualSettings : INotifyPropertyChanged
    {
        ExpressionTreeNodeFocus focus;
        public event PropertyChangedEventHandler PropertyChanged;
        static PropertyChangedEventArgs FocusChanged = new PropertyChangedEventArgs("Focus");

        /// <summary>
        /// When the backing field is null, a new instance is created and Load runs before it is
        /// returned; otherwise the existing instance is returned.
        /// </summary>
        internal static EvaluatedValueVisualSettings Current
        {
            get
            {
                if (current == null)
                {
                    current = new EvaluatedValueVisualSettings();
                    current.Load();
                }
                return current;
            }
        }

        static EvaluatedValueVisualSettings current = new EvaluatedValueVisualSettings();

        public ExpressionTreeNodeFocus Focus
        {
            get { return focus; }
            set
            {
                // Assigning the value already held raises no notification.
                if (focus == value)
                    return;
                focus = value;
                OnPropertyChanged(FocusChanged);
            }
        }

        public void Load()
        {
            OnPropertyChanged(FocusChanged);
        }

        void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }
}
