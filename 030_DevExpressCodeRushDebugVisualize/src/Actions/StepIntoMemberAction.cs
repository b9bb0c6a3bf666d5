/*
 * Steps the debugger into one particular call inside the paused statement, chosen by the syntax
 * node at the caret. The action is offered only in break mode, and only when the caret lies inside
 * the top stack frame's statement span, which CaretInCurrentStatement works out through
 * GetStatementSpan. ExecuteAction gathers the top frame, the program's code paths for it, the
 * active node and a language-specific CurrentStatementAnalyzer. The analyzer picks the matching
 * code path, and that path is handed to the debugger.
 */
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeAnalysis;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.TextEditor;
using System;
using Microsoft.CodeAnalysis.Text;
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.Platform.Breakpoints;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeRush.DebugVisualizer.Actions
{
	[ExportAction]
	internal class StepIntoMemberAction : ActionBase
	{
		public const string ActionNameText = "StepIntoMember";
		public const string ButtonTextText = "Step Into Member";
		public const string DescriptionText = "Steps into the member at the caret.";
		public const string BreakpointTag = "$StepIntoMember$";

		[Import]
		public ISolutionServices Solution { get; set; }
		[Import]
		public IDebuggerServices Debugger { get; set; }
		[Import]
		public IActiveContextServices ActiveContext { get; set; }
		[Import]
		public ILanguageFeatures LanguageFeatures { get; set; }

		public override bool GetAvailability(string parameters)
		{
			var solution = Solution?.ActiveSolution;
			var debugger = Debugger;
			// Null-conditional access means a missing service yields false rather than throwing,
			// and InBreakMode == true also rejects a null debugger.
			return solution != null && solution.Projects.Any() &&
				   debugger?.InBreakMode == true && CaretInCurrentStatement();
		}

		protected override void QueryStatus(ActionQueryStatusInfo info)
		{
			ActionQueryStatusFlags flags = ActionQueryStatusFlags.SupportsState;
			var solution = Solution?.ActiveSolution;
			if (solution == null || !solution.Projects.Any() || Debugger?.InBreakMode != true)
				flags |= ActionQueryStatusFlags.Hidden | ActionQueryStatusFlags.Disabled;
			else if (CaretInCurrentStatement())
				flags |= ActionQueryStatusFlags.Visible;
			info.Flags = flags;
		}

		protected override void ExecuteAction(ActionExecuteInfo info)
		{
			// The action is marked handled first, so each early return below still counts as
			// handled even though nothing is stepped.
			info.Handled = true;
			if (!Debugger.InBreakMode)
				return;
			var callStack = Debugger.CurrentCallStack;
			if (callStack == null)
				return;
			var frame = callStack.FirstFrame;
			if (frame == null)
				return;
			var program = Debugger.CurrentProgram;
			if (program == null)
				return;
			var paths = program.GetCodePaths(frame);
			if (paths == null || !paths.Any())
				return;
			// .Result blocks until the active node is available.
			var node = ActiveContext.GetActiveNode().Result;
			if (node == null)
				return;
			var analyzer = GetCurrentStatementAnalyzer(frame);
			if (analyzer == null)
				return;
			var document = ActiveContext.GetActiveDocument();
			if (document == null)
				return;
			var statementSpan = GetStatementSpan(document, frame);
			// The statement span keeps the analyzer to the paused statement when it matches the
			// caret node against the available paths, and a null match means nothing is stepped.
			var codePath = analyzer.SelectMatchingCodePath(node, paths, document, statementSpan);
			if (codePath == null)
				return;
			StepInto(codePath);
		}

		bool CaretInCurrentStatement()
		{
			var frame = Debugger?.CurrentCallStack?.FirstFrame;
			if (frame == null)
				return false;
			var document = ActiveContext?.GetActiveDocument();
			// The file name comparison ignores case, so C:\Src\A.cs and c:\src\a.cs count as the
			// same file.
			if (document == null || string.Compare(document.FilePath, frame.SourceFileName, true) != 0)
				return false;
			var textView = ActiveContext.GetActiveTextView();
			if (textView?.Caret == null)
				return false;
			var statementSpan = GetStatementSpan(document, frame);
			// A caret exactly at the span's end counts as outside, because TextSpan.Contains
			// excludes End.
			return statementSpan.Contains(textView.Caret.CaretPosition);
		}

		CurrentStatementAnalyzer GetCurrentStatementAnalyzer(IStackFrame frame)
		{
			if (frame == null)
				return null;
			return LanguageFeatures.GetFeature<CurrentStatementAnalyzer>(frame.Language);
		}

		TextSpan GetStatementSpan(Document document, IStackFrame frame)
		{
			// The frame's start and end line/column pairs become a LinePositionSpan, which the
			// document's text lines turn into an absolute character span.
			var lines = new LinePositionSpan(new LinePosition(frame.StartLine, frame.StartColumn),
											 new LinePosition(frame.EndLine, frame.EndColumn));
			var text = document.GetTextSync();
			return text.Lines.GetTextSpan(lines);
		}

		void StepInto(ICodePath codePath)
		{
			Debugger.StepInto(codePath);
		}

		public override string ActionName
		{
			get { return ActionNameText; }
		}

		public override string ButtonText
		{
			get { return ButtonTextText; }
		}

		public override string Description
		{
			get { return DescriptionText; }
		}

		public override bool Register
		{
			get { return true; }
		}

		public override bool RegisterInHost
		{
			get { return true; }
		}

		public override bool SyncHostShortcut
		{
			get { return true; }
		}
	}
}
