// Stand-in for the IDE's command table (IVsProfferCommands4, IVsCmdNameMapping, DTE.Commands; the
// IDE can't run here): the named commands packages add, each with its group and id, and the
// running of one by name through the priority command targets, as the IDE does when the user picks
// a command.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace IdeHost
{
	/// <summary>A command of the table: its canonical name, group and id, and its key bindings.</summary>
	public partial class NamedCommand
	{
		public readonly string Name;
		public readonly Guid Group;
		public readonly uint Id;
		public readonly string ButtonText;
		public object Bindings = new object[0];

		public NamedCommand(string name, Guid group, uint id, string buttonText)
		{
			Name = name;
			Group = group;
			Id = id;
			ButtonText = buttonText;
		}

		public string get_Name() { return Name; }
		public string get_Guid() { return Group.ToString("B").ToUpperInvariant(); }
		public int get_ID() { return (int)Id; }
		public object get_Bindings() { return Bindings; }
		public void set_Bindings(object value) { Bindings = value; }
	}

	/// <summary>The IDE's named commands.</summary>
	public partial class CommandTable
	{
		const int E_FAIL = unchecked((int)0x80004005);
		readonly List<NamedCommand> _Commands = new List<NamedCommand>(EditorCommandNames());
		// Named commands get ids above those that packages' command tables (.vsct) define in their
		// groups, so that the two never meet.
		uint _LastId = 0x100000;
		internal Func<NamedCommand, bool> Status;

		public NamedCommand Find(string name)
		{
			foreach (NamedCommand command in _Commands)
				if (string.Equals(command.Name, name, StringComparison.OrdinalIgnoreCase))
					return command;
			return null;
		}

		internal NamedCommand Find(Guid group, uint id)
		{
			foreach (NamedCommand command in _Commands)
				if (command.Group == group && command.Id == id)
					return command;
			return null;
		}

		// IVsProfferCommands4
		public int AddNamedCommand3(ref Guid pguidPackage, ref Guid pguidCmdGroup, string pszCmdNameCanonical, out uint pdwCmdId, string pszCmdNameLocalized, string pszBtnText, string pszCmdTooltip, object pvarResourceIcon, uint dwFlags, uint cUIContexts, Guid[] rgguidUIContexts, uint dwUIElementType)
		{
			if (Find(pszCmdNameCanonical) != null)
			{
				pdwCmdId = 0;
				return E_FAIL;
			}
			pdwCmdId = ++_LastId;
			_Commands.Add(new NamedCommand(pszCmdNameCanonical, pguidCmdGroup, pdwCmdId, pszBtnText));
			return 0;
		}

		public int RemoveNamedCommand(string pszCmdNameCanonical)
		{
			NamedCommand command = Find(pszCmdNameCanonical);
			if (command == null)
				return E_FAIL;
			_Commands.Remove(command);
			return 0;
		}

		public int RenameNamedCommand(string pszCmdNameCanonical, string pszCmdNameCanonicalNew, string pszCmdNameLocalizedNew)
		{
			NamedCommand command = Find(pszCmdNameCanonical);
			if (command == null || Find(pszCmdNameCanonicalNew) != null)
				return E_FAIL;
			_Commands[_Commands.IndexOf(command)] = new NamedCommand(pszCmdNameCanonicalNew, command.Group, command.Id, command.ButtonText);
			return 0;
		}

		// IVsCmdNameMapping
		public int MapGUIDIDToName(ref Guid pguidCmdGroup, uint dwCmdID, VSCMDNAMEOPTS NameOpts, out string pbstrCmdName)
		{
			NamedCommand command = Find(pguidCmdGroup, dwCmdID);
			pbstrCmdName = command == null ? null : command.Name;
			return command == null ? E_FAIL : 0;
		}

		public int MapNameToGUIDID(string szCmdName, out Guid pguidCmdGroup, out uint pdwCmdID)
		{
			NamedCommand command = Find(szCmdName);
			pguidCmdGroup = command == null ? Guid.Empty : command.Group;
			pdwCmdID = command == null ? 0 : command.Id;
			return command == null ? E_FAIL : 0;
		}
	}

	/// <summary>The IDE's commands as the automation model lists them (DTE.Commands).</summary>
	public partial class DteCommands
	{
		readonly CommandTable _Table;

		public DteCommands(CommandTable table) { _Table = table; }

		internal Func<string, string, bool> RunCommand;

		/// <summary>Runs the command of the group and id, as the user's pick does; one that doesn't run throws, as in the IDE.</summary>
		public void Raise(string Guid, int ID, ref object CustomIn, ref object CustomOut)
		{
			NamedCommand command = _Table.Find(new Guid(Guid), (uint)ID);
			if (command == null || !RunCommand(command.Name, null))
				throw new COMException(string.Format("Command {0}:{1} is not available.", Guid, ID));
		}

		/// <summary>A command by its name, or by its group and id; an unknown one throws, as in the IDE.</summary>
		public Command Item(object index, int ID)
		{
			Guid group;
			NamedCommand command = Guid.TryParse(index as string, out group) ? _Table.Find(group, (uint)ID) : _Table.Find(index as string);
			if (command == null)
				throw new ArgumentException(string.Format("No command named {0}.", index));
			command.Status = _Table.Status;
			return ComStandIn.Create<Command>(command);
		}
	}

	public partial class Dte
	{
		public readonly CommandTable CommandTable = new CommandTable();

		public Commands get_Commands() { return ComStandIn.Create<Commands>(new DteCommands(CommandTable) { RunCommand = RunCommand }); }
	}

	public partial class Ide
	{
		const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);

		/// <summary>
		/// Runs a command by its name (or its name under the CodeRush prefix) as the IDE does when
		/// the user picks it, or types it with its arguments: the priority command targets are
		/// asked, in the order they registered, until one handles it. The arguments go to them as
		/// the command's input value (a string); a modal dialog it opens is reported and closed, as the
		/// user would. A name that is no command but a menu path picks that menu item. Tells whether
		/// one did.
		/// </summary>
		public bool RunCommand(string name, string arguments = null)
		{
			NamedCommand command = _Dte.CommandTable.Find(name) ?? _Dte.CommandTable.Find("CodeRush." + name);
			if (command == null)
			{
				if (PickMenuItem(name))
					return true;
				_Out.WriteLine("No command named {0}.", name);
				return false;
			}
			Guid group = command.Group;
			// Handlers of the IDE's command events hear of it first, and may cancel it.
			object[] before = { command.get_Guid(), (int)command.Id, arguments, null, false };
			_Dte.EventsObject.Raise("Command", "BeforeExecute", before);
			if ((bool)before[4])
			{
				_Out.WriteLine("{0} was cancelled.", command.Name);
				return false;
			}
			// The input value is a VARIANT (16 bytes; 24 on 64-bit platforms), as the IDE hands it.
			IntPtr input = IntPtr.Zero;
			if (arguments != null)
			{
				input = Marshal.AllocCoTaskMem(24);
				Marshal.GetNativeVariantForObject(arguments, input);
			}
			try
			{
				foreach (IOleCommandTarget target in CommandRoute())
				{
					int hr = CloseDialogsWhile(() => target.Exec(ref group, command.Id, 0, input, IntPtr.Zero));
					_Thread.RunPosted();
					if (hr != OLECMDERR_E_NOTSUPPORTED && hr != (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP)
					{
						_Dte.EventsObject.Raise("Command", "AfterExecute", command.get_Guid(), (int)command.Id, arguments, null);
						_Thread.RunPosted();
						_Out.WriteLine("Ran {0}.", command.Name);
						return hr >= 0;
					}
				}
			}
			finally
			{
				if (input != IntPtr.Zero)
					Marshal.FreeCoTaskMem(input);
			}
			_Out.WriteLine("No command target handled {0}.", command.Name);
			return false;
		}
	}
}
