using System;
using EnvDTE;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The state of the IDE's debugger as plug-ins ask for it through CodeRush.Debugger: its mode,
    /// and the thread and stack frame it stands on while in break mode.
    /// </summary>
    public sealed class DebuggerServices : Service
    {
        internal DebuggerServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.Debugger; }
        }

        /// <summary>
        /// Turns a language name as the debugger reports it ("C#", "Basic", "C++", "JScript"...) into
        /// the language ID the core uses ("CSharp", "Basic", "C/C++", "JavaScript"); an ID that is
        /// already one, or a name it doesn't know, comes back as it is.
        /// </summary>
        public static string TranslateLanguage(string language)
        {
            if (string.IsNullOrEmpty(language))
                return language;
            switch (language.Trim().ToUpperInvariant())
            {
                case "C#":
                case "CSHARP":
                    return "CSharp";
                case "BASIC":
                case "VB":
                case "VB.NET":
                case "VISUAL BASIC":
                    return "Basic";
                case "C++":
                case "C/C++":
                    return "C/C++";
                case "JSCRIPT":
                case "JAVASCRIPT":
                    return "JavaScript";
                default:
                    return language;
            }
        }

        EnvDTE.Debugger HostDebugger
        {
            get
            {
                DTE dte = CodeRush.ApplicationObject;
                return dte == null ? null : dte.Debugger;
            }
        }

        dbgDebugMode Mode
        {
            get
            {
                EnvDTE.Debugger debugger = HostDebugger;
                return debugger == null ? dbgDebugMode.dbgDesignMode : debugger.CurrentMode;
            }
        }

        /// <summary>
        /// Outside the IDE (no host object) the debugger counts as in design mode.
        /// </summary>
        public bool InDesignMode { get { return Mode == dbgDebugMode.dbgDesignMode; } }
        public bool InBreakMode { get { return Mode == dbgDebugMode.dbgBreakMode; } }
        public bool InRunMode { get { return Mode == dbgDebugMode.dbgRunMode; } }

        /// <summary>
        /// The thread the debugger stands on; null unless it is in break mode.
        /// </summary>
        public Thread ActiveThread
        {
            get { return InBreakMode ? HostDebugger.CurrentThread : null; }
        }

        /// <summary>
        /// The stack frame the debugger stands on; null unless it is in break mode.
        /// </summary>
        public StackFrame ActiveStackFrame
        {
            get { return InBreakMode ? HostDebugger.CurrentStackFrame : null; }
        }
    }
}
