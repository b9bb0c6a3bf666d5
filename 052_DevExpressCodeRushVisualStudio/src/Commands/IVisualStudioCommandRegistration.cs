/*
 * Creates, deletes and looks up named Visual Studio commands, mapping between command names,
 * numeric ids and command groups given as either a guid or a string.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.Platform;
using EnvDTE80;

namespace DevExpress.CodeRush.VisualStudio.Commands
{
    public interface IVisualStudioCommandRegistration
    {
        bool CommandExists(Guid commandGroup, uint commandID);
        bool CommandExists(string commandGroup, uint commandID);
        bool CommandExists(string commandName);
        void RegisterNamedCommand(CommandInfo commandInfo);
        bool DeleteCommand(string commandName);
        /// <summary>
        /// Ids are nullable, so a lookup can report that a name has no id.
        /// </summary>
        uint? GetCommandId(string prefix, string commandName);
        uint? GetCommandId(string commandName);
        string GetCommandName(uint commandID);
        /// <summary>
        /// Signed and unsigned id overloads exist side by side, as do guid and string forms of the
        /// group.
        /// </summary>
        string GetCommandName(int commandID);
        string GetCommandName(Guid commandGroup, int commandID);
        string GetCommandName(string commandGroup, int commandID);
        string GetCommandName(EnvDTE.Command command);
        string GetCommandName(Guid commandGroup, uint commandID);
        EnvDTE.Command GetCommand(string commandName);
        Guid PackageGuid { get; }
        Guid CmdGroupGuid { get; }
    }
}
