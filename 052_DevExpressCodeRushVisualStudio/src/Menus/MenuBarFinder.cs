/*
 * Resolves named Visual Studio command bars to MenuBar objects. GetCommonBar maps each VsCommonBar
 * value to one abstract getter, and a subclass implements that getter. A subclass can use
 * CommandBarFromId to fetch the raw command bar object from the shell's IVsProfferCommands4
 * service. Every failure along that path is logged and becomes a null result rather than an
 * exception.
 */
using System;

namespace DevExpress.CodeRush.VisualStudio.Menus
{
    public abstract class MenuBarFinder
    {
        protected abstract MenuBar GetMainMenu();
        protected abstract MenuBar GetFileMenu();
        protected abstract MenuBar GetEditMenu();
        protected abstract MenuBar GetDebugMenu();
        protected abstract MenuBar GetToolsMenu();
        protected abstract MenuBar GetWindowMenu();
        protected abstract MenuBar GetHelpMenu();
        protected abstract MenuBar GetEditorContext();
        protected abstract MenuBar GetProjectContext();
        protected abstract MenuBar GetSolutionContext();
        protected abstract MenuBar GetDevExpress();

        /// <summary>
        /// Looks up the shell's raw command bar object for a group GUID and a bar number. Returns
        /// null if the service is unavailable or the lookup throws, so callers must handle null.
        /// </summary>
        protected object CommandBarFromId( CommandBarId commandBarId )
        {
            Microsoft.VisualStudio.Shell.Interop.IVsProfferCommands4 proff = Microsoft.VisualStudio.Shell.Package.GetGlobalService( typeof( Microsoft.VisualStudio.Shell.Interop.SVsProfferCommands ) ) as Microsoft.VisualStudio.Shell.Interop.IVsProfferCommands4;
            // The service is fetched through a cast, so a missing service or one that lacks the
            // IVsProfferCommands4 interface gives null here.
            if ( proff == null )
            {
                DevExpress.CodeRush.Platform.Diagnostics.Log.SendErrorWithStackTrace( "Could not query for IVsProfferCommands service." );
                return null;
            }
            // The GUID is copied into a local variable because FindCommandBar takes it by ref, and
            // only a variable can be passed that way.
            Guid groupGuid = commandBarId.CommandGroup;
            object commandBar;
            try
            {
                proff.FindCommandBar( null, ref groupGuid, ( uint )commandBarId.BarId, out commandBar );
            }
            catch ( Exception e )
            {
                // Any exception from the shell call is logged and swallowed, so this method does
                // not throw.
                DevExpress.CodeRush.Platform.Diagnostics.Log.SendException( string.Format( "IVsProfferCommands.FindCommandBar() failed when called " ), e );
                commandBar = null;
            }
            return commandBar;
        }

        /// <summary>
        /// Calls the one abstract getter that matches the requested bar, so each subclass decides
        /// how each common bar is located.
        /// </summary>
        public MenuBar GetCommonBar( VsCommonBar bar )
        {
            switch ( bar )
            {
                case VsCommonBar.MainMenu:
                    return this.GetMainMenu();
                case VsCommonBar.FileMenu:
                    return this.GetFileMenu();
                case VsCommonBar.EditMenu:
                    return this.GetEditMenu();
                case VsCommonBar.DebugMenu:
                    return this.GetDebugMenu();
                case VsCommonBar.ToolsMenu:
                    return this.GetToolsMenu();
                case VsCommonBar.WindowMenu:
                    return this.GetWindowMenu();
                case VsCommonBar.HelpMenu:
                    return this.GetHelpMenu();
                case VsCommonBar.EditorContext:
                    return this.GetEditorContext();
                case VsCommonBar.ProjectContext:
                    return this.GetProjectContext();
                case VsCommonBar.SolutionContext:
                    return this.GetSolutionContext();
                case VsCommonBar.DevExpress:
                    return this.GetDevExpress();
            }
            // A VsCommonBar value with no case above gives null.
            return null;
        }
    }
}
