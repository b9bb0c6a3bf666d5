// Stand-in for the IDE's command table (the IDE can't run here), continued: the editor's own commands under the names
// the IDE gives them (Edit.LineEnd, Edit.SelectCurrentWord, Edit.Copy, Edit.Cut, Edit.Paste), which the core runs by
// name (DTE.ExecuteCommand, or Commands.Raise by group and id) after asking whether they are available
// (Command.IsAvailable). As in the IDE, a command that no priority command target takes goes on to the active view's
// command chain, whose last target is the editor (EditorCommands).
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

namespace IdeHost
{
	public partial class NamedCommand
	{
		internal Func<NamedCommand, bool> Status;

		/// <summary>Whether a target on the command's route reports it enabled.</summary>
		public bool get_IsAvailable() { return Status != null && Status(this); }
	}

	public partial class CommandTable
	{
		/// <summary>The editor's commands that the core runs by name, in the editor's command group.</summary>
		static IEnumerable<NamedCommand> EditorCommandNames()
		{
			yield return new NamedCommand("Edit.LineEnd", VSConstants.VSStd2K, (uint)VSConstants.VSStd2KCmdID.END, "Line End");
			yield return new NamedCommand("Edit.SelectCurrentWord", VSConstants.VSStd2K, (uint)VSConstants.VSStd2KCmdID.SELECTCURRENTWORD, "Select Current Word");
			yield return new NamedCommand("Edit.Copy", VSConstants.GUID_VSStandardCommandSet97, (uint)VSConstants.VSStd97CmdID.Copy, "Copy");
			yield return new NamedCommand("Edit.Cut", VSConstants.GUID_VSStandardCommandSet97, (uint)VSConstants.VSStd97CmdID.Cut, "Cut");
			yield return new NamedCommand("Edit.Paste", VSConstants.GUID_VSStandardCommandSet97, (uint)VSConstants.VSStd97CmdID.Paste, "Paste");
		}
	}

	public partial class Dte
	{
		internal Func<string, string, bool> RunCommand;

		/// <summary>Runs a command by its name with its arguments, as the user's pick does; one that doesn't run throws, as in the IDE.</summary>
		public void ExecuteCommand(string CommandName, string CommandArgs)
		{
			if (!RunCommand(CommandName, CommandArgs))
				throw new System.Runtime.InteropServices.COMException(string.Format("Command \"{0}\" is not available.", CommandName));
		}
	}

	public partial class Ide
	{
		/// <summary>The targets a command goes to, in order: the priority command targets, then the active view's chain.</summary>
		List<IOleCommandTarget> CommandRoute()
		{
			List<IOleCommandTarget> route = new List<IOleCommandTarget>(_CommandTargets.Targets.Values);
			if (_ActiveView != null)
				route.Add(_ActiveView.CommandChain);
			return route;
		}

		bool IsEnabled(NamedCommand command)
		{
			Guid group = command.Group;
			foreach (IOleCommandTarget target in CommandRoute())
			{
				OLECMD[] status = { new OLECMD { cmdID = command.Id } };
				if (target.QueryStatus(ref group, 1, status, IntPtr.Zero) == 0 && (status[0].cmdf & (uint)OLECMDF.OLECMDF_SUPPORTED) != 0)
					return (status[0].cmdf & (uint)OLECMDF.OLECMDF_ENABLED) != 0;
			}
			return false;
		}
	}
}
