/*
 * Shows code issues inside Visual Studio editors by attaching an EditPaneSubclass to each editor
 * pane found through its Win32 window hierarchy, then asks those subclassers to redraw when editor
 * events fire. Start subscribes the event handlers and Stop removes the same set. A pane is picked
 * up either when its window is created or through Add; in both cases IsValid checks the handle
 * chain before AddVsEditPaneSubclasser wraps the parent pane. The wrapper is stored in
 * _EditPaneSubclasses under the text view's own handle. Every Invalidate helper finds its
 * subclasser by that handle and skips views that have none.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StaticAnalysisTools;
using DevExpress.CodeRush.Win32;

namespace CR_CodeIssueUI
{
	internal class WindowCodeIssueUI : BaseCodeIssueUI
	{
		/// <summary>
		/// Walks two levels up the window tree and accepts the handle only if the three windows
		/// are, in order, a text edit pane, an edit pane and a splitter root. An empty handle or a
		/// different class name at any level gives false, so text panes hosted elsewhere are
		/// ignored.
		/// </summary>
		public bool IsValid(HWND handle)
		{
			if (handle.IsEmpty)
				return false;

			if (handle.ClassName != CLS_VsTextEditPane)
				return false;

			var parentHandle = handle.ParentHandle;
			if (parentHandle.IsEmpty)
				return false;

			if (parentHandle.ClassName != CLS_VsEditPane)
				return false;

			var splitterHandle = parentHandle.ParentHandle;
			if (splitterHandle.IsEmpty)
				return false;

			if (splitterHandle.ClassName != CLS_VsSplitterRoot)
				return false;

			return true;
		}
		/// <summary>
		/// The dictionary key is the text view's handle, but the subclasser wraps the parent edit
		/// pane. An existing entry for the same key is detached and dropped first, so one handle
		/// never keeps two subclassers. The project bar setting passed in is true only when
		/// ShowProjectBar and IsSolutionWide are both set. Child windows are resized after the new
		/// subclasser is stored.
		/// </summary>
		EditPaneSubclass AddVsEditPaneSubclasser(HWND textViewHandle, HWND vsEditPane)
		{
			if (_EditPaneSubclasses == null)
				return null;

			EditPaneSubclass subclass;
			if (_EditPaneSubclasses.TryGetValue(textViewHandle, out subclass))
			{
				_EditPaneSubclasses.Remove(textViewHandle);
				if (subclass != null)
					subclass.Remove();
			}
			var isSolutionWide = Options.ShowProjectBar && Options.IsSolutionWide;
			subclass = new EditPaneSubclass(vsEditPane, isSolutionWide);
			subclass.Add();
			_EditPaneSubclasses[textViewHandle] = subclass;
			subclass.ResizeChildWindows();
			return subclass;
		}
		/// <summary>
		/// Only views exposing a GDI window handle can have a subclasser; other views and handles
		/// with no entry return without doing anything.
		/// </summary>
		protected void InvalidateViewIssues(TextView textView)
		{
			var gdiTextView = textView as IGdiTextView;
			if (gdiTextView == null)
				return;
			var key = (HWND)gdiTextView.Handle;
			EditPaneSubclass subclass;
			if (_EditPaneSubclasses.TryGetValue(key, out subclass))
				subclass.InvalidateViewIssues();
		}
		protected void InvalidateDocumentIssues(TextView textView)
		{
			var gdiTextView = textView as IGdiTextView;
			if (gdiTextView == null)
				return;
			var key = (HWND)gdiTextView.Handle;
			EditPaneSubclass subclass;
			if (_EditPaneSubclasses.TryGetValue(key, out subclass))
			{
				// The document buffer is invalidated before the redraw request;
				// InvalidateSolutionIssues below follows the same two-step order for solution
				// data.
				subclass.InvalidateDocumentIssuesBuffer();
				subclass.InvalidateDocumentIssues();
			}
		}
		protected void InvalidateSolutionIssues(TextView textView)
		{
			var gdiTextView = textView as IGdiTextView;
			if (gdiTextView == null)
				return;
			var key = (HWND)gdiTextView.Handle;
			EditPaneSubclass subclass;
			if (_EditPaneSubclasses.TryGetValue(key, out subclass))
			{
				subclass.InvalidateSolutionIssuesBuffer();
				subclass.InvalidateSolutionIssues();
			}
		}
		#region EventHandlers

		/// <summary>
		/// Runs the same checks as Add, plus the enabled option, a text view and document known to
		/// CodeRush, and CanShow for the active solution. Only then is the parent edit pane
		/// subclassed.
		/// </summary>
		void EventNexus_VsTextEditPaneCreate(HWND handle)
		{
			if (!Options.IsEnabled)
				return;

			if (!IsValid(handle))
				return;

			var textView = CodeRush.TextViews.FromHandle(handle);
			if (textView == null)
				return;

			var textDocument = textView.TextDocument;
			if (textDocument == null)
				return;

			if (!this.CanShow(CodeRush.Source.ActiveSolution, textDocument))
				return;

			var parentHandle = handle.ParentHandle;

			AddVsEditPaneSubclasser(handle, parentHandle);
		}

		/// <summary>
		/// Drops the map entry for the closing pane's handle. Unlike Remove, it does not call
		/// Remove on the subclasser or repaint.
		/// </summary>
		void EventNexus_VsTextEditPaneDestroy(HWND handle)
		{
			if (!Options.IsEnabled)
				return;

			_EditPaneSubclasses.Remove(handle);
		}

		void EventNexus_EditorMappingChanged(EditorMappingChangedEventArgs ea)
		{
			if (!Options.IsEnabled)
				return;
			InvalidateViewIssues(ea.TextView);
			InvalidateDocumentIssues(ea.TextView);
		}

		/// <summary>
		/// Does not check Options.IsEnabled. It asks every open text view to refresh its solution
		/// issues, and views without a subclasser are skipped by the lookup.
		/// </summary>
		void EventNexus_SolutionConfigurationChanged(SolutionConfigurationChangedEventArgs ea)
		{
			var textViews = CodeRush.TextViews;
			if (textViews == null || textViews.Count == 0)
				return;
			foreach (TextView textView in textViews)
				InvalidateSolutionIssues(textView);
		}

		void EventNexus_EditorScrolled(EditorScrolledEventArgs ea)
		{
			if (!Options.IsEnabled)
				return;

			// Only vertical scrolling goes on: for example Vertical or Both redraw, while a purely
			// horizontal scroll or None returns early.
			if (ea.Bar == System.Windows.Forms.ScrollBars.Horizontal || ea.Bar == System.Windows.Forms.ScrollBars.None)
				return;
			InvalidateViewIssues(ea.TextView);
			InvalidateDocumentIssues(ea.TextView);
		}

		void FileZoomWindow_HintHidden(object sender, EventArgs e)
		{
			var textView = CodeRush.Documents.ActiveTextView;
			if (textView == null)
				return;
			InvalidateSolutionIssues(textView);
		}

		#endregion EventHandlers

		/// <summary>
		/// Holds the subclasser for each text-edit pane handle. Entries are added by
		/// AddVsEditPaneSubclasser and dropped by Remove, by pane destruction and by Clear.
		/// </summary>
		Dictionary<HWND, EditPaneSubclass> _EditPaneSubclasses = new Dictionary<HWND, EditPaneSubclass>();

		#region Constant strings

		const string CLS_VsTextEditPane = "VsTextEditPane";
		const string CLS_VsEditPane = "VsEditPane";
		const string CLS_VsSplitterRoot = "VsSplitterRoot";

		#endregion Constant strings

		#region Base implementation		

		/// <summary>
		/// Any handler subscribed here must also be unsubscribed in Stop, which mirrors this list
		/// exactly.
		/// </summary>
		public override void Start(ICodeIssueUIOptions options)
		{
			base.Start(options);

			EventNexus.VsTextEditPaneCreate += EventNexus_VsTextEditPaneCreate;
			EventNexus.VsTextEditPaneDestroy += EventNexus_VsTextEditPaneDestroy;
			EventNexus.EditorMappingChanged += EventNexus_EditorMappingChanged;
			EventNexus.SolutionConfigurationChanged += EventNexus_SolutionConfigurationChanged;

			EventNexus.EditorScrolled += EventNexus_EditorScrolled;

			FileZoomWindow.HintHidden += FileZoomWindow_HintHidden;

			EventNexus.LineChanged += EventNexus_LineChanged;
		}

		public override void Stop()
		{
			EventNexus.VsTextEditPaneCreate -= EventNexus_VsTextEditPaneCreate;
			EventNexus.VsTextEditPaneDestroy -= EventNexus_VsTextEditPaneDestroy;
			EventNexus.EditorMappingChanged -= EventNexus_EditorMappingChanged;
			EventNexus.SolutionConfigurationChanged -= EventNexus_SolutionConfigurationChanged;

			EventNexus.EditorScrolled -= EventNexus_EditorScrolled;

			FileZoomWindow.HintHidden -= FileZoomWindow_HintHidden;

			EventNexus.LineChanged -= EventNexus_LineChanged;
		}

		/// <summary>
		/// Runs the same window-chain check as pane creation, but without testing the enabled
		/// option or CanShow.
		/// </summary>
		public override void Add(TextView view)
		{
			var gdiTextView = view as IGdiTextView;
			if (gdiTextView == null)
				return;

			var handle = (HWND)gdiTextView.Handle;
			if (!IsValid(handle))
				return;
			var parentHandle = handle.ParentHandle;
			AddVsEditPaneSubclasser(handle, parentHandle);
		}

		/// <summary>
		/// Detaches and forgets the subclasser, repaints the view, then discards the cached issues
		/// and markers for its document.
		/// </summary>
		public override void Remove(TextView view)
		{
			var gdiTextView = view as IGdiTextView;
			if (gdiTextView == null)
				return;

			var key = (HWND)gdiTextView.Handle;
			EditPaneSubclass subclass;
			if (_EditPaneSubclasses.TryGetValue(key, out subclass))
			{
				_EditPaneSubclasses.Remove(key);
				if (subclass != null)
					subclass.Remove();
			}
			gdiTextView.Repaint();
			CodeRush.Issues.InvalidateCache(view.TextDocument);
			CodeRush.Issues.InvalidateCodeIssueMarkers(view.TextDocument);
		}

		/// <summary>
		/// Only empties the map; the stored subclassers are not sent Remove.
		/// </summary>
		public override void Clear()
		{
			_EditPaneSubclasses.Clear();
		}

		public override void Invalidate()
		{
			var textView = CodeRush.Documents.ActiveTextView;
			if (textView == null)
				return;
			InvalidateViewIssues(textView);
			InvalidateDocumentIssues(textView);
			InvalidateSolutionIssues(textView);
		}

		public override void InvalidateSolution()
		{
			var textView = CodeRush.Documents.ActiveTextView;
			if (textView == null)
				return;
			InvalidateSolutionIssues(textView);
		}
		#endregion Base implementation

		/// <summary>
		/// Any line change while a document is active refreshes the active view at view, document
		/// and solution level; the changed points and hint are not read.
		/// </summary>
		void EventNexus_LineChanged(EnvDTE.TextPoint startPoint, EnvDTE.TextPoint endPoint, LineChangedHints hint)
		{
			if (CodeRush.Documents.ActiveTextDocument == null)
				return;
			this.Invalidate();
		}
	}
}
