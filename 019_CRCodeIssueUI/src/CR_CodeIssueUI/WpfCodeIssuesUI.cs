/*
 * Shows code issues in WPF editors through CodeRush margins and adornments. Add puts a left margin
 * on a view and adds or removes the right and bottom margins to match the options; Remove takes
 * all three away and discards the document's cached issues and markers. View-level redraws go to
 * the view's CodeIssueAdornmentDecorator, document-level redraws go to WpfDocumentPainter, and
 * solution-level redraws go to WpfSolutionPainter. Start subscribes handlers to many editor,
 * project and solution events, and most of the project and solution ones only invalidate the
 * solution painter. One shared summary hint is created lazily and used by the static hint methods.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StaticAnalysisTools;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using EnvDTE;
using System.Windows;
using DevExpress.ZenmeRix.Threading;
using Project = EnvDTE.Project;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;

namespace CR_CodeIssueUI
{
	public class WpfCodeIssuesUI : BaseCodeIssueUI
	{
		#region Margin visibility commands
		/// <summary>
		/// Each add or remove helper first asks whether the margin is present, so Add can be called
		/// again after an options change without adding or removing a margin twice.
		/// </summary>
		void AddLeftMarginIfNeeded(TextView view)
		{
			if (CodeRush.Margins.HasLeftMargin(view))
				return;
			CodeRush.Margins.AddLeftMargin(view);
		}

		void AddRightMarginIfNeeded(TextView view)
		{
			if (CodeRush.Margins.HasRightMargin(view))
				return;
			CodeRush.Margins.AddRightMargin(view);
		}

		void AddBottomMarginIfNeeded(TextView view)
		{
			if (CodeRush.Margins.HasBottomMargin(view))
				return;
			CodeRush.Margins.AddBottomMargin(view);
		}

		void RemoveLeftMarginIfNeeded(TextView view)
		{
			if (!CodeRush.Margins.HasLeftMargin(view))
				return;
			CodeRush.Margins.RemoveLeftMargin(view);
		}

		void RemoveRightMarginIfNeeded(TextView view)
		{
			if (!CodeRush.Margins.HasRightMargin(view))
				return;
			CodeRush.Margins.RemoveRightMargin(view);
		}

		void RemoveBottomMarginIfNeeded(TextView view)
		{
			if (!CodeRush.Margins.HasBottomMargin(view))
				return;
			CodeRush.Margins.RemoveBottomMargin(view);
		}
		#endregion
		#region Invalidation commands
		/// <summary>
		/// Compares exact runtime types, so a decorator derived from CodeIssueAdornmentDecorator
		/// does not match. Only the first match is invalidated before returning, and a missing host
		/// or decorator list leaves the view untouched.
		/// </summary>
		void InvalidateViewIssues(TextView textView)
		{
			var decoratorsHost = textView.TextDocument.GetAdornmentsHost();
			if (decoratorsHost == null)
				return;
			var decorators = decoratorsHost.Decorators;
			if (decorators != null)
				foreach (var decorator in decorators)
					if (decorator.GetType() == typeof(CodeIssueAdornmentDecorator))
					{
						decorator.Invalidate();
						return;
					}
		}

		/// <summary>
		/// Acts only when both documents are non-null and the checked one is the active one. The
		/// repaint is queued through SynchronizationManager.BeginInvoke with the active document
		/// rather than run inline.
		/// </summary>
		void InvalidateDocumentIssuesIfNeeded(TextDocument checkedDocument, TextDocument activeDocument)
		{
			if (activeDocument == null || checkedDocument == null)
				return;
			if (checkedDocument != activeDocument)
				return;

			SynchronizationManager.BeginInvoke(new ProcessDocument(WpfDocumentPainter.InvalidateDocumentIssues), activeDocument);
		}
		#endregion Invalidation commands
		#region CodeIssue_Hint
		/// <summary>
		/// A single static hint is shared by every instance; the Summary getter creates it on first
		/// use.
		/// </summary>
		private static SummaryHint _Summary;

		static SummaryHint Summary
		{
			get
			{
				if (_Summary == null)
					_Summary = new SummaryHint();
				return _Summary;
			}
		}

		/// <summary>
		/// The issue message for the document is refreshed before the shared hint is shown, so the
		/// hint displays the current text.
		/// </summary>
		internal static void InitCodeIssueHint(TextView view)
		{
			if (view == null || view.TextDocument == null)
				return;

			SummaryHint.UpdateIssueMessage(view.TextDocument);
			Summary.ShowHint(view, true, true);
		}

		/// <summary>
		/// Goes through Summary, so closing before any hint was shown still creates the hint object
		/// first.
		/// </summary>
		internal static void CloseCodeIssueHint()
		{
			Summary.Close();
		}
		#endregion

		#region BaseCodeIssueUI implementation
		/// <summary>
		/// Each handler added here has a matching removal in Stop; a new subscription needs to be
		/// added to both lists.
		/// </summary>
		public override void Start(ICodeIssueUIOptions options)
		{
			base.Start(options);

			EventNexus.DecorateCodeIssue += EventNexus_DecorateCodeIssue;
			EventNexus.EditorScrolled += EventNexus_EditorScrolled;
			EventNexus.EditorSizeChanged += EventNexus_EditorSizeChanged;
			EventNexus.TextViewCreated += EventNexus_TextViewCreated;
			EventNexus.SolutionConfigurationChanged += EventNexus_SolutionConfigurationChanged;
			EventNexus.DocumentRenamed += EventNexus_DocumentRenamed;
			EventNexus.ProjectAdded += EventNexus_ProjectAdded;
			EventNexus.ProjectItemAdded += EventNexus_ProjectItemAdded;
			EventNexus.ProjectItemRemoved += EventNexus_ProjectItemRemoved;
			EventNexus.ProjectItemRenamed += EventNexus_ProjectItemRenamed;
			EventNexus.ProjectRemoved += EventNexus_ProjectRemoved;
			EventNexus.ProjectRenamed += EventNexus_ProjectRenamed;
			EventNexus.SolutionItemAdded += EventNexus_SolutionItemAdded;
			EventNexus.SolutionItemRemoved += EventNexus_SolutionItemRemoved;
			EventNexus.SolutionItemRenamed += EventNexus_SolutionItemRenamed;
			EventNexus.SolutionOpened += EventNexus_SolutionOpened;
			EventNexus.AfterSolutionClosing += EventNexus_AfterSolutionClosing;
			EventNexus.AfterFontAndColorPrefsChanged += EventNexus_AfterFontAndColorPrefsChanged;
			FileZoomWindow.HintHidden += FileZoomWindow_HintHidden;
		}

		public override void Stop()
		{
			EventNexus.DecorateCodeIssue -= EventNexus_DecorateCodeIssue;
			EventNexus.EditorScrolled -= EventNexus_EditorScrolled;
			EventNexus.EditorSizeChanged -= EventNexus_EditorSizeChanged;
			EventNexus.TextViewCreated -= EventNexus_TextViewCreated;
			EventNexus.SolutionConfigurationChanged -= EventNexus_SolutionConfigurationChanged;
			EventNexus.DocumentRenamed -= EventNexus_DocumentRenamed;
			EventNexus.ProjectAdded -= EventNexus_ProjectAdded;
			EventNexus.ProjectItemAdded -= EventNexus_ProjectItemAdded;
			EventNexus.ProjectItemRemoved -= EventNexus_ProjectItemRemoved;
			EventNexus.ProjectItemRenamed -= EventNexus_ProjectItemRenamed;
			EventNexus.ProjectRemoved -= EventNexus_ProjectRemoved;
			EventNexus.ProjectRenamed -= EventNexus_ProjectRenamed;
			EventNexus.SolutionItemAdded -= EventNexus_SolutionItemAdded;
			EventNexus.SolutionItemRemoved -= EventNexus_SolutionItemRemoved;
			EventNexus.SolutionItemRenamed -= EventNexus_SolutionItemRenamed;
			EventNexus.SolutionOpened -= EventNexus_SolutionOpened;
			EventNexus.AfterSolutionClosing -= EventNexus_AfterSolutionClosing;
			EventNexus.AfterFontAndColorPrefsChanged -= EventNexus_AfterFontAndColorPrefsChanged;
			FileZoomWindow.HintHidden -= FileZoomWindow_HintHidden;
		}

		/// <summary>
		/// The left margin is added unconditionally. The bottom margin needs both IsSolutionWide
		/// and ShowProjectBar: for example IsSolutionWide true with ShowProjectBar false removes
		/// it. Calling Add again reconciles existing margins with the current options.
		/// </summary>
		public override void Add(TextView view)
		{
			AddLeftMarginIfNeeded(view);
			if (Options.ShowRightMarginBar)
				AddRightMarginIfNeeded(view);
			else
				RemoveRightMarginIfNeeded(view);

			if (Options.IsSolutionWide && Options.ShowProjectBar)
				AddBottomMarginIfNeeded(view);
			else
				RemoveBottomMarginIfNeeded(view);
		}

		public override void Remove(TextView view)
		{
			RemoveLeftMarginIfNeeded(view);
			RemoveRightMarginIfNeeded(view);
			RemoveBottomMarginIfNeeded(view);
			CodeRush.Issues.InvalidateCache(view.TextDocument);
			CodeRush.Issues.InvalidateCodeIssueMarkers(view.TextDocument);
		}

		/// <summary>
		/// Margins live on the views rather than in this object, so there is nothing to clear.
		/// </summary>
		public override void Clear() { }

		/// <summary>
		/// Refreshes the active view at all three levels: its adornment decorator, the document
		/// painter for its document and the solution painter.
		/// </summary>
		public override void Invalidate()
		{
			var textView = CodeRush.Documents.ActiveTextView;
			if (textView == null || textView.TextDocument == null)
				return;
			InvalidateViewIssues(textView);
			WpfDocumentPainter.InvalidateDocumentIssues(textView.TextDocument);
			WpfSolutionPainter.PaintIssues();
		}

		/// <summary>
		/// Still requires an active view with a document, although the solution painter is called
		/// without arguments.
		/// </summary>
		public override void InvalidateSolution()
		{
			var textView = CodeRush.Documents.ActiveTextView;
			if (textView == null || textView.TextDocument == null)
				return;
			WpfSolutionPainter.PaintIssues();
		}
		#endregion BaseCodeIssueUI implementation
		#region Event Handlers
		/// <summary>
		/// Applies the same checks as the window-based UI (enabled, view, document, CanShow) before
		/// adding margins.
		/// </summary>
		void EventNexus_TextViewCreated(TextViewEventArgs ea)
		{
			if (!Options.IsEnabled)
				return;

			var view = ea.TextView;
			if (view == null)
				return;

			var document = view.TextDocument;
			if (document == null)
				return;

			if (!this.CanShow(CodeRush.Source.ActiveSolution, document))
				return;

			Add(view);
		}

		void EventNexus_EditorScrolled(EditorScrolledEventArgs ea)
		{
			// Vertical or Both scrolling repaints view issues; horizontal-only or None returns.
			// Unlike view creation, the enabled option is not checked.
			if (ea.Bar == System.Windows.Forms.ScrollBars.Horizontal || ea.Bar == System.Windows.Forms.ScrollBars.None)
				return;

			var view = ea.TextView;
			if (view == null)
				return;

			WpfDocumentPainter.InvalidateViewIssuesIfNeeded(view.TextDocument, view);
		}

		void EventNexus_EditorSizeChanged(EditorEventArgs ea)
		{
			var view = ea.TextView;
			if (view == null)
				return;
			WpfDocumentPainter.InvalidateViewIssues(view.TextDocument, view);
			WpfSolutionPainter.Invalidate(view);
		}

		/// <summary>
		/// Marker types are rebuilt before the markers themselves, and then the active document's
		/// view and the solution painter are refreshed with the new colours.
		/// </summary>
		void EventNexus_AfterFontAndColorPrefsChanged(EventArgs ea)
		{
			var document = CodeRush.Documents.ActiveTextDocument;
			if (document == null)
				return;
			CodeRush.Issues.InvalidateCodeIssueMarkerTypes(document);
			CodeRush.Issues.InvalidateCodeIssueMarkers(document);
			var view = document.ActiveView;
			WpfDocumentPainter.InvalidateViewIssues(document, view);
			WpfSolutionPainter.Invalidate(view);
		}

		void FileZoomWindow_HintHidden(object sender, EventArgs e)
		{
			var textView = CodeRush.Documents.ActiveTextView;
			if (textView == null)
				return;
			WpfSolutionPainter.PaintIssues(textView);
		}

		void EventNexus_SolutionConfigurationChanged(SolutionConfigurationChangedEventArgs ea)
		{
			WpfSolutionPainter.Invalidate();
		}

		void EventNexus_DecorateCodeIssue(object sender, DecorateCodeIssueEventArgs args)
		{
			var issue = args.Issue;
			if (issue == null)
				return;

			SourcePoint start = issue.Range.Start;
			DocPoint startPoint = new DocPoint(start.Line, 0f, start.Offset, 0f);

			SourcePoint end = issue.Range.End;
			DocPoint endPoint = new DocPoint(end.Line, 0f, end.Offset, 0f);

			var color = Color.ConvertFrom(IssueColors.GetCodeIssueColor(issue));
			var adornment = new ViewIssueDocumentAdornment("Code Issues", startPoint, endPoint, color, issue);
			args.AddAdornment("CR_LeftMargin", adornment);
		}

		/// <summary>
		/// These solution and project handlers keep no instance state, so they are static. Each one
		/// only marks the solution painter for repaint.
		/// </summary>
		static void EventNexus_AfterSolutionClosing()
		{
			WpfSolutionPainter.Invalidate();
		}

		static void EventNexus_SolutionOpened()
		{
			WpfSolutionPainter.Invalidate();
		}

		static void EventNexus_SolutionItemRenamed(ProjectItem projectItem, string oldName)
		{
			WpfSolutionPainter.Invalidate();
		}

		static void EventNexus_SolutionItemRemoved(ProjectItem projectItem)
		{
			WpfSolutionPainter.Invalidate();
		}

		static void EventNexus_SolutionItemAdded(ProjectItem projectItem)
		{
			WpfSolutionPainter.Invalidate();
		}

		static void EventNexus_ProjectRenamed(Project project, string oldName)
		{
			WpfSolutionPainter.Invalidate();
		}

		static void EventNexus_ProjectRemoved(Project project)
		{
			WpfSolutionPainter.Invalidate();
		}

		static void EventNexus_ProjectItemRenamed(ProjectItem projectItem, string oldName)
		{
			WpfSolutionPainter.Invalidate();
		}

		static void EventNexus_ProjectItemRemoved(ProjectItem projectItem)
		{
			WpfSolutionPainter.Invalidate();
		}

		static void EventNexus_ProjectItemAdded(ProjectItem projectItem)
		{
			WpfSolutionPainter.Invalidate();
		}

		/// <summary>
		/// Projects that EnvDTEUtils reports as the miscellaneous project do not trigger a solution
		/// repaint.
		/// </summary>
		static void EventNexus_ProjectAdded(Project project)
		{
			if (EnvDTEUtils.IsMiscProject(project))
				return;

			WpfSolutionPainter.Invalidate();
		}

		static void EventNexus_DocumentRenamed(DocumentRenamedEventArgs ea)
		{
			WpfSolutionPainter.Invalidate();
		}

		#endregion Event Handlers
		/// <summary>
		/// ProcessDocument gives WpfDocumentPainter.InvalidateDocumentIssues a delegate type so it
		/// can be passed to BeginInvoke.
		/// </summary>
		delegate void ProcessDocument(TextDocument document);
		delegate void ProcessSolution();
	}
}
