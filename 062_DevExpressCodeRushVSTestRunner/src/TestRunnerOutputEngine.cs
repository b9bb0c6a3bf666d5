/*
 * Writes test results, stack traces and run summaries to one named output pane, and shows run
 * progress on the status bar through the feedback service, with all services imported through MEF.
 * The public WriteTestResult picks the ignored or the failed writer, which go through the
 * per-result writer and the assert and stack trace writers, ending in the WriteLine overloads.
 * Output calls check UseOutputWindow, and status-bar calls check ShowResultOnStatusBar and the
 * feedback service before running their update through RunOnUI.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Text;
using DevExpress.CodeRush.TestRunner.Core;
using DevExpress.CodeRush.TestRunner.Data;
using DevExpress.CodeRush.TestRunner.Options;
using DevExpress.CodeRush.TestRunner.UI.Helpers;
using DevExpress.CodeRush.VisualStudio.Services;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using TestRunnerColorElement = DevExpress.CodeRush.TestRunner.UI.ColorElement;
using CRITextBuffer = DevExpress.CodeRush.TextEditor.ITextBuffer;
using TestRunnerAssertResult = DevExpress.CodeRush.TestRunner.Data.AssertResult;

namespace DevExpress.CodeRush.VSTestRunner {
    [Export(typeof(ITestRunnerOutputEngine))]
    public class TestRunnerOutputEngine : ITestRunnerOutputEngine {
        const string StrTestRunner = "Test Runner";

        [Import]
        public IOutputEngine OutputEngine { get; set; }

        [Import]
        public ITestRunnerOptionsProvider OptionsProvider { get; set; }

        [Import]
        public IFeedbackService FeedbackService { get; set; }

        [Import]
        public IDispatcherService DispatcherService { get; set; }

        [Import]
        public IWorkspaceServices WorkspaceServices { get; set; }

        /// <summary>
        /// Wraps the action so that an exception is logged instead of escaping. With a dispatcher
        /// the wrapper is queued with BeginInvoke and the call returns at once; without one it runs
        /// synchronously on the calling thread.
        /// </summary>
        void RunOnUI(Action action) {
            Action actionWrapper = () => {
                try {
                    action?.Invoke();
                } catch(Exception e) {
                    Log.SendException(e);
                }
            };

            if(DispatcherService == null) {
                actionWrapper();
                return;
            }

            DispatcherService.BeginInvoke(actionWrapper);
        }

        void WriteAssertResult(TestRunnerAssertResult assertResult) {
            if(assertResult == null) {
                return;
            }

            // Expected and actual are printed only as a pair, so if either is empty neither is
            // written.
            if(!string.IsNullOrEmpty(assertResult.ValueExpected) && !string.IsNullOrEmpty(assertResult.ValueActual)) {
                WriteLine("  Expected: {0}", assertResult.ValueExpected);
                WriteLine("   But was: {0}", assertResult.ValueActual);
            }

            if(!string.IsNullOrEmpty(assertResult.Message)) {
                WriteLine("  {0}", assertResult.Message);
            }
        }

        /// <summary>
        /// Returns false for any test that isn't ignored, so the caller can move on to the failed
        /// writer. A test that isn't a MemberTestInfo gets an empty class part, giving a header
        /// such as "Ignored: .MyTest".
        /// </summary>
        bool WriteIgnoredResult(TestInfo test) {
            if(test.State != TestInfoState.Ignored) {
                return false;
            }

            string classPath = test is MemberTestInfo ? ((MemberTestInfo)test).InstanceType : string.Empty;
            WriteLine("{0}{1}.{2}", "Ignored: ", classPath, test.Name);
            string ignoreReason = ((TestInfo)test).Result.IgnoreReason;
            if(!string.IsNullOrEmpty(ignoreReason)) {
                WriteLine(" Reason: {0}", ignoreReason);
            }

            var testResult = ((TestInfo)test).Result;
            if(testResult != null && !string.IsNullOrEmpty(testResult.ExceptionMessage)) {
                WriteLine("  {0}", testResult.ExceptionMessage);
            }

            return true;
        }

        /// <summary>
        /// Frames without a file name print their static info, or the rendered frame text when the
        /// option asks for it. Frames with a file are written as file items carrying the full path
        /// and line number, while the message text shows the path simplified against the solution
        /// folder.
        /// </summary>
        void WriteStackTraceInfo(CallStackInfo stackTraceInfo) {
            string solutionsPath = GetSolutionPath();
            foreach(var line in stackTraceInfo) {
                if(string.IsNullOrEmpty(line.FileName)) {
                    if(!string.IsNullOrEmpty(line.StaticInfo)) {
                        WriteLine(line.StaticInfo);
                    } else if(OptionsProvider != null && OptionsProvider.Options.ShowStackLinesWithoutSourceInOutput) {
                        string stackWithoutSource = string.Empty;
                        // The color argument is ignored, and the pieces handed over are joined
                        // into one plain line.
                        CallStackHelper.Generate(line, (text, color) => {
                            stackWithoutSource += text;
                        }, false);
                        WriteLine(stackWithoutSource);
                    }
                } else {
                    string stackWithSource = string.Empty;
                    CallStackHelper.Generate(line, (text, color) => {
                        stackWithSource += text;
                    }, false);
                    string simplifiedFileName = SimplifyPath(solutionsPath, line.FileName);
                    var message = string.Format("{0}({1}, 0) : {2}", simplifiedFileName, line.LineNumber, stackWithSource);
                    if(UseOutputWindow) {
                        int lineNumber = line.LineNumber ?? 0;
                        OutputEngine.WriteFileItem(StrTestRunner, message, line.FileName, lineNumber, message);
                    }
                }
            }
        }

        string SimplifyPath(string solutionsPath, string path) {
            return CodeRushPaths.GetRelativePath(solutionsPath, path);
        }

        /// <summary>
        /// Returns the folder of the active solution's file with a trailing backslash, or an empty
        /// string when there is no workspace, solution or file path. For C:\Src\App.sln it yields
        /// C:\Src\. For C:\App.sln the directory C:\ already ends with a backslash, so the check
        /// keeps a second one from being added.
        /// </summary>
        string GetSolutionPath() {
            if(WorkspaceServices == null) {
                return string.Empty;
            }

            var workspace = WorkspaceServices.GetActiveWorkspace();

            if(workspace == null || workspace.CurrentSolution == null || string.IsNullOrEmpty(workspace.CurrentSolution.FilePath)) {
                return string.Empty;
            }

            string path = workspace.CurrentSolution.FilePath;
            if(string.IsNullOrEmpty(path)) {
                return path;
            }

            path = Path.GetDirectoryName(path);
            if(!path.EndsWith("\\")) {
                path += "\\";
            }

            return path;
        }

        /// <summary>
        /// Used when a failed test has no stack trace. It finds the test's document in the active
        /// workspace by file path, turns the start of the test's span into a line and column
        /// through the document's text buffer, and prints a location line. Any missing link in that
        /// chain ends the method without output.
        /// </summary>
        void WriteFailedMethodLocation(TestInfo test) {
            if(WorkspaceServices == null || string.IsNullOrEmpty(test.FilePath)) {
                return;
            }

            var workspace = WorkspaceServices.GetActiveWorkspace();
            if(workspace == null) {
                return;
            }
            var span = test.GetSpan(workspace);
            var doc = workspace.CurrentSolution.GetDocument(test.FilePath);
            if(doc == null) {
                return;
            }
            var vsTextBuffer = doc.GetTextBuffer();
            if(vsTextBuffer == null) {
                return;
            }
            var textBuffer = vsTextBuffer.ToCRTextBuffer();
            if(textBuffer == null) {
                return;
            }

            textBuffer.GetLineAndCharacterFromPosition(span.Start, out int lineNumber, out int charNumber);
            string simplifiedFileName = SimplifyPath(GetSolutionPath(), test.FilePath);
            WriteLine($"{simplifiedFileName}({lineNumber + 1}, {charNumber + 1}) : {test.GetDisplayFullName()}");
        }

        /// <summary>
        /// Returns false for any test not in the Failed state. The main result is written together
        /// with the test, so it gets no display-name line but may fall back to the method location.
        /// Each inner result is written without the test, so it is headed by its own display name
        /// and never gets a location.
        /// </summary>
        bool WriteFailedResult(TestInfo test) {
            if(test.State != TestInfoState.Failed) {
                return false;
            }

            string classPath = test is MemberTestInfo ? ((MemberTestInfo)test).InstanceType : string.Empty;
            WriteLine("{0}{1}.{2}", "Failed: ", classPath, test.Name);
            var testResult = ((TestInfo)test).Result;
            WriteTestResult(testResult, test);

            var innerResults = test?.Result?.InnerResults;
            if(innerResults != null) {
                foreach(var innerResult in innerResults) {
                    WriteTestResult(innerResult);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true in every case, including a null result. A structured stack trace wins over
        /// the raw text, and the method location is used only when neither exists and a test was
        /// given.
        /// </summary>
        bool WriteTestResult(TestInfoResult testResult, TestInfo test = null) {
            if(testResult == null) {
                return true;
            }

            if(test == null && !string.IsNullOrEmpty(testResult.DisplayName)) {
                WriteLine("{0}: ", testResult.DisplayName);
            }

            WriteAssertResult(testResult.AssertResult);

            if(!string.IsNullOrEmpty(testResult.ExceptionMessage)) {
                WriteLine("  {0}", testResult.ExceptionMessage);
            }

            if(testResult.StackTraceInfo != null) {
                WriteStackTraceInfo(testResult.StackTraceInfo);
                return true;
            }

            if(!string.IsNullOrEmpty(testResult.StackTrace)) {
                // A blank line separates the messages above from the raw stack trace lines, each
                // of which is indented by two spaces.
                WriteLine(string.Empty);
                // Empty lines are removed.
                foreach(var line in testResult.StackTrace.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries)) {
                    WriteLine("  {0}", line);
                }
            } else if(test != null) {
                WriteFailedMethodLocation(test);
            }

            return true;
        }

        /// <summary>
        /// Builds the single status-bar message by joining summary and duration with a space, for
        /// example " Summary: Passed: 3, Failed: 1, Ignored: 0 Duration: 1.5000".
        /// </summary>
        string GetSummaryFeedbackMessage(ISummaryInfo summary) {
            if(summary == null) {
                return string.Empty;
            }

            var message = new System.Text.StringBuilder();

            string summaryLine = GetSummaryLine(summary);
            if(!string.IsNullOrEmpty(summaryLine)) {
                message.Append(summaryLine);
            }
            string durationLine = GetDurationLine(summary);
            if(!string.IsNullOrEmpty(durationLine)) {
                message.Append(" ");
                message.Append(durationLine);
            }
            return message.ToString();
        }

        string GetSummaryLine(ISummaryInfo summary) {
            if(summary == null) {
                return string.Empty;
            }
            var output = new System.Text.StringBuilder();
            output.Append(" Summary: ");
            output.AppendFormat("{0}{1}, ", "Passed: ", summary.Passed);
            output.AppendFormat("{0}{1}, ", "Failed: ", summary.Failed);
            output.AppendFormat("{0}{1}", "Ignored: ", summary.Ignored);
            return output.ToString();
        }

        string GetDurationLine(ISummaryInfo summary) {
            // Invariant culture keeps the decimal point the same in every locale, and seconds get
            // four decimals, so 1.5 s becomes "Duration: 1.5000".
            return summary == null ? string.Empty :
                string.Format(CultureInfo.InvariantCulture, "Duration: {0:0.0000}", summary.Duration.TotalSeconds);
        }

        public void Clear() {
            if(UseOutputWindow) {
                OutputEngine.Clear(StrTestRunner);
            }
        }

        public void Activate(bool focus) {
            if(UseOutputWindow) {
                OutputEngine.Activate(StrTestRunner, focus);
            }
        }

        /// <summary>
        /// Passed tests produce no output, since each writer returns false unless the state
        /// matches. With SuppressIgnored on, an ignored test reaches WriteFailedResult, which also
        /// returns false, so nothing is printed for it.
        /// </summary>
        public void WriteTestResult(TestInfo test) {
            if(!UseOutputWindow) {
                return;
            }

            if(test == null) {
                return;
            }

            // Tests ignored only because their category was excluded are skipped, matched by the
            // exact text of the ignore reason.
            if(test.State == TestInfoState.Ignored && test.Result.IgnoreReason == "Category containing the test was excluded.") {
                return;
            }

            if(!SuppressIgnored) {
                if(WriteIgnoredResult(test)) {
                    return;
                }
            }

            WriteFailedResult(test);
        }

        public void WriteLine(string format, params object[] args) {
            if(UseOutputWindow) {
                string output = string.Format(CultureInfo.InvariantCulture, format, args);
                WriteLine(output);
            }
        }

        public void WriteLine(string text) {
            if(UseOutputWindow) {
                OutputEngine.WriteLine(StrTestRunner, text);
            }
        }

        /// <summary>
        /// Unlike the status-bar message, summary and duration go out as two separate lines. A null
        /// summary writes nothing.
        /// </summary>
        public void WriteSummary(ISummaryInfo summary) {
            string summaryLine = GetSummaryLine(summary);
            if(!string.IsNullOrEmpty(summaryLine)) {
                WriteLine(summaryLine);
            }
            string durationLine = GetDurationLine(summary);
            if(!string.IsNullOrEmpty(durationLine)) {
                WriteLine(durationLine);
            }
        }

        /// <summary>
        /// Activates the named pane and gives it focus, without checking UseOutputWindow.
        /// </summary>
        public void ActivatePane(string pane) {
            OutputEngine.Activate(pane, true);
        }

        public void ShowStartFeedback() {
            if(!ShowResultOnStatusBar) {
                return;
            }
            if(FeedbackService == null) {
                return;
            }
            // Clears any progress left from an earlier run after setting the message and starting
            // the clock animation.
            RunOnUI(() => {
                FeedbackService.Message = "Testing";
                FeedbackService.StartAnimation(FeedbackAnimation.Clock);
                FeedbackService.ClearProgress();
            });
        }

        public void ShowFinishFeedback(ISummaryInfo summary) {
            if(!ShowResultOnStatusBar) {
                return;
            }
            if(FeedbackService == null) {
                return;
            }
            RunOnUI(() => {
                string finishMessage = GetSummaryFeedbackMessage(summary);
                FeedbackService.ClearProgress();
                FeedbackService.StopAnimation();
                FeedbackService.Message = finishMessage;
            });
        }

        public void ShowActiveTestFeedback(TestInfo test) {
            if(test == null) {
                return;
            }
            if(!ShowResultOnStatusBar || OptionsProvider == null || OptionsProvider.Options == null) {
                return;
            }
            if(FeedbackService == null) {
                return;
            }
            RunOnUI(() => {
                // A test that isn't running clears the status text by setting an empty message.
                string message = test.State == TestInfoState.Running ? test.GetDisplayFullName() : string.Empty;
                FeedbackService.Message = message;
            });
        }

        public void UpdateFeedbackProgress(int percent) {
            if(!ShowResultOnStatusBar) {
                return;
            }
            if(FeedbackService == null) {
                return;
            }
            RunOnUI(() => {
                // Progress of 100 or more removes the bar instead of showing it full. A value of
                // 45, for example, is shown as 45 out of 100.
                if(percent >= 100) {
                    FeedbackService.ClearProgress();
                    return;
                }
                FeedbackService.UpdateProgress(percent, 100);
            });
        }

        /// <summary>
        /// Output defaults to on when no options provider was imported, while the two flags below
        /// default to off in that case.
        /// </summary>
        public bool UseOutputWindow => OptionsProvider == null || OptionsProvider.Options.UseOutputWindow;
        public bool SuppressIgnored => OptionsProvider != null && OptionsProvider.Options.OutputSuppressIgnored;
        public bool ShowResultOnStatusBar => OptionsProvider != null && OptionsProvider.Options.ShowResultOnStatusBar;
    }
}
