using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// A provider of a method contract (argument checks, assertions): CodeRush.Contract lists it.
    /// </summary>
    [ToolboxItem(true)]
    public class ContractProvider : ContentProvider
    {
        private Container components = null;

        public ContractProvider()
        {
            InitializeComponent();
        }

        public ContractProvider(IContainer container)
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
            get { return ContractServices.ExtensionName; }
        }
    }
}
