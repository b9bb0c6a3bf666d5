/*
 * Editor action that asks the code coverage window engine to locate the element active in the
 * editor, shown only while profiling is enabled. The host checks QueryStatus for visibility, then
 * calls DoExecute, which reports success through info.Handled.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Profiling;
using DevExpress.CodeRush.ContinuousTesting.Core;
using DevExpress.CodeRush.TestRunner.Core;

namespace DevExpress.CodeRush.ContinuousTesting.PlugIn {
    [ExportAction]
    public class ShowCoverageAtCursorAction : TestRunnerActionBase {
        public const string DescriptionText = "Show coverage for active element from editor";
        public const string ActionNameText = "ShowCoverageAtCursor";
        [Import]
        public ICodeCoverageWindowEngine CodeCoverageWindowEngine { get; set; }
        [Import]
        public IProfilingEngine ProfilingEngine { get; set; }
        public override bool RegisterInHost { get { return true; } }
        public override string ActionName { get { return ActionNameText; } }
        public override string Description { get { return DescriptionText; } }

        /// <summary>
        /// Available and Enabled are always set; Hidden is added when profiling is off, so the
        /// action stays registered but is not shown.
        /// </summary>
        protected override void QueryStatus(ActionQueryStatusInfo info) {
            info.Flags = ActionQueryStatusFlags.Available | ActionQueryStatusFlags.Enabled;
            if(!ProfilingEngine.Enabled)
                info.Flags |= ActionQueryStatusFlags.Hidden;
        }

        /// <summary>
        /// Because this is async void, failures are caught and logged here instead of reaching the
        /// caller; after ConfigureAwait(false), the remaining steps may run off the calling
        /// context.
        /// </summary>
        public override async void DoExecute(ActionExecuteInfo info) {
            try {
                TrackEventDoExecuteAction();
                await CodeCoverageWindowEngine.LocateActive().ConfigureAwait(false);
                info.Handled = true;
            } catch(Exception ex) {
                Log.SendException(ex);
                info.Handled = false;
            }
        }
    }
}
