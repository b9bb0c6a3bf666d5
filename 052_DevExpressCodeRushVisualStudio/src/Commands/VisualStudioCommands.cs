/*
 * Registers, looks up and removes named Visual Studio commands through the shell's command
 * services. CommandInfo describes one command and derives its full name and flags.
 * CommandRegistration passes that description to the proffer-commands service and writes the
 * outcome back into the same CommandInfo through Registered and CmdId. It also maps names to group
 * and ID pairs, and back, through the name-mapping service. Every service is fetched through
 * GetServiceProvider, which falls back to the global provider when none was given, and the
 * GetCommandId overloads reject an ID of zero or a group other than the one passed to the
 * constructor.
 */
namespace DevExpress.CodeRush.VisualStudio.Commands
{
    using System;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using EnvDTE;

    using Microsoft.VisualStudio.Shell.Interop;

    using DevExpress.CodeRush.Platform.Diagnostics;
    using DevExpress.CodeRush.Win32;

    using DevExpress.ZenmeRix.Interop;

    public class CommandInfo
    {
        /// <summary>
        /// Default control type set by the constructor and passed to AddNamedCommand3 unless
        /// ControlType is changed.
        /// </summary>
        const uint msoControlButton = 1;
        
        public CommandInfo()
            : base()
        {
            this.ControlType = msoControlButton;
        }

        /// <summary>
        /// Returns null for a null or empty CommandName, and adds Prefix only when the name has no
        /// dot and Prefix is not empty; with Prefix "CR", "Format" becomes "CR.Format" while
        /// "Edit.Format" is returned unchanged.
        /// </summary>
        public virtual string GetFullCommandName()
        {
            if (string.IsNullOrEmpty(this.CommandName))
                return null;

            if (CommandName.IndexOf(".") == -1
                && !string.IsNullOrEmpty(Prefix))
                return Prefix + "." + CommandName;

            return CommandName;
        }

        /// <summary>
        /// Starts from a fixed set of flags; because a bool defaults to false, NoKeyCustomize is
        /// added unless AllowCustomizeVSShortcut is set to true.
        /// </summary>
        public virtual CommandFlag GetCommandFlags()
        {
            CommandFlag result = CommandFlag.DefaultInvisible
                               | CommandFlag.DynamicVisibility
                               | CommandFlag.Pict
                               | CommandFlag.TextChanges
                               | CommandFlag.TextChangesButton
                               | CommandFlag.TextOnly
                               ;
            if (!this.AllowCustomizeVSShortcut)
            {
                result = result | CommandFlag.NoKeyCustomize;
            }
            return result;
        }

        public uint ControlType { get; set; }
        public string Prefix { get; set; }
        public string CommandName { get; set; }
        public string ButtonText { get; set; }
        public string ToolTip { get; set; }
        public bool AllowCustomizeVSShortcut { get; set; }
        /// <summary>
        /// Cleared by RegisterNamedCommand before it tries to register, and set to true only when
        /// registration succeeds.
        /// </summary>
        public bool Registered { get; set; }
        public uint CmdId { get; set; }
    }
    public class CommandRegistration : IVisualStudioCommandRegistration
    {
        private Guid packageGuid;
        private Guid cmdGroup;
        private IServiceProvider serviceProvider;

        public CommandRegistration(Guid packageGuid, Guid cmdGroup)
        {
            this.packageGuid = packageGuid;
            this.cmdGroup = cmdGroup;
        }
        public CommandRegistration(IServiceProvider serviceProvider, Guid packageGuid, Guid cmdGroup)
        {
            this.serviceProvider = serviceProvider;
            this.packageGuid = packageGuid;
            this.cmdGroup = cmdGroup;
        }

        /// <summary>
        /// A null field, whether from the two-argument constructor or from the ServiceProvider
        /// setter, means the shell's global provider is used.
        /// </summary>
        private IServiceProvider GetServiceProvider()
        {
            IServiceProvider result = this.serviceProvider;
            if (result == null)
                result = Microsoft.VisualStudio.Shell.ServiceProvider.GlobalProvider;
            return result;
        }

