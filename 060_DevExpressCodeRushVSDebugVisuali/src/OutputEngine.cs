/*
 * Writes diagnostic messages through the imported IOutputEngine to an output pane named "Debug
 * Visualizer". Every member except ActivatePane first checks the UseOutputWindow option and does
 * nothing when it is off. The option is read on each call, so toggling it takes effect at once.
 * The Write* methods format evaluation attempts, results, debugger events and adornment updates as
 * one-line messages and pass them through WriteLine.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.VisualStudio.Debugger;
using DevExpress.CodeRush.VisualStudio.Services;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.CodeRush.VSDebugVisualizer {
    [ContentType("output")]
    [Export(typeof(IDebugVisualizerOutput))]
    [Export(typeof(IDebuggerOutput))]
    public class OutputEngine : IDebugVisualizerOutput, IDebuggerOutput, IEvaluationOutput {
        [Import]
        IOutputEngine outputEngine;

        [Import]
        IOptionsProvider optionsProvider;

        /// <summary>
        /// Pane name used by Clear, Activate and WriteLine; ActivatePane takes its pane name from
        /// the caller instead.
        /// </summary>
        const string STR_DebugVisualizer = "Debug Visualizer";

        /// <summary>
        /// Not cached: each call reads the current general options.
        /// </summary>
        bool Enabled {
            get { return optionsProvider.GeneralOptions.UseOutputWindow; }
        }

        public void Clear() {
            if(Enabled) {
                outputEngine.Clear(STR_DebugVisualizer);
            }
        }

        public void Activate() {
            if(Enabled) {
                outputEngine.Activate(STR_DebugVisualizer, true);
            }
        }

        public void WriteLine(string text) {
            if(Enabled) {
                outputEngine.WriteLine(STR_DebugVisualizer, text);
            }
        }

        /// <summary>
        /// WriteLine checks Enabled again; this outer check only avoids building the string when
        /// output is off.
        /// </summary>
        public void WriteEvaluationAttempt(EvaluateExpressionReason reason) {
            if(Enabled) {
                WriteLine($"Attempted to evaluate code because of {reason}");
            }
        }

        public void WriteEvaluationAttempt(string code) {
            if(Enabled) {
                WriteLine($"Attempted to evaluate {code}");
            }
        }

        /// <summary>
        /// For example, code "x", value "5", type "int" and attributes "ReadOnly" write: "x"
        /// evaluated to 5 of type int, attributes = ReadOnly.
        /// </summary>
        public void WriteEvaluationResult(string code, string evaluatedType, string evaluatedValue, string evaluatedAttributes) {
            if (Enabled) {
                WriteLine($"\"{code}\" evaluated to {evaluatedValue} of type {evaluatedType}, attributes = {evaluatedAttributes}");
            }
        }

        public void WriteEvaluationError(string code) {
            if(Enabled) {
                WriteLine($"\"{code}\" evaluated with errors");
            }
        }

        /// <summary>
        /// Writes two lines: first the span and file, then the counts of added and removed visual
        /// infos.
        /// </summary>
        public void WriteVisualInfoUpdate(string file, LinePositionSpan span, int shownInfoCount, int hiddenInfoCount) {
            if(Enabled) {
                WriteLine($"UpdateElementAdornments called for {span.ToString()} frame in {file}.");
                WriteLine($"Added {shownInfoCount.ToString()} visual infos, Removed {hiddenInfoCount.ToString()} visual infos");
            }
        }

        /// <summary>
        /// Not gated by Enabled, so the named pane is activated even when output-window logging is
        /// off.
        /// </summary>
        public void ActivatePane(string pane) {
             outputEngine.Activate(pane, true);
        }

        /// <summary>
        /// This overload adds the guid in parentheses after the event name; the other overload
        /// omits it.
        /// </summary>
        public void WriteDebuggerEvent(DebugEvent eventType, string attributes, Guid guid) {
            if(Enabled) {
                WriteLine($"Captured debugger event \"{eventType}\" ({guid}) with attributes {attributes}");
            }
        }

        public void WriteDebuggerEvent(DebugEvent eventType, string attributes) {
            if(Enabled) {
                WriteLine($"Captured debugger event \"{eventType}\" with attributes {attributes}");
            }
        }

        /// <summary>
        /// The span is formatted through its own ToString inside the message.
        /// </summary>
        public void WriteProcessingContext(LinePositionSpan currentStatementLineSpan, ContextProcessingReason reason) {
            if(Enabled) {
                WriteLine($"DV: Processing context {currentStatementLineSpan} because of {reason}.");
            }
        }
    }
}
