/*
 * Describes an exception the debugger reports, with its type, name, code and description, together
 * with the EnvDTE action to take. Handlers can only read the details, but ExceptionAction has a
 * public setter, so a handler can change it and whoever holds the instance can read the choice
 * afterwards. ClearValues and SetValues reset and refill one instance between events.
 */
using EnvDTE;
using System;

namespace DevExpress.CodeRush.Core
{
    public class DebuggerExceptionEventArgs : EventArgs
    {
        private String _ExceptionType;

        private String _Name;

        private Int32 _Code;

        private String _Description;

        private dbgExceptionAction _ExceptionAction;

        public DebuggerExceptionEventArgs()
        {
            ClearValues();
        }

        public DebuggerExceptionEventArgs(String exceptionType, String name, Int32 code, String description, dbgExceptionAction exceptionAction)
        {
            SetValues(exceptionType, name, code, description, exceptionAction);
        }
        
        internal void ClearValues()
        {
            _ExceptionType = null;
            _Name = null;
            _Code = 0;
            _Description = null;
            // default(dbgExceptionAction) is the enum's zero value, which is what a cleared
            // instance reports.
            _ExceptionAction = default(dbgExceptionAction);
        }

        internal void SetValues(String exceptionType, String name, Int32 code, String description, dbgExceptionAction exceptionAction)
        {
            _ExceptionType = exceptionType;
            _Name = name;
            _Code = code;
            _Description = description;
            _ExceptionAction = exceptionAction;
        }

        public String ExceptionType { get { return _ExceptionType; } }

        public String Name { get { return _Name; } }

        public Int32 Code { get { return _Code; } }

        public String Description { get { return _Description; } }

        public dbgExceptionAction ExceptionAction { get { return _ExceptionAction; } set { _ExceptionAction = value; } }

    }
}
