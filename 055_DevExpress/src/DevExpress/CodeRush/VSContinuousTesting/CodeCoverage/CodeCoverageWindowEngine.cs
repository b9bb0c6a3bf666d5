/*
 * Opens the coverage tool window and finds the method under the editor selection so the window can
 * locate it. Start publishes this object through the static Instance, which the tool window reads
 * to reach the testing engine, and then initializes an existing window. Stop shuts the window
 * content down and clears Instance. UI work goes through the SynchronizationContext captured at
 * construction, using Send so it completes before the caller continues. LocateActive shows the
 * window, computes the active method with awaits that may resume off that context, and sends the
 * locate call back.
 */
namespace DevExpress.CodeRush.VSContinuousTesting.CodeCoverage {
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using DevExpress.CodeRush.ContinuousTesting.Core;
    using System.ComponentModel.Composition;
    using DevExpress.CodeRush.ContinuousTesting.UI.View;
    using DevExpress.CodeAnalysis.Workspaces;
    using DevExpress.CodeRush.Platform;
    using DevExpress.CodeRush.TextEditor;
    using DevExpress.CodeRush.VisualStudio.ToolWindows;
    using Microsoft.CodeAnalysis.Text;

    [Export(typeof(ICodeCoverageWindowEngine))]
    public class CodeCoverageWindowEngine : ICodeCoverageWindowEngine {
        static CodeCoverageWindowEngine instance;
        CodeCoverageToolWindow toolWindow;

        [Import]
        public IActiveContextServices ActiveContext { get; set; }
        [Import]
        public IContinuousTestingEngine ContinuousTestingEngine { get; set; }
        [Import]
        public IPackageToolWindowService ToolWindows { get; set; }
        public SynchronizationContext SynchronizationContext { get; set; }
        [Import]
        public IDispatcherService Dispatcher { get; set; }

        [Import]
        public IEditorNotificationService Notification { get; set; }

        [ImportingConstructor]
        public CodeCoverageWindowEngine() {
            // Without a current context, a plain SynchronizationContext is used, whose Send runs
            // the delegate directly on the calling thread.
            SynchronizationContext = SynchronizationContext.Current;
            if (SynchronizationContext == null)
                SynchronizationContext = new SynchronizationContext();
        }

        void CreateAndShowToolWindowIfNeeded() {
            if (ToolWindows != null)
                toolWindow = ToolWindows.ShowToolWindow<CodeCoverageToolWindow>(CodeCoverageToolWindow.Instance);
        }
        void InitializeToolWindowContent() {
            CodeCoverageToolWindow window = CodeCoverageToolWindow.Instance;
            if (window == null)
                return;
            window.Start();
        }
        void ShutdownToolWindowContent() {
            if (toolWindow == null)
                return;
            toolWindow.Shutdown();
        }

        TextSpan GetTextSpan(LinePositionSpan methodSpan, Microsoft.CodeAnalysis.Text.SourceText text) {
            // Incoming positions are 1-based, and any zero component is treated as missing and
            // gives an empty span at offset 0. For example, (3,5)-(7,2) becomes the zero-based
            // (2,4)-(6,1) before it is turned into character offsets.
            if (methodSpan.Start.Line == 0 || methodSpan.Start.Character == 0 || methodSpan.End.Line == 0 || methodSpan.End.Character == 0)
                return TextSpan.FromBounds(0, 0);

            LinePosition startPos = new LinePosition(methodSpan.Start.Line - 1, methodSpan.Start.Character - 1);
            LinePosition endPos = new LinePosition(methodSpan.End.Line - 1, methodSpan.End.Character - 1);
            LinePositionSpan lineSpan = new LinePositionSpan(startPos, endPos);

            return text.Lines.GetTextSpan(lineSpan);
        }


        public void ShowCodeCoverageWindow() {
            // Send blocks until the window is shown, so toolWindow is set by the time LocateActive
            // checks it.
            SynchronizationContext.Send(s => { CreateAndShowToolWindowIfNeeded(); }, null);
        }

        public virtual async Task LocateActive() {
            ShowCodeCoverageWindow();
            if (toolWindow == null)
                return;
            // With ConfigureAwait(false), the rest of this method may run on a thread-pool thread,
            // so toolWindow.LocateActive is sent to the captured context.
            var method = await GetActiveMethod().ConfigureAwait(false);
            if (method == null)
                return;
            SynchronizationContext.Send(s => { toolWindow.LocateActive(method); }, null);
        }

        async Task<IMethodInfo> GetActiveMethod() {
            // A missing document, source text or text view yields null, and nothing is located.
            var document = ActiveContext.GetActiveDocument();
            if (document == null)
                return null;
            var text = await ActiveContext.GetActiveSourceText(CancellationToken.None).ConfigureAwait(false);
            if (text == null)
                return null;
            var textView = ActiveContext.GetActiveTextView();
            if (textView == null)
                return null;
            var start = textView.Selection.StartPosition;
            var end = textView.Selection.EndPosition;
            // The selection becomes an offset span; a bare caret gives a zero-length span, and
            // Roslyn's IntersectsWith still matches it at either end of a method span.
            var span = new TextSpan(start, end - start);
            // The first method, in the order the service returns them, whose span touches the
            // selection wins, so for overlapping spans the earlier one is chosen.
            return ContinuousTestingEngine.ContinuousTestingService.GetMethodsInDocument(document.FilePath).FirstOrDefault(m => {
                var methodSpan = m.SequencesSpan;
                var methodStart = methodSpan.Start;
                // Spans whose end lies before their start are skipped.
                if (methodSpan.End >= methodStart) {
                    var methodTextSpan = GetTextSpan(methodSpan, text);
                    if (span.IntersectsWith(methodTextSpan)) {
                        return true;
                    }
                }
                return false;
            }
           );
        }

        public void Start() {
            // instance must be set before the window's Start, which looks the engine up through
            // Instance.
            instance = this;
            InitializeToolWindowContent();
        }

        public void Stop() {
            ShutdownToolWindowContent();
            // With Instance cleared, later tool-window Start and Initialize calls skip all engine
            // work.
            instance = null;
        }

        public static CodeCoverageWindowEngine Instance { get { return instance; } }
    }
}
