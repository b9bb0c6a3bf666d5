/*
 * Links actions to Visual Studio commands: it registers each action as a named host command, keeps
 * the action's keyboard shortcuts in step with that command's bindings, places menu buttons for
 * actions that ask for them, and answers the host's OLE QueryStatus and Exec calls by finding the
 * matching action. InitializeService has to run first, because it creates the command registration
 * that nearly every lookup uses; before that, or after FinalizeService, those lookups return null,
 * false or an empty name. Registration stores the host command id in the action's HostID, and
 * later id-based routing, binding sync and menu placement all read it from there. A KeyServices
 * Updated event starts a new binding sync for every eligible action.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Engine;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.CoreSettings;
using DevExpress.CodeRush.Foundation.Shortcuts;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.VisualStudio.Commands;
using DevExpress.CodeRush.VisualStudio.Helpers;
using DevExpress.CodeRush.VisualStudio.Menus;
//using DevExpress.CodeRush.VSTestRunner;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.InteropServices;
// The IDE integration's error list namespace is in no part, and nothing here uses it.
//using DevExpress.CodeRush.VisualStudio.ErrorList;
using IServiceProvider = System.IServiceProvider;

namespace DevExpress.CodeRush.Package {
	/// <summary>
	/// MEF exports the class under each listed contract.
	/// </summary>
	[Export(typeof(IService))]
	[Export(typeof(ICommandServices))]
	[Export(typeof(ICommandRegistration))]
	[Export(typeof(IOleCommandListener))]
	[Export(typeof(ICommandServicesBindingsSync))]
	public sealed class CommandServices : Service, ICommandServices, ICommandRegistrationCheck, IOleCommandListener, ICommandServicesBindingsSync {
		#region Main fields
		public const string ServiceName = "Command";
		/// <summary>
		/// Default prefix used when an action has no CommandPrefix, so action Foo becomes the host
		/// command CodeRush.Foo.
		/// </summary>
		private const string StrCommandsPrefix = "CodeRush";

		/// <summary>
		/// Created in InitializeService only when Package is set and set back to null in
		/// FinalizeService; every wrapper below checks it and returns null, false or an empty
		/// string while it is null.
		/// </summary>
		IVisualStudioCommandRegistration commands;
		/// <summary>
		/// First place RegisterActionInVS looks for an action's id, ahead of any named-command
		/// lookup; it is built from the same registration as commands.
		/// </summary>
		ActionToVsctCommandIdMap actionToVsctCmdIdMap;
		/// <summary>
		/// Filled on first read of VsBindings and not reloaded afterwards, so host bindings changed
		/// later are not seen by conflict checks.
		/// </summary>
		GlobalVsBindingList vsBindings;
		/// <summary>
		/// Actions added through RegisterOLECommandAction; created on first add and searched before
		/// all registered actions when an OLE id is resolved.
		/// </summary>
		List<IAction> oleCommandActions;
		#endregion

		#region MEF import properties
		[Import]
		public ICodeRushPackage Package { get; set; }
		[Import]
		public IActionServices ActionServices { get; set; }
		[Import]
		public IKeyboardServices KeyServices { get; set; }
		[Import]
		public IMenuServices Menus { get; set; }
		[Import]
		public IApplicationObjectProvider ApplicationObjectProvider { get; set; }
		[Import]
		public IOptionsStorageService OptionsService { get; set; }
		#endregion

		/// <summary>
		/// The injected provider wins; the shell's global provider is used only when none was set.
		/// </summary>
		private IServiceProvider GetServiceProvider() {
			return ServiceProvider ?? Microsoft.VisualStudio.Shell.ServiceProvider.GlobalProvider;
		}
		/// <summary>
		/// Subscribed in InitializeService and removed in FinalizeService; each shortcut change
		/// re-syncs every eligible action, still subject to the sync option.
		/// </summary>
		private void ehKeyServicesUpdated( object sender, EventArgs e) {
			UpdateCommandKeyBindings();
		}

		#region Environment and system
		internal GlobalVsBindingList VsBindings {
			get {
				if (vsBindings == null) {
					IServiceProvider provider = GetServiceProvider();
					vsBindings = GlobalVsBindingList.LoadFromVisualStudio(provider);
				}
				return vsBindings;
			}
		}
		#endregion


		#region Register new Visual Studio's command or use existed
		/// <summary>
		/// Returns the id of an existing prefix.name command if there is one; otherwise it
		/// registers a new command from the action's text, tooltip and shortcut flag. It returns
		/// null when the registration is not marked Registered or when an exception is thrown and
		/// logged.
		/// </summary>
		private uint? AddNamedCommandForAction(string prefix, IAction action) {
			string commandName = action.ActionName;
			if (Exists(prefix, commandName))
				return GetCommandId(prefix, commandName);
			try {
				CommandInfo info = new CommandInfo();
				// The new command is registered under the same prefix the lookup above used.
				info.Prefix = prefix;
				info.CommandName = commandName;
				info.ButtonText = action.ButtonText;
				info.ToolTip = action.Description;
				info.AllowCustomizeVSShortcut = action.AllowHostCustomizeShortcut;
				RegisterNamedCommand(info);
				if (!info.Registered)
					return null;
				return info.CmdId;
			}
			catch (Exception e) {
				Log.SendException(e);
				return null;
			}
		}
		private void RegisterNamedCommand(CommandInfo commandInfo) {
			if (commands == null)
				return;
			commands.RegisterNamedCommand(commandInfo);
		}
		private uint? GetCommandId(string prefix, string commandName) {
			if (commands == null)
				return null;
			return commands.GetCommandId(prefix, commandName);
		}
		private uint? GetCommandId(string commandName) {
			if (commands == null)
				return null;
			return commands.GetCommandId(commandName);
		}
		/// <summary>
		/// The id must have a value, because the cast to uint throws on null; the name is looked up
		/// in this package's command group only.
		/// </summary>
		private string GetCommandName(uint? commandId) {
			if (commands == null)
				return string.Empty;
			return commands.GetCommandName(commands.CmdGroupGuid, (uint)commandId);
		}
		private Command GetCommand(string name) {
			if (commands == null)
				return null;
			return commands.GetCommand(name);
		}
		/// <summary>
		/// When commands is null the name comes back empty, so the method returns null before it
		/// would use commands.
		/// </summary>
		private Command GetCommand(uint? commandId) {
			string commandName = GetCommandName(commandId);
			if (string.IsNullOrEmpty(commandName))
				return null;
			return commands.GetCommand(commandName);
		}
		/// <summary>
		/// Tries three id sources in order: the VSCT map, an existing command named
		/// prefix.ActionName, and a newly added named command. The first id found becomes HostID.
		/// For example, action Foo with no prefix is looked for as CodeRush.Foo. A false result
		/// means no id could be obtained, and RegisterCommand then skips the menu button.
		/// </summary>
		private bool RegisterActionInVS(IAction action) {
			string prefix = GetCommandNamePrefix(action);
			uint? commandId = actionToVsctCmdIdMap.GetCommandId(action);
			if (!commandId.HasValue)
				commandId = GetCommandId(prefix, action.ActionName);
			if (!commandId.HasValue)
				commandId = AddNamedCommandForAction(prefix, action);
			if (!commandId.HasValue)
				return false;
			action.HostID = commandId.Value;
			if (action.SyncHostShortcut)
				UpdateCommandKeyBinding(action, commandId);
			return true;
		}
		#endregion

		/// <summary>
		/// Sync counts as enabled when no options service was imported; otherwise the flag comes
		/// from the Neutral core settings.
		/// </summary>
		private bool IsCommandKeyBindingSyncEnabled() {
			if (OptionsService == null)
				return true;
			return OptionsService.GetOptions<CoreSettingsOptions>("Neutral").SyncHostCommandShortcuts;
		}
		private void UpdateCommandKeyBinding(IAction action, uint? commandId) {
			if (!IsCommandKeyBindingSyncEnabled())
				return;
			RegisterCommandKeyBinding(action, commandId);
		}
		/// <summary>
		/// Finds the host command by HostID, or else by name, accepting a name match only if
		/// IsCommandRegisteredForAction confirms it belongs to this action. It then empties the
		/// command's bindings, which removes every shortcut the host holds for that command,
		/// including ones the user set. Failures are logged, not thrown.
		/// </summary>
		private void ClearCommandKeyBinding(IAction action, uint? commandId) {
			if (action == null || !action.RegisterInHost || !action.SyncHostShortcut)
				return;
			Command command = null;
			if (commandId.HasValue)
				command = GetCommand(commandId);
			if (command == null) {
				command = Get(action.ActionName);
				if (command == null || !IsCommandRegisteredForAction(command.Name, action))
					return;
			}
			try {
				command.Bindings = new object[0];
			}
			catch (Exception ex) {
				Log.SendException("Failed to clear bindings for " + command.Name, ex);
			}
		}
		/// <summary>
		/// Static so it can run without an initialized service: it builds its own VSCT id map and a
		/// fresh registration, then empties the bindings of every mapped command the host resolves.
		/// A failure on one command is logged and the loop goes on; any other exception ends the
		/// pass and is logged.
		/// </summary>
		public static void ClearAllCommandKeyBindings(ICodeRushPackage package, IServiceProvider serviceProvider) {
			try {
				Dictionary<string, uint> map = new Dictionary<string, uint>();
				ActionToVsctCommandIdMap.FillMap(map);
				if (!map.Any())
					return;
				CommandRegistration commandRegistration = CreateCommandRegistration(package, serviceProvider);
				if (commandRegistration == null)
					return;
				foreach (uint id in map.Values.ToList()) {
					Command command = null;
					string name = commandRegistration.GetCommandName(commandRegistration.CmdGroupGuid, id);
					command = commandRegistration.GetCommand(name);
					if (command != null) {
						try {
							command.Bindings = new object[0];
						}
						catch (Exception ex) {
							Log.SendException("Failed to clear bindings for " + command.Name, ex);
						}
					}
				}
			}
			catch (Exception e) {
				Log.SendException(e);
			}
		}
		/// <summary>
		/// Resolves the host command as ClearCommandKeyBinding does. With no binding enabled, or
		/// none completely enabled, it empties the host bindings, but only if some binding is
		/// marked SyncToVS. Otherwise it walks the completely enabled SyncToVS bindings. The first
		/// one without a host conflict replaces all host bindings with that single shortcut. If one
		/// is already bound on the command, the whole method stops. If every candidate conflicts,
		/// the host bindings are left as they were.
		/// </summary>
		private void RegisterCommandKeyBinding(IAction action, uint? commandId) {
			if (action == null || !action.RegisterInHost || !action.SyncHostShortcut)
				return;
			Command command = null;
			if (commandId.HasValue)
				command = GetCommand(commandId);
			if (command == null) {
				command = Get(action.ActionName);
				if (command == null || !IsCommandRegisteredForAction(command.Name, action))
					return;
			}
			IEnumerable<ICommandKeyBinding> bindings = KeyServices.GetBindings(ckb => ckb.Command == action.ActionName);
			if (bindings == null || !bindings.Any()) {
				return;
			}
			if (!KeyServices.HasEnabledBinding(action.ActionName)) {
				IEnumerable<ICommandKeyBinding> enBindings = bindings.Where(b => b.SyncToVS);
				if (enBindings != null && enBindings.Any())
					command.Bindings = new object[0];
				return;
			}
			if (bindings.All(b=>!b.IsCompletelyEnabled)) {
				IEnumerable<ICommandKeyBinding> enBindings = bindings.Where(b => b.SyncToVS);
				if (enBindings != null && enBindings.Any())
					command.Bindings = new object[0];
				return;
			}
			IEnumerable<ICommandKeyBinding> commandKeyBindings = bindings.Where(b => b.IsCompletelyEnabled && b.SyncToVS);
			if (!commandKeyBindings.Any())
				return;
			foreach (ICommandKeyBinding binding in commandKeyBindings) {
				// skip binding keypad buttons, which always are duplicated (Num Ins->Num Insert)
				if (binding.VisualStudioBindingName == KEY_NumDel || binding.VisualStudioBindingName == KEY_NumPoint || binding.VisualStudioBindingName == KEY_NumEnter)
					continue;
				// The shortcut gets the global scope, so a binding named Ctrl+Shift+K becomes
				// Global::Ctrl+Shift+K.
				string shortcutName = "Global::" + binding.VisualStudioBindingName;
				if (string.IsNullOrEmpty(shortcutName))
					continue;
				object[] existedBindings = command.Bindings as object[];
				if (existedBindings != null && existedBindings.Length > 0) {
					for (int i = 0; i < existedBindings.Length; i++) {
						object val = existedBindings[i];
						// This returns instead of continuing, so a match ends the whole sync for
						// the action and no later binding is tried.
						if (val != null && val.ToString() == shortcutName)
							return;
					}
				}
				// The action's own name is passed so its current host binding is not counted as a
				// conflict, and commands of this package are filtered out next.
				VsBindingList conflicts = GetVsCommandConflicts(binding.Key1, binding.Key2, action.ActionName);
				conflicts = FilterCodeRushCommands(conflicts);
				if (conflicts == null || conflicts.Count <= 0) {
					// Assigns a one-element array, so earlier host bindings of this command are
					// dropped, not kept alongside.
					object[] newBindined =  {shortcutName};
					try {
						command.Bindings = newBindined;
					}
					catch (System.Exception ex) {
						// After a failed assignment the command is left with no bindings at all.
						command.Bindings = new object[0];
						Log.SendException("Failed to set " + shortcutName + " binding for " + command.Name, ex);
					}
					return;
				}
			}
		}

		/// <summary>
		/// Drops conflicts whose command guid equals this package's command set guid in braces,
		/// compared case-insensitively, so a shortcut held by the package's own commands does not
		/// block a binding. Null or empty input is returned as it is.
		/// </summary>
		private VsBindingList FilterCodeRushCommands(VsBindingList conflicts) {
			if (conflicts == null || !conflicts.Any())
				return conflicts;
			string cmdSetGuid = "{" + GuidList.PackageCmdSetGuid.ToString() + "}";
			VsBindingList list = new VsBindingList();
			foreach (VsShortcut command in conflicts) {
				if (String.Compare(command.CommandGuid, cmdSetGuid, true) != 0)
					list.Add(command);
			}
			return list;
		}

		#region Menus
		/// <summary>
		/// Returns the bar registered for the given common bar, or null for a null action; callers
		/// pass it only when the bar is not None.
		/// </summary>
		private IMenuContainer FindMenuBar(IActionMenuButtonRegistration action, VsCommonBar commonBar) {
			if (action == null)
				return null;
			return Menus.Bars[commonBar];
		}

		/// <summary>
		/// Turns the action's one-based Position into a zero-based insert index. A value of zero or
		/// less counts back from the end. With Count 5: Position 2 gives 1, -1 gives 3, 0 gives 4,
		/// 10 gives 4 and -10 gives 0. An empty container always gives 0.
		/// </summary>
		private int CorrectMenuButtonPosition(IActionMenuButtonRegistration action, IMenuContainer menuContainer) {
			int index = action.Position;
			if (index < 1)
			{
				index = menuContainer.Count + action.Position;
				if (index < 1)
					index = 1;
			}
			else if (index > menuContainer.Count)
				index = menuContainer.Count;			
			if (index > 0)
				index--;
			return index;
		}
		/// <summary>
		/// Searches the whole owning menu bar, taken from the container itself or from its popup,
		/// not just the container. It matches by command name when one is known and by the action's
		/// caption otherwise. A container that is neither a bar nor a popup is never matched.
		/// </summary>
		private bool IsMenuControlCreated(IMenuContainer container, IActionMenuButtonRegistration action, string commandName, out IMenuControl control) {
			control = null;
			if (container == null)
				return false;
			MenuBar menuBar = container as MenuBar;
			if (menuBar == null && container is IMenuPopup)
				menuBar = (container as IMenuPopup).Bar;
			if (menuBar == null)
				return false;
			if (!string.IsNullOrEmpty(commandName))
				control = menuBar.FindByCommandName(commandName);
			else
				control = menuBar.FindByCaption(action.ButtonText);
			return control != null;
		}
		/// <summary>
		/// Picks a bar from CommonMenu, defaulting to the main menu and stopping if the value does
		/// not parse. Under that bar it then finds or creates the ParentMenu popup. If no bar is
		/// found, the popup is looked up or created under the main menu instead. A control that
		/// already exists is rebound to the action rather than duplicated. Otherwise a new button
		/// is inserted at the corrected position.
		/// </summary>
		private void CreateMenuButton(IActionMenuButtonRegistration action) {
			if (action == null)
				return;
			string parentMenu = action.ParentMenu;
			// True means no parent popup is named and the button goes straight onto the bar.
			bool isMenuBarSpecified = string.IsNullOrEmpty(parentMenu);
			VsCommonBar commonBar = VsCommonBar.None;
			if (string.IsNullOrEmpty(action.CommonMenu))
				commonBar = VsCommonBar.MainMenu;
			else if (!Enum.TryParse<VsCommonBar>(action.CommonMenu, out commonBar))
				return;
			// Only reachable when CommonMenu parses to None; with no parent popup either, there is
			// nowhere to place the button.
			if (commonBar == VsCommonBar.None && isMenuBarSpecified)
				return;
			// Find menu container
			IMenuContainer container = null;
			if (commonBar != VsCommonBar.None)
				container = FindMenuBar(action, commonBar);
			IMenuServices menus = Menus;
			if (menus == null)
				return;
			bool isKnownContainner = true;
			if (container == null) {
				if (isMenuBarSpecified)
					return;
				isKnownContainner = false;
				container = menus.Main;
			}
			if (!isMenuBarSpecified) {
				if (isKnownContainner) {
					IMenuContainer parentContainer = container.FindByCaption(parentMenu) as IMenuContainer;
					if (parentContainer == null) {
						container = menus.CreateMenuContainer(container as MenuBar, parentMenu);
					} else {
						container = parentContainer;
					}
				} else {
					container = menus.GetParentMenuContainer(parentMenu);
				}
				// Only the unknown-bar path falls back to creating the popup under the main menu;
				// a failed creation on a known bar ends in the error below.
				if (container == null && !isKnownContainner)
					container = menus.CreateMenuContainer(menus.Main, parentMenu);
			}
			if (container == null) {
				Log.SendError("Could not create Action's menu item because its ParentMenu (\"{0}\") does not exist.", parentMenu);
				return;
			}
			// Empty when no registration exists, which makes IsMenuControlCreated fall back to
			// matching by caption.
			string cmdName = GetCommandName(action.HostID);
			IMenuControl control;
			if (IsMenuControlCreated(container, action, cmdName, out control)) {
				IMenuButton menuButton = control as IMenuButton;
				if (menuButton != null)
					action.AssignMenuButton(menuButton, action.HostID);
				return;
			}
			int position = CorrectMenuButtonPosition(action, container);
			action.CreateMenuButton(cmdName, container, position);
		}
		#endregion
	

		#region Initialization and finalization
		public override string Name { get { return ServiceName; } }
		/// <summary>
		/// Must run before RegisterCommands; without a Package neither the registration nor the id
		/// map is created.
		/// </summary>
		public override void InitializeService() {
			base.InitializeService();
			if (Package != null) {
				commands = CreateCommandRegistration(Package, GetServiceProvider());
				actionToVsctCmdIdMap = new ActionToVsctCommandIdMap(commands);
			}
			if (KeyServices != null)
				KeyServices.Updated += ehKeyServicesUpdated;
		}
		/// <summary>
		/// Returns null when the package or provider is missing; used both by instance setup and by
		/// the static binding clear.
		/// </summary>
		static CommandRegistration CreateCommandRegistration(ICodeRushPackage package, IServiceProvider serviceProvider) {
			if (package == null || serviceProvider == null)
				return null;
			var packageGuid = package.GetPackageGuid();
			var commandGroupGuid = package.GetCommandGroupGuid();
			return new CommandRegistration(serviceProvider, packageGuid, commandGroupGuid);
		}
		/// <summary>
		/// Drops the registration so later calls get default results; the cached host bindings and
		/// the id map are kept.
		/// </summary>
		public override void FinalizeService() {
			if (KeyServices != null)
				KeyServices.Updated -= ehKeyServicesUpdated;
			commands = null;
			base.FinalizeService();
		}
		#endregion

		#region Commands dictionary
		public void RegisterCommands() {
			foreach (IAction action in ActionServices)
				RegisterCommand(action);
		}
		/// <summary>
		/// Registered is set before host registration, so a failed attempt is not retried later. A
		/// failed host registration also skips the menu button. Exceptions are logged with the
		/// action name.
		/// </summary>
		public void RegisterCommand(IAction action) {
			try {
				if (action == null)
					return;
				if (action.Registered)
					return;
				action.Registered = true;
				if (action.RegisterInHost)
				{
					if (!RegisterActionInVS(action))
						return;
				}
				IActionMenuButtonRegistration menuButton = action as IActionMenuButtonRegistration;
				if (menuButton != null && menuButton.RegisterMenuButton)
					CreateMenuButton(menuButton);
			}
			catch (Exception e) {
				Log.SendException(string.Format("Can not register action: {0}", action.ActionName), e);
			}
		}

		/// <summary>
		/// Lazily yields only actions that both register in the host and sync shortcuts; it yields
		/// nothing when ActionServices was not imported.
		/// </summary>
		public IEnumerable<IAction> GetRegisterInHostAndSyncHostShortcutActions() {
			if (ActionServices != null)
				foreach (IAction action in ActionServices)
					if (action.RegisterInHost && action.SyncHostShortcut)
						yield return action;
		}
		/// <summary>
		/// Goes through the sync option check; an exception from one action ends the pass for the
		/// remaining actions and is logged.
		/// </summary>
		public void UpdateCommandKeyBindings() {
			try {
				IEnumerable<IAction> actions = GetRegisterInHostAndSyncHostShortcutActions();
				if (actions != null)
					foreach (IAction action in actions)
						UpdateCommandKeyBinding(action, action.HostID);
			}
			catch (Exception e) {
				Log.SendException(e);
			}
		}

		/// <summary>
		/// Unlike UpdateCommandKeyBindings this ignores the sync option, as does
		/// RegisterCommandKeyBindings below.
		/// </summary>
		public void ClearCommandBindings() {
			try {
				IEnumerable<IAction> actions = GetRegisterInHostAndSyncHostShortcutActions();
				if (actions != null)
					foreach (IAction action in actions)
						ClearCommandKeyBinding(action, action.HostID);
			}
			catch (Exception e) {
				Log.SendException(e);
			}
		}

		public void RegisterCommandKeyBindings() {
			try {
				IEnumerable<IAction> actions = GetRegisterInHostAndSyncHostShortcutActions();
				if (actions != null)
					foreach (IAction action in actions)
						RegisterCommandKeyBinding(action, action.HostID);
			}
			catch (Exception e) {
				Log.SendException(e);
			}
		}
		/// <summary>
		/// With no action, or an empty CommandPrefix, the default CodeRush prefix is returned.
		/// </summary>
		public string GetCommandNamePrefix(IAction action = null) {
			if (action == null || string.IsNullOrEmpty(action.CommandPrefix))
				return StrCommandsPrefix;
			return action.CommandPrefix;
		}
		public bool Exists(string commandName) {
			if (commands == null)
				return false;
			return commands.CommandExists(commandName);
		}
		/// <summary>
		/// Joins the two parts with a dot, so prefix CodeRush and name Foo test for CodeRush.Foo.
		/// </summary>
		public bool Exists(string prefix, string commandName) {
			if (commands == null)
				return false;
			return commands.CommandExists(prefix + "." + commandName);
		}
		public bool Exists(Guid commandGroup, uint commandID) {
			if (commands == null)
				return false;
			return commands.CommandExists(commandGroup, commandID);
		}
		public bool IsCommandRegisteredForAction(string commandName, string actionName) {
			if (ActionServices == null)
				return false;
			IAction action = ActionServices.Get(actionName) as IAction;
			return IsCommandRegisteredForAction(commandName, action);
		}
		/// <summary>
		/// The name has to equal the bare or the prefixed action name, and the host id found for
		/// that name must equal HostID. For action Foo with no prefix, only Foo or CodeRush.Foo can
		/// match.
		/// </summary>
		public bool IsCommandRegisteredForAction(string commandName, IAction action) {
			if (string.IsNullOrEmpty(commandName))
				return false;
			if (action == null || !action.RegisterInHost)
				return false;
			string prefixedActionName = GetCommandNamePrefix(action) + "." + action.ActionName;
			if (commandName != action.ActionName && commandName != prefixedActionName)
				return false;
			uint? commandID = GetCommandId(commandName);
			if (!commandID.HasValue)
				return false;
			return commandID.Value == action.HostID;
		}
		/// <summary>
		/// Explicit OLE registrations are checked first, then every registered action that
		/// registers in the host; the first action whose HostID equals the id wins.
		/// </summary>
		IAction GetOLECmdAction(uint cmdID) {
			IAction action = null;
			if (oleCommandActions != null)
				action = oleCommandActions.FirstOrDefault(x => x.HostID == cmdID);
			if (action != null)
				return action;
			IExecutableAction[] allActions = ActionServices?.GetRegisteredActions();
			if (allActions == null)
				return null;
			return allActions.Select(x => x as IAction).FirstOrDefault(x => x != null && x.RegisterInHost && x.HostID == cmdID);
		}

		/// <summary>
		/// First looks up the full name. If that finds nothing, the prefix is the default one,
		/// because the action is null, so CodeRush.Foo is retried as Foo. A verified match is
		/// returned; a failed check falls through to the existence check below.
		/// </summary>
		public IAction GetActionForRegisteredCommand(string commandName) {
			if (string.IsNullOrEmpty(commandName))
				return null;
			IAction action = ActionServices.Get(commandName) as IAction;
			string prefix = GetCommandNamePrefix(action);
			if (action == null && commandName.StartsWith(prefix + ".")) {
				string stripedCommandName = commandName.Substring(prefix.Length + 1);
				action = ActionServices.Get(stripedCommandName) as IAction;
			}
			if (action != null && IsCommandRegisteredForAction(commandName, action))
				return action;
			// Obsolete: This action executed through shortcut registered with RegisterInHost false
			uint? commandID = GetCommandId(commandName);
			if (!commandID.HasValue)
				return null;
			return action;
		}
		/// <summary>
		/// Resolves by OLE id first and then by command name. Parameter values are cleared before
		/// each run. Input, output and the handled flag are copied into ActionExecuteInfo and back
		/// out after DoExecute.
		/// </summary>
		public void ExecuteAction(Guid commandGroup, uint commandId, OLECMDEXECOPT commandExecOption, ref object varIn, ref object varOut, ref bool handled) {
			IAction action = GetOLECmdAction(commandId);
			if (action == null)
				action = GetActionForRegisteredCommand(commands?.GetCommandName(commandGroup, commandId));
			if (action == null)
				return;
			if (action.Parameters != null)
				action.Parameters.ClearValues();
			ActionExecuteInfo info = new ActionExecuteInfo();
			info.Option = ActionFlagsUtil.ToActionPromptOption(commandExecOption);
			info.Input = varIn;
			info.Output = varOut;
			info.Handled = handled;
			action.DoExecute(info);
			varIn = info.Input;
			varOut = info.Output;
			handled = info.Handled;
		}
		#endregion

		public VsBindingList GetVsCommandBindings() {
			return VsBindings;
		}

		/// <summary>
		/// An empty action name means no action's own binding is excluded from the conflicts.
		/// </summary>
		public VsBindingList GetVsCommandConflicts( ShortcutBase key1, ShortcutBase key2) {
			return GetVsCommandConflicts(key1, key2, string.Empty);
		}

		public VsBindingList GetVsCommandConflicts(ShortcutBase key1, ShortcutBase key2, string actionName) {
			if (VsBindings == null)
				return null;
			return VsBindings.GetConflicts(this, key1, key2, actionName);
		}
		/// <summary>
		/// Answers only single-command queries for this package's command group; anything else
		/// reports an unknown group. When the host passes a text buffer, its flags and text are
		/// handed to the action and written back afterwards if text was asked for. A result of 0
		/// means success, and exceptions map to not supported.
		/// </summary>
		public int QueryStatus(Guid commandGroup, uint count, OLECMD[] cmds, IntPtr cmdText) {
			try {
				if (commands == null)
					return VSConstants.OLECMDERR_E_UNKNOWNGROUP;
				if (commandGroup != commands.CmdGroupGuid)
					return VSConstants.OLECMDERR_E_UNKNOWNGROUP;
				if (count != 1u || cmds == null || cmds.Length != 1)
					return VSConstants.OLECMDERR_E_UNKNOWNGROUP;
				uint cmdCommandId = cmds[0].cmdID;
				IAction action = GetOLECmdAction(cmdCommandId);
				if (action == null) {
					string commandName = commands.GetCommandName(commandGroup, cmdCommandId);
					if (string.IsNullOrEmpty(commandName))
						return VSConstants.OLECMDERR_E_NOTSUPPORTED;
					action = GetActionForRegisteredCommand(commandName);
				}
				if (action == null)
					return VSConstants.OLECMDERR_E_NOTSUPPORTED;
				int statusResult = 0;
				OLECMDTEXTF textFlags = OLECMDTEXTF.OLECMDTEXTF_NONE;
				string actionText = action.ButtonText;
				if (cmdText != IntPtr.Zero) {
					textFlags = OleCmdTextUtils.GetFlags(cmdText);
					actionText = OleCmdTextUtils.GetText(cmdText);
				}
				// Flags start at zero, so the action decides every state bit itself.
				OLECMDF flags = default(OLECMDF);
				var queryStatusInfo = new ActionQueryStatusInfo();
				queryStatusInfo.Option = ActionFlagsUtil.ToActionQueryStatusOption(textFlags);
				queryStatusInfo.Flags = ActionFlagsUtil.ToActionQueryStatusFlags(flags);
				queryStatusInfo.Text = actionText;
				action.DoQueryStatus(queryStatusInfo);
				flags = ActionFlagsUtil.FromActionQueryStatusFlags(queryStatusInfo.Flags);
				actionText = queryStatusInfo.Text;
				cmds[0].cmdf = (uint)flags;
				if (textFlags != OLECMDTEXTF.OLECMDTEXTF_NONE)
					OleCmdTextUtils.SetText(cmdText, actionText);
				return statusResult;
			} catch (Exception ex) {
				Log.SendException(ex);
				return VSConstants.OLECMDERR_E_NOTSUPPORTED;
			}
		}
		/// <summary>
		/// Splits at the last dot, so A.B.C is looked up as name C in category A.B. A name with no
		/// dot, or one starting with a dot, is tried with the default prefix first and then bare.
		/// </summary>
		public EnvDTE.Command Get(string name) {
			if (name == null)
				throw new ArgumentNullException("name");
			if (name == "")
				throw new ArgumentException("name cannot be empty", "name");
			// Check whether prefix was send
			int prefixIndex = name.LastIndexOf(".");

			// It was prefix send
			if (prefixIndex > 0) {
				string prefix = name.Substring(0, prefixIndex);
				name = name.Substring(prefixIndex + 1, (name.Length - prefixIndex - 1));
				return Get(name, prefix);
			} else {
				return Get(name, GetCommandNamePrefix()) ?? Get(name, string.Empty);
			}
		}
		/// <summary>
		/// An empty category means the name is used unqualified; a command is returned only if the
		/// registration knows an id for it.
		/// </summary>
		public EnvDTE.Command Get(string name, string category) {
			string commandName = string.IsNullOrEmpty(category) ? name : (category + "." + name);
			if (!GetCommandId(commandName).HasValue)
				return null;
			return GetCommand(commandName);
		}
		/// <summary>
		/// Ignores null actions and those whose HostID is still 0; an action already in the list is
		/// not added again.
		/// </summary>
		public void RegisterOLECommandAction(IAction action) {
			if (action == null || action.HostID <= 0)
				return;
			if (oleCommandActions == null)
				oleCommandActions = new List<IAction>();
			if (!oleCommandActions.Contains(action))
				oleCommandActions.Add(action);
		}

		/// <summary>
		/// Compares against the package's fixed command set guid, not the registration's
		/// CmdGroupGuid.
		/// </summary>
		public bool IsKnownCmdGroup(Guid cmdGroupGuid) {
			return cmdGroupGuid == GuidList.PackageCmdSetGuid;
		}

		/// <summary>
		/// Returns whether the resolved action marked the command handled; an unknown id returns
		/// false.
		/// </summary>
		public bool Execute(Guid cmdGroup, uint cmdID, uint cmdexecopt, ref object varIn, ref object varOut) {
			bool handled = false;
			ExecuteAction(
				cmdGroup, 
				cmdID, 
				(OLECMDEXECOPT)cmdexecopt, 
				ref varIn, 
				ref varOut, 
				ref handled);
			return handled;
		}

		/// <summary>
		/// Runs the command through the host by name, so its availability and parameters follow
		/// Execute(Command, string).
		/// </summary>
		public bool Execute(string commandName, string parameters) {
			Command command = GetCommand(commandName);
			if (command == null)
				return false;
			return Execute(command, parameters);
		}
		public bool IsAvailable(string commandName) {
			Command command = GetCommand(commandName);
			if (command == null)
				return false;
			return command.IsAvailable;
		}
		/// <summary>
		/// Raises the command with the group guid formatted in braces and upper case. There is no
		/// availability check, and it returns false only when the raise throws.
		/// </summary>
		public bool Execute(Guid commandGroup, uint commandID, object parameters) {
			try {
				object customOut = null;
				ApplicationObjectProvider.ApplicationObject.Commands.Raise(commandGroup.ToString("B").ToUpper(), (int)commandID, ref parameters, ref customOut);
			} catch (Exception e) {
				Log.SendException(string.Format("Exception was occurred while executing command {0} {1}", commandGroup, commandID), e);
				return false;
			}
			return true;
		}
		public bool Execute(Command command) {
			return Execute(command, string.Empty);
		}
		/// <summary>
		/// Null parameters become an empty string. A command that is not available returns false
		/// without running.
		/// </summary>
		public bool Execute(Command command, string parameters) {
			if (command == null)
				return false;
			string parametersText = parameters;
			if (parametersText == null)
				parametersText = string.Empty;
			if (!command.IsAvailable)
				return false;
			try {
				ApplicationObjectProvider.ApplicationObject.ExecuteCommand(command.Name, parametersText);
			} catch (Exception e) {
				Log.SendException(string.Format("Exception was occurred while executing command {0}", command.Name), e);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Handles only single-command queries, returning true with the status in result; otherwise
		/// it returns false and leaves result as unknown group.
		/// </summary>
		public bool QueryStatus(Guid cmdGroup, uint cmdsCount, OLECMD[] prgCmds, IntPtr pCmdText, out int result) {
			result = VSConstants.OLECMDERR_E_UNKNOWNGROUP;
			if (cmdsCount == 1) {
				result = QueryStatus(cmdGroup, cmdsCount, prgCmds, pCmdText);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Should be set before InitializeService, which uses it to create the registration; while
		/// null, the shell's global provider is used.
		/// </summary>
		System.IServiceProvider serviceProvider;
		public System.IServiceProvider ServiceProvider { get { return serviceProvider; } set { serviceProvider = value; } }
		/// <summary>
		/// Host names of keypad keys that RegisterCommandKeyBinding never binds.
		/// </summary>
		internal const string KEY_NumDel = "Num Del";
		internal const string KEY_NumPoint = "Num .";
		internal const string KEY_NumEnter = "Num Enter";

		public int Order { get { return 1; } }
	}
}
