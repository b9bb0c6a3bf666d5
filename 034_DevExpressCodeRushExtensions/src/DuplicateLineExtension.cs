using System.ComponentModel;

using EnvDTE;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions {
    public class DuplicateLineExtension : ExtensionBase {
        private Container components;
        /// <summary>
        /// Adding this to the container means disposing the container also disposes this extension.
        /// </summary>
        public DuplicateLineExtension(IContainer container) {
            //Required for Windows.Forms Class Composition Designer support
            container.Add(this);
            InitializeComponent();
        }

        public DuplicateLineExtension() {
            //Required for Windows.Forms Class Composition Designer support
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            // Owned components are released only on explicit disposal, not from a finalizer.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override string ExtensionCategory { get { return "DuplicateLine"; } }

        public event GetDuplicateLineEventHandler GetDuplicateLine;
        public void TriggerGetDuplicateLineEvent(DuplicateLineEventArgs ea) {
            // With no subscribers the event field is null, so raising it does nothing instead of
            // throwing. Every handler receives the same args instance.
            if (GetDuplicateLine != null)
                GetDuplicateLine(this, ea);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>        
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }
    }
}
