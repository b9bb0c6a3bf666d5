/*
 * Exported through MEF as IWindowServices; each read of Active builds a fresh wrapper around the
 * active EnvDTE window.
 */
namespace DevExpress.CodeRush.VisualStudio {
    using DevExpress.CodeRush.VisualStudio.Utils;
    using System.ComponentModel.Composition;
    using DevExpress.CodeAnalysis.Workspaces;

    [Export(typeof(IWindowServices))]
    class CRWindowServices : IWindowServices {
        public IWindow Active => CRWindow.Create(VsWindowUtils.GetActiveEnvDTEWindow());

        public bool IsDesigner(IWindow window) {
            // A null window counts as no designer.
            return window?.IsDesigner ?? false;
        }
    }
}
