/*
 * Describes a command passing through the IDE's command routing, keyed by a GUID group string and
 * a numeric ID, with optional custom input and output objects. The abstract base looks up the
 * EnvDTE Command object and the command name lazily and caches them, and ToString formats the
 * whole command for logs. The executed form adds nothing. The executing form adds two writable
 * flags that handlers set to cancel the default handling or the event.
 */
using System;
using System.Text;
using EnvDTE;

namespace DevExpress.CodeRush.Core {
	//-------------------------------------------------------------------------------------
	public abstract class CommandEventArgs : EventArgs {
		//-------------------------------------------------------------------------------------
		private const string STR_ToolsOptionsCommandGroup = "{5efc7975-14bc-11cf-9b2b-00aa00573819}";
		private const int INT_ToolsOptionsCommandID = 264;

		//-------------------------------------------------------------------------------------
		private Command _CommandObject;
		/// <summary>
		/// Records that a lookup was tried, so a lookup that failed and returned null is not
		/// repeated on later reads of Command.
		/// </summary>
		private bool _AttemptedToGetCommandObject;
		private string _CommandName;
		private string _CommandGroup;
		private int _CommandID;
		private object _CustomIn;
		private object _CustomOut;

		//-------------------------------------------------------------------------------------
		internal CommandEventArgs(string commandGroup, int commandID, object customIn, 
			object customOut) {
			_CommandGroup = commandGroup;
			_CommandID = commandID;
			_CustomIn = customIn;
			_CustomOut = customOut;
		}
		
		//-------------------------------------------------------------------------------------
		private Command GetCommandObject() {
			// Set before the call, so the flag holds even when the lookup throws and the catch
			// returns null.
			_AttemptedToGetCommandObject = true;
			try {
				return CodeRush.ApplicationObject.Commands.Item(_CommandGroup, _CommandID);
			}
			catch {
				DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Events.Log>.SendWarning("Could not get EnvDTE.Command object for command '{0}:{1}'", new object[] { _CommandGroup, _CommandID });
				return null;
			}
		}
		//-------------------------------------------------------------------------------------
		private string GetCommandName() {
			// Parses the stored group string into a Guid, so a malformed group string throws here.
			return DevExpress.ZenmeRix.Interop.VisualStudioCommands.GetCommandName(new Guid(_CommandGroup), (uint)_CommandID);
		}
		//-------------------------------------------------------------------------------------
		public override string ToString() {
			// CommandName may be null. It is treated as empty, so only the group and ID print.
			string name = CommandName;
			if(name == null) name = string.Empty;
			// With the name Foo, the group {G} and the ID 5, the text is Foo ({G}:5). With no name
			// it is just {G}:5. Non-null custom objects then add ", In: ..." and ", Out: ..." in
			// that order.
			bool displayedName = name.Length > 0;
			StringBuilder str = new StringBuilder();
			str.Append(name);
			if(displayedName) str.Append(" (");
			str.Append(_CommandGroup);
			str.Append(':');
			str.Append(_CommandID);
			if(displayedName) str.Append(')');
			if(_CustomIn != null) {
				str.Append(", In: ");
				str.Append(_CustomIn);
			}
			if(_CustomOut != null) {
				str.Append(", Out: ");
				str.Append(_CustomOut);
			}
			return str.ToString();
		}
		//-------------------------------------------------------------------------------------
		public Command Command {
			get {
				if(!_AttemptedToGetCommandObject) {
					_CommandObject = GetCommandObject();
				}
				return _CommandObject;
			}
		}
		//-------------------------------------------------------------------------------------
		public Guid CommandGroup {
			// Builds a new Guid from the string on every read.
			get { return new Guid(_CommandGroup); }
		}
		//-------------------------------------------------------------------------------------
		public int CommandID { 
			get { return _CommandID; } 
		}
		//-------------------------------------------------------------------------------------
		public string CommandName {
			get { 
				// Only a non-null name is cached, so a lookup that returns null is repeated on the
				// next read.
				if(_CommandName == null) {
					_CommandName = GetCommandName();
				}
				return _CommandName;
			}
		}
		//-------------------------------------------------------------------------------------
		public object CustomIn {
			get { return _CustomIn; }
		}
		//-------------------------------------------------------------------------------------
		public object CustomOut {
			get { return _CustomOut; }
		}
		//-------------------------------------------------------------------------------------
		public bool HasCustomIn {
			get { return _CustomIn != null; }
		}
		//-------------------------------------------------------------------------------------
		public bool HasCustomOut {
			get { return _CustomOut != null; }
		}
		//-------------------------------------------------------------------------------------
		public bool IsToolsOptions {
			// True only when both the group GUID and the ID equal the two constants declared at
			// the top of the class.
			get { return CommandGroup == new Guid(STR_ToolsOptionsCommandGroup) && 
				   CommandID == INT_ToolsOptionsCommandID; }
		}
	}
	//-------------------------------------------------------------------------------------
	public class CommandExecutedEventArgs : CommandEventArgs {	
		//-------------------------------------------------------------------------------------
		internal CommandExecutedEventArgs(string commandGroup, int commandID, object customIn, 
			object customOut) : base(commandGroup, commandID, customIn, customOut) {
		}
	}
	//-------------------------------------------------------------------------------------
	public class CommandExecutingEventArgs : CommandEventArgs {
		//-------------------------------------------------------------------------------------
		private bool _CancelDefault;
		private bool _CancelEvent;

		//-------------------------------------------------------------------------------------
		internal CommandExecutingEventArgs(string commandGroup, int commandID, object customIn, 
			object customOut, bool cancelDefault) : base(commandGroup, commandID, customIn, customOut) {
			// The starting CancelDefault value comes from the caller, while CancelEvent always
			// starts false.
			_CancelDefault = cancelDefault;
			_CancelEvent = false;
		}
		//-------------------------------------------------------------------------------------
		public bool CancelDefault { 
			get { return _CancelDefault; } 
			set { _CancelDefault = value; }
		}
		//-------------------------------------------------------------------------------------
		public bool CancelEvent {
			get { return _CancelEvent; } 
			set { _CancelEvent = value; }
		}
	}
}
