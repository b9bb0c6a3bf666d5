/*
 * Stands in for an action whose real implementation is loaded on demand. Nearly every member
 * forwards to the concrete action reached through InternalAction, and the first such access asks
 * the loader engine to load the providing package by ActionName. That package is expected to hand
 * the real action back through RegisterAction, which stores it and passes over the toolbar item,
 * menu button object and VS-command flag the proxy held while it stood alone. ShortcutUpdated,
 * both CreateMenuButton overloads and ToolbarItem check the field directly instead, so they work
 * before loading without triggering it. If loading registers no action, the forwarding members
 * throw DemandLoadException.
 */
#region

using System;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Interop.OLE;
using DevExpress.CodeRush.Menus;
using EnvDTE;

#endregion

namespace DevExpress.CodeRush.Core {
    /// <summary>
    /// Wires up an action discriminated by its name
    /// </summary>
    [ToolboxItem(false)]
    public class ActionProxy : Action {
        /// <summary>
        /// Concrete action supplied by RegisterAction; null until then. Members that must not force
        /// a demand load read this field, not InternalAction.
        /// </summary>
        private Action _InternalAction;

        public ActionProxy() : base() {
        }

        /// <summary>
        /// Goes through InternalAction, so reading the menu button before registration triggers the
        /// demand load and can throw DemandLoadException.
        /// </summary>
        protected internal override IMenuButton MenuButton {
            get { return InternalAction.MenuButton; }
        }

        /// <summary>
        /// Tests the field rather than InternalAction, so a shortcut change on a not-yet-loaded
        /// action is handled by the base class instead of loading the package.
        /// </summary>
        internal override void ShortcutUpdated() {
            if(_InternalAction != null)
                InternalAction.ShortcutUpdated();
            else
                base.ShortcutUpdated();
        }

        [Obsolete("Use CreateMenuButton(string commandName, IMenuContainer container, int position) instead."), EditorBrowsable(EditorBrowsableState.Never)]
        protected internal override IMenuButton CreateMenuButton(Command command, IMenuContainer container, int position) {
            // The base class creates the button for the proxy. If the concrete action is already
            // registered, it gets the same button and VS-command flag at once; otherwise
            // RegisterAction transfers them later.
            IMenuButton menu = base.CreateMenuButton(command, container, position);
            if(_InternalAction != null) {
                _InternalAction.MenuButtonObject = menu;
                _InternalAction.IsVsCommand = IsVsCommand;
            }
            return menu;
        }

        protected internal override IMenuButton CreateMenuButton(string commandName, IMenuContainer container, int position) {
            // Same hand-over as the obsolete overload: the base creates the button, and an
            // already-registered concrete action is given it along with IsVsCommand.
            IMenuButton menu = base.CreateMenuButton(commandName, container, position);
            if(_InternalAction != null) {
                _InternalAction.MenuButtonObject = menu;
                _InternalAction.IsVsCommand = IsVsCommand;
            }
            return menu;
        }

