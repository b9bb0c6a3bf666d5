/*
 * Gives access to Visual Studio menus through the DTE automation object. Initialize stores the DTE
 * and its command bars, and ShutDown clears them along with the lazily built bar collection.
 * GetBar and GetControl first look for an existing wrapper through FindObject and create a new one
 * only when none is found. They use the bar's hash code and the control's InstanceId as keys.
 * CreateControl picks the wrapper class from the Office control type, and CreateControlForCommand
 * adds a command's control through the shell service before wrapping it.
 */
namespace DevExpress.CodeRush.VisualStudio.Menus.Impl10
{
    using System;
    using EnvDTE80;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.CommandBars;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;

    /// <summary>
    /// Provides access to Visual Studio menus.
    /// </summary>
    public class MenuManager10 : MenuManager
    {
        #region Fields

        DTE2 _DTE;
        CommandBars _CommandBars;
        MenuBars _Bars;
        /// <summary>
        /// True only during CreateControlForCommand. While it is set, CreateControl builds buttons
        /// without DTE command bar events.
        /// </summary>
        bool _IsVsCommand;
        #endregion

        #region Constructors
        #endregion

        #region protected and internal methods

        /// <summary>
        /// Must run before any member that uses DTE or CommandBars; a null object is rejected.
        /// </summary>
        protected internal override void Initialize(EnvDTE.DTE applicationObject)
        {
            if (applicationObject == null)
                throw new ArgumentNullException("applicationObject");

            _DTE = (DTE2)applicationObject;
            _CommandBars = (CommandBars)applicationObject.CommandBars;
        }

        /// <summary>
        /// Base shutdown runs first, while the fields are still set.
        /// </summary>
        protected internal override void ShutDown()
        {
            base.ShutDown();

            _CommandBars = null;
            _Bars = null;
            _DTE = null;
        }

        internal CommandBars CommandBars
        {
            get
            {
                return _CommandBars;
            }
        }

        internal DTE2 DTE
        {
            get
            {
                return _DTE;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Returns the DTE command bar events only for buttons. Any other control, or a failure
        /// while asking DTE, gives null.
        /// </summary>
        private EnvDTE.CommandBarEvents GetEventHandler(object ctrl)
        {
            try
            {
                CommandBarButton button = ctrl as CommandBarButton;
                if (button == null) return null;
                return DTE.Events.get_CommandBarEvents(button) as EnvDTE.CommandBarEvents;
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Maps the Office control type to a wrapper. Buttons become MenuButton10, drop-downs and
        /// combo boxes become MenuComboBox10, the split and popup kinds become MenuPopup10, and
        /// anything else becomes a plain MenuControl10. Unlike GetControl, this always creates a
        /// new wrapper.
        /// </summary>
        public override IMenuControl CreateControl(object ctrl)
        {
            if (ctrl == null)
                throw new ArgumentNullException("ctrl");

            CommandBarControl control = ctrl as CommandBarControl;
            if (control == null)
                throw new ArgumentException("ctrl must implement Microsoft.VisualStudio.CommandBars.CommandBarControl", "ctrl");

            switch (control.Type)
            {
                case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButton:
                    if (this._IsVsCommand)
                        return new MenuButton10((CommandBarButton)control);
                    else
                        return new MenuButton10((CommandBarButton)control, this.GetEventHandler(control));
                case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlDropdown:
                case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlComboBox:
                    return new MenuComboBox10((CommandBarComboBox)control);
                case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitDropdown:
                case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitButtonMRUPopup:
                case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitButtonPopup:
                case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlPopup:
                case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicPopup:
                    return new MenuPopup10((CommandBarPopup)control);
                default: return new MenuControl10(control);
            }
        }

        /// <summary>
        /// The zero-based index is shifted to the one-based position the service expects, so 0
        /// becomes 1. No service, a failed HRESULT or a null control gives null. The new control is
        /// wrapped through GetControl with _IsVsCommand set, and the finally block resets the flag
        /// even if wrapping throws. The bar must be a MenuBar10.
        /// </summary>
        public override IMenuControl CreateControlForCommand(string commandName, MenuBar bar, int index)
        {
            index++;

            object oCtrl;
            IVsProfferCommands4 cmds = Package.GetGlobalService(typeof(SVsProfferCommands)) as IVsProfferCommands4;
            if (cmds == null)
                return null;

            if (ErrorHandler.Failed(cmds.AddCommandBarControl(commandName, ((MenuBar10)bar).Bar, (uint)index, 24, out oCtrl)) || oCtrl == null)
                return null;

            this._IsVsCommand = true;
            try
            {
                return GetControl(oCtrl);
            }
            finally
            {
                this._IsVsCommand = false;
            }
        }

        /// <summary>
        /// Looks up a stored wrapper by the bar object's hash code and creates a new MenuBar10 only
        /// on a miss.
        /// </summary>
        public override MenuBar GetBar(object bar)
        {
            if (bar == null)
                throw new ArgumentNullException("bar");

            CommandBar realBar = bar as CommandBar;
            if (realBar == null)
                throw new ArgumentException("bar must implement Microsoft.VisualStudio.CommandBars.CommandBar", "bar");

            MenuBar result = this.FindObject(realBar.GetHashCode()) as MenuBar;
            if (result == null)
                result = new MenuBar10(realBar);
            return result;
        }

        public override IMenuControl GetControl(object ctrl)
        {
            if (ctrl == null)
                throw new ArgumentNullException("ctrl");

            CommandBarControl control = ctrl as CommandBarControl;
            if (control == null)
                throw new ArgumentException("ctrl must implement Microsoft.VisualStudio.CommandBars.CommandBarControl", "ctrl");

            // Reuses an existing wrapper for this InstanceId, so repeated calls for one control
            // return the same object. When a wrapper already exists, _IsVsCommand has no effect.
            IMenuControl result = this.FindObject(control.InstanceId) as MenuControl;
            if (result == null)
                result = CreateControl(control);
            return result;
        }

        public override MenuBarFinder GetMenuBarFinder()
        {
            return new MenuBarFinder10(this, CommandBars);
        }

        /// <summary>
        /// Lets other wrappers in this namespace drop objects from the manager; MenuPopup10 uses it
        /// to drop the wrappers of its children before a move.
        /// </summary>
        internal void RemoveTheObject(MenuObject obj)
        {
            base.RemoveObject(obj);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Built on first access from the command bars stored by Initialize and kept until
        /// ShutDown.
        /// </summary>
        public override MenuBars Bars
        {
            get
            {
                if (_Bars == null)
                    _Bars = new MenuBars10(_CommandBars);
                return _Bars;
            }
        }

        /// <summary>
        /// Looks up the main menu bar by the name "MenuBar" and wraps it through GetBar.
        /// </summary>
        public override MenuBar MainMenuBar
        {
            get
            {
                CommandBar Bar = CommandBars["MenuBar"];
                return GetBar(Bar);
            }
        }
        #endregion
    }
}
