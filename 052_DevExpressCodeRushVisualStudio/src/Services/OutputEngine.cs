/*
 * Writes text and task items to named panes of the Visual Studio Output window through EnvDTE.
 * GetVSPane returns a cached pane, or finds one by name or creates it, caching both the pane and
 * the Output tool window. Activate, Clear, Write, WriteLine and WriteFileItem all go through
 * GetVSPane and do nothing when no pane is available. Exceptions from DTE calls are swallowed
 * rather than passed to callers.
 */
using System;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Design;

namespace DevExpress.CodeRush.VisualStudio.Services {
    [Export(typeof(IOutputEngine))]
    public class OutputEngine : IOutputEngine {
        Dictionary<string, OutputWindowPane> panes = new Dictionary<string, OutputWindowPane>();
        Window outputWnd;
        OutputWindowPane GetVSPane(string paneName) {
            OutputWindowPane result;
            // The dictionary lookup is outside the try block, so a null paneName throws
            // ArgumentNullException here.
            if(panes.TryGetValue(paneName, out result))
                return result;
            try {
                if(outputWnd == null)
                    outputWnd = VSServices.DTE.Windows.Item(EnvDTE.Constants.vsWindowKindOutput);
                if(outputWnd == null)
                    return null;
                OutputWindow outputWindow = outputWnd.Object as OutputWindow;
                if(outputWindow == null)
                    return null;
                // Names are compared exactly, including case, and the first matching pane is used.
                // If none matches, a new pane is added.
                foreach(OutputWindowPane pane in outputWindow.OutputWindowPanes) {
                    if(pane.Name != paneName)
                        continue;
                    result = pane;
                    break;
                }
                if(result == null)
                    result = outputWindow.OutputWindowPanes.Add(paneName);
                // A pane is cached only on success. After a failure the result stays null and the
                // next call tries again.
                panes[paneName] = result;
            } catch { }
            return result;
        }
        public void Activate(string paneName, bool focus) {
            OutputWindowPane windowPane = GetVSPane(paneName);
            if(windowPane != null)
                windowPane.Activate();
            // Focusing activates the Output window itself, which works only once an earlier lookup
            // has found it.
            if(focus && outputWnd != null)
                outputWnd.Activate();
        }
        public void Clear(string paneName) {
            OutputWindowPane windowPane = GetVSPane(paneName);
            if(windowPane != null)
                windowPane.Clear();
        }
        public void Write(string paneName, string text) {
            // Null or empty text returns before any pane is looked up or created.
            if(string.IsNullOrEmpty(text))
                return;
            OutputWindowPane windowPane = GetVSPane(paneName);
            if(windowPane != null) {
                try {
                    windowPane.OutputString(text);
                } catch { }
            }
        }
        public void WriteLine(string paneName, string text) {
            // A null text still writes a line break, because null plus NewLine is just NewLine.
            Write(paneName, text + Environment.NewLine);
        }
        public void WriteLine(string paneName, string format, params object[] args) {
            // Format errors from string.Format are not caught and reach the caller.
            WriteLine(paneName, string.Format(format, args));
        }
        public void WriteFileItem(string paneName, string text, string filename, int line, string description) {
            OutputWindowPane windowPane = GetVSPane(paneName);
            if(windowPane != null) {
                try {
                    // The text is written with a line break as a high-priority task item in the
                    // TestRunner category, linked to the given file and line.
                    windowPane.OutputTaskItemString(text + Environment.NewLine, vsTaskPriority.vsTaskPriorityHigh, "TestRunner", vsTaskIcon.vsTaskIconUser, filename, line, description, false);
                } catch { }
            }
        }
        [Import]
        public IVsServices VSServices { get; set; }
    }
}
