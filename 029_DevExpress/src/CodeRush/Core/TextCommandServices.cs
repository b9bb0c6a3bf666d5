/*
 * Keeps a registry of text commands keyed by name, builds command text by wrapping a name and
 * optional arguments in begin and end marker characters, and tells commands when a text expansion
 * they take part in starts and ends. InitializeService creates the collection and subscribes to
 * the expansion events, and FinalizeService unsubscribes and drops the collection, so registering,
 * lookup and enumeration rely on InitializeService having run. Registering a name that is already
 * taken either hands the command to the existing proxy or logs a warning.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;

using DevExpress.CodeRush.Interop;

namespace DevExpress.CodeRush.Core
{
	public sealed partial class TextCommandServices : Service, IEnumerable
	{
		private TextCommandCollection _TextCommands;
		
		internal TextCommandServices()
		{
		}
		
		/// <summary>
		/// Places contents between the begin and end marker strings, so "Foo" becomes begin marker
		/// + "Foo" + end marker.
		/// </summary>
		private string FormatTextCommand(string contents)
		{
			return string.Format("{0}{1}{2}", TxtStart, contents, TxtEnd);			
		}
		
		/// <summary>
		/// The separator is empty for the first item and ", " afterwards, so {"a", "b"} gives "a,
		/// b" and an empty array gives an empty string.
		/// </summary>
		private string ToParamList(params string[] param)
		{
			StringBuilder sb = new StringBuilder();
			string splitter = string.Empty;
			for (int i = 0; i < param.Length; i++)
			{
				sb.AppendFormat("{0}{1}", splitter, param[i]);
				splitter = ", ";
			}
			return sb.ToString();
		}
		
		#region Service Implementation
		
		protected internal override void InitializeService(DevExpress.CodeRush.Core.InitializeCause cause)
		{
			_TextCommands = new TextCommandCollection();
			EventNexus.BeforeTextExpansion += ehBeforeTextExpansion;
			EventNexus.AfterTextExpansion += ehAfterTextExpansion;
		}
		
		protected internal override void FinalizeService(DevExpress.CodeRush.Core.FinalizeCause cause)
		{
			EventNexus.BeforeTextExpansion -= ehBeforeTextExpansion;
			EventNexus.AfterTextExpansion -= ehAfterTextExpansion;
			_TextCommands = null;
		}

		// The commands that an expansion holds hear of its start (BeforeExpand) and, once the
		// outermost expansion ends, of its end (AfterExpand).
		private readonly ArrayList _Participants = new ArrayList();

		/// <summary>
		/// A command already in _Participants from an earlier BeforeTextExpansion with no
		/// AfterTextExpansion since is skipped, so it gets OnBeforeExpand only once per round.
		/// </summary>
		private void ehBeforeTextExpansion(BeforeTextExpansionEventArgs ea)
		{
			foreach (TextCommand command in GetAll())
			{
				if (_Participants.Contains(command) || !command.ParticipatesInExpansion(ea.Expansions))
					continue;
				_Participants.Add(command);
				command.ParticipatingInExpansion = true;
				command.OnBeforeExpand(ea);
			}
		}

		private void ehAfterTextExpansion(AfterTextExpansionEventArgs ea)
		{
			// The list is copied and cleared before any handler runs, so a handler that starts a
			// new expansion begins with an empty list and cannot disturb this loop.
			TextCommand[] participants = (TextCommand[])_Participants.ToArray(typeof(TextCommand));
			_Participants.Clear();
			foreach (TextCommand command in participants)
			{
				command.ParticipatingInExpansion = false;
				command.OnAfterExpand(ea);
			}
		}
		
		protected internal override string Name
		{
			get { return "TextCommands"; }
		}

		#endregion

		private string TxtStart
		{
			get { return CodeRush.Constants.TextCommandBegin.ToString(); }
		}

		private string TxtEnd
		{
			get { return CodeRush.Constants.TextCommandEnd.ToString(); }
		}
		
		public string Format(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			return FormatTextCommand(name);
		}
		
		/// <summary>
		/// Arguments are added in parentheses only when there are any: Format("x", "1", "2") gives
		/// the markers around "x(1, 2)", while an empty args array gives the same result as
		/// Format(name).
		/// </summary>
		public string Format(string name, params string[] args) 
		{
			if (name == null)
				throw new ArgumentNullException("name");
			if (args == null)
				throw new ArgumentNullException("args");

			string contents = name;
			if (args.Length > 0)
				contents += string.Format("({0})", ToParamList(args));

			return FormatTextCommand(contents);
		}

		public string Format(TextCommand command)
		{
			if (command == null)
				throw new ArgumentNullException("command");
			
			return Format(command.CommandName);
		}
		
		public string Format(TextCommand command, params string[] args)
		{
			if (command == null)
				throw new ArgumentNullException("command");

			return Format(command.CommandName, args);
		}

		/// <summary>
		/// Orders commands by CommandName with nulls first; anything that is not a TextCommand or
		/// subclass throws ArgumentException.
		/// </summary>
		private class TextCommandComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				if (x == null)
					return (y == null) ? 0 : -1;
				if (y == null)
					return 1;

				Type textCommandType = typeof(TextCommand);
				if (x.GetType() != textCommandType && !x.GetType().IsSubclassOf(textCommandType))
					throw new ArgumentException("x must be subclass of " + typeof(TextCommand).FullName, "x");
				if (y.GetType() != textCommandType && !y.GetType().IsSubclassOf(typeof(TextCommand)))
					throw new ArgumentException("y must be subclass of " + typeof(TextCommand).FullName, "y");

				return String.Compare(((TextCommand)x).CommandName, ((TextCommand)y).CommandName);
			}
		}

		/// <summary>
		/// A proxy whose name is empty is rejected, and a proxy whose name is already registered is
		/// not added; only a warning is logged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RegisterTextCommandProxy(TextCommandProxy textCommandProxy)
		{
			if (textCommandProxy == null)
				throw new ArgumentNullException("textCommandProxy");
			if (textCommandProxy.CommandName.Length == 0)
				throw new ArgumentException("textCommandProxy.CommandName is empty.", "textCommandProxy");

			TextCommand existing = _TextCommands[textCommandProxy.CommandName];
			if (existing == null)
				_TextCommands.Add(textCommandProxy);
			else
				DevExpress.CodeRush.Diagnostics.Core.Log.SendWarning("TextCommand \"{0}\" already registered.", existing.CommandName);
		}

		/// <summary>
		/// A new name is added and also passed to the loader engine. If the name is held by an
		/// object whose exact type is TextCommandProxy, the command goes to that proxy instead and
		/// is not added to the collection; any other holder only causes a warning.
		/// </summary>
		internal void Register(TextCommand textCommand)
		{
			if (textCommand == null)
				throw new ArgumentNullException("textCommand");
			
			TextCommand existing = _TextCommands[textCommand.CommandName];
			if (existing == null)
			{
				_TextCommands.Add(textCommand);
				CodeRush.LoaderEngine.RegisterTextCommand(textCommand);
				return;
			}
			else
			{
				if (existing.GetType() == typeof(TextCommandProxy))
				{
					TextCommandProxy proxy = (TextCommandProxy)existing;
					proxy.RegisterTextCommand(textCommand);
				}
				else
				{
					DevExpress.CodeRush.Diagnostics.Core.Log.SendWarning("TextCommand \"{0}\" already registered.", existing.CommandName);
				}
			}
		}

		internal void Unregister(string textCommandName)
		{
			if (textCommandName == null)
				throw new ArgumentNullException("textCommandName");
		
			// Removes by name only; the loader engine is not told here.
			_TextCommands.Remove(textCommandName);
		}

		public TextCommand[] GetAll()
		{
			return GetAll(false);
		}
		
		/// <summary>
		/// Returns a fresh array, so sorting it or changing it leaves the registry untouched.
		/// </summary>
		public TextCommand[] GetAll(bool sorted)
		{
			TextCommand[] textCommands = new TextCommand[_TextCommands.Count];
			_TextCommands.CopyTo(textCommands, 0);

			if (sorted)
				Array.Sort(textCommands, new TextCommandComparer());
			
			return textCommands;
		}

		public TextCommand this[string name]
		{
			get { return _TextCommands[name]; }
		}

		/// <summary>
		/// Unlike GetAll, this walks the live collection, so registering or unregistering during
		/// enumeration affects it.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return _TextCommands.GetEnumerator();
		}
	
	}

}