        /// <summary>
        /// True only when MapGUIDIDToName returns exactly zero, so any other success code counts as
        /// absent; false when the name-mapping service cannot be obtained.
        /// </summary>
        public bool CommandExists(Guid commandGroup, uint commandID)
        {
            string name;
            IVsCmdNameMapping nameMapping = GetServiceProvider().GetService(typeof(SVsCmdNameMapping)) as IVsCmdNameMapping;

            if (nameMapping == null)
                return false;

            return nameMapping.MapGUIDIDToName(ref commandGroup, commandID, VSCMDNAMEOPTS.CNO_GETENU, out name) == 0;
        }
        /// <summary>
        /// new Guid throws on a string that is not a valid GUID.
        /// </summary>
        public bool CommandExists(string commandGroup, uint commandID)
        {
            return this.CommandExists(new Guid(commandGroup), commandID);
        }
        /// <summary>
        /// Besides a zero result, this overload also needs a nonzero ID, so a name that maps to ID
        /// zero counts as absent.
        /// </summary>
        public bool CommandExists(string commandName)
        {
            Guid cmdGUID;
            uint cmdID;
            IVsCmdNameMapping nameMapping = GetServiceProvider().GetService(typeof(SVsCmdNameMapping)) as IVsCmdNameMapping;

            if (nameMapping == null)
                return false;

            return nameMapping.MapNameToGUIDID(commandName, out cmdGUID, out cmdID) == 0 && cmdID != 0;
        }

        /// <summary>
        /// Resets Registered and CmdId first, so every early return, whether from null info, an
        /// empty full name, a missing service, a nonzero result or an ID of zero, leaves the
        /// command marked unregistered with ID 0.
        /// </summary>
        public void RegisterNamedCommand(CommandInfo commandInfo)
        {
            if (commandInfo == null)
                return;

            commandInfo.Registered = false;
            commandInfo.CmdId = 0;

            string commandName = commandInfo.GetFullCommandName();
            if (string.IsNullOrEmpty(commandName))
                return;

            IVsProfferCommands4 cmds = GetServiceProvider().GetService(typeof(SVsProfferCommands)) as IVsProfferCommands4;
            if (cmds == null)
                return;

            Guid addInGuid = this.packageGuid;
            Guid commandSet = this.cmdGroup;
            object bitmapDef = null;
            uint bitmapCount = 0;
            Guid[] guidList = null;
            uint newCommandID;
            // The full name is passed both as the canonical and the localized name, with no bitmap
            // and no GUID list.
            if (cmds.AddNamedCommand3(ref addInGuid, ref commandSet, commandName, out newCommandID, commandName,
                commandInfo.ButtonText, commandInfo.ToolTip, bitmapDef,
                (uint)commandInfo.GetCommandFlags(),
                bitmapCount, guidList, commandInfo.ControlType) != 0 || newCommandID == 0)
                return;

            commandInfo.Registered = true;
            commandInfo.CmdId = newCommandID;
        }

        /// <summary>
        /// Returns true only if the command existed beforehand and can no longer be found by name
        /// after RemoveNamedCommand.
        /// </summary>
        public bool DeleteCommand(string commandName)
        {
            if (!this.CommandExists(commandName))
                return false;

            IVsProfferCommands4 cmds = GetServiceProvider().GetService(typeof(SVsProfferCommands)) as IVsProfferCommands4;
            if (cmds == null)
                return false;

            // Delete the command
            int hResult;
            // Exceptions and failing HRESULTs are both logged and turned into false rather than
            // passed to the caller.
            try
            {
                hResult = cmds.RemoveNamedCommand(commandName);
            }
            catch (Exception ex)
            {
                Log.SendException("Failed to remove command " + commandName, ex);
                return false;
            }

            if (ErrorHandler.Failed(hResult))
            {
                Log.SendError("Failed to remove command {0}, hresult = {1:x}", commandName, hResult);
                return false;
            }

            return !this.CommandExists(commandName);
        }

