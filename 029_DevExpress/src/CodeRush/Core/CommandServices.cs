/*
 * Links CodeRush actions to Visual Studio commands. It registers actions as named commands in one
 * command group and maps names to group/ID pairs (and back) through the IDE's name-mapping
 * service. It also answers the shell's QueryStatus and Exec calls by finding the registered action
 * behind a command ID. The Execute overloads route by name, by group and ID, or by a synthetic
 * keystroke; a name that matches an action runs the action rather than a VS command.
 * RegisterWithIDE assigns an action's CommandID first, then syncs key bindings and builds a menu
 * button, because binding sync and command routing both compare against that ID. The VS
 * key-binding list is loaded on first use and then reused.
 */
using EnvDTE;
using EnvDTE80;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Interop.OLE;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using OLECMDF = DevExpress.CodeRush.Interop.OLE.OLECMDF;
using OLECMD = Microsoft.VisualStudio.OLE.Interop.OLECMD;
using OLECMDEXECOPT = Microsoft.VisualStudio.OLE.Interop.OLECMDEXECOPT;
using IOleCommandTarget = Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget;
using OLECMDTEXT = DevExpress.CodeRush.Interop.OLE.OLECMDTEXT;
using OLECMDTEXTF = DevExpress.CodeRush.Interop.OLE.OLECMDTEXTF;
using CommandsLog = DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Commands.Log>;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Exposed under the service name "Commands"; the constructor is internal, so instances are
	/// created only inside this assembly.
	/// </summary>
	public sealed class CommandServices : Service
	{
		/// <summary>
		/// Forms the "CodeRush." prefix that dot-less names gain on registration, lookup and
		/// deletion, and that is stripped again when a command name is mapped back to an action.
		/// </summary>
		private const string STR_ProgID = "CodeRush";
		private const int S_OK = 0;
		/// <summary>
		/// HRESULTs returned to the shell by QueryStatus; unchecked lets these high-bit values fit
		/// in a signed int.
		/// </summary>
		private const int E_INVALIDARG = unchecked((int)0x80070057);
		private const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);
		private const int OLECMDERR_E_UNKNOWNGROUP = unchecked((int)0x80040104);
		/// <summary>
		/// Cache behind VsBindings; once loaded, the same list is returned for the life of the
		/// service.
		/// </summary>
		private GlobalVsBindingList _VsBindings;
		
		// This is a list of commands which are defined in the *.vsct file
		private static readonly uint[] _VsctCommands = new uint[] { 261, 262, 263, 264, 69897, 69898, 69899, 69900, 69901, 69902, 69903, 69904, 69905, 69906, 69907, 69908, 69909, 69910, 69911, 69912, 69913, 69914, 69915, 69916, 69917, 69918, 69919, 
			69920, 69921, 69922, 69925 };

		/// <summary>
		/// Kept as a string so the string overload of Execute can compare a group
		/// case-insensitively and route matching commands back to actions; it is also parsed into
		/// ZenmeRixCommandGroup.
		/// </summary>
		private static string _GuidZenmeRixCmdString = "{8A876EF1-D6CA-45f1-9F2A-8E26153BDB37}";
		/// <summary>
		/// Package GUID passed to AddNamedCommand3 as the owner of every command this service
		/// registers.
		/// </summary>
		private static Guid _GuidZenmeRixPkg = new Guid("{BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79}");
		public static readonly Guid ZenmeRixCommandGroup = new Guid(_GuidZenmeRixCmdString);

		internal CommandServices()
		{
		}

		protected internal override string Name
		{
			get { return "Commands"; }
		}

		/// <summary>
		/// Loads the global binding list on the first read only; if the load returns null, later
		/// reads retry the load.
		/// </summary>
		private GlobalVsBindingList VsBindings
		{
			get
			{
				if (_VsBindings == null)
				{
					_VsBindings = GlobalVsBindingList.LoadFromVisualStudio();
				}
				return _VsBindings;
			}
		}
		/// <summary>
		/// Only an exact 0 result from the mapping service counts as found; any other code,
		/// including other success codes, gives false.
		/// </summary>
		private bool CommandExists(Guid commandGroup, uint commandID)
		{
			string name;
			int result = VisualStudioServices.VsCmdNameMapping.MapGUIDIDToName(ref commandGroup, commandID, 0, out name);
			return result == 0;
		}
		/// <summary>
		/// The string is parsed by the Guid constructor, which throws on a malformed group string.
		/// </summary>
		private bool CommandExists(string commandGroup, uint commandID)
		{
			return CommandExists(new Guid(commandGroup), commandID);
		}
		/// <summary>
		/// Requires both a 0 result and a nonzero ID, so a name that maps to ID 0 counts as
		/// missing; Exists relies on this check.
		/// </summary>
		private bool CommandExists(string commandName)
		{
			Guid cmdGroup; uint cmdID;
			int result = VisualStudioServices.VsCmdNameMapping.MapNameToGUIDID(commandName, out cmdGroup, out cmdID);
			return result == 0 && cmdID != 0;
		}
		/// <summary>
		/// Returns true only when, after the removal call, the name no longer resolves. A thrown
		/// exception or a failed HRESULT is logged and gives false.
		/// </summary>
		private bool DeleteCommand(string commandName, IVsProfferCommands4 profferCommands)
		{
			if (profferCommands == null || !Exists(commandName))
				return false;

			int hr;
			try
			{
				hr = profferCommands.RemoveNamedCommand(commandName);
			}
			catch (Exception Ex)
			{
				CommandsLog.SendException("Failed to remove command " + commandName, Ex);
				return false;
			}
			if (HResult.Failed(hr))
			{
				CommandsLog.SendError("Failed to remove command {0}, hresult = {1:x}", commandName, hr);
				return false;
			}
			return !Exists(commandName);
		}
		/// <summary>
		/// The new name is passed for both new-name arguments. Success is confirmed by the new name
		/// resolving afterwards, not by the HRESULT alone.
		/// </summary>
		private bool RenameCommand(string commandName, string newCommandName, IVsProfferCommands4 profferCommands)
		{
			if (profferCommands == null || !Exists(commandName))
				return false;

			int hr;
			try
			{
				hr = profferCommands.RenameNamedCommand(commandName, newCommandName, newCommandName);
			}
			catch (Exception Ex)
			{
				CommandsLog.SendException("Failed to rename command " + commandName, Ex);
				return false;
			}
			if (HResult.Failed(hr))
			{
				CommandsLog.SendError("Failed to rename command {0}, hresult = {1:x}", commandName, hr);
				return false;
			}
			return Exists(newCommandName);
		}
		/// <summary>
		/// Looks the command up in the DTE Commands collection by name. Any exception from that
		/// lookup, and a missing application object, yield null.
		/// </summary>
		private Command GetCommand(string commandName)
		{
			DTE app = DevExpress.CodeRush.Core.CodeRush.ApplicationObject;
			if (app == null)
				return null;
			try
			{
				return app.Commands.Item(commandName, -1);
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// Registers one named command in the CodeRush group and returns its new ID, or null on an
		/// empty name, a missing proffer service, a failed HRESULT or a zero ID.
		/// </summary>
		private uint? AddNamedCommand(string commandName, string buttonText, string toolTip, bool allowCustomizeVSShortcut)
		{
			if (string.IsNullOrEmpty(commandName))
				return null;

			IVsProfferCommands4 profferCmd = VisualStudioServices.VsProfferCommands;
			if (profferCmd == null)
				return null;

			// A name with no dot gains the prefix, so "Foo" is registered as "CodeRush.Foo", while
			// "Refactor.Foo" is kept as is.
			int idx = commandName.IndexOf(".");
			if (idx == -1) // Prepend ProgID if it's not there already
				commandName = "CodeRush." + commandName;

			int vsHr;
			uint vsCommandID;
			Guid packageGuid = _GuidZenmeRixPkg;
			Guid commandGroup = CommandServices.ZenmeRixCommandGroup;
			object arg = null;
			// The command starts disabled, stays out of the MRU list, gets no default key binding
			// and uses custom text; NoCustomize is added only when the action forbids shortcut
			// customization.
			CommandFlag cFlags = CommandFlag.DefDisabled | CommandFlag.NotInMru | CommandFlag.NoDefKeyBinding | CommandFlag.CustomText;
			if (!allowCustomizeVSShortcut)
				cFlags |= CommandFlag.NoCustomize;
			uint flags = (uint)cFlags;

			uint NoDefaultBtnImage = 0;
			Guid[] categories = null;
			// The same name is passed as both canonical and localized name, with no default button
			// image.
			vsHr = profferCmd.AddNamedCommand3(ref packageGuid, ref commandGroup, commandName, out vsCommandID, commandName, buttonText, toolTip, arg, flags, NoDefaultBtnImage, categories, (uint)1);
			if (HResult.Failed(vsHr) || vsCommandID == 0)
			{
				CommandsLog.SendError("Failed to register command {0} in VS, hresult = {1:x}", commandName, vsHr);
				return null;
			}
			CommandsLog.SendMsg("Registered command {0} in VS, ID = {1}", commandName, vsCommandID);
			return vsCommandID;
		}
		/// <summary>
		/// Resolves IDs within the CodeRush group; the int overload reinterprets the value as uint.
		/// </summary>
		internal string GetCommandName(uint commandID)
		{
			return GetCommandName(ZenmeRixCommandGroup, commandID);
		}
		internal string GetCommandName(int commandID)
		{
			return GetCommandName(ZenmeRixCommandGroup, (uint)commandID);
		}
		/// <summary>
		/// Reverse lookup through the mapping service; a failed HRESULT gives an empty string
		/// rather than null, so callers test with IsNullOrEmpty.
		/// </summary>
		internal string GetCommandName(Guid commandGroup, uint commandID)
		{
			string name;
			int result = VisualStudioServices.VsCmdNameMapping.MapGUIDIDToName(ref commandGroup, commandID, 0, out name);
			if (HResult.Failed(result))
				name = string.Empty;
			return name;
		}
		internal string GetCommandName(Guid commandGroup, int commandID)
		{
			return GetCommandName(commandGroup, (uint)commandID);
		}
		internal string GetCommandName(string commandGroup, int commandID)
		{
			return GetCommandName(new Guid(commandGroup), (uint)commandID);
		}
		/// <summary>
		/// Uses the DTE command's group string and ID, so the parsed name comes from the mapping
		/// service rather than from Command.Name.
		/// </summary>
		internal string GetCommandName(Command command)
		{
			if (command == null)
				throw new ArgumentNullException("command");
			return GetCommandName(command.Guid, command.ID);
		}

		// Returns Action if the commandName is regstered for this Action and null otherwise
		internal Action GetActionForRegisteredCommand(string commandName)
		{
			if (string.IsNullOrEmpty(commandName))
				return null;
			Action action = CodeRush.Actions[commandName];
			if (action == null && commandName.StartsWith(STR_ProgID + "."))
				action = CodeRush.Actions[commandName.Substring(STR_ProgID.Length + 1)]; // remove "CodeRush." prefix
			if (action == null)
				return null;

			return IsCommandRegisteredForAction(commandName, action) ? action : null;
		}

		/// <summary>
		/// Mirrors the action's first CodeRush shortcut onto its VS command. Every early exit after
		/// the command is found clears the VS bindings instead of leaving an old one in place.
		/// </summary>
		internal void UpdateCommandKeyBinding(Action action)
		{
			if (action == null)
				return;
			if (!action.RegisterInVS)
				return;
			if (!action.SyncCRAndVSShortcuts)
				return;

			Command command = Get(action.ActionName);
			if (command == null)
				return;
			if (!IsCommandRegisteredForAction(command.Name, action))
				return;

			// With no enabled CodeRush shortcut, the VS command is left with no bindings, so the
			// two stay in step.
			if (CodeRush.Key.HasEnabledShortcut(action.ActionName) == false)
			{
				command.Bindings = new object[] { };
				return;
			}

			IEnumerable<ICommandKeyBinding> bindings = CodeRush.Key.GetAllBindings(delegate(ICommandKeyBinding ckb) { return ckb.Command == action.ActionName; });
			if (bindings == null || !bindings.Any())
			{
				command.Bindings = new object[] { };
				return;
			}

			ICommandKeyBinding firstBinding = bindings.FirstOrDefault();
			if (firstBinding == null)
			{
				command.Bindings = new object[] { };
				return;
			}

			// The action's own name is passed so the conflict search can tell it apart from other
			// commands; any conflict leaves the command unbound rather than taking a shortcut
			// another command uses.
			VsBindingList bindingsConflict = GetVsCommandConflicts((ShortcutBase)firstBinding.Key1, (ShortcutBase)firstBinding.Key2, action.ActionName);
			if (bindingsConflict != null && bindingsConflict.Count > 0)
			{
				command.Bindings = new object[] { };
				return;
			}

			object[] bind = new object[1];
			// DTE bindings take a scope prefix, so only the first CodeRush binding is applied, in
			// the global scope.
			bind[0] = "Global::" + firstBinding.VisualStudioBindingName;
			try
			{
				command.Bindings = bind;
			}
			catch (Exception Ex)
			{
				command.Bindings = new object[] { };
				CommandsLog.SendException("Failed to set " + firstBinding.VisualStudioBindingName +  " binding for " + command.Name, Ex);
			}
		}
		/// <summary>
		/// Used by AddNamed to return the ID of a name that already exists, and by RegisterWithIDE
		/// to reuse an ID before registering a new command.
		/// </summary>
		internal uint? GetCommandId(string commandName)
		{
			if (string.IsNullOrEmpty(commandName))
				return null;
			Guid commandGroup; uint commandId;
			int result = VisualStudioServices.VsCmdNameMapping.MapNameToGUIDID(commandName, out commandGroup, out commandId);
			// A zero ID counts as not found; for a name with no dot the lookup is retried with the
			// "CodeRush." prefix. A dotted name that fails returns null.
			if (HResult.Failed(result) || commandId == 0)
			{
				if (commandName.IndexOf(".") == -1) // Does not contain delimiter
				{
					commandName = "CodeRush." + commandName; // try add CodeRush.
					result = VisualStudioServices.VsCmdNameMapping.MapNameToGUIDID(commandName, out commandGroup, out commandId);
					if (HResult.Failed(result) || commandId == 0)
						return null;
				}
				else
					return null;
			}
			// Only the ID is returned; the group found by the mapping is not checked here.
			return commandId;
		}
		/// <summary>
		/// The name must equal the action name or its prefixed form: for action "Foo", "Foo" and
		/// "CodeRush.Foo" pass but "Edit.Foo" does not. It must also map into the CodeRush group,
		/// to the same ID stored in action.CommandID.
		/// </summary>
		internal bool IsCommandRegisteredForAction(string commandName, string actionName)
		{
			if (string.IsNullOrEmpty(commandName) || string.IsNullOrEmpty(actionName))
				return false;
			if (!(commandName == actionName || commandName == "CodeRush." + actionName))
				return false;
			Action action = CodeRush.Actions[actionName];
			if (action == null || !action.RegisterInVS)
				return false;
			Guid cmdGroup; uint cmdID;
			int hr = VisualStudioServices.VsCmdNameMapping.MapNameToGUIDID(commandName, out cmdGroup, out cmdID);
			if (HResult.Failed(hr))
				return false;
			if (cmdGroup != ZenmeRixCommandGroup)
				return false;
			return cmdID == action.CommandID;
		}
		/// <summary>
		/// Same checks as the string overload, but with the action already resolved, so no
		/// collection lookup is needed.
		/// </summary>
		internal bool IsCommandRegisteredForAction(string commandName, Action action)
		{
			if (string.IsNullOrEmpty(commandName))
				return false;
			if (action == null || !action.RegisterInVS)
				return false;
			if (!(commandName == action.ActionName || commandName == "CodeRush." + action.ActionName))
				return false;
			Guid cmdGroup; uint cmdID;
			int hr = VisualStudioServices.VsCmdNameMapping.MapNameToGUIDID(commandName, out cmdGroup, out cmdID);
			if (HResult.Failed(hr))
				return false;
			if (cmdGroup != ZenmeRixCommandGroup)
				return false;
			return cmdID == action.CommandID;
		}
		
		/// <summary>
		/// Linear search over the static ID list; the group is not checked in this overload.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsVsctDefinedCodeRushCommand(uint commandId)
		{
			return _VsctCommands.Contains(commandId);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsVsctDefinedCodeRushCommand(Guid commandGroup, uint commandId)
		{
			if (commandGroup != ZenmeRixCommandGroup)
				return false;

			return _VsctCommands.Contains(commandId);
		}
		public bool Execute(string name)
		{
			return Execute(name, string.Empty);
		}
		/// <summary>
		/// An action is preferred over a VS command of the same name. If the action reports itself
		/// unavailable, false is returned with no fallback to the VS command.
		/// </summary>
		public bool Execute(string name, string parameters)
		{
			Action action = CodeRush.Actions[name];
			if (action == null && name.StartsWith(STR_ProgID + "."))
				action = CodeRush.Actions[name.Substring(STR_ProgID.Length + 1)];
			if (action != null)
			{
				if (action.OnCheckAvailability(new CheckActionAvailabilityEventArgs(action)) == false)
					return false;
				action.DoExecute(parameters);
				return true;
			}
			// Only names that match no action reach the DTE command lookup.
			Command cmd = Get(name);
			if (cmd == null)
			{
                CommandsLog.SendWarning("Could not execute command because it does not exist. (Command name: {0})", name);
				return false;
			}
			return Execute(cmd, parameters ?? string.Empty);
		}
		public bool Execute(Command command)
		{
			return Execute(command, string.Empty);
		}
		/// <summary>
		/// Runs the command by name through DTE when it is available. Exceptions are logged and
		/// reported as false; a null parameter string is treated as empty.
		/// </summary>
		public bool Execute(Command command, string parameters)
		{
			if (command == null)
				return false;
			parameters = parameters ?? string.Empty;
			if (!command.IsAvailable)
				return false;
			
			try
			{
				CodeRush.ApplicationObject.ExecuteCommand(command.Name, parameters);
			}
			catch (Exception ex)
			{
				CommandsLog.SendException(string.Format("Exception was occurred while executing command {0}", command.Name), ex);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Builds a synthetic key message aimed at the IDE window, with modifier bits ORed into the
		/// key code, and asks VS to translate it as an accelerator. For example, keyCode 0x4B with
		/// control and shift gives 0x3004B.
		/// </summary>
		public bool Execute(int keyCode, bool control, bool shift, bool alt)
		{
			IVsFilterKeys2 filterKeys = VisualStudioServices.VsFilterKeys2;
			if (filterKeys == null)
				return false;
			int newKeyCode = keyCode;
			if (control)
				newKeyCode |= 0x20000;
			if (shift) 
				newKeyCode |= 0x10000;
			if (alt)
				newKeyCode |= 0x40000;
			MSG[] MsgQueue = { new MSG() };
			// specify which VS window we want to actually get a command for
			MsgQueue[0].hwnd = DevExpress.CodeRush.Core.CodeRush.IDE.Handle;
			// don't need lparam really
			MsgQueue[0].lParam = IntPtr.Zero;
			// specify which key was pressed
			MsgQueue[0].wParam = (System.IntPtr)newKeyCode;
			// specify the message type
			MsgQueue[0].message = (uint)0x100;
			Guid Guid; uint cmdID; int commandTranslated, startsChord;
			// this API returns us the command data for the given window and queue of messages
			int hr = filterKeys.TranslateAcceleratorEx(MsgQueue, (uint)(__VSTRANSACCELEXFLAGS.VSTAEXF_UseTextEditorKBScope | __VSTRANSACCELEXFLAGS.VSTAEXF_AllowModalState), 0, null, out Guid, out cmdID, out commandTranslated, out startsChord);
			// The key name is rebuilt from the original inputs only for the error log.
			if (HResult.Failed(hr))
			{
				string key = CodeRush.Key.GetName(0, keyCode, control, shift, alt);
				CommandsLog.SendError("Failed to execute command for {0}. Error code {1:x}", key, hr);
				return false;
			}
			// True only when VS reports that the key translated to a command.
			return commandTranslated != 0;
		}
		/// <summary>
		/// Format "B" gives the braced form, which matches the stored group string, so the
		/// case-insensitive compare in the string overload can route CodeRush commands to their
		/// actions.
		/// </summary>
		public bool Execute(Guid commandGroup, int commandID)
		{
			return Execute(commandGroup.ToString("B"), commandID);
		}
		public bool Execute(Guid commandGroup, int commandID, string parameters)
		{
			return Execute(commandGroup.ToString("B"), commandID, parameters);
		}

		public bool Execute(string commandGroup, int commandID)
		{
			return Execute(commandGroup, commandID, string.Empty);
		}
		/// <summary>
		/// A null group becomes empty before the DTE lookup. Commands in the CodeRush group go back
		/// through the name overload so the action path applies; other commands are raised directly
		/// when there are no parameters, or executed by name when there are.
		/// </summary>
		public bool Execute(string commandGroup, int commandID, string parameters)
		{
			if (commandGroup == null)
				commandGroup = string.Empty;
			Command cmd = CodeRush.ApplicationObject.Commands.Item(commandGroup, commandID);
			if (cmd == null)
			{
				CommandsLog.SendWarning("Could not execute command because it does not exist. (Command group: {0}, ID: {1})", commandGroup, commandID);
				return false;
			}
			if (string.Compare(commandGroup, _GuidZenmeRixCmdString, true) == 0)
				return Execute(cmd.Name, parameters);
			if (string.IsNullOrEmpty(parameters))
			{
				object noVariant = null; object noVariantOut = null;
				// Raise takes its in and out arguments by ref, so null locals stand in for both.
				CodeRush.ApplicationObject.Commands.Raise(cmd.Guid, cmd.ID, ref noVariant, ref noVariantOut);
				return true;
			}
			else
				return Execute(cmd, parameters);
		}
		/// <summary>
		/// Returns the cached list, which is null when VS could not supply one.
		/// </summary>
		public VsBindingList GetVsCommandBindings()
		{
			return VsBindings;
		}
		public VsBindingList GetVsCommandConflicts(ShortcutBase key1, ShortcutBase key2)
		{
			return GetVsCommandConflicts(key1, key2, string.Empty);
		}
		/// <summary>
		/// Returns null when no binding list could be loaded. The two-key overload passes an empty
		/// action name; UpdateCommandKeyBinding passes the action's own name.
		/// </summary>
		public VsBindingList GetVsCommandConflicts(ShortcutBase key1, ShortcutBase key2, string actionName)
		{
			if (VsBindings == null)
				return null;
			return VsBindings.GetConflicts(key1, key2, actionName);
		}
		/// <summary>
		/// Exec path from the shell: the group/ID pair is mapped to a name, and only an action
		/// still registered for that command runs. Parameter values are cleared first so values
		/// from an earlier run are not reused; when no action matches, handled is left untouched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ExecuteAction(Guid commandGroup, uint commandId, OLECMDEXECOPT commandExecOption, ref object varIn, ref object varOut, ref bool handled)
		{
			string actionName = GetCommandName(commandGroup, commandId);
			Action action = GetActionForRegisteredCommand(actionName);
			if (action != null)
			{
				action.Parameters.ClearValues();
				action.DoExecute((Interop.OLE.OLECMDEXECOPT)commandExecOption, ref varIn, ref varOut, ref handled);
			}
		}
		/// <summary>
		/// Accepts exactly one command per call. The text buffer is optional: when present, its
		/// requested flags and current text replace the default ButtonText, and text is written
		/// back only if some was requested.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int QueryStatus(Guid commandGroup, uint count, OLECMD[] commands, IntPtr cmdText)
		{
			try
			{
				if (commandGroup != ZenmeRixCommandGroup)
					return OLECMDERR_E_UNKNOWNGROUP;
				if (count != 1 || commands == null || commands.Length != 1)
					return E_INVALIDARG;
				string actionName = GetCommandName(commandGroup, commands[0].cmdID);
				if (string.IsNullOrEmpty(actionName))
					return OLECMDERR_E_NOTSUPPORTED;
				Action action = GetActionForRegisteredCommand(actionName);
				if (action == null)
					return OLECMDERR_E_NOTSUPPORTED;
				OLECMDTEXTF neededText = 0;
				string actionText = action.ButtonText;
				if (cmdText != IntPtr.Zero)
				{
					neededText = OLECMDTEXT.GetFlags(cmdText);
					actionText = OLECMDTEXT.GetText(cmdText);
				}
				OLECMDF status = 0;
				action.DoQueryStatus(neededText, ref status, ref actionText);
				commands[0].cmdf = (uint)status;
				if (neededText != 0)
					OLECMDTEXT.SetText(cmdText, actionText);
				return S_OK;
			}
			catch (Exception Ex)
			{
				CommandsLog.SendException(Ex);
				return OLECMDERR_E_NOTSUPPORTED;
			}
		}
		/// <summary>
		/// Looks the action up by name only, without checking its VS command registration.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), System.Obsolete("Use ExecuteAction(Guid pguidCmdGroup, uint commandId, uint commandExecOption, string parameters) instead.")]
		public void ExecuteAction(string actionName, vsCommandExecOption options, ref object varIn, ref object varOut, ref bool handled)
		{
			Action action = CodeRush.Actions[actionName];
			if (action != null)
			{
				action.Parameters.ClearValues();
				action.DoExecute(options, ref varIn, ref varOut, ref handled);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never), System.Obsolete("Use QueryStatus(Guid commandGroup, uint count, OLECMD[] commands, IntPtr cmdText) instead.")]
		public void QueryStatus(string actionName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{
			Action action = CodeRush.Actions[actionName];
			if (action != null)
				action.DoQueryStatus(neededText, ref status, ref commandText);
		}
		/// <summary>
		/// Adds a proxy to the action collection only when no action of that name exists. Unlike
		/// Register, it does not call the loader or register with the IDE.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RegisterActionProxy(ActionProxy actionProxy)
		{
			if (actionProxy == null)
				throw new ArgumentNullException("actionProxy");
			if (!actionProxy.RegisterInCR)
				return;
			if (actionProxy.ActionName.Length == 0)
				throw new ArgumentException("actionProxy.ActionName is empty.", "actionProxy");

			Action action = CodeRush.Actions[actionProxy.ActionName];
			if (action == null)
				CodeRush.Actions.Add(actionProxy);
			else
			{ // Action with this name already exists
                CommandsLog.SendWarning("Action \"{0}\" already registered.", action.ActionName);
			}
		}

		/// <summary>
		/// Order matters: the action is added to the collection, then to the loader, and is
		/// registered with the IDE here only if CodeRush has already finished loading.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Register(Action action)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			if (action.Registered)
				return; // Already registered. Do nothing.

			if (!action.RegisterInCR)
				return; // Do not register. Do nothing.

			if (action.ActionName.Length == 0)
				throw new ArgumentException("action.ActionName is empty.", "action");

			Action oldAction = CodeRush.Actions[action.ActionName];
			if (oldAction == null)
			{ // Did not find an existing action
				CodeRush.Actions.Add(action);
				CodeRush.LoaderEngine.RegisterAction(action);

				if (CodeRush.IsLoaded)
				{ // CodeRush has already been loaded
					RegisterWithIDE(action);
				}
			}
			else
			{ // Action with this name already exists
				// The exact type is compared, so a subclass of ActionProxy is treated as a
				// distinct action and only logged as a duplicate.
				if (oldAction.GetType() == typeof(ActionProxy))
				{ // This registration is for a stub/proxy
					ActionProxy actionProxy = (ActionProxy)oldAction;
					actionProxy.RegisterAction(action);
				}
				else
				{ // Two different actions with the same name
                    CommandsLog.SendWarning("Action \"{0}\" already registered.", oldAction.ActionName);
				}
			}
		}
		/// <summary>
		/// Iterates an array copy of the collection rather than the live collection while each
		/// action is registered.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RegisterAllWithIDE()
		{
			ActionCollection actions = CodeRush.Actions;
			Action[] actionArray = actions.ToArray();
			foreach (Action action in actionArray)
				RegisterWithIDE(action);
		}
		/// <summary>
		/// Registered is set before any work, so an action whose command cannot be added, or whose
		/// registration throws, stays marked and is skipped on later calls.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RegisterWithIDE(Action action)
		{
			try
			{
				if (action == null)
					return;
				if (action.Registered)
					return; // Already registered. Do nothing.
				action.Registered = true;
				uint? commandId = null;
				if (action.RegisterInVS)
				{ // Command name should be registered in VS
					commandId = GetCommandId(action.ActionName);
					if (commandId == null)
						commandId = AddNamed(action.ActionName, action.ButtonText, action.Description, action.AllowCustomizeVSShortcut);
					// Returning here also skips menu creation, so a VS-registered action gets no
					// menu button without a command ID.
					if (commandId == null)
						return; // Failed to Add
					action.CommandID = commandId.Value; // can set hotkeys after this point

					if (action.SyncCRAndVSShortcuts)
						UpdateCommandKeyBinding(action);
				}
				// Actions not registered in VS still get a menu button, with a null command ID.
				if (action.RegisterMenuButton)
					CreateMenuButton(action, commandId);
			}
			catch (Exception Ex)
			{
				string message = string.Format("Can not register action: {0}", action.ActionName);
                CommandsLog.SendException(message, Ex);
			}
		}
		/// <summary>
		/// Works out the underlying bar, either directly or through a popup's Bar. It searches by
		/// command name when one is known and by button caption otherwise, so actions without a VS
		/// command match on caption.
		/// </summary>
		private bool IsMenuControlCreated(IMenuContainer container, Action action, string commandName, out IMenuControl control)
		{
			control = null;
			if (container == null)
				return false;

			MenuBar bar = container as MenuBar;
			if (bar == null && container is IMenuPopup)
				bar = (container as IMenuPopup).Bar;
			if (bar == null)
				return false;

			if (!string.IsNullOrEmpty(commandName))
				control = bar.FindByCommandName(commandName);
			else
				control = bar.FindByCaption(action.ButtonText);

			return control != null;
		}
		/// <summary>
		/// Picks the container for the button: first the action's common bar, then the parent-menu
		/// caption, creating a container if needed. An existing matching control is reused instead
		/// of being duplicated.
		/// </summary>
		private void CreateMenuButton(Action action, uint? commandId)
		{
			string parentMenuCaption = action.ParentMenu;
			bool noParentMenu = String.IsNullOrEmpty(parentMenuCaption);
			if (action.CommonMenu == VsCommonBar.None && noParentMenu)
				return; // Have nothing to create menu for
			IMenuContainer menuBar = null;
			if (action.CommonMenu != VsCommonBar.None)
				menuBar = FindMenuBar(action);
			// Records whether the parent caption should be searched inside a common bar (true) or
			// resolved from the main menu (false).
			bool commonBarParentMenu = true;
			if (menuBar == null)
			{
				if (noParentMenu)
					return;
				commonBarParentMenu = false;
				// With no common bar but a parent caption, the search starts from the main menu
				// bar.
				menuBar = DevExpress.CodeRush.Core.CodeRush.Menus.Main; // Create all parent menus in Main menu bar
			}

			if (!noParentMenu)
			{
				if (commonBarParentMenu)
				{ // Look for custom submenu
					// Inside a common bar, a missing submenu is created on the spot.
					IMenuContainer parentMenu = menuBar.FindByCaption(parentMenuCaption) as IMenuContainer;
					if (parentMenu == null)
						menuBar = CodeRush.Menus.CreateMenuContainer(menuBar as MenuBar, parentMenuCaption);
					else
						menuBar = parentMenu;
				}
				else
				{ // !commonBarParentMenu
					// Search in CodeRush menu
					if (parentMenuCaption == "DevExpress")
					{
						parentMenuCaption = DevExpress.CodeRush.Core.CodeRush.Menus.ZenmeRixMenuName;
						menuBar = CodeRush.Menus.ZenmeRix;
					}
					else if (parentMenuCaption == "ToolWindows")
					{
						parentMenuCaption = CodeRush.Menus.ToolWindowsMenuName;
						menuBar = CodeRush.Menus.ToolWindows;
					}
					else if (parentMenuCaption == "Support")
					{
						parentMenuCaption = CodeRush.Menus.SupportMenuName;
						menuBar = CodeRush.Menus.Support;
					}
					else
					{
						menuBar = FindInsideMainMenu(parentMenuCaption);
					}

					// Search in all bars
					if (menuBar == null)
						menuBar = FindMenuBar(parentMenuCaption);
					// Search in main menu
					if (menuBar == null)
						menuBar = GetMenuWithCaption(parentMenuCaption);
				}
				// Only main-menu lookups create a new top-level container when nothing was found.
				if (menuBar == null && !commonBarParentMenu)
					// If no parent menu was found then try to create custom menu
					menuBar = CodeRush.Menus.CreateMenuContainer(CodeRush.Menus.Main, parentMenuCaption);
			}

			if (menuBar == null)
			{
                CommandsLog.SendError("Could not create Action's menu item because its ParentMenu (\"{0}\") does not exist.", parentMenuCaption);
				return;
			}

			// A null ID gives a null name, so IsMenuControlCreated falls back to a caption match.
			string commandName = commandId != null ? GetCommandName(commandId.Value) : null;
			IMenuControl control;
			// A control that is found but is not a button leaves the action without a button
			// assignment and creates nothing new.
			if (IsMenuControlCreated(menuBar, action, commandName, out control))
			{
				IMenuButton button = control as IMenuButton;
				if (button != null)
					action.AssignMenuButton(button, commandId);
				return;
			}

			int position = CorrectMenuButtonPosition(action, menuBar);
			IMenuControl menuControl = action.CreateMenuButton(commandName, menuBar, position);
		}
		/// <summary>
		/// Checks top-level popups of the main menu only. It compares each popup's bar Name
		/// case-sensitively and returns the popup as a container.
		/// </summary>
		private IMenuContainer FindInsideMainMenu(string parentMenuCaption)
		{
			if (string.IsNullOrEmpty(parentMenuCaption))
				return null;

			MenuBar main = CodeRush.Menus.Main;
			if (main == null)
				return null;

			foreach (IMenuControl control in main)
			{
				if (control == null)
					continue;

				IMenuPopup popup = control as IMenuPopup;
				if (popup == null)
					continue;

				MenuBar menuBar = popup.Bar;
				if (menuBar == null)
					continue;

				string name = menuBar.Name;
				if (string.IsNullOrEmpty(name))
					continue;

				if (string.Compare(parentMenuCaption, name, false) == 0)
				{
					IMenuContainer container = control as IMenuContainer;
					return container;
				}
			}
			return null;
		}
		/// <summary>
		/// Turns a 1-based, possibly negative, Position into the 0-based index for Insert. With
		/// Count 5: Position 2 gives 1, Position 0 gives 4, Position -2 gives 2, Position -10 gives
		/// 0 and Position 9 gives 4. With Count 0 the result is always 0.
		/// </summary>
		private static int CorrectMenuButtonPosition(Action action, IMenuContainer menuContainer)
		{
			int result = action.Position;
			if (result < 1) // Position is correct only starting from 1
			{ // Set position from the end (because "Position" could be negative)
				result = menuContainer.Count + action.Position;
				if (result < 1)
					result = 1; // Could not count it from the end, count it from the beginning
			}
			else if (result > menuContainer.Count)
			{ // Set position at the end
				result = menuContainer.Count;
			}
			if (result > 0)
				result--; // Position for IMenuContainer.Insert argument is started from 0
			return result;
		}
		/// <summary>
		/// Indexes the bar collection by the action's CommonMenu value.
		/// </summary>
		private static IMenuContainer FindMenuBar(Action action)
		{
			if (action == null)
				return null;
			return DevExpress.CodeRush.VSCore.Manager.Menus.Bars[action.CommonMenu];
		}
		/// <summary>
		/// Indexes the bar collection by caption; an empty caption gives null without a lookup.
		/// </summary>
		private static IMenuContainer FindMenuBar(string parentMenuCaption)
		{
			if (string.IsNullOrEmpty(parentMenuCaption))
				return null;
			return CodeRush.Menus.Bars[parentMenuCaption];
		}
		/// <summary>
		/// Any exception, including one from a missing main menu, is logged and treated as not
		/// found.
		/// </summary>
		private IMenuContainer GetMenuWithCaption(string caption)
		{
			try
			{
				MenuBar main = CodeRush.Menus.Main;
				IMenuContainer container = main.FindByCaption(caption, true) as IMenuContainer;
				return container;
			}
			catch (Exception Ex)
			{
				CommandsLog.SendException(string.Format("Exception while trying to find menu with caption {0}", caption), Ex);
				return null;
			}
		}
		/// <summary>
		/// Does nothing while the application object is absent. Otherwise it deletes the VS
		/// command, if the action name resolves, before removing the action from the collection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Unregister(Action action)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			// Macro should call register/Unregister commands when the app is up and running.
			if (DevExpress.CodeRush.Core.CodeRush.ApplicationObject == null)
				return;
			if (Exists(action.ActionName))
				Delete(action.ActionName);
			CodeRush.Actions.Remove(action);
		}
		/// <summary>
		/// Returns the DTE Command object rather than an ID, and always allows shortcut
		/// customization.
		/// </summary>
		[Obsolete("Use AddNamed(string commandName, string buttonText, string toolTip, bool allowCustomizeVSShortcut) instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Command AddNamed(string commandName, string buttonText, string toolTip)
		{
			if (Exists(commandName))
				return Get(commandName);
			try
			{
				AddNamedCommand(commandName, buttonText, toolTip, true);
				return GetCommand(commandName);
			}
			catch (Exception Ex)
			{
				CommandsLog.SendException(Ex);
				return null;
			}
		}
		/// <summary>
		/// An existing name returns its current ID instead of adding a duplicate; exceptions from
		/// registration are logged and give null.
		/// </summary>
		public uint? AddNamed(string commandName, string buttonText, string toolTip, bool allowCustomizeVSShortcut)
		{
			if (Exists(commandName))
				return GetCommandId(commandName);
			try
			{
				return AddNamedCommand(commandName, buttonText, toolTip, allowCustomizeVSShortcut);
			}
			catch (Exception Ex)
			{
				CommandsLog.SendException(Ex);
				return null;
			}
		}
		/// <summary>
		/// Returns false when the proffer service is missing or the command does not exist.
		/// </summary>
		public bool Rename(string commandName, string newCommandName)
		{
			IVsProfferCommands4 profferCmd = VisualStudioServices.VsProfferCommands;
			if (profferCmd == null)
				return false;
			return RenameCommand(commandName, newCommandName, profferCmd);
		}
		/// <summary>
		/// Tries the name as given, then only for dot-less names retries with the prefix: "Foo"
		/// falls back to "CodeRush.Foo", while "Edit.Foo" is not retried.
		/// </summary>
		public bool Delete(string commandName)
		{
			IVsProfferCommands4 profferCmd = VisualStudioServices.VsProfferCommands;
			if (profferCmd == null)
				return false;
			if (DeleteCommand(commandName, profferCmd))
				return true;
			// Handle prefix conversions
			int i = commandName.IndexOf(".");
			if (i >= 0)
				return false;
			return DeleteCommand(STR_ProgID + "." + commandName, profferCmd);
		}
		public void DeleteAllStartingWith(string prefix)
		{
			DeleteAllStartingWith(prefix, STR_ProgID, new string[] { });
		}
		public void DeleteAllStartingWith(string prefix, string[] exceptions)
		{
			DeleteAllStartingWith(prefix, STR_ProgID, exceptions);
		}
		public void DeleteAllStartingWith(string prefix, string category)
		{
			DeleteAllStartingWith(prefix, category, new string[] { });
		}
		/// <summary>
		/// Deletes every command whose mapped name starts with category + "." + prefix, so
		/// "CodeRush" with "Temp" matches "CodeRush.Temp1". Exceptions must match the full name
		/// exactly.
		/// </summary>
		public void DeleteAllStartingWith(string prefix, string category, string[] exceptions)
		{
			if (prefix == null)
				throw new ArgumentNullException("prefix");
			if (category == null)
				throw new ArgumentNullException("category");
			if (exceptions == null)
				throw new ArgumentNullException("exceptions");
			string commandToMatch = category + "." + prefix;
			Commands vsCommands = CodeRush.ApplicationObject.Commands;
			int n = vsCommands.Count;
			// Walks from Count down to 1 so that deleting an item does not shift the indexes still
			// to be visited.
			for (int i = n; i >= 1; i--) // collection is one based
			{
				Command command = vsCommands.Item(i, -1); // get command by index (not by ID)
                string commandName = GetCommandName(command);
                if (commandName != null && commandName.StartsWith(commandToMatch))
				{
					if (exceptions.Length > 0)
					{
						bool skip = false;
						for (int j = 0; j < exceptions.Length; j++)
						{
							if (commandName == exceptions[j])
							{
								skip = true;
								break;
							}
						}
						if (skip)
							continue;
					}
					command.Delete();
				}
			}
		}
		/// <summary>
		/// Returns the first match in DTE enumeration order, or null; unlike DeleteAllStartingWith,
		/// nulls are not rejected here.
		/// </summary>
		public Command GetFirstStartingWith(string prefix, string category)
		{
			string commandToMatch = category + "." + prefix;
			foreach (Command command in CodeRush.ApplicationObject.Commands)
			{
				string commandName = GetCommandName(command);
				if (commandName != null && commandName.StartsWith(commandToMatch))
				{
					return command;
				}
			}
			return null;
		}
		public bool Exists(string commandName)
		{
			return CommandExists(commandName);
		}
		/// <summary>
		/// Depth-first search of popups, matching the popup bar's Name case-sensitively. Recursion
		/// enters only popups, and the first match found wins.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IMenuPopup FindPopup(MenuBar bar, string name, bool recursive)
		{
			IMenuPopup menuPopup = null;
			foreach (IMenuControl iterControl in bar)
			{
				if (iterControl is IMenuPopup)
				{
					IMenuPopup iterPopup = (IMenuPopup)iterControl;
					if (string.Compare(name, iterPopup.Bar.Name) == 0)
					{
						menuPopup = iterPopup;
						break;
					}
					if (recursive)
					{
						menuPopup = FindPopup(iterPopup.Bar, name, recursive);
						if (menuPopup != null)
							break;
					}
				}
			}
			return menuPopup;
		}
		/// <summary>
		/// An empty category uses the name alone. The name must map with a 0 result before the DTE
		/// lookup runs; a zero ID is not rejected here.
		/// </summary>
		public Command Get(string name, string category)
		{
			string commandName = string.IsNullOrEmpty(category)
				? name
				: category + "." + name;
			Guid cmdGroup; uint cmdID;
			int result = VisualStudioServices.VsCmdNameMapping.MapNameToGUIDID(commandName, out cmdGroup, out cmdID);
			if (result != 0)
				return null;
			return GetCommand(commandName);
		}
		/// <summary>
		/// Splits at the last dot only when it is past index 0, so "Edit.Copy" becomes category
		/// "Edit" and name "Copy" and is rejoined to the same string, while ".Foo" is treated as
		/// having no category.
		/// </summary>
		public Command Get(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			if (name == string.Empty)
				throw new ArgumentException("name cannot be empty", "name");

			// Is name registered within a category?
			int n = name.LastIndexOf("."); // CodeRush items are registered with no category,
			// so they will not match this test even if they use
			// a period to separate words in their command string,
			// such as "Action.Clean".
			if (n > 0)
			{
				// Use category
				string categoryName = name.Substring(0, n);
				name = name.Substring(n + 1, name.Length - n - 1);
				return Get(name, categoryName);
			}
			// Use "CodeRush" as default category
			Command cmd = Get(name, STR_ProgID);
			// Dot-less names try the prefixed form first, then the bare name.
			return cmd ?? Get(name, string.Empty);
		}
		/// <summary>
		/// Registers the target ahead of the normal command routing through the priority-target
		/// service. The returned object wraps that registration; null is returned, after logging,
		/// when the service is unavailable.
		/// </summary>
		public IDisposable InjectIntoVsCommandChain(IOleCommandTarget target)
		{
			if (target == null)
				throw new ArgumentNullException("target", "target is null.");
			IVsRegisterPriorityCommandTarget regCmdTarget = VisualStudioServices.VsRegisterPriorityCommandTarget;
			if (regCmdTarget == null)
			{
                CommandsLog.SendError("IVsRegisterPriorityCommandTarget service was not found.");
				return null;
			}
			return new CommandPriorityTarget(regCmdTarget, target);
		}
		/// <summary>
		/// Reads the same bar collection that FindMenuBar uses, indexed by name.
		/// </summary>
		[Obsolete("Use DevExpress.CodeRush.Menus.MenuManager.Bars")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DevExpress.CodeRush.Menus.MenuBar GetBar(string name)
		{
			return DevExpress.CodeRush.VSCore.Manager.Menus.Bars[name];
		}
	}
}
