/*
 * Creates and caches menu wrappers (MenuBar10, MenuControl10 and its subclasses) around Visual
 * Studio command bar objects reached through the DTE automation object. GetBar and GetControl
 * first look for an existing wrapper with FindObject (bars by the CommandBar's hash code, controls
 * by InstanceId) and otherwise build one; CreateControl picks the wrapper class from the control
 * type. CreateControlForCommand adds a command's control to a bar through the proffer-commands
 * service, then wraps it with _IsVsCommand set, so such buttons get no CommandBarEvents source.
 * Initialize must run before DTE, CommandBars or Bars are used; ShutDown clears them.
 */
using System;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;

namespace DevExpress.CodeRush.Menus
{
    public class MenuManager10 : MenuManager
    {
        private EnvDTE80.DTE2 _DTE;
        private CommandBars _CommandBars;
        private MenuBars _Bars;
        /// <summary>
        /// True only while CreateControlForCommand is wrapping a control it has just added;
        /// CreateControl reads it, and a finally block resets it.
        /// </summary>
        private bool _IsVsCommand;

        protected override void Initialize(EnvDTE.DTE applicationObject)
        {
            if (applicationObject == null)
                throw new ArgumentNullException("applicationObject");
            // The host object must implement DTE2; otherwise this cast throws
            // InvalidCastException.
            _DTE = (EnvDTE80.DTE2)applicationObject;
            _CommandBars = (CommandBars)((EnvDTE._DTE)applicationObject).CommandBars;
        }

        protected override void ShutDown()
        {
            base.ShutDown();
            _CommandBars = null;
            _Bars = null;
            _DTE = null;
        }

        internal CommandBars CommandBars
        {
            get { return _CommandBars; }
        }

        internal EnvDTE80.DTE2 DTE
        {
            get { return _DTE; }
        }

        /// <summary>
        /// Returns the DTE CommandBarEvents source for a button. The cast throws for any other
        /// control type, and every failure yields null, so the caller then builds a button wrapper
        /// without an event source.
        /// </summary>
        private EnvDTE.CommandBarEvents GetEventHandler(object ctrl)
        {
            try
            {
                CommandBarButton button = (CommandBarButton)ctrl;
                if (button == null)
                    return null;
                return (EnvDTE.CommandBarEvents)DTE.Events.get_CommandBarEvents(button);
            }
            catch
            {
                return null;
            }
        }

        public override IMenuControl CreateControl(object ctrl)
        {
            if (ctrl == null)
                throw new ArgumentNullException("ctrl");

            CommandBarControl control = ctrl as CommandBarControl;
            if (control == null)
                throw new ArgumentException("ctrl must implement Microsoft.VisualStudio.CommandBars.CommandBarControl", "ctrl");

            // Buttons, the dropdown and combo box kinds, and the five popup kinds get dedicated
            // wrappers; any other type falls back to a plain MenuControl10.
            switch (control.Type)
            {
                case MsoControlType.msoControlButton:
                    // Buttons created for Visual Studio commands are wrapped without a
                    // CommandBarEvents source; others get one from GetEventHandler, which may be
                    // null.
                    if (_IsVsCommand)
                        return new MenuButton10((CommandBarButton)control);
                    else
                        return new MenuButton10((CommandBarButton)control, GetEventHandler(control));

                case MsoControlType.msoControlDropdown:
                case MsoControlType.msoControlComboBox:
                    return new MenuComboBox10((CommandBarComboBox)control);

                case MsoControlType.msoControlPopup:
                case MsoControlType.msoControlGraphicPopup:
                case MsoControlType.msoControlButtonPopup:
                case MsoControlType.msoControlSplitButtonPopup:
                case MsoControlType.msoControlSplitButtonMRUPopup:
                    return new MenuPopup10((CommandBarPopup)control);

                default:
                    return new MenuControl10(control);
            }
        }

