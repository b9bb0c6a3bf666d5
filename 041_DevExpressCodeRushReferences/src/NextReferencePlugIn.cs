/*
 * Provides two editor actions that end a references navigation session. Commit breaks the active
 * navigation link group and clears the shared context. Cancel breaks the group only if the active
 * link is a navigation field, then moves the caret back to the start position recorded in the
 * shared context. Both rely on services filled in by composition imports.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Engine;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.Markers;
using DevExpress.CodeRush.Foundation.References;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeAnalysis.LinkedIdentifiers;
using DevExpress.CodeAnalysis.Workspaces;

namespace DevExpress.CodeRush.References {
	public partial class NextReferencePlugIn : StandardPlugIn, IPartImportsSatisfiedNotification {
		// References...
		[Import]
		public IActiveContextServices ActiveContext { get; set; }
		[Import]
		public IReferencesServices ReferenceServices { get; set; }
		[Import]
		public ILinkedIdentifierServices LinkServices { get; set; }
		[Import]
		public ITextViewServices TextViews { get; set; }
		[Import]
		public ITextDocumentServices TextDocuments { get; set; }
		[Import]
		internal ILinksSharedContext SharedContext { get; set; }
		[Import]
		public ICompletionServices CompletionServices { get; set; }
		[Import]
		internal IMarkerServices MarkerService { get; set; }
		
		public NextReferencePlugIn() {
			InitializeComponent();
		}

		public NextReferencePlugIn(IContainer container){
			container.Add(this);
			InitializeComponent();
		}

		/// <summary>
		/// Removing the handler before adding it keeps a single subscription even if imports are
		/// satisfied more than once.
		/// </summary>
		void IPartImportsSatisfiedNotification.OnImportsSatisfied() {
			LinkServices.NavFieldsStopped -= ehNavFieldsStopped;
			LinkServices.NavFieldsStopped += ehNavFieldsStopped;
		}

		/// <summary>
		/// The context is cleared only after the caret moves, so a file that cannot be opened, or
		/// has no view, leaves the recorded start in place.
		/// </summary>
		private void MoveToNavStart() {
			if (SharedContext != null && !SharedContext.IsEmpty)
			{
				var document = TextDocuments.Open(SharedContext.StartFile);
				if (document == null)
					return;
				var view = document.GetAllViews().FirstOrDefault();
				if (view == null)
					return;
				view.MakeVisiblePosition(SharedContext.StartPos);
				view.Caret.MoveTo(SharedContext.StartPos);
				view.Selection.Clear();
				SharedContext?.Clear();
				return;
			}
			// Reached only when the shared context is missing or holds no recorded start.
			MarkerService.Collect();
		}		
		private void ehNavFieldsStopped(object sender, EventArgs e) {
		}
		
		private void actCommitReferencesNav_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = LinkServices.ActiveLink != null && LinkServices.ActiveLink.IsNavField;
		}

		private void actCommitReferencesNav_Execute(ExecuteEventArgs ea) {
			var ac = LinkServices.ActiveLink;
			if (ac == null)
				return;
			LinkServices.BreakGroup(ac);
			// With the context cleared, a later cancel finds it empty and does not jump back to
			// the start.
			SharedContext.Clear();
		}

		/// <summary>
		/// Requires a focused text view, no active completion and an active navigation-field link.
		/// </summary>
		private bool NavActionIsAvailable() {
			var itv = ActiveContext.GetActiveTextView();
			if (itv == null || !itv.IsFocused)
				return false;

			if (CompletionServices.IsCompletionActive(true))
				return false;

			return LinkServices.ActiveLink != null && LinkServices.ActiveLink.IsNavField;
		}

		private void actCancelReferencesNav_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			// Cancel stays available without an active navigation field while a start position is
			// still recorded, so the caret can still be returned.
			ea.Available = NavActionIsAvailable() || (SharedContext != null && !SharedContext.IsEmpty);
		}
		private void actCancelReferencesNav_Execute(ExecuteEventArgs ea) {
			var ac = LinkServices.ActiveLink;
			if (ac != null && LinkServices.ActiveLink.IsNavField)
				LinkServices.BreakGroup(ac);
			MoveToNavStart();
		}

		private void actRename_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = ActiveContext.ActiveIsDeclaredIdentifier(false);
		}
	}
}
