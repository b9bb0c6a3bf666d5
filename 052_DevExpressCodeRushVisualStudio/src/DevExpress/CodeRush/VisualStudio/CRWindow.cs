/*
 * Adapts an EnvDTE Window to IWindow; the private constructor leaves Create as the only way to
 * build one.
 */
namespace DevExpress.CodeRush.VisualStudio {
    using DevExpress.CodeAnalysis.Workspaces;
    using DevExpress.CodeRush.VisualStudio.Utils;
    using EnvDTE;

    class CRWindow : IWindow {
        Window dteWindow;
        CRWindow(Window window) {
            dteWindow = window;
        }
        /// <summary>
        /// A null window yields false here and WindowType.Other below.
        /// </summary>
        public bool IsDesigner => dteWindow?.IsDesigner() ?? false;

        public WindowType WindowType => dteWindow?.Type.ConvertWindowType() ?? WindowType.Other;

        internal static IWindow Create(Window window) {
            return new CRWindow(window);
        }
    }
}
