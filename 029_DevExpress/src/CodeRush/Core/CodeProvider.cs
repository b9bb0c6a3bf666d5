using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// A provider of code: it shows in the Code menu of the smart tag and CodeRush.CodeMod lists it.
    /// </summary>
    [ToolboxItem(true)]
    public class CodeProvider : ContentProvider
    {
        private Container components = null;

        public CodeProvider()
        {
            InitializeComponent();
        }

        public CodeProvider(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            components = new Container();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        protected internal override string ExtensionCategory
        {
            get { return CodeModServices.ExtensionName; }
        }
    }
}
