/*
 * Owns at most one naming suggestions completion session per text view and carries out the actions
 * the command handler requests on it. TryTriggerSession creates and starts a session through the
 * completion broker and tags it with its trigger type. OnSessionDismissed clears the stored
 * session however it ends. RefreshSession recomputes the suggestions in the live session's set,
 * and the commit and dismiss methods act only while a session is active.
 */
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using System;
using System.Linq;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	public class NamingSuggestionsCommandProcessor : INamingSuggestionsCommandProcessor {
		ICompletionSession session;
		ITextView textView;
		ICompletionBroker completionBroker;
		ICompletionServices completionService;
		INamingSuggestionsService service;
		INamingSuggestionsManager manager;
		ISessionSizeHandler sizeHandler;
		INamingSuggestionsManagerContextFactory contextFactory;
		public NamingSuggestionsCommandProcessor(ITextView textView, ICompletionBroker completionBroker, ICompletionServices completionService, INamingSuggestionsService service, INamingSuggestionsManager manager, ISessionSizeHandler sizeHandler, INamingSuggestionsManagerContextFactory contextFactory) {
			this.textView = textView;
			this.completionBroker = completionBroker;
			this.completionService = completionService;
			this.service = service;
			this.manager = manager;
			this.sizeHandler = sizeHandler;
			this.contextFactory = contextFactory;
		}
		/// <summary>
		/// The finally block clears the field even if restoring the width or unsubscribing throws,
		/// so IsSessionActive never sees a stale session.
		/// </summary>
		void OnSessionDismissed(object sender, EventArgs e) {
			if(session == null)
				return;
			try {
				sizeHandler.RestorePresenterWidthIfNeeded(session);
				session.Dismissed -= OnSessionDismissed;
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
			finally {
				session = null;
			}
		}
		/// <summary>
		/// Returns the set only for a started, undismissed session holding exactly one completion
		/// set. NamingSuggestionsSource arranges this by adding its set only when no other set
		/// exists.
		/// </summary>
		INamingSuggestionsCompletionSet GetCodeRushCompletionSet(ICompletionSession session) {
			if(session == null || session.IsDismissed || !session.IsStarted)
				return null;
			if(session.CompletionSets == null || session.CompletionSets.Count != 1)
				return null;
			return session.CompletionSets.FirstOrDefault() as INamingSuggestionsCompletionSet;
		}
		public bool IsSessionActive() {
			if(session == null)
				return false;
			if(session.IsDismissed)
				return false;
			return true;
		}
		/// <summary>
		/// Returns true only when a commit happened and the caller passed handledByCommit, meaning
		/// the key should be consumed. A dismissal always returns false, so the key goes on to the
		/// editor.
		/// </summary>
		public bool TryCommitOrDismissSession(bool handledByCommit = true, bool forceCommitFirstCompletion = false) {
			if(!IsSessionActive())
				return false;
			bool commitPerformed = completionService.HasSelectedCompletion(false);
			// The manager highlights its best match without marking it selected. With Tab, this
			// promotes the highlighted entry to selected and unique so that it commits.
			if(!commitPerformed && forceCommitFirstCompletion) {
				var completion = session.SelectedCompletionSet?.SelectionStatus?.Completion;
				if(completion != null) {
					session.SelectedCompletionSet.SelectionStatus = new CompletionSelectionStatus(completion, true, true);
					commitPerformed = true;
				}
			}
			if(commitPerformed) {
				session.Commit();
				return handledByCommit;
			}
			else
				session.Dismiss();
			return false;
		}
		public bool TryTriggerSession(TriggerType triggerType) {
			if(IsSessionActive())
				return false;
			if(!service.ShouldBeAvailable(triggerType))
				return false;
			// Maps the caret down to the first buffer whose content type is not a projection,
			// taking the preceding character when a position is ambiguous.
			var tPoint = textView.Caret.Position.Point.GetPoint(textBuffer => !textBuffer.ContentType.IsOfType("projection"), PositionAffinity.Predecessor);
			if(!tPoint.HasValue)
				return false;
			var transformedPoint = tPoint.Value.Snapshot.CreateTrackingPoint(tPoint.Value.Position, PointTrackingMode.Positive);
			session = completionBroker.CreateCompletionSession(textView, transformedPoint, true);
			// The trigger type is stored on the session so that
			// NamingSuggestionsManagerContextFactory.GetTriggerType can read it back when building
			// the context.
			session.Properties.AddProperty("CRRTriggerType", triggerType);
			// Subscribing before Start means a dismissal during startup still clears the stored
			// session.
			session.Dismissed += OnSessionDismissed;
			session.Start();
			return true;
		}
		public void RefreshSession() {
			var completionSet = GetCodeRushCompletionSet(session);
			if(completionSet == null)
				return;
			NamingSuggestionsManagerContext context = contextFactory.CreateContext(session);
			if(context == null)
				return;
			manager.AdjustCompletionSet(context, completionSet);
			sizeHandler.GuessSessionWidth(completionSet, session);
		}
		public bool TryDismissSession() {
			if(!IsSessionActive())
				return false;
			session.Dismiss();
			return true;
		}
		public void DismissVSSession() {
			// Cancels only a completion that Visual Studio is still calculating, and only when the
			// service allows the Visual Studio trigger.
			if(completionService.IsCompletionCalculating() && service.ShouldBeAvailable(TriggerType.VisualStudioIntellisense))
				completionService.DismissCalculatingCompletion();
		}
	}
}
