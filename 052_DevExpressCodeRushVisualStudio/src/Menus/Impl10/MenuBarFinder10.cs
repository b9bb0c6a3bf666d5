/*
 * Resolves the well-known Visual Studio menus and context menus as MenuBar instances. Most are
 * fetched by fixed bar name from MenuManager.ActiveManager.Bars. File, Debug and Tools are found
 * instead by scanning the main menu's top-level popups for one whose bar has that name. The
 * MenuManager passed to the constructor serves only the DevExpress lookup, through its registered
 * bars.
 */
using Microsoft.VisualStudio.CommandBars;

namespace DevExpress.CodeRush.VisualStudio.Menus.Impl10
{
    public class MenuBarFinder10 : MenuBarFinder
    {
        #region Members
        private MenuManager menuManager;
        private CommandBars _CommandBars;
        #endregion
        #region constructors
        /// <summary>
        /// Only bars is checked for null; menuManager is stored as given and first used by
        /// GetDevExpress.
        /// </summary>
        public MenuBarFinder10(MenuManager menuManager, CommandBars bars)
        {
            if (bars == null)
                throw new System.ArgumentNullException("bars");
            this.menuManager = menuManager;
            _CommandBars = bars;
        }
        #endregion
        #region Private Methods
        private MenuBar GetMenuBar(string name)
        {
            foreach (IMenuControl control in GetMainMenu())
            {
                IMenuPopup popup = control as IMenuPopup;
                if (popup != null && popup.Bar.Name == name)
                    return popup.Bar as MenuBar;
            }
            return null;
        }
        #endregion
        #region Private Properties
        private CommandBars CommandBars
        {
            get
            {
                return _CommandBars;
            }
        }
        #endregion
        #region Abstract overrides

        protected override MenuBar GetMainMenu()
        {
            return MenuManager.ActiveManager.Bars["MenuBar"];
        }
        /// <summary>
        /// Searches only the main menu's direct children, with no recursion, and takes the first
        /// popup whose bar Name is exactly "File". Returns null when none matches or when that bar
        /// is not a MenuBar.
        /// </summary>
        protected override MenuBar GetFileMenu()
        {
            foreach (IMenuControl control in GetMainMenu())
            {
                IMenuPopup popup = control as IMenuPopup;
                if (popup != null && popup.Bar.Name == "File")
                    return popup.Bar as MenuBar;
            }
            return null;
        }

        protected override MenuBar GetEditMenu()
        {
            return MenuManager.ActiveManager.Bars["Edit"];
        }

        /// <summary>
        /// Uses the same top-level scan as GetFileMenu, matching the bar name "Debug".
        /// </summary>
        protected override MenuBar GetDebugMenu()
        {
            foreach (IMenuControl control in GetMainMenu())
            {
                IMenuPopup popup = control as IMenuPopup;
                if (popup != null && popup.Bar.Name == "Debug")
                    return popup.Bar as MenuBar;
            }
            return null;
        }

        /// <summary>
        /// Uses the same top-level scan as GetFileMenu, matching the bar name "Tools".
        /// </summary>
        protected override MenuBar GetToolsMenu()
        {
            foreach (IMenuControl control in GetMainMenu())
            {
                IMenuPopup popup = control as IMenuPopup;
                if (popup != null && popup.Bar.Name == "Tools")
                    return popup.Bar as MenuBar;
            }
            return null;
        }

        protected override MenuBar GetWindowMenu()
        {
            return MenuManager.ActiveManager.Bars["Window"];
        }

        protected override MenuBar GetHelpMenu()
        {
            return MenuManager.ActiveManager.Bars["Help"];
        }

        protected override MenuBar GetEditorContext()
        {
            return MenuManager.ActiveManager.Bars["Code Window"];
        }

        protected override MenuBar GetProjectContext()
        {
            return MenuManager.ActiveManager.Bars["Project"];
        }

        protected override MenuBar GetSolutionContext()
        {
            return MenuManager.ActiveManager.Bars["Solution"];
        }

        protected override MenuBar GetDevExpress()
        {
            return this.menuManager.GetRegisteredMenuBar("DevExpress") as MenuBar;
        }

        #endregion
    }
}