        [Obsolete("Use DoQueryStatus(Interop.OLE.OLECMDTEXTF commandTextFlags, ref Interop.OLE.OLECMDF commandFlags, ref string commandText) instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public override void DoQueryStatus(vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText) {
            InternalAction.DoQueryStatus(neededText, ref status, ref commandText);
        }

        /// <summary>
        /// Like every forwarding member, the first status query loads the providing package. A load
        /// that registers nothing surfaces here as DemandLoadException.
        /// </summary>
        public override void DoQueryStatus(OLECMDTEXTF commandTextFlags, ref OLECMDF commandFlags, ref string commandText) {
            InternalAction.DoQueryStatus(commandTextFlags, ref commandFlags, ref commandText);
        }

        public override void DoShowHelp(ref object aVarIn, ref object aVarOut, ref bool aHandled) {
            InternalAction.DoShowHelp(ref aVarIn, ref aVarOut, ref aHandled);
        }

        [Obsolete("Use DoExecute(OLECMDEXECOPT commandExecOption, ref object varIn, ref object varOut, ref bool handled) instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public override void DoExecute(vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled) {
            InternalAction.DoExecute(executeOption, ref varIn, ref varOut, ref handled);
        }

        public override void DoExecute(OLECMDEXECOPT commandExecOption, ref object varIn, ref object varOut, ref bool handled) {
            InternalAction.DoExecute(commandExecOption, ref varIn, ref varOut, ref handled);
        }

        public override void DoExecute(ActionPromptOption executeOption, ref object varIn, ref object varOut, ref bool handled) {
            InternalAction.DoExecute(executeOption, ref varIn, ref varOut, ref handled);
        }

        public override void DoExecute(ref object aVarIn, ref object aVarOut, ref bool aHandled) {
            InternalAction.DoExecute(ref aVarIn, ref aVarOut, ref aHandled);
        }

        public override void DoExecute(ref object aVarIn, ref object aVarOut) {
            InternalAction.DoExecute(ref aVarIn, ref aVarOut);
        }

        public override void DoExecute(ref object aVarIn) {
            InternalAction.DoExecute(ref aVarIn);
        }

        public override void DoExecute(string[] parameters, ref bool handled) {
            InternalAction.DoExecute(parameters, ref handled);
        }

        public override void DoExecute(string parameters, ref bool handled) {
            InternalAction.DoExecute((parameters), ref handled);
        }

        public override void DoExecute(string aParameters) {
            InternalAction.DoExecute((aParameters));
        }

        public override void DoExecute(ref bool aHandled) {
            InternalAction.DoExecute(ref aHandled);
        }

        public override void DoExecute() {
            InternalAction.DoExecute();
        }

        [Obsolete("Use OnExecute(ActionPromptOption promptOption, ref object varIn, ref object varOut, ref bool handled) instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public override void OnExecute(vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled) {
            InternalAction.OnExecute(executeOption, ref varIn, ref varOut, ref handled);
        }

        public override void OnExecute(ActionPromptOption promptOption, ref object varIn, ref object varOut, ref bool handled) {
            InternalAction.OnExecute(promptOption, ref varIn, ref varOut, ref handled);
        }

        public override bool OnCheckAvailability(CheckActionAvailabilityEventArgs args) {
            return InternalAction.OnCheckAvailability(args);
        }

        public override void OnShowHelp(ShowHelpEventArgs ea) {
            InternalAction.OnShowHelp(ea);
        }

        public override void OnBeforeQueryStatus(QueryStatusEventArgs ea) {
            InternalAction.OnBeforeQueryStatus(ea);
        }

        [Obsolete("Use OnQueryStatus(OLECMDTEXTF commandTextFlags, ref OLECMDF commandFlags, ref string commandText) instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public override void OnQueryStatus(vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText) {
            InternalAction.OnQueryStatus(neededText, ref status, ref commandText);

        }

        public override void OnQueryStatus(OLECMDTEXTF commandTextFlags, ref OLECMDF commandFlags, ref string commandText) {
            InternalAction.OnQueryStatus(commandTextFlags, ref commandFlags, ref commandText);
        }

        /// <summary>
        /// Parameters and the state flags below read and write the concrete action, so even setting
        /// a flag on an unloaded proxy loads the package first.
        /// </summary>
        public override ParameterCollection Parameters {
            get { return InternalAction.Parameters; }
        }
        public override bool Ninched {
            get { return InternalAction.Ninched; }
            set { InternalAction.Ninched = value; }
        }

        public override bool Latched {
            get { return InternalAction.Latched; }
            set { InternalAction.Latched = value; }
        }

        public override bool Enabled {
            get { return InternalAction.Enabled; }
            set { InternalAction.Enabled = value; }
        }

        public override bool Invisible {
            get { return InternalAction.Invisible; }
            set { InternalAction.Invisible = value; }
        }

        public override bool Supported {
            get { return InternalAction.Supported; }
            set { InternalAction.Supported = value; }
        }

        public override bool UseFeatureUI {
            get { return InternalAction.UseFeatureUI; }
            set { InternalAction.UseFeatureUI = value; }
        }

        public override ToolbarAction ToolbarItem {
            // Before registration the value lives in the base storage. RegisterAction copies that
            // base value to the concrete action, so a toolbar item set early carries over.
            get { return (_InternalAction != null) ? InternalAction.ToolbarItem : base.ToolbarItem; }
            set {
                if(_InternalAction != null)
                    InternalAction.ToolbarItem = value;
                else
                    base.ToolbarItem = value;
            }
        }

        [Category("Default")]
        [Description("The name of the action group."), DefaultValue("")]
        public override string GroupName {
            get {
                return InternalAction.GroupName;
            }
            set {
                InternalAction.GroupName = value;
            }
        }

        /// <summary>
        /// Asks the loader to load the package that provides this action by name. Loading is
        /// expected to call RegisterAction. If the field is still null, the lookup fails with
        /// DemandLoadException. When the plug-in may not load here (Restricted), the proxy is also
        /// unregistered from the command service before the throw.
        /// </summary>
        private void DemandConcreteAction() {
            // The result matters only when it is Restricted. For any other outcome, success is
            // judged solely by whether RegisterAction filled the field during this call.
            DemandResult demandResult = CodeRush.LoaderEngine.Demand(DemandType.Action, ActionName);
            if(_InternalAction == null) {
                if(demandResult == DemandResult.Restricted) {
                    CodeRush.Command.Unregister(this);
                }
                throw new DemandLoadException(string.Format("Demand-loaded Action '{0}' not set on package load.", ActionName));
            }
        }
        private Action InternalAction {
            get {
                // While the field stays null, each access repeats the demand. Once it is set,
                // accesses go straight to the concrete action.
                if(_InternalAction == null)
                    DemandConcreteAction();
                return _InternalAction;
            }
        }
        /// <summary>
        /// Passing null clears the field and returns, so the next forwarded call demands again.
        /// Order matters: the proxy's stored toolbar item is copied first. The menu button object
        /// is moved only when the concrete action has none, and the proxy's own MenuButtonObject is
        /// then cleared.
        /// </summary>
        public void RegisterAction(Action action) {
            _InternalAction = action;
            if(_InternalAction == null)
                return;
            _InternalAction.ToolbarItem = base.ToolbarItem;
            if(_InternalAction.MenuButton == null) {
                _InternalAction.MenuButtonObject = MenuButtonObject;
                MenuButtonObject = null;
            }
            // Copied on every registration, even when the menu button was not moved.
            _InternalAction.IsVsCommand = IsVsCommand;
        }
    }
}