        [Obsolete("Use CreateControlForCommand(string commandName, MenuBar bar, int index) instead.")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override IMenuControl CreateControlForCommand(EnvDTE.Command command, MenuBar bar, int index)
        {
            // Same steps as the string overload below, taking the name from the command object.
            index++;
            object oConvertedBar;
            IVsProfferCommands4 profferCommands = VisualStudioServices.VsProfferCommands;
            if (profferCommands == null)
                return null;
            if (HResult.Failed(profferCommands.AddCommandBarControl(command.Name, ((MenuBar10)bar).Bar, (uint)index, 24u, out oConvertedBar)) || oConvertedBar == null)
                return null;

            _IsVsCommand = true;
            try
            {
                return GetControl(oConvertedBar);
            }

            finally
            {
                _IsVsCommand = false;
            }
        }

        protected override IMenuControl CreateControlForCommand(string commandName, MenuBar bar, int index)
        {
            // The zero-based index is shifted by one to match the one-based positions used
            // elsewhere, e.g. 0 becomes 1.
            index++;
            object oConvertedBar;
            IVsProfferCommands4 profferCommands = VisualStudioServices.VsProfferCommands;
            if (profferCommands == null)
                return null;
            // A failed HRESULT or no returned control gives null rather than an exception.
            if (HResult.Failed(profferCommands.AddCommandBarControl(commandName, ((MenuBar10)bar).Bar, (uint)index, 24u, out oConvertedBar)) || oConvertedBar == null)
                return null;

            _IsVsCommand = true;
            try
            {
                // GetControl reaches CreateControl only when no wrapper is cached under the new
                // control's InstanceId; the finally block resets the flag even if wrapping throws.
                return GetControl(oConvertedBar);
            }

            finally
            {
                _IsVsCommand = false;
            }
        }

        public override MenuBar GetBar(object bar)
        {
            if (bar == null)
                throw new ArgumentNullException("bar");
            CommandBar realBar = bar as CommandBar;
            if (realBar == null)
                throw new ArgumentException("bar must implement Microsoft.VisualStudio.CommandBars.CommandBar", "bar");

            // A cached wrapper is found by the CommandBar's hash code; when none exists, a new
            // MenuBar10 is built.
            MenuBar result = FindObject(realBar.GetHashCode()) as MenuBar;
            if (result == null)
                result = new MenuBar10(realBar);
            return result;
        }

        public override IMenuControl GetControl(object ctrl)
        {
            if (ctrl == null)
                throw new ArgumentNullException("ctrl");
            CommandBarControl realControl = ctrl as CommandBarControl;
            if (realControl == null)
                throw new ArgumentException("ctrl must implement Microsoft.VisualStudio.CommandBars.CommandBarControl", "ctrl");

            // Controls are looked up by InstanceId, matching MenuControl10.GetHashCode; a miss
            // goes to CreateControl.
            IMenuControl result = FindObject(realControl.InstanceId) as MenuControl;
            if (result == null)
                result = CreateControl(realControl);
            return result;
        }

        public override MenuBarFinder GetMenuBarFinder()
        {
            return new MenuBarFinder10(CommandBars);
        }

        /// <summary>
        /// Exposes the protected RemoveObject to MenuPopup10, which calls it while saving popup
        /// state.
        /// </summary>
        internal void RemoveTheObject(MenuObject obj)
        {
            RemoveObject(obj);
        }

        public override MenuBars Bars
        {
            get
            {
                // Created on first read and kept until ShutDown clears it.
                if (_Bars == null)
                    _Bars = new MenuBars10(_CommandBars);
                return _Bars;
            }
        }

        public override MenuBar MainMenuBar
        {
            get
            {
                // Finds the main menu by the command bar name "MenuBar"; the string indexer comes
                // from the _CommandBars interface.
                CommandBar bar = ((_CommandBars)CommandBars)["MenuBar"];
                return GetBar(bar);
            }
        }
    }
}
