/*
 * A designer-hostable component that stands for one command: it holds naming, menu-placement and
 * registration settings, registers itself through ActionServices once component initialization
 * ends outside design mode, and raises Execute, ShowHelp, BeforeQueryStatus, QueryStatus and
 * CheckAvailability events. Callers drive it through DoExecute, DoQueryStatus and GetAvailability,
 * each of which loads an event-args object cached in a field and raises the matching event.
 * Handler exceptions from every event except CheckAvailability are logged through HandleException
 * and not rethrown. A menu button is either created by CreateMenuButton or attached by
 * AssignMenuButton; only buttons not driven by the host get a click handler, which runs DoExecute.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.Design;
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.CodeRush.Foundation.Parameters;
using DevExpress.CodeRush.VisualStudio.Menus;
using DevExpress.CodeRush.Platform.Diagnostics;
using System.ComponentModel.Composition;

#pragma warning disable RCS1179 // Use operator instead of method.

namespace DevExpress.CodeRush.Engine {
    /// <summary>
    /// InheritedExport makes every subclass discoverable through MEF as an IAction export, and
    /// DefaultEvent makes Execute the event the designer opens by default.
    /// </summary>
    [DefaultEvent("Execute")]
    [InheritedExport(typeof(IAction))]
    public class Action : System.ComponentModel.Component, ISupportInitialize, IAction, IExecutableAction, IActionMenuButtonRegistration {
        bool invisible = false;
        bool latched = false;
        bool ninched = false;
        bool registered = false;
        bool registerInHost = false;
        bool syncHostShortcut = false;
        bool register = false;
        bool registerMenuButton = false;
        /// <summary>
        /// Each of these three is created on first use and then reused by every later call of
        /// OnExecute, OnQueryStatus and GetAvailability respectively, with its values reloaded each
        /// time.
        /// </summary>
        ExecuteEventArgs executeEventArgs = null;
        QueryStatusEventArgs queryStatusArgs = null;
        CheckActionAvailabilityEventArgs availabilityEventArgs = null;
        string commonMenu = null;
        /// <summary>
        /// The one menu button this action currently drives; AssignMenuButton detaches the click
        /// handler from the old button before replacing it.
        /// </summary>
        IMenuButton _MenuButton;
        /// <summary>
        /// True when the current button is host-driven, in which case SetMenuButtonProperties
        /// leaves its caption, action text and shortcut text alone.
        /// </summary>
        bool _IsVsCommand;
        string actionName = String.Empty;
        string buttonText = String.Empty;
        string description = String.Empty;
        int position = 1;
        string parentMenu = String.Empty;
        bool supported = true;
        bool enabled = true;
        /// <summary>
        /// Created once and never replaced, since Parameters has only a getter; the Content
        /// serialization setting makes the designer fill this instance's items rather than assign a
        /// new collection.
        /// </summary>
        ParameterCollection parameters = new ParameterCollection();
        bool allowHostCustomizeShortcut = true;
        bool visibleToUsers = true;
        bool useFeatureUI = true;
        string groupName = String.Empty;

        /// <summary>
        /// Command ids declared by the package's command table; together with ZenmeRixCommandGroup
        /// they mark buttons the host itself drives, which therefore get no click handler here.
        /// </summary>
        static readonly uint[] _VsctCommands = {261, 262, 263, 264, 265, 266, 267, 268, 269, 270, 271};
        static string _GuidZenmeRixCmdString = "{8A876EF1-D6CA-45f1-9F2A-8E26153BDB37}";
        static Guid _GuidZenmeRixPkg = new Guid("{BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79}");
        /// <summary>
        /// Checked by the two-argument IsVsctDefinedCodeRushCommand, so an id from any other
        /// command group is never taken for a package command.
        /// </summary>
        public static readonly Guid ZenmeRixCommandGroup = new Guid(_GuidZenmeRixCmdString);

        public Action() {
        }
        /// <summary>
        /// Adding to the container ties this component's disposal to the container's.
        /// </summary>
        public Action(IContainer container)
            : this() {
            container.Add(this);
        }

        /// <summary>
        /// An action with no name is never registered; a registration exception is logged and not
        /// rethrown, so EndInit still reaches the virtual EndInit hook afterwards.
        /// </summary>
        void RegisterAction() {
            if (!String.IsNullOrEmpty(actionName)) {
                try {
                    // register in host
                    ActionServices.RegisterInitializedAction(this);
                }
                catch (Exception ex) {
                    Log.SendException(String.Format("RegisterIfNeeded: Exception raised calling CodeRush.RegisterCommand for the {0} command.", ActionName), ex);
                }
            }
        }

        /// <summary>
        /// Designer-generated initialization calls this before assigning properties; it only
        /// forwards to the overridable hook.
        /// </summary>
        void ISupportInitialize.BeginInit() {
            this.BeginInit();
        }

        /// <summary>
        /// Registration waits for EndInit because ActionName and the other settings are assigned
        /// between BeginInit and EndInit; in design mode nothing is registered. The subclass hook
        /// runs after registration.
        /// </summary>
        void ISupportInitialize.EndInit() {
            if (!DesignMode)
                RegisterAction();
            this.EndInit();
        }

        /// <summary>
        /// Adds a new button to the container, applies tag, caption and action text as for a
        /// non-host button, and wires the click handler; exceptions are logged and not rethrown,
        /// and CreateMenuButton then checks _MenuButton for null.
        /// </summary>
        void CreateButton(IMenuContainer container) {
            try {
                _MenuButton = container.AddButton();
                SetMenuButtonProperties(false);
                _MenuButton.Click += ehMenuButton_Click;
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }
        /// <summary>
        /// For example, ActionName "Foo" gives the tag "DX.Foo".
        /// </summary>
        string GetTag() {
            return "DX." + ActionName;
        }
        /// <summary>
        /// For example, ActionName "Foo" gives "DX.Action.Foo", the value written to a non-host
        /// button's OnAction.
        /// </summary>
        string DXAction {
            get {
                return "DX.Action." + ActionName;
            }
        }

        string GetShortcutText() {
            return "";
        }
        /// <summary>
        /// Does nothing while no button is attached. Tag and caption are compared ordinally and
        /// written only when they differ. For a host-driven button only the style and tag are set;
        /// caption, OnAction and shortcut text are written only when isVsCommand is false.
        /// </summary>
        void SetMenuButtonProperties(bool isVsCommand) {
            if (_MenuButton == null)
                return;

            _MenuButton.Style = ButtonStyle.IconAndCaption;
            string newTag = GetTag();
            if (!string.Equals(_MenuButton.Tag, newTag, StringComparison.Ordinal))
                _MenuButton.Tag = newTag;

            SetButtonFace();
            _IsVsCommand = isVsCommand;
            if (!_IsVsCommand) {
                if (!String.Equals(_MenuButton.Caption, ButtonText, StringComparison.Ordinal))
                    _MenuButton.Caption = ButtonText;
                _MenuButton.OnAction = DXAction;
                _MenuButton.ShortcutText = GetShortcutText();
            }
        }

        void SetButtonFace() {
        }

        /// <summary>
        /// Matches the id against the command table regardless of command group; AssignMenuButton
        /// uses this form.
        /// </summary>
        bool IsVsctDefinedCodeRushCommand(uint commandId) {
            return _VsctCommands.Contains(commandId);
        }
        /// <summary>
        /// Requires both the package command group and an id from the table; any other group
        /// returns false before the table is searched.
        /// </summary>
        bool IsVsctDefinedCodeRushCommand(Guid commandGroup, uint commandId) {
            if (commandGroup != ZenmeRixCommandGroup)
                return false;
            return _VsctCommands.Contains(commandId);
        }
        /// <summary>
        /// A menu click runs the action with a new, default ActionExecuteInfo, and the Handled
        /// result it gets back is not used.
        /// </summary>
        void ehMenuButton_Click(object sender, MenuButtonClickEventArgs e) {
            ActionExecuteInfo info = new ActionExecuteInfo();
            Parameters.ClearValues();
            DoExecute(info);
        }

        /// <summary>
        /// Empty hooks for subclasses, reached only through the ISupportInitialize methods above.
        /// </summary>
        protected virtual void BeginInit() {
        }
        protected virtual void EndInit() {
        }
        [Description("The name of the action.")]
        [Category("Default")]
        [DefaultValue("")]
        public string ActionName {
            get {
                return this.actionName;
            }
            set {
                this.actionName = value;
            }
        }

        [Description("The text for buttons and menu items associated with this action.")]
        [Category("Default")]
        [DefaultValue("")]
        public string ButtonText {
            get {
                return this.buttonText;
            }
            set {
                this.buttonText = value;
            }
        }

        [Description("A hint associated with this action.")]
        [Category("Default")]
        [System.ComponentModel.Editor(typeof(TextEditor), typeof(UITypeEditor))]
        [DefaultValue("")]
        public string Description {
            get {
                return this.description;
            }
            set {
                this.description = value;
            }
        }

        [Description(@"Sets the position for this action in the specified ParentMenu. The first position is one. If you specify zero for this value, the item will appended to the end of the menu. If you specify a negative number, the menu item position will be calculated from the end of the menu (e.g., if Position equals -1 then this menu item will be inserted before the last entry).")]
        [Category("UI")]
        [DefaultValue(1)]
        public int Position {
            get {
                return position;
            }
            set {
                position = value;
            }
        }

        [Description(@"Sets the name of the parent command bar. If you want to create a menu item for this action, specify the name of the parenting command bar here (e.g., ""Tools""). Note, parent bar is created in CommonMenu.")]
        [Category("UI")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public virtual string ParentMenu {
            get {
                return parentMenu;
            }
            set {
                parentMenu = value;
            }
        }

        [Description("Sets the visibility for this action.")]
        [Category("Default")]
        [DefaultValue(false)]
        public virtual bool Invisible {
            get {
                return invisible;
            }
            set {
                invisible = value;
            }
        }
        
        /// <summary>
        /// Supported, Invisible, Enabled, Latched and Ninched are read by GetQueryStatusFlags after
        /// BeforeQueryStatus has run, which is why changes made in that handler reach the reported
        /// flags.
        /// </summary>
        [Description("Indicates if this action is supported in the current context. You can change this property in a BeforeQueryStatus event handler.")]
        [Category("Default")]
        [DefaultValue(true)]
        public virtual bool Supported {
            get {
                return supported;
            }
            set {
                supported = value;
            }
        }

        [Description("Sets the indeterminate state (neither checked nor cleared) for this command in the current context. You can change this property in a BeforeQueryStatus event handler.")]
        [Category("Default")]
        [DefaultValue(false)]
        public bool Ninched {
            get {
                return ninched;
            }
            set {
                ninched = value;
            }
        }

        [Description("Sets the latched (e.g., selected or checked) state for this command in the current context. You can change this property in a BeforeQueryStatus event handler.")]
        [Category("Default")]
        [DefaultValue(false)]
        public bool Latched {
            get {
                return latched;
            }
            set {
                latched = value;
            }
        }

        [Description("Sets the enabled state for this command in the current context. You can change this property in a BeforeQueryStatus event handler.")]
        [Category("Default")]
        [DefaultValue(true)]
        public bool Enabled {
            get {
                return enabled;
            }
            set {
                enabled = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public bool Registered {
            get {
                return registered;
            }
            set {
                registered = value;
            }
        }

        /// <summary>
        /// AssignMenuButton accepts a button only when the commandId it is given equals this value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public uint HostID { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("CodeRush")]
        [Description("Parameters for this action. Users can specify parameters on the CodeRush Shortcuts options page.")]
        public virtual ParameterCollection Parameters {
            get {
                return this.parameters;
            }
        }

        [Description("Keeps VS shortcut in sync with CodeRush shortcut. Note, opposite is not true. VS shortcut is added as Global key mapping.")]
        [Category("Registration")]
        [DefaultValue(false)]
        public virtual bool SyncHostShortcut {
            get {
                return this.syncHostShortcut;
            }
            set {
                this.syncHostShortcut = value;
            }
        }

        [Description("Shows command on Tools->Options...->Keyboard page. If set to false, user will not be able to customize shortcut for registered Visual Studio command. This option has no effect when RegisterInVS is set to false.")]
        [Category("Registration")]
        [DefaultValue(true)]
        public virtual bool AllowHostCustomizeShortcut {
            get {
                return this.allowHostCustomizeShortcut;
            }
            set {
                this.allowHostCustomizeShortcut = value;
            }
        }

        [Description("Registers this action as a Visual Studio command. If false, you can still bind a keystroke to this action in the CodeRush Options dialog on the Shortcuts page. If true, this action can be available in the Visual Studio Options dialog on the Keyboard page. If you want to place this action in a menu or on a command bar, then you should set this property to true. Otherwise no shortcut text will be displayed on corresponding menu item.")]
        [Category("Registration")]
        [DefaultValue(false)]
        public virtual bool RegisterInHost {
            get {
                return this.registerInHost;
            }
            set {
                this.registerInHost = value;
            }
        }

        [Description("Registers this action with CodeRush. If false, this action may still be available in the Visual Studio Options dialog on the Keyboard page. If you want to place this action in a menu or on a command bar, then you must set this property to true. If true, you can bind a keystroke to this action in the CodeRush Options dialog on the Shortcuts page.")]
        [Category("Registration")]
        [DefaultValue(false)]
        public virtual bool Register {
            get {
                return this.register;
            }
            set {
                this.register = value;
            }
        }

        [Description("Registers this menu button for Visual Studio command. If RegisterInVS is set to true, corresponding shortcut for VS command will be displayed.")]
        [Category("Registration")]
        [DefaultValue(false)]
        public virtual bool RegisterMenuButton {
            get {
                return this.registerMenuButton;
            }
            set {
                this.registerMenuButton = value;
            }
        }

        [Category("UI")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("")]
        public virtual string CommonMenu {
            get {
                return commonMenu;
            }
            set {
                if (commonMenu == value)
                    return;
                commonMenu = value;
            }
        }

        [Category("UI")]
        [Description("If true, this Action will be visible to users, and appear in the command list on the Shortcuts options page, and will also be documented in the user guide. Setting this property to false will prevent this Action from appearing in the command list, however bindings to this Action can still be established by typing in the Action name.")]
        [DefaultValue(true)]
        public virtual bool VisibleToUsers {
            get { return visibleToUsers; }
            set {
                if (visibleToUsers == value)
                    return;
                visibleToUsers = value;
            }
        }

        [Category("UI")]
        [Description("Use Feature UI before execute this action.")]
        [DefaultValue(true)]
        public virtual bool UseFeatureUI {
            get { return useFeatureUI; }
            set {
                if (useFeatureUI == value)
                    return;
                useFeatureUI = value;
            }
        }

        [Description("The name of the action group.")]
        [Category("Default")]
        [DefaultValue("")]
        public virtual string GroupName {
            get {
                return this.groupName;
            }
            set {
                this.groupName = value;
            }
        }

        [Description("Occurs when this action is executed.")]
        public event CommandExecuteEventHandler Execute;
        [Description("Occurs when help is requested for this action.")]
        public event ShowHelpEventHandler ShowHelp;
        /// <summary>
        /// BeforeQueryStatus runs before the default text and flags are filled in, and QueryStatus
        /// runs after, so QueryStatus handlers see and can override the final values.
        /// </summary>
        [Description("Occurs when this action is registered in VS and VS wants to know its state. Handling this allows to set visibility, availability and text of corresponding menu items.")]
        public event QueryStatusEventHandler BeforeQueryStatus;
        [Description("Occurs when this action is registered in VS and VS wants to know its state. Handling this allows to set visibility, availability and text of corresponding menu items.")]
        public event QueryStatusEventHandler QueryStatus;

        /// <summary>
        /// Unlike the other events, an exception from a CheckAvailability handler is not caught
        /// here and reaches the caller of GetAvailability.
        /// </summary>
        [Description("Occurs when CodeRush checks if this action is available for execution.")]
        public event CheckActionAvailabilityEventHandler CheckAvailability;

        /// <summary>
        /// Overridable; the base logs the exception with the event name and ActionName and swallows
        /// it.
        /// </summary>
        protected virtual void HandleException(string eventName, Exception exception) {
            Log.SendException(String.Format("Exception thrown in a handler for the {0} event. Command: {1}.", eventName, ActionName), exception);
        }
        /// <summary>
        /// Fills in only what BeforeQueryStatus handlers left untouched: the text becomes
        /// ButtonText unless TextDirty is set, and the flags are rebuilt unless FlagsDirty is set.
        /// For example, if a handler sets the Enabled property to false and FlagsDirty stays false,
        /// the rebuilt flags lack the Enabled bit.
        /// </summary>
        protected virtual void DoDefaultQueryStatus(QueryStatusEventArgs ea) {
            OnBeforeQueryStatus(ea);
            if (!ea.TextDirty && String.Compare(ea.Text, ButtonText, StringComparison.Ordinal) != 0)
                ea.Text = ButtonText;
            if (!ea.FlagsDirty)
                ea.Flags = GetQueryStatusFlags();
        }
        /// <summary>
        /// Each true property adds its bit; Supported assigns instead of OR-ing, which is the same
        /// because flags still holds None at that point. Example: Supported, Enabled and Latched
        /// true with the rest false gives Supported | Enabled | Latched.
        /// </summary>
        protected virtual ActionQueryStatusFlags GetQueryStatusFlags() {
            ActionQueryStatusFlags flags = ActionQueryStatusFlags.None;

            if (Supported)
                flags = ActionQueryStatusFlags.Supported;
            if (Invisible)
                flags |= ActionQueryStatusFlags.Invisible;
            if (Enabled)
                flags |= ActionQueryStatusFlags.Enabled;
            if (Latched)
                flags |= ActionQueryStatusFlags.Latched;
            if (Ninched)
                flags |= ActionQueryStatusFlags.Ninched;
            return flags;
        }

        /// <summary>
        /// Returns null when the collection yields no parameter for the name, otherwise that
        /// parameter's value as a string.
        /// </summary>
        public string GetParameterValueAsString(string name) {
            Parameter parameter = Parameters[name];
            if (parameter == null)
                return null;
            return parameter.ValueAsStr;
        }
        /// <summary>
        /// Handled is preset to true, so with no ShowHelp handler the info reports Handled as true
        /// and gets its Input and Output back as they were; any handler changes to VarIn, VarOut or
        /// Handled are copied back.
        /// </summary>
        public virtual void DoShowHelp(ActionExecuteInfo info) {
            ShowHelpEventArgs args = new ShowHelpEventArgs();
            args.VarIn = info.Input;
            args.VarOut = info.Output;
            args.Handled = true;
            args.Action = this;
            OnShowHelp(args);
            info.Input = args.VarIn;
            info.Output = args.VarOut;
            info.Handled = args.Handled;
        }
        /// <summary>
        /// A help request goes to DoShowHelp and never raises Execute; otherwise parameter values
        /// from any earlier run are cleared before OnExecute loads the new ones.
        /// </summary>
        public virtual void DoExecute(ActionExecuteInfo info) {
            if (info.Option == ActionPromptOption.Help) {
                DoShowHelp(info);
                return;
            }
            Parameters.ClearValues();
            OnExecute(info);
        }
        public virtual void DoQueryStatus(ActionQueryStatusInfo info) {
            OnQueryStatus(info);
        }
        /// <summary>
        /// Resets the cached args on every call, with Available true and the new parameter string,
        /// so nothing carries over from the previous query; the finally block clears the values
        /// whether the handlers return or throw. With no handler attached the result is true.
        /// </summary>
        public virtual bool GetAvailability(string parameters) {
            if (availabilityEventArgs == null)
                availabilityEventArgs = new CheckActionAvailabilityEventArgs(this);
            availabilityEventArgs.Action = this;
            availabilityEventArgs.Available = true;
            availabilityEventArgs.SetParameters(parameters);
            try {
                return OnCheckAvailability(availabilityEventArgs);
            }
            finally {
                availabilityEventArgs.ClearValues();
            }
        }
        /// <summary>
        /// A null button is ignored. Built-in buttons and those whose id is in the command table
        /// are treated as host-driven: their caption and action text are left alone and no click
        /// handler is wired.
        /// </summary>
        public void AssignMenuButton(IMenuButton button, uint commandId) {
            if (button == null)
                return;

            if (commandId < 0) {
                if ((!String.Equals(button.Caption, ButtonText, StringComparison.Ordinal)) ||
                    (!String.Equals(button.Tag, GetTag(), StringComparison.Ordinal)) ||
                    (!String.Equals(button.OnAction, DXAction, StringComparison.Ordinal)) ||
                    (!String.Equals(button.ShortcutText, GetShortcutText(), StringComparison.Ordinal)))
                    return;
            }
            else {
                // A button for any other command id leaves the current button attached.
                if (HostID != commandId)
                    return;
            }
            // Re-assigning the attached button returns early, which also keeps the click handler
            // from being added a second time.
            if (_MenuButton == button)
                return;

            // Detaching first means a click on the old button no longer runs this action.
            if (_MenuButton != null)
                _MenuButton.Click -= ehMenuButton_Click;

            _MenuButton = button;

            bool isVsCommand = _MenuButton.BuiltIn || IsVsctDefinedCodeRushCommand(commandId);
            SetMenuButtonProperties(isVsCommand);
            if (!isVsCommand)
                _MenuButton.Click += ehMenuButton_Click;
        }
        /// <summary>
        /// With a command name, the active MenuManager is first asked for that command's control; a
        /// menu button from it is marked host-driven and gets no click handler. If it yields no
        /// menu button, or no name is given, a plain button is added and wired to DoExecute.
        /// Returns null for a null container or when no button results; otherwise the button is
        /// moved to position and also kept in _MenuButton.
        /// </summary>
        public IMenuButton CreateMenuButton(string commandName, IMenuContainer container, int position) {
            if (container == null)
                return null;

            if (!String.IsNullOrEmpty(commandName)) {
                IMenuControl menuControl = MenuManager.ActiveManager.CreateControlForCommand(commandName, container, position);
                _MenuButton = menuControl as IMenuButton;
                if (_MenuButton != null)
                    SetMenuButtonProperties(true);
                else
                    CreateButton(container);
            }
            else
                CreateButton(container);

            if (_MenuButton == null)
                return null;
            _MenuButton.MoveTo(position);
            return _MenuButton;
        }

        /// <summary>
        /// With no Execute handler nothing happens, not even parameter loading, and info.Handled
        /// keeps its value. Otherwise info.Parameters are loaded into the collection, handlers run
        /// with the cached args, and their Handled is copied back; a throwing handler is logged and
        /// info.Handled becomes false.
        /// </summary>
        public virtual void OnExecute(ActionExecuteInfo info) {
            // Copying the delegate to a local keeps the null check and the call on the same
            // invocation list even if a handler unsubscribes in between; the other raise methods
            // do the same.
            CommandExecuteEventHandler handlers = Execute;
            if (handlers == null)
                return;
            if (executeEventArgs == null)
                executeEventArgs = new ExecuteEventArgs();
            Parameters.ClearValues();
            Parameters.AssignValues(info.Parameters, "");
            executeEventArgs.SetValues(this, info);
            try {
                handlers(executeEventArgs);
                info.Handled = executeEventArgs.Handled;
            }
            catch (Exception e) {
                info.Handled = false;
                HandleException("Execute", e);
            }
        }

        /// <summary>
        /// A null args gives false and no handler gives true; all handlers share one args object,
        /// so the result is whatever Available holds after the last one runs.
        /// </summary>
        public virtual bool OnCheckAvailability(CheckActionAvailabilityEventArgs args) {
            if (args == null)
                return false;

            CheckActionAvailabilityEventHandler handlers = CheckAvailability;
            if (handlers != null) {
                handlers(args);
                return args.Available;
            }

            return true;
        }

        /// <summary>
        /// With no handler the args keep the Handled value DoShowHelp preset.
        /// </summary>
        public virtual void OnShowHelp(ShowHelpEventArgs ea) {
            ShowHelpEventHandler handlers = ShowHelp;
            if (handlers == null)
                return;
            try {
                handlers(ea);
            }
            catch (Exception e) {
                HandleException("ShowHelp", e);
            }
        }
        /// <summary>
        /// A throwing handler is logged, and DoDefaultQueryStatus still fills in the text and flags
        /// afterwards.
        /// </summary>
        public virtual void OnBeforeQueryStatus(QueryStatusEventArgs ea) {
            QueryStatusEventHandler handlers = BeforeQueryStatus;
            if (handlers == null)
                return;
            try {
                handlers(ea);
            }
            catch (Exception e) {
                HandleException("BeforeQueryStatus", e);
            }
        }

        /// <summary>
        /// A null or empty info.Text is replaced by ButtonText before the args are loaded, so the
        /// default text reaches both events; defaults are applied through DoDefaultQueryStatus and
        /// QueryStatus handlers run last.
        /// </summary>
        public virtual void OnQueryStatus(ActionQueryStatusInfo info) {
            if (queryStatusArgs == null)
                queryStatusArgs = new QueryStatusEventArgs();

            if (string.IsNullOrEmpty(info.Text))
                info.Text = ButtonText;
            queryStatusArgs.SetValues(this, info);
            DoDefaultQueryStatus(queryStatusArgs);


            QueryStatusEventHandler handlers = QueryStatus;
            if (handlers != null) {
                try {
                    handlers(queryStatusArgs);
                }
                catch (Exception ex) {
                    HandleException("QueryStatus", ex);
                }
            }
        }

        /// <summary>
        /// The base returns null; subclasses override it to supply a prefix.
        /// </summary>
        public virtual string CommandPrefix {
            get {
                return null;
            }
        }
    }
}