        /// <summary>
        /// Looks the name up as given, then once more with the prefix added if the name has no dot;
        /// with prefix "CR", "Format" fails and "CR.Format" is tried. A null prefix yields
        /// ".Format".
        /// </summary>
        public uint? GetCommandId(string prefix, string commandName)
        {
            if (string.IsNullOrEmpty(commandName))
                return null;

            IVsCmdNameMapping nameMapping = GetServiceProvider().GetService(typeof(SVsCmdNameMapping)) as IVsCmdNameMapping;
            if (nameMapping == null)
                return null;

            Guid cmdGroupGuid;
            uint cmdId;
            bool failed = ErrorHandler.Failed(nameMapping.MapNameToGUIDID(commandName, out cmdGroupGuid, out cmdId));
            if (failed || cmdId == 0)
            {
                // A dotted name that fails the first lookup is not retried and returns null.
                if (commandName.IndexOf(".") == -1)
                {
                    commandName = prefix + "." + commandName;
                    failed = ErrorHandler.Failed(nameMapping.MapNameToGUIDID(commandName, out cmdGroupGuid, out cmdId));
                    if (failed || cmdId == 0)
                        return null;
                }
                else
                    return null;
            }

            // Applies to whichever lookup succeeded, so a name that resolves in another command
            // group gives null.
            if (cmdGroupGuid != this.cmdGroup)
                return null;

            return cmdId;
        }
        /// <summary>
        /// Same lookup without the prefixed retry: a failing result, a foreign group or an ID of
        /// zero each give null.
        /// </summary>
        public uint? GetCommandId(string commandName)
        {
            if (string.IsNullOrEmpty(commandName))
                return null;

            IVsCmdNameMapping nameMapping = GetServiceProvider().GetService(typeof(SVsCmdNameMapping)) as IVsCmdNameMapping;
            if (nameMapping == null)
                return null;

            Guid cmdGroupGuid;
            uint cmdId;
            if (ErrorHandler.Failed(nameMapping.MapNameToGUIDID(commandName, out cmdGroupGuid, out cmdId)))
                return null;

            if (cmdGroupGuid != this.cmdGroup)
                return null;

            if (cmdId == 0)
                return null;

            return cmdId;
        }

        public string GetCommandName(uint commandID)
        {
            return this.GetCommandName(this.cmdGroup, commandID);
        }
        /// <summary>
        /// The int overloads cast to uint, so a negative ID wraps around; for example -1 becomes
        /// 4294967295.
        /// </summary>
        public string GetCommandName(int commandID)
        {
            return this.GetCommandName(this.cmdGroup, (uint)commandID);
        }
        public string GetCommandName(Guid commandGroup, int commandID)
        {
            return this.GetCommandName(commandGroup, (uint)commandID);
        }
        public string GetCommandName(string commandGroup, int commandID)
        {
            return this.GetCommandName(new Guid(commandGroup), (uint)commandID);
        }
        /// <summary>
        /// Command.Guid is parsed with new Guid, which throws if it is not a valid GUID string.
        /// </summary>
        public string GetCommandName(Command command)
        {
            if (command == null)
                throw new ArgumentNullException("command");

            Guid commandGroup;
            int commandID;

            commandGroup = new Guid(command.Guid);
            commandID = command.ID;

            return GetCommandName(commandGroup, commandID);
        }
        /// <summary>
        /// A missing name-mapping service and a failed mapping both give string.Empty, never null.
        /// </summary>
        public string GetCommandName(Guid commandGroup, uint commandID)
        {
            IVsCmdNameMapping nameMapping = GetServiceProvider().GetService(typeof(SVsCmdNameMapping)) as IVsCmdNameMapping;
            if (nameMapping == null)
                return string.Empty;

            string commandName;
            if (ErrorHandler.Failed(nameMapping.MapGUIDIDToName(ref commandGroup, commandID, VSCMDNAMEOPTS.CNO_GETENU, out commandName)))
                commandName = string.Empty;

            return commandName;
        }

        /// <summary>
        /// Asks DTE.Commands.Item for the name, with -1 as the ID argument; an empty name, a
        /// missing provider or DTE, or any exception from Item gives null.
        /// </summary>
        public Command GetCommand(string commandName)
        {
            if (string.IsNullOrEmpty(commandName))
                return null;

            IServiceProvider serviceProvider = this.GetServiceProvider();
            if (serviceProvider == null)
                return null;

            DTE dte = serviceProvider.GetService(typeof(SDTE)) as DTE;
            if (dte == null)
                return null;

            try
            {
                return dte.Commands.Item(commandName, -1);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Can replace the provider after construction, and this affects every later lookup.
        /// </summary>
        public IServiceProvider ServiceProvider
        {
            get { return this.serviceProvider; }
            set { this.serviceProvider = value; }
        }
        /// <summary>
        /// Package and command-group GUIDs are set only by the constructors; the command group is
        /// the one GetCommandId requires a match with.
        /// </summary>
        public Guid PackageGuid
        {
            get { return packageGuid; }
        }
        public Guid CmdGroupGuid
        {
            get { return cmdGroup; }
        }
    }
}
