using System.ComponentModel;

using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions {
    /// <summary>
    /// Registers a selection inversion routine: the selection inversion feature asks each
    /// extension of the "SelectionInversion" category to invert the selected lines and keeps
    /// the result that handles the most lines.
    /// </summary>
    public class SelectionInversionExtension : ExtensionBase {
        private Container components;
        public SelectionInversionExtension(IContainer container) {
            container.Add(this);
            InitializeComponent();
        }

        public SelectionInversionExtension() {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override string ExtensionCategory { get { return "SelectionInversion"; } }

        [Category("ZenmeRix"), Description("Occurs when the selected lines are to be inverted. Replace the lines you invert in e.Result and mark them handled.")]
        public event SelectionInversionEventHandler InvertSelection;
        public void OnInvertSelectionEvent(SelectionInversionEventArgs ea) {
            if (InvertSelection != null)
                InvertSelection(this, ea);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }
    }
}
