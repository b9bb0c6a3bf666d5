/*
 * Supplies a MenuBarFinder whose every lookup, from the main menu to the solution context menu,
 * returns a fresh empty DefaultMenuBar. Code asking for a standard menu therefore always gets an
 * object rather than null. DefaultMenuManager.GetMenuBarFinder hands it out, and each getter
 * creates a new instance, so two calls never return the same bar.
 */
using EnvDTE;
using System.ComponentModel;

namespace DevExpress.CodeRush.VisualStudio.Menus.Default
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DefaultMenuBarFinder : MenuBarFinder
    {
        #region Overrides
        protected override MenuBar GetDebugMenu()
        {
            return new DefaultMenuBar();
        }

        protected override MenuBar GetDevExpress()
        {
            return new DefaultMenuBar();
        }

        protected override MenuBar GetEditMenu()
        {
            return new DefaultMenuBar();
        }

        protected override MenuBar GetEditorContext()
        {
            return new DefaultMenuBar();
        }

        protected override MenuBar GetFileMenu()
        {
            return new DefaultMenuBar();
        }

        protected override MenuBar GetHelpMenu()
        {
            return new DefaultMenuBar();
        }

        protected override MenuBar GetMainMenu()
        {
            return new DefaultMenuBar();
        }

        protected override MenuBar GetProjectContext()
        {
            return new DefaultMenuBar();
        }

        protected override MenuBar GetSolutionContext()
        {
            return new DefaultMenuBar();
        }

        protected override MenuBar GetToolsMenu()
        {
            return new DefaultMenuBar();
        }

        protected override MenuBar GetWindowMenu()
        {
            return new DefaultMenuBar();
        }
        #endregion
    }
}
