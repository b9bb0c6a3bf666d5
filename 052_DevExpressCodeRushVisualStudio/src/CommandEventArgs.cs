/*
 * Describes a Visual Studio command for handlers of command events, using its group GUID string,
 * numeric ID and optional input and output values. The abstract base resolves two costly lookups
 * lazily and caches each after first use: the DTE Command object through the global service
 * provider, and the display name through VisualStudioCommands. The executing subclass adds two
 * flags a handler can set, while the executed subclass adds nothing.
 */
using DevExpress.CodeRush.VisualStudio.Commands;
using DevExpress.ZenmeRix.Interop;
using System;
using System.Text;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.VisualStudio {
    public abstract class CommandEventArgs : EventArgs {
        const string STR_ToolsOptionsCommandGroup = "{5efc7975-14bc-11cf-9b2b-00aa00573819}";
        const int INT_ToolsOptionsCommandID = 264;

        Command _CommandObject;
        /// <summary>
        /// Kept separate from _CommandObject because a failed lookup leaves that field null; this
        /// flag stops Command from retrying the DTE lookup on every read.
        /// </summary>
        bool _AttemptedToGetCommandObject;
        string _CommandName;
        string _CommandGroup;
        int _CommandID;
        object _CustomIn;
        object _CustomOut;
        internal CommandEventArgs(string commandGroup, int commandID, object customIn, object customOut) {
            _CommandGroup = commandGroup;
            _CommandID = commandID;
            _CustomIn = customIn;
            _CustomOut = customOut;
        }
        /// <summary>
        /// A missing DTE or any exception from the service lookup or Commands.Item yields null
        /// rather than propagating. The attempt flag is set first, so even a failed call counts as
        /// tried.
        /// </summary>
        Command GetCommandObject() {
            this._AttemptedToGetCommandObject = true;
            try {
                var dte = ServiceProvider.GlobalProvider.GetService(typeof(SDTE)) as DTE;
                if(dte == null)
                    return null;
                return dte.Commands.Item(this._CommandGroup, _CommandID);
            }
            catch {
                return null;
            }
        }
        string GetCommandName() {
            // The stored group string must parse as a GUID here; an invalid string makes the Guid
            // constructor throw.
            return VisualStudioCommands.GetCommandName(new Guid(_CommandGroup), (uint)_CommandID);
        }
        /// <summary>
        /// Lets internal code supply a name in advance, so CommandName returns it without calling
        /// GetCommandName.
        /// </summary>
        internal void SetCommandName(string commandName) {
            _CommandName = commandName;
        }
        /// <summary>
        /// Builds a one-line description. For example, name "Save", ID 15 and no custom values give
        /// "Save ({group}:15)", while an empty or null name gives just "{group}:15".
        /// </summary>
        public override string ToString() {
            string commandName = this.CommandName;
            if(commandName == null)
                commandName = string.Empty;
            bool hasName = commandName.Length > 0;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(commandName);
            if(hasName)
                stringBuilder.Append(" (");
            stringBuilder.Append(_CommandGroup);
            stringBuilder.Append(':');
            stringBuilder.Append(_CommandID);
            if(hasName)
                stringBuilder.Append(')');
            if(_CustomIn != null) {
                stringBuilder.Append(", In: ");
                stringBuilder.Append(_CustomIn);
            }
            if(_CustomOut != null) {
                stringBuilder.Append(", Out: ");
                stringBuilder.Append(_CustomOut);
            }
            return stringBuilder.ToString();
        }
        public Command Command {
            get {
                if(!_AttemptedToGetCommandObject)
                    _CommandObject = GetCommandObject();
                return _CommandObject;
            }
        }
        public Guid CommandGroup {
            get { return new Guid(_CommandGroup); }
        }
        public int CommandID {
            get { return _CommandID; }
        }
        /// <summary>
        /// Caches the looked-up name, but a null result is not cached, so a missing name triggers a
        /// new lookup on each read.
        /// </summary>
        public virtual string CommandName {
            get {
                if(_CommandName == null)
                    _CommandName = GetCommandName();
                return _CommandName;
            }
        }
        public object CustomIn {
            get { return _CustomIn; }
        }
        public object CustomOut {
            get { return _CustomOut; }
        }
        public bool HasCustomIn {
            get { return _CustomIn != null; }
        }
        public bool HasCustomOut {
            get { return _CustomOut != null; }
        }
        /// <summary>
        /// True only when the parsed group matches STR_ToolsOptionsCommandGroup and the ID equals
        /// INT_ToolsOptionsCommandID.
        /// </summary>
        public bool IsToolsOptions {
            get {
                return CommandGroup == new Guid(STR_ToolsOptionsCommandGroup)
                    && CommandID == INT_ToolsOptionsCommandID;
            }
        }
    }

    public class CommandExecutedEventArgs : CommandEventArgs {
        internal CommandExecutedEventArgs(string commandGroup, int commandID, object customIn, object customOut) 
            : base(commandGroup, commandID, customIn, customOut) {}
    }

    public class CommandExecutingEventArgs : CommandEventArgs {
        bool _CancelDefault;
        bool _CancelEvent;

        /// <summary>
        /// Unlike the executed args, this constructor is public. CancelEvent always starts false,
        /// while CancelDefault takes the caller's initial value.
        /// </summary>
        public CommandExecutingEventArgs(string commandGroup, int commandID, object customIn, object customOut, bool cancelDefault)
            : base(commandGroup, commandID, customIn, customOut) {
            _CancelDefault = cancelDefault;
            _CancelEvent = false;
        }
        public bool CancelDefault {
            get { return _CancelDefault; }
            set { _CancelDefault = value; }
        }
        public bool CancelEvent {
            get { return _CancelEvent; }
            set { _CancelEvent = value; }
        }
    }
}
