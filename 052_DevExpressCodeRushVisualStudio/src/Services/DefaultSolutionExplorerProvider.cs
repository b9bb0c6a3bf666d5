/*
 * Gets a window from the DTE's Windows collection by a fixed kind GUID and exposes that window's
 * Object as a UIHierarchy. Dte reads VsServices on every access, so VsServices must be imported
 * before either property is used.
 */
using EnvDTE;
using EnvDTE80;
using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VisualStudio.Services {
    [Export(typeof(ISolutionExplorerProvider))]
    public class DefaultSolutionExplorerProvider : ISolutionExplorerProvider {
        [Import]
        IVsServices VsServices { get; set; }

        EnvDTE80.DTE2 Dte { get { return VsServices.DTE; } }

        public Window SolutionExplorerWindow {
            get {
                return Dte.Windows.Item("{3AE79031-E1BC-11D0-8F78-00A0C9110057}");
            }
        }

        public UIHierarchy SolutionExplorer {
            get {
                // This is null when the window's Object is not a UIHierarchy.
                return SolutionExplorerWindow.Object as UIHierarchy;
            }
        }
    }
}
