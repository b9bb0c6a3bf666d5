/*
 * Supplies the coverage window's editor hint: a sentence naming the two coverage run buttons, with
 * a hyperlink that opens the test runner, and no action buttons. Whether the hint may show is
 * fixed when the object is built. The base class drives display and calls OnClosed, which passes
 * the close callback (used by the tool window to turn the hint option off) to the base Invoke. The
 * hyperlink passes the runner callback the same way.
 */
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VSContinuousTesting.CodeCoverage {
    class NotificationManager : BaseNotificationManager {
        bool canShowNotification;
        System.Action showRunnerAction;
        System.Action closeAction;

        internal NotificationManager(IDispatcherService dispatcher, IEditorNotificationService notification, bool canShowNotification,
            System.Action showRunnerAction, System.Action closeAction) : base(dispatcher, notification) {
            this.canShowNotification = canShowNotification;
            this.showRunnerAction = showRunnerAction;
            this.closeAction = closeAction;
        }

        void ShowTestRunner() {
            Invoke(showRunnerAction);
        }

        protected override void OnClosed() {
            Invoke(closeAction);
        }

        /// <summary>
        /// Fixed at construction, so later option changes do not affect an existing instance.
        /// </summary>
        protected override bool CanShowNotification() { return canShowNotification; }
        const string runCoverageButtonName = "Run selected, with coverage";
        const string runCoverageAllButtonName = "Run all, with coverage";
        const string runnerName = "Test Runner window";

        protected override EditorNotificationText GetNotificationText() {
            var span1 = new EditorNotificationTextSpan("To see the Code Coverage analysis results, run the required tests in coverage analysis mode. Use the ", false);
            var span2 = new EditorNotificationTextSpan(runCoverageButtonName, true);
            var span3 = new EditorNotificationTextSpan(" or ", false);
            var span4 = new EditorNotificationTextSpan(runCoverageAllButtonName, true);
            var span5 = new EditorNotificationTextSpan(" button in the ", false);
            var span6 = new EditorNotificationHyperlinkTextSpan(runnerName, ShowTestRunner);
            var span7 = new EditorNotificationTextSpan(".", false);

            // Spans are joined in array order; the true flag marks only the two button names.
            return new EditorNotificationText(new IEditorNotificationTextSpan[] { span1, span2, span3, span4, span5, span6, span7 });
        }
        protected override EditorNotificationAction[] GetNotificationActions() {
            // With no actions, the hyperlink is the hint's only interactive part.
            return new EditorNotificationAction[0];
        }
    }
}
