/*
 * Turns one named command into a designer component that can be placed on a form, registered with
 * the command service, shown as a menu or toolbar button, and run. Registration happens in
 * ISupportInitialize.EndInit, once the calling assembly passes the product check. Menu buttons are
 * then created or adopted, and kept in step with the action's name, text, image and shortcut.
 * Execution enters through many DoExecute overloads that set or clear Parameters and meet in
 * OnExecute, which raises Execute. Status queries run BeforeQueryStatus, fill defaults from the
 * state flags, then raise QueryStatus; the query, execute and availability event args are cached
 * per instance and reused on each call.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using DevExpress.CodeRush.Core.Design;
using TextEditor = DevExpress.CodeRush.Core.Design.TextEditor;
using EnvDTE;
using DevExpress.CodeRush.Diagnostics.Commands;
using DevExpress.CodeRush.Interop.OLE;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Controls.Utils.Design;
using DevExpress.ZenmeRix.Controls.Utils;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Execute is the default event, so a designer double-click wires an Execute handler. The
  /// Supported, Invisible, Enabled, Latched and Ninched properties below feed the command flags
  /// reported to the IDE.
  /// </summary>
  [DefaultEvent("Execute")]
  public class Action : Component, ISupportInitialize {
    /// <summary>
    /// Set through the CommandID property, whose setter copies each new value onto the toolbar
    /// item. AssignMenuButton compares it with a passed command id to decide whether a button
    /// belongs to this action.
    /// </summary>
    uint _CommandID = 0;
    bool _SyncCRAndVSShortcuts = false;
    bool _AllowCustomizeVSShortcut = false;
    /// <summary>
    /// Holds the parameter definitions. Most DoExecute overloads assign or clear their values
    /// before Execute is raised, so a handler sees the values of the current call rather than an
    /// earlier one.
    /// </summary>
    ParameterCollection _Parameters = new ParameterCollection();
    bool _Registered = false;
    bool _RegisterInCR = true;
    bool _RegisterInVS = false;
    bool _RegisterMenuButton = true;
    bool _Invisible = false;
    bool _Latched = false;
    bool _Ninched = false;
    string _ActionName = string.Empty;
    string _ButtonText = string.Empty;
    string _Description = string.Empty;
    TransparentBitmap _Image;
    /// <summary>
    /// These three event-args objects are created on first use and then reused, with each call
    /// overwriting the previous call's values. A handler should therefore not keep a reference to
    /// them after it returns.
    /// </summary>
    QueryStatusEventArgs _QueryStatusArgs;
    ExecuteEventArgs _ExecuteEventArgs;
    CheckActionAvailabilityEventArgs _AvailabilityEventArgs;
    /// <summary>
    /// Starts at the first menu slot. When a PositionMenuButton handler places the button,
    /// CreateMenuButton overwrites this with the button's resulting index.
    /// </summary>
    int _Position = 1;
    string _ParentMenu = string.Empty;
    /// <summary>
    /// The one button shown for this action. CreateMenuButton creates it, AssignMenuButton adopts
    /// it, and DeleteMenuButton or Dispose removes it.
    /// </summary>
    IMenuButton _MenuButton;
    VsCommonBar _CommonMenu;
    bool _Supported = true;
    bool _Enabled = true;
    int _ImageIndex = -1;
    /// <summary>
    /// True when the button is driven by the IDE's command: made through CreateControlForCommand,
    /// built in, or tied to a VSCT-defined command id. In that case caption, OnAction and shortcut
    /// text are not written here and no click handler is attached.
    /// </summary>
    bool _IsVsCommand;
    /// <summary>
    /// Created eagerly so the constructor can link it back to this action. The ToolbarItem setter
    /// may later replace it, including with null.
    /// </summary>
    ToolbarAction _ToolbarItem = new ToolbarAction();
    bool _VisibleToUsers = true;
    bool _UseFeatureUI = true;
    string _GroupName = string.Empty;


    /// <summary>
    /// The field initializer has already created the toolbar item, so it has its parent action set
    /// from construction on.
    /// </summary>
    public Action() : base() {
      if (_ToolbarItem != null)
        _ToolbarItem.SetParentAction(this);
    }

    /// <summary>
    /// Adding the component to the container ties its Dispose to the container's, and Dispose is
    /// where the menu button is removed.
    /// </summary>
    public Action(IContainer container) : this() {
      container.Add(this);
    }

    #region ISupportInitialize Members
    void ISupportInitialize.BeginInit() {
      BeginInit();
    }

    /// <summary>
    /// GetCallingAssembly names the assembly that called EndInit through the interface, and that
    /// assembly is passed to the product check. On refusal the error is logged, the action stays
    /// unregistered, and the EndInit hook is not called.
    /// </summary>
    void ISupportInitialize.EndInit() {
      Assembly callingAssembly = Assembly.GetCallingAssembly();
      bool allow = CanRegisterAction(callingAssembly);
      if (!allow) {
        Log.SendError("{0} action is not allowed to register.", _ActionName);
        return;
      }

      // Registration is skipped at design time, for an empty ActionName, and when no command
      // service exists. A failing Register call is logged and swallowed, so the EndInit hook still
      // runs.
      if (!DesignMode && !string.IsNullOrEmpty(_ActionName) && CodeRush.Command != null) {
        try {
          CodeRush.Command.Register(this);
        } catch (Exception exc) {
          Log.SendException(string.Format("RegisterIfNeeded: Exception raised calling CodeRush.RegisterCommand for the {0} command.", _ActionName), exc);
        }
      }
      EndInit();
    }
    #endregion

    /// <summary>
    /// Attached only to buttons this class treats as non-VS. It runs the parameterless DoExecute,
    /// which clears parameter values first.
    /// </summary>
    void ehMenuButton_Click(object sender, MenuButtonClickEventArgs e) {
      DoExecute();
    }

    /// <summary>
    /// Each event-raising method here sends handler exceptions to this method. By the time it runs,
    /// delegates after the failing one in a multicast event have not been called.
    /// </summary>
    protected virtual void HandleException(string aEventName, Exception aException) {
      Log.SendException(string.Format("Exception thrown in a handler for the {0} event. Command: {1}.", aEventName, _ActionName), aException);
    }

    /// <summary>
    /// The default asks ProductManager whether the given assembly may load this action, keyed by
    /// ActionName. Overriders can change that decision.
    /// </summary>
    protected virtual bool CanRegisterAction(Assembly callingAssembly) {
      return ProductManager.CanLoadExtension(callingAssembly, this, _ActionName);
    }
  
    /// <summary>
    /// Hook called from the interface's BeginInit, before any properties are applied.
    /// </summary>
    protected virtual void BeginInit() {
    }

    /// <summary>
    /// Hook called after the registration attempt in the interface's EndInit. It is not reached
    /// when CanRegisterAction refuses.
    /// </summary>
    protected virtual void EndInit() {
    }

    /// <summary>
    /// Buttons whose CommandID IsVsctDefinedCodeRushCommand reports are left in place. Any other
    /// button is unhooked from Click and deleted, and the reference is cleared.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (_MenuButton != null && !CodeRush.Command.IsVsctDefinedCodeRushCommand(CommandID)) {
          _MenuButton.Click -= ehMenuButton_Click;
          _MenuButton.Delete();
          _MenuButton = null;
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Assigns tag and face to every button. Caption, OnAction and shortcut text are written only
    /// for non-VS buttons, and the string properties are assigned only when they differ. The
    /// isVsCommand argument is stored as _IsVsCommand, which later calls such as ShortcutUpdated
    /// consult.
    /// </summary>
    private void SetMenuButtonProperties(bool isVsCommand) {
      if (_MenuButton == null)
        return;
      string tag = GetTag();
      if (!string.Equals(_MenuButton.Tag, tag, StringComparison.Ordinal))
        _MenuButton.Tag = tag;
      SetButtonFace();
      _IsVsCommand = isVsCommand;
      if (!_IsVsCommand) {
        if (!string.Equals(_MenuButton.Caption, _ButtonText, StringComparison.Ordinal))
          _MenuButton.Caption = _ButtonText;
        _MenuButton.OnAction = DXAction;
        _MenuButton.ShortcutText = GetShortcutText();
      }
    }

    /// <summary>
    /// TransparentBitmapHelper picks a 16x16 bitmap from ImageIndex and the Image wrapper. The face
    /// changes only when that bitmap exists, is not empty and is valid; otherwise the button keeps
    /// its current face and style.
    /// </summary>
    private void SetButtonFace() {
      if (_MenuButton == null)
        return;
      TransparentBitmap image = TransparentBitmapHelper.GetAnyBitmap16x16(ImageIndex, _Image);
      if (image != null && image.Bitmap != null && !image.IsEmptyBitmap && image.IsValidBitmap) {
        // Buttons in the Automatic style keep their style; every other style is switched so the
        // image is shown.
        if (_MenuButton.Style != ButtonStyle.Automatic)
          _MenuButton.Style = ButtonStyle.Icon;
        // A separate mask bitmap, when present, is passed along with the image so the button draws
        // its transparent areas.
        if (image.MaskBitmap == null)
          _MenuButton.SetFace(image.Bitmap);
        else
          _MenuButton.SetFace(image.Bitmap, image.MaskBitmap);
      }
    }

    /// <summary>
    /// Joins the key names bound to ActionName with ", ". With no bindings the result is whatever
    /// SeparateValues yields for an empty set.
    /// </summary>
    private string GetShortcutText() {
      return CodeRush.StrUtil.SeparateValues(CodeRush.Key.ActionToKeyNames(_ActionName), ", ");
    }

    /// <summary>
    /// Forwards the command's name. A null command becomes a null name, which takes the
    /// plain-button path.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use CreateMenuButton(string commandName, IMenuContainer container, int position) instead.")]
    protected internal virtual IMenuButton CreateMenuButton(Command command, IMenuContainer container, int position) {
      return CreateMenuButton(command != null ? command.Name : null, container, position);
    }

    /// <summary>
    /// Returns null for a null container. With a command name, the menu system builds a control
    /// tied to that command; without one, or when that control is not an IMenuButton, a plain
    /// button is added and wired to ehMenuButton_Click.
    /// </summary>
    protected internal virtual IMenuButton CreateMenuButton(string commandName, IMenuContainer container, int position) {
      if (container == null)
        return null;
      if (!string.IsNullOrEmpty(commandName)) {
        IMenuControl control = VSCore.Manager.Menus.CreateControlForCommand(commandName, container, position);
        _MenuButton = control as IMenuButton;
        if (_MenuButton != null)
          SetMenuButtonProperties(true);
        else
          CreateButton(container);
      } else {
        CreateButton(container);
      }

      // CreateButton logs and swallows its exceptions, so a failed AddButton arrives here with no
      // button and the caller gets null.
      if (_MenuButton == null)
        return null;
      // A PositionMenuButton handler takes over placement completely, and _Position is read back
      // from where it put the button. Without a handler the button moves to the requested
      // position.
      if (PositionMenuButton != null) {
        PositionMenuButton(new PositionMenuButtonEventArgs(container, _MenuButton));
        _Position = _MenuButton.Index;
      } else {
        _MenuButton.MoveTo(position);
      }
      return _MenuButton;
    }

    /// <summary>
    /// Builds a non-VS button: properties are set with isVsCommand false, then Click is routed to
    /// DoExecute.
    /// </summary>
    void CreateButton(IMenuContainer container) {
      try {
        _MenuButton = container.AddButton();
        SetMenuButtonProperties(false);
        _MenuButton.Click += ehMenuButton_Click;
      } catch (Exception ex) {
        Log.SendException(ex);
      }
    }

    private bool CreateVsCommandButton(string commandName, IMenuContainer container, int position) {
      string barName = string.Empty;
      MenuBar menuBar = container as MenuBar;
      if (menuBar == null && container is IMenuPopup)
        menuBar = (container as IMenuPopup).Bar;
      try {
        barName = menuBar.Name;
        IMenuControl control = VSCore.Manager.Menus.CreateControlForCommand(commandName, menuBar, position);
        _MenuButton = control as IMenuButton;
        SetMenuButtonProperties(true);
      } catch (Exception ex) {
        string message = string.Format("Can not create control for command: {0}, {1}, {2}", commandName, barName, position);
        Log.SendException(message, ex);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Keeps the toolbar item's command id equal to CommandID. It is called from both the CommandID
    /// and ToolbarItem setters, so either order of assignment ends in sync.
    /// </summary>
    void UpdateCommandId() {
      if (_ToolbarItem == null)
        return;
      ToolbarItem.CommandId = CommandID;
    }

    /// <summary>
    /// The OnAction string given to non-VS buttons; for ActionName "Foo" it is "DX.Action.Foo".
    /// </summary>
    string DXAction {
      get { return "DX.Action." + _ActionName; }
    }
    /// <summary>
    /// Unlike AssignMenuButton, this setter swaps the button without touching its Click
    /// subscription or its properties.
    /// </summary>
    internal IMenuButton MenuButtonObject {
      get { return _MenuButton; }
      set { _MenuButton = value; }
    }
    protected internal virtual IMenuButton MenuButton {
      get { return _MenuButton; }
    }
    protected internal bool IsVsCommand {
      get { return _IsVsCommand; }
      set { _IsVsCommand = value; }
    }
    /// <summary>
    /// Each assignment also updates the toolbar item through UpdateCommandId.
    /// </summary>
    protected internal uint CommandID {
      get { return _CommandID; }
      set {
        _CommandID = value;
        UpdateCommandId();
      }
    }
    /// <summary>
    /// Called after key bindings change. It refreshes the shortcut text only on non-VS buttons, and
    /// pushes the binding to the IDE only when the action is registered in VS with
    /// SyncCRAndVSShortcuts on.
    /// </summary>
    internal virtual void ShortcutUpdated() {
      if (_MenuButton != null && !_IsVsCommand)
        _MenuButton.ShortcutText = GetShortcutText();

      if (RegisterInVS && SyncCRAndVSShortcuts)
        CodeRush.Command.UpdateCommandKeyBinding(this);
    }
    /// <summary>
    /// Button tag that identifies this action; for ActionName "Foo" it is "DX.Foo".
    /// </summary>
    internal string GetTag() {
      return "DX." + _ActionName;
    }

    /// <summary>
    /// Adopts an existing button only if it belongs to this action. Without a command id, caption,
    /// tag, OnAction and shortcut text must all equal what this action would write; with one, it
    /// must equal CommandID.
    /// </summary>
    internal void AssignMenuButton(IMenuButton button, uint? commandId) {
      if (button == null)
        return;
      if (!commandId.HasValue) {
        if (string.Compare(button.Caption, ButtonText, StringComparison.Ordinal) != 0
          || string.Compare(button.Tag, GetTag(), StringComparison.Ordinal) != 0
          || string.Compare(button.OnAction, DXAction, StringComparison.Ordinal) != 0
          || string.Compare(button.ShortcutText, GetShortcutText(), StringComparison.Ordinal) != 0)
          return;
      } else if (CommandID != commandId.Value) {
        return;
      }
      // Re-adopting the current button would subscribe Click a second time, so the same button is
      // ignored.
      if (_MenuButton == button)
        return;
      if (_MenuButton != null)
        _MenuButton.Click -= ehMenuButton_Click;
      _MenuButton = button;
      // A built-in button, or one whose command id is VSCT-defined, counts as a VS command. It
      // gets no click handler, and its caption and shortcut are left alone.
      bool isVsCommand = _MenuButton.BuiltIn || (commandId != null && CodeRush.Command.IsVsctDefinedCodeRushCommand(commandId.Value));
      SetMenuButtonProperties(isVsCommand);
      if (!isVsCommand)
        _MenuButton.Click += ehMenuButton_Click;
    }
    /// <summary>
    /// Older DTE signature kept for compatibility; it forwards to the matching OnQueryStatus.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use DoQueryStatus(OLECMDTEXTF commandTextFlags, ref OLECMDF commandFlags, ref string commandText) instead.")]
    public virtual void DoQueryStatus(EnvDTE.vsCommandStatusTextWanted neededText, ref EnvDTE.vsCommandStatus status, ref object commandText) {
      this.OnQueryStatus(neededText, ref status, ref commandText);
    }
    public virtual void DoQueryStatus(OLECMDTEXTF commandTextFlags, ref OLECMDF commandFlags, ref string commandText) {
      this.OnQueryStatus(commandTextFlags, ref commandFlags, ref commandText);
    }
    /// <summary>
    /// Copies the in/out values into a ShowHelpEventArgs and back out. Handled starts true, so it
    /// stays true unless a ShowHelp handler clears it, including when no handler exists.
    /// </summary>
    public virtual void DoShowHelp(ref object aVarIn, ref object aVarOut, ref bool aHandled) {
      ShowHelpEventArgs ea = new ShowHelpEventArgs();
      ea.VarIn = aVarIn;
      ea.VarOut = aVarOut;
      ea.Handled = true;
      ea.Action = this;
      this.OnShowHelp(ea);
      aVarIn = ea.VarIn;
      aVarOut = ea.VarOut;
      aHandled = ea.Handled;
    }
    /// <summary>
    /// Entry point for IDE execution with OLE options. A help request diverts to DoShowHelp and
    /// nothing is executed.
    /// </summary>
    public virtual void DoExecute(Interop.OLE.OLECMDEXECOPT commandExecOption, ref object varIn, ref object varOut, ref bool handled) {
      if (commandExecOption == OLECMDEXECOPT.OLECMDEXECOPT_SHOWHELP) {
        this.DoShowHelp(ref varIn, ref varOut, ref handled);
        return;
      }
      // Any option other than the two prompt values, including the IDE's default, keeps
      // ActionPromptOption.Default.
      ActionPromptOption promptOption = ActionPromptOption.Default;
      if (commandExecOption == OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER)
        promptOption = ActionPromptOption.DoNotPrompt;
      else if (commandExecOption == OLECMDEXECOPT.OLECMDEXECOPT_PROMPTUSER)
        promptOption = ActionPromptOption.PromptUser;
      // The IDE hands the arguments given after the command's name in varIn, as one string of
      // comma-separated values: they are the parameters' values. Without them the values are
      // cleared, so that values assigned by an earlier call don't leak into this execution.
      string arguments = varIn as string;
      if (string.IsNullOrEmpty(arguments))
        Parameters.ClearValues();
      else
        Parameters.AssignValues(arguments);
      DoExecute(promptOption, ref varIn, ref varOut, ref handled);
    }

    /// <summary>
    /// Leaves Parameters as they are, so a direct caller runs with whatever values were last
    /// assigned.
    /// </summary>
    public virtual void DoExecute(ActionPromptOption executeOption, ref object varIn, ref object varOut, ref bool handled) {
      this.OnExecute(executeOption, ref varIn, ref varOut, ref handled);
    }
    /// <summary>
    /// Unlike the OLE overload, this one leaves Parameters untouched and maps the prompt option
    /// later, in the obsolete OnExecute.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use DoExecute(OLECMDEXECOPT commandExecOption, ref object varIn, ref object varOut, ref bool handled) instead.")]
    public virtual void DoExecute(vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled) {
      if (executeOption == vsCommandExecOption.vsCommandExecOptionShowHelp) {
        this.DoShowHelp(ref varIn, ref varOut, ref handled);
        return;
      }
      this.OnExecute(executeOption, ref varIn, ref varOut, ref handled);
    }
    /// <summary>
    /// The overloads without argument text clear parameter values and run with the default prompt
    /// option. They supply throwaway varIn, varOut or handled values where the caller gives none.
    /// </summary>
    public virtual void DoExecute(ref object aVarIn, ref object aVarOut, ref bool aHandled) {
      Parameters.ClearValues();
      DoExecute(ActionPromptOption.Default, ref aVarIn, ref aVarOut, ref aHandled);
    }
    public virtual void DoExecute(ref object aVarIn, ref object aVarOut) {
      bool handled = false;
      Parameters.ClearValues();
      DoExecute(ActionPromptOption.Default, ref aVarIn, ref aVarOut, ref handled);
    }
    public virtual void DoExecute(ref object aVarIn) {
      object varOut = null;
      bool handled = false;
      Parameters.ClearValues();
      DoExecute(ActionPromptOption.Default, ref aVarIn, ref varOut, ref handled);
    }
    /// <summary>
    /// The string and array overloads assign parameter values from the arguments and also pass the
    /// same object on as varIn. A handler can therefore read either the raw arguments or
    /// Parameters.
    /// </summary>
    public virtual void DoExecute(string parameters, ref bool handled) {
      object varIn = parameters;
      Parameters.AssignValues(parameters);
      object varOut = null;
      DoExecute(ActionPromptOption.Default, ref varIn, ref varOut, ref handled);
    }
    public virtual void DoExecute(string[] parameters, ref bool handled) {
      object varIn = parameters;
      Parameters.AssignValues(parameters);
      object varOut = null;
      DoExecute(ActionPromptOption.Default, ref varIn, ref varOut, ref handled);
    }
    public virtual void DoExecute(string aParameters) {
      object varIn = aParameters;
      Parameters.AssignValues(aParameters);
      object varOut = null;
      bool handled = false;
      DoExecute(ActionPromptOption.Default, ref varIn, ref varOut, ref handled);
    }
    public virtual void DoExecute(ref bool aHandled) {
      object varIn = null;
      object varOut = null;
      Parameters.ClearValues();
      DoExecute(ActionPromptOption.Default, ref varIn, ref varOut, ref aHandled);
    }
    public virtual void DoExecute() {
      object varIn = null;
      object varOut = null;
      bool handled = false;
      Parameters.ClearValues();
      DoExecute(ActionPromptOption.Default, ref varIn, ref varOut, ref handled);
    }

    /// <summary>
    /// Reuses one args object: Available is reset to true and the parameters are applied before the
    /// check. Handler exceptions are not caught here and reach the caller.
    /// </summary>
    public virtual bool GetAvailability(string parameters) {
      if (_AvailabilityEventArgs == null)
        _AvailabilityEventArgs = new CheckActionAvailabilityEventArgs(this);
      _AvailabilityEventArgs.Action = this;
      _AvailabilityEventArgs.Available = true;
      _AvailabilityEventArgs.SetParameters(parameters);
      try {
        return OnCheckAvailability(_AvailabilityEventArgs);
      } finally {
        // Runs even when a handler throws, so the parameters set for this check don't remain on
        // the shared args.
        _AvailabilityEventArgs.ClearValues();
      }
    }

    /// <summary>
    /// Does nothing without a button. Otherwise it deletes the button and clears both the reference
    /// and Registered.
    /// </summary>
    public void DeleteMenuButton() {
      if (_MenuButton == null)
        return;
      _MenuButton.Delete();
      _MenuButton = null;
      Registered = false;
    }

    /// <summary>
    /// The image properties don't touch the button, so this call is what brings a changed Image,
    /// ImageBackColor or ImageIndex onto it.
    /// </summary>
    public void UpdateButtonFace() {
      SetButtonFace();
    }

    /// <summary>
    /// The action name doubles as the display text, for example in designer lists.
    /// </summary>
    public override String ToString() {
      return _ActionName;
    }

    /// <summary>
    /// Only the two prompt values are translated. Default, help and any other value keep
    /// ActionPromptOption.Default.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use OnExecute(ActionPromptOption promptOption, ref object varIn, ref object varOut, ref bool handled) instead.")]
    public virtual void OnExecute(vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled) {
      ActionPromptOption promptOption = ActionPromptOption.Default;
      switch (executeOption) {
        case vsCommandExecOption.vsCommandExecOptionPromptUser:
          promptOption = ActionPromptOption.PromptUser;
          break;
        case vsCommandExecOption.vsCommandExecOptionDoPromptUser: // value 2: run without prompting
          promptOption = ActionPromptOption.DoNotPrompt;
          break;
      }
      OnExecute(promptOption, ref varIn, ref varOut, ref handled);
    }

    /// <summary>
    /// Does nothing, and leaves varIn, varOut and handled untouched, when Execute has no handlers.
    /// Otherwise it brackets the handlers with EventNexus before and after notifications.
    /// </summary>
    public virtual void OnExecute(ActionPromptOption promptOption, ref object varIn, ref object varOut, ref bool handled) {
      // Copying the delegate first means a handler removed on another thread between the check and
      // the call cannot leave a null delegate to invoke.
      CommandExecuteEventHandler ehExecute = this.Execute;
      if (ehExecute != null) {
        if (this._ExecuteEventArgs == null)
          _ExecuteEventArgs = new ExecuteEventArgs();
        // Handled is preset to true, so a handler that does not clear it reports the command as
        // handled.
        _ExecuteEventArgs.SetValues(promptOption, this, varIn, varOut, true);
        try {
          EventNexus.OnBeforeActionExecute(_ExecuteEventArgs);
          ehExecute(_ExecuteEventArgs);
          varIn = _ExecuteEventArgs.VarIn;
          varOut = _ExecuteEventArgs.VarOut;
          handled = _ExecuteEventArgs.Handled;
        } catch (Exception ex) {
          handled = false;
          this.HandleException("Execute", ex);
        } finally {
          // The after notification runs even when a handler throws, so before and after stay
          // paired.
          EventNexus.OnAfterActionExecute(_ExecuteEventArgs);
        }
      }
    }

    /// <summary>
    /// Null args report unavailable. With no CheckAvailability handler the action counts as
    /// available; otherwise the handlers' final Available value decides.
    /// </summary>
    public virtual bool OnCheckAvailability(CheckActionAvailabilityEventArgs args) {
      if (args == null)
        return false;
      CheckActionAvailabilityEventHandler handler = this.CheckAvailability;
      if (handler != null) {
        handler(args);
        return args.Available;
      }
      return true;
    }

    /// <summary>
    /// Handler exceptions are logged, and whatever the args hold at that point is copied back by
    /// DoShowHelp.
    /// </summary>
    public virtual void OnShowHelp(ShowHelpEventArgs ea) {
      ShowHelpEventHandler handler = this.ShowHelp;
      if (handler != null) {
        try {
          handler(ea);
        } catch (Exception ex) {
          HandleException("ShowHelp", ex);
        }
      }
    }

    /// <summary>
    /// Runs first in each status query, before the default text and flags are filled. State
    /// properties changed here, such as Enabled, therefore feed GetCommandFlags in the same query.
    /// </summary>
    public virtual void OnBeforeQueryStatus(QueryStatusEventArgs ea) {
      QueryStatusEventHandler handler;
      // An action placed on a named toolbar with a target other than All is enabled only while the
      // active window is a text document. This overwrites Enabled before BeforeQueryStatus
      // handlers run, so a handler can still override it.
      if (ToolbarItem != null && ToolbarItem.PlaceIntoToolbar && !String.IsNullOrEmpty(ToolbarItem.ToolbarName) && ToolbarItem.Target != ToolbalTarget.All)
        Enabled = ToolbarBase.IsTextDocument(CodeRush.Windows.Active);

      handler = this.BeforeQueryStatus;
      if (handler != null) {
        try {
          handler(ea);
        } catch (Exception ex) {
          HandleException("BeforeQueryStatus", ex);
        }
      }
    }
    /// <summary>
    /// DTE-style query with the same order as the OLE version: defaults, then QueryStatus handlers.
    /// The status and action text are then copied out.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use OnQueryStatus(OLECMDTEXTF commandTextFlags, ref OLECMDF commandFlags, ref string commandText) instead.")]
    public virtual void OnQueryStatus(vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText) {
      if (_QueryStatusArgs == null)
        _QueryStatusArgs = new QueryStatusEventArgs();
      _QueryStatusArgs.SetValues(this, neededText, status, commandText);
      DoDefaultQueryStatus(_QueryStatusArgs);
      QueryStatusEventHandler ehQueryStatus = this.QueryStatus;
      if (ehQueryStatus != null) {
        try {
          ehQueryStatus(_QueryStatusArgs);
        } catch (Exception ex) {
          HandleException("QueryStatus", ex);
        }
      }
      status = _QueryStatusArgs.Status;
      commandText = _QueryStatusArgs.ActionText;
    }
    /// <summary>
    /// Fills defaults through DoDefaultQueryStatus, then lets QueryStatus handlers edit the args
    /// directly. Whatever flags and text the args end with are returned to the IDE.
    /// </summary>
    public virtual void OnQueryStatus(OLECMDTEXTF commandTextFlags, ref OLECMDF commandFlags, ref string commandText) {
      if (_QueryStatusArgs == null)
        _QueryStatusArgs = new QueryStatusEventArgs();
      // An empty incoming text is replaced with ButtonText before it is placed on the args.
      if (string.IsNullOrEmpty(commandText))
        commandText = ButtonText;

      _QueryStatusArgs.SetValues(this, commandTextFlags, commandFlags, commandText);
      DoDefaultQueryStatus(_QueryStatusArgs);
      QueryStatusEventHandler ehQueryStatus = this.QueryStatus;
      if (ehQueryStatus != null) {
        try {
          ehQueryStatus(_QueryStatusArgs);
        } catch (Exception ex) {
          HandleException("QueryStatus", ex);
        }
      }
      commandFlags = _QueryStatusArgs.CommandFlags;
      commandText = _QueryStatusArgs.Text;
    }
    /// <summary>
    /// The text is reset to ButtonText and the flags to the state-derived flags only where the args
    /// don't report them as dirty. Values a BeforeQueryStatus handler marked as changed are kept.
    /// </summary>
    protected virtual void DoDefaultQueryStatus(QueryStatusEventArgs ea) {
      OnBeforeQueryStatus(ea);
      if ((!ea.TextDirty) && (string.Compare(ea.Text, ButtonText, StringComparison.Ordinal) != 0))
        ea.Text = ButtonText;
      if (!ea.CommandFlagsDirty)
        ea.CommandFlags = GetCommandFlags();
    }

    protected virtual string GetActionName() {
      return ActionName;
    }

    /// <summary>
    /// Builds the OLE flags from the five state fields. With the defaults, Supported and Enabled on
    /// and the rest off, the result is OLECMDF_SUPPORTED | OLECMDF_ENABLED, which is 1 | 2 = 3;
    /// unsupported adds no flag at all.
    /// </summary>
    protected virtual Interop.OLE.OLECMDF GetCommandFlags() {
      Interop.OLE.OLECMDF result = (Interop.OLE.OLECMDF)0;
      if (_Supported)
        result |= Interop.OLE.OLECMDF.OLECMDF_SUPPORTED;
      if (_Invisible)
        result |= Interop.OLE.OLECMDF.OLECMDF_INVISIBLE;
      if (_Enabled)
        result |= Interop.OLE.OLECMDF.OLECMDF_ENABLED;
      if (_Latched)
        result |= Interop.OLE.OLECMDF.OLECMDF_LATCHED;
      if (_Ninched)
        result |= Interop.OLE.OLECMDF.OLECMDF_NINCHED;
      return result;
    }

    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use GetActionName() instead.")]
    protected virtual object GetNeededText() {
      return ActionName;
    }

    /// <summary>
    /// Unlike GetCommandFlags, an unsupported action gets an explicit Unsupported value, and the
    /// other state flags are then ORed in.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use GetCommandFlags() instead.")]
    protected virtual vsCommandStatus GetStatus() {
      vsCommandStatus result;
      if (_Supported)
        result = vsCommandStatus.vsCommandStatusSupported;
      else
        result = vsCommandStatus.vsCommandStatusUnsupported;
      if (_Invisible)
        result |= vsCommandStatus.vsCommandStatusInvisible;
      if (_Enabled)
        result |= vsCommandStatus.vsCommandStatusEnabled;
      if (_Latched)
        result |= vsCommandStatus.vsCommandStatusLatched;
      if (_Ninched)
        result |= vsCommandStatus.vsCommandStatusNinched;
      return result;
    }

    /// <summary>
    /// Hidden from the designer and not serialized; DeleteMenuButton clears it at run time.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool Registered {
      get { return _Registered; }
      set { _Registered = value; }
    }

    [Category("Registration"), DefaultValue(false),
    Description("Registers this action as a Visual Studio command. If false, you can still bind a keystroke to this action in the CodeRush Options dialog on the Shortcuts page. If true, this action can be available in the Visual Studio Options dialog on the Keyboard page. If you want to place this action in a menu or on a command bar, then you should set this property to true. Otherwise no shortcut text will be displayed on corresponding menu item.")]
    public virtual bool RegisterInVS {
      get { return _RegisterInVS; }
      set { _RegisterInVS = value; }
    }

    [Category("Registration"), DefaultValue(true),
    Description("Registers this action with CodeRush. If false, this action may still be available in the Visual Studio Options dialog on the Keyboard page. If you want to place this action in a menu or on a command bar, then you must set this property to true. If true, you can bind a keystroke to this action in the CodeRush Options dialog on the Shortcuts page.")]
    public virtual bool RegisterInCR {
      get { return _RegisterInCR; }
      set { _RegisterInCR = value; }
    }

    [Category("Registration"), DefaultValue(false),
    Description("Keeps VS shortcut in sync with CodeRush shortcut. Note, opposite is not true. VS shortcut is added as Global key mapping.")]
    public virtual bool SyncCRAndVSShortcuts {
      get { return _SyncCRAndVSShortcuts; }
      set { _SyncCRAndVSShortcuts = value; }
    }

    [Category("Registration"), DefaultValue(false),
    Description("Shows command on Tools->Options...->Keyboard page. If set to false, user will not be able to customize shortcut for registered Visual Studio command. This option has no effect when RegisterInVS is set to false.")]
    public virtual bool AllowCustomizeVSShortcut {
      get { return _AllowCustomizeVSShortcut; }
      set { _AllowCustomizeVSShortcut = value; }
    }

    [Category("Registration"), DefaultValue(true),
    Description("Registers this menu button for Visual Studio command. If RegisterInVS is set to true, corresponding shortcut for VS command will be displayed.")]
    public virtual bool RegisterMenuButton {
      get { return _RegisterMenuButton; }
      set { _RegisterMenuButton = value; }
    }

    [Category("UI"), DefaultValue(""),
  Description("Sets the name of the parenting command bar. If you want to create a menu item for this action, specify the name of the parenting command bar here (e.g., \"Tools\"). Note, parent bar is created in CommonMenu."),
  RefreshProperties(RefreshProperties.All)]
    public virtual string ParentMenu {
      get { return _ParentMenu; }
      set { _ParentMenu = value; }
    }

    /// <summary>
    /// Only a getter: the collection is serialized by content, so the designer fills the existing
    /// instance rather than replacing it.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("CodeRush"), Description("Parameters for this action. Users can specify parameters on the CodeRush Shortcuts options page.")]
    public virtual ParameterCollection Parameters {
      get { return _Parameters; }
    }

    [Category("UI"), Description("Sets the position for this action in the specified ParentMenu. The first position is one. If you specify zero for this value, the item will appended to the end of the menu. If you specify a negative number, the menu item position will be calculated from the end of the menu (e.g., if Position equals -1 then this menu item will be inserted before the last entry)."), DefaultValue(1)]
    public virtual int Position {
      get { return _Position; }
      set { _Position = value; }
    }

    [Category("Default"), DefaultValue(false), Description("Sets the indeterminate state (neither checked nor cleared) for this command in the current context. You can change this property in a BeforeQueryStatus event handler.")]
    public virtual bool Ninched {
      get { return _Ninched; }
      set { _Ninched = value; }
    }

    [Category("Default"), DefaultValue(false), Description("Sets the latched (e.g., selected or checked) state for this command in the current context. You can change this property in a BeforeQueryStatus event handler.")]
    public virtual bool Latched {
      get { return _Latched; }
      set { _Latched = value; }
    }

    [Category("Default"), DefaultValue(true), Description("Sets the enabled state for this command in the current context. You can change this property in a BeforeQueryStatus event handler.")]
    public virtual bool Enabled {
      get { return _Enabled; }
      set { _Enabled = value; }
    }

    [Category("UI"), DefaultValue(null), Description("Sets the bitmap image for this action. Action images are optional, but can be useful for menu items and toolbar buttons inside the IDE.")]
    public virtual Bitmap Image {
      // A null value drops the whole wrapper, including any transparent color. The first non-null
      // bitmap creates a wrapper, and later bitmaps replace the bitmap inside it.
      get { return (_Image == null) ? null : _Image.Bitmap; }
      set {
        if (value == null) {
          _Image = null;
          return;
        }
        if (_Image == null && value != null) {
          _Image = new TransparentBitmap(value);
          return;
        }
        // Replacing only the bitmap keeps the transparent color set earlier through
        // ImageBackColor.
        _Image.Bitmap = value;
      }
    }

    [Category("UI"), Description("Sets the image background color for this action. It is used to determine which color is to be treated as transparent in the bitmap assigned to the Image property.")]
    public virtual Color ImageBackColor {
      get { return (_Image == null) ? Color.Empty : _Image.TransparentColor; }
      // Setting Color.Empty while no bitmap is shown drops the wrapper. Any other color either
      // creates a wrapper holding only the color or updates the existing one, so a color can be
      // set before the image.
      set {
        if (value == Color.Empty && Image == null)
          _Image = null;
        else if (_Image == null)
          _Image = new TransparentBitmap(value);
        else
          _Image.TransparentColor = value;
      }
    }

    /// <summary>
    /// ResetImageBackColor and ResetImage follow the ComponentModel ResetX naming, which lets the
    /// designer's Reset command restore these properties.
    /// </summary>
    public void ResetImageBackColor() {
      if (_Image == null)
        return;
      _Image.TransparentColor = Color.Empty;
    }

    public void ResetImage() {
      _Image = null;
    }

    [Category("Default"), DefaultValue(false), Description("Sets the visibility for this action.")]
    public virtual bool Invisible {
      get { return _Invisible; }
      set { _Invisible = value; }
    }

    [Category("Default"), DefaultValue(true), Description("Indicates if this action is supported in the current context. You can change this property in a BeforeQueryStatus event handler.")]
    public virtual bool Supported {
      get { return _Supported; }
      set { _Supported = value; }
    }

    [Category("Default"), DefaultValue(""), Description("The name of the action.")]
    public virtual string ActionName {
      get { return _ActionName; }
      set { _ActionName = value; }
    }

    [Category("Default"), DefaultValue(""), Description("The name of the action group.")]
    public virtual string GroupName {
      get { return _GroupName; }
      set { _GroupName = value; }
    }

    [Category("Default"), DefaultValue(""), Description("The text for buttons and menu items associated with this action.")]
    public virtual string ButtonText {
      get { return _ButtonText; }
      set { _ButtonText = value; }
    }

    [Category("Default"), DefaultValue(""), Description("A hint associated with this action."), Editor(typeof(TextEditor), typeof(UITypeEditor))]
    public virtual string Description {
      get { return _Description; }
      set { _Description = value; }
    }

    /// <summary>
    /// Exposes the image wrapper itself, which is null when neither an image nor a background color
    /// has been set.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual TransparentBitmap TransparentBitmap {
      get { return _Image; }
    }

    [Category("UI"), Description(""), RefreshProperties(RefreshProperties.All)]
    public virtual VsCommonBar CommonMenu {
      get { return _CommonMenu; }
      set {
        if (_CommonMenu == value)
          return;
        _CommonMenu = value;
      }
    }

    [Category("UI"), Description("If true, this Action will be visible to users, and appear in the command list on the Shortcuts options page, and will also be documented in the user guide. Setting this property to false will prevent this Action from appearing in the command list, however bindings to this Action can still be established by typing in the Action name."), DefaultValue(true)]
    public virtual bool VisibleToUsers {
      get { return _VisibleToUsers; }
      set { _VisibleToUsers = value; }
    }

    [Category("UI"), Description("Use Feature UI before execute this action."), DefaultValue(true)]
    public virtual bool UseFeatureUI {
      get { return _UseFeatureUI; }
      set { _UseFeatureUI = value; }
    }

    /// <summary>
    /// Assigning a new item links it to this action and copies the current CommandID onto it.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("UI")]
    public virtual ToolbarAction ToolbarItem {
      get { return _ToolbarItem; }
      set {
        _ToolbarItem = value;
        if (_ToolbarItem != null)
          _ToolbarItem.SetParentAction(this);
        UpdateCommandId();

      }
    }
    /// <summary>
    /// The shared 16x16 image collection that the ImageList("Images") attribute on ImageIndex
    /// points the designer's editor at.
    /// </summary>
    [TypeConverter(typeof(ImageCollectionImagesConverter)), Browsable(false)]
    public object Images {
      get { return SharedImages.Images16x16; }
    }
    [DefaultValue(-1), Editor(typeof(ImageIndexesEditor), typeof(UITypeEditor)), ImageList("Images")]
    public int ImageIndex {
      get { return _ImageIndex; }
      set { _ImageIndex = value; }
    }

    /// <summary>
    /// Raised by OnExecute between the EventNexus before and after notifications. Handlers read and
    /// write VarIn, VarOut and Handled on the shared args.
    /// </summary>
    [Description("Occurs when this action is executed.")]
    public event CommandExecuteEventHandler Execute;
    public event ShowHelpEventHandler ShowHelp;
    [Description("Occurs when this action is registered in VS and VS wants to know its state. Handling this allows to set visibility, availability and text of corresponding menu items.")]
    public event QueryStatusEventHandler QueryStatus;
    [Description("Occurs when this action is registered in VS and VS wants to know its state. Handling this allows to set visibility, availability and text of corresponding menu items.")]
    public event QueryStatusEventHandler BeforeQueryStatus;
    [Description("Occurs when CodeRush checks if this action is available for execution.")]
    public event CheckActionAvailabilityEventHandler CheckAvailability;
    /// <summary>
    /// When handled, the handler decides where the new button goes, and the button's resulting
    /// index becomes Position.
    /// </summary>
    [Description("Occurs when the menu button for this action is being positioned within its parent menu or toolbar. Handling this, allows precise positioning of the menu button.")]
    public event PositionMenuButtonEventHandler PositionMenuButton;
  }
}
