using System;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Knows whether the editor is in incremental search: the IDE's incremental search commands
    /// start it, and any other command the IDE runs ends it.
    /// </summary>
    sealed class IncrementalSearchMonitor : Monitor
    {
        const string STR_IncrementalSearch = "Edit.IncrementalSearch";
        const string STR_ReverseIncrementalSearch = "Edit.ReverseIncrementalSearch";

        bool _Active;

        protected internal override void InitializeMonitor(InitializeCause cause)
        {
            _Active = false;
            EventNexus.CommandExecuted += ehCommandExecuted;
        }

        protected internal override void FinalizeMonitor(FinalizeCause cause)
        {
            EventNexus.CommandExecuted -= ehCommandExecuted;
            _Active = false;
        }

        protected internal override string Name
        {
            get { return "IncrementalSearchMonitor"; }
        }

        static bool IsIncrementalSearchCommand(string commandName)
        {
            return string.Equals(commandName, STR_IncrementalSearch, StringComparison.OrdinalIgnoreCase)
                || string.Equals(commandName, STR_ReverseIncrementalSearch, StringComparison.OrdinalIgnoreCase);
        }

        void ehCommandExecuted(CommandExecutedEventArgs ea)
        {
            _Active = IsIncrementalSearchCommand(ea.CommandName);
        }

        public bool Active
        {
            get { return _Active; }
        }
    }
}
