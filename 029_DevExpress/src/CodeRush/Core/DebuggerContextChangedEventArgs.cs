/*
 * Gives handlers of a debugger context change the current process, program, thread and stack
 * frame. Instances are built only inside this assembly and can be reused: ClearValues nulls all
 * four references, SetValues replaces all four at once, and handlers can only read them.
 */
using EnvDTE;
using System;

namespace DevExpress.CodeRush.Core
{
    public class DebuggerContextChangedEventArgs : EventArgs
    {
        /// <summary>
        /// These are the EnvDTE automation types, since neither System.Diagnostics nor
        /// System.Threading is imported.
        /// </summary>
        private Process _Process;

        private Program _Program;

        private Thread _Thread;

        private StackFrame _StackFrame;

        internal DebuggerContextChangedEventArgs()
        {
            ClearValues();
        }

        internal DebuggerContextChangedEventArgs(Process process, Program program, Thread thread, StackFrame stackFrame)
        {
            SetValues(process, program, thread, stackFrame);
        }

        internal void ClearValues()
        {
            _Process = null;
            _Program = null;
            _Thread = null;
            _StackFrame = null;
        }

        internal void SetValues(Process process, Program program, Thread thread, StackFrame stackFrame)
        {
            _Process = process;
            _Program = program;
            _Thread = thread;
            _StackFrame = stackFrame;
        }

        public Process Process { get { return _Process; } }

        public Program Program { get { return _Program; } }

        public Thread Thread { get { return _Thread; } }

        public StackFrame StackFrame { get { return _StackFrame; } }
    }
}
