/*
 * Provides an in-memory ICompletionSession and CompletionSet for tests and design-time data, with
 * no text view or presenter behind them. The session tracks only IsStarted and IsDismissed. Start
 * sets the first flag; Commit and Dismiss raise their events and clear it, and Dismiss also sets
 * IsDismissed. When no sets are supplied, it creates two sets of 20 generated completions, and
 * each set starts with its first completion selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.IntelliRush.Core.Tests {
    public class DesignTimeCompletionSession : ICompletionSession {
        const int INT_Count = 20;
        /// <summary>
        /// The first set becomes SelectedCompletionSet, so an empty sequence makes First throw
        /// InvalidOperationException.
        /// </summary>
        public DesignTimeCompletionSession(IEnumerable<CompletionSet> completionSets = null) {
            if (completionSets == null)
                completionSets = GetCompletionSets();
            CompletionSets = new ReadOnlyObservableCollection<CompletionSet>(new ObservableCollection<CompletionSet>(completionSets));
            SelectedCompletionSet = CompletionSets.First();
            IsDismissed = false;
            IsStarted = false;
        }
        IEnumerable<CompletionSet> GetCompletionSets() {
            // Each set gets its own array from a fresh GetCompletions run, so the two sets share
            // no Completion instances.
            yield return new DesigTimeCompletionSet("1", "completion set 1", null, GetCompletions().ToArray(), new Completion[] { });
            yield return new DesigTimeCompletionSet("2", "completion set 2", null, GetCompletions().ToArray(), new Completion[] { });
        }
        IEnumerable<Completion> GetCompletions() {
            for (int i = 0; i < INT_Count; i++) {
                // The display text appends the digits 0 to i-1: i=0 gives "Test completion ", i=3
                // gives "Test completion 012", and i=11 gives "Test completion 012345678910".
                // Descriptions such as "Test completion3 description" have no space before the
                // number.
                string str = "";
                for (int j = 0; j < i; j++) {
                    str += j;
                }
                yield return new Completion("Test completion " + str) {
                    Description = "Test completion" + i + " description"
                };
            }
        }
        #region ICompletionSession Members
        public ReadOnlyObservableCollection<CompletionSet> CompletionSets { get; set; }
        public CompletionSet SelectedCompletionSet { get; set; }
        public bool IsStarted { get; private set; }
        public event EventHandler Committed;
        public void Filter() { }
        /// <summary>
        /// Subscribers are notified before IsStarted is cleared, so a handler still sees the
        /// session as started.
        /// </summary>
        public void Commit() {
            if (Committed != null)
                Committed(this, new EventArgs());
            IsStarted = false;
        }
        public ITextView TextView { get { return null; } }
        public IIntellisensePresenter Presenter { get { return null; } }
        public bool IsDismissed { get; private set; }
        public event EventHandler Dismissed;
        public event EventHandler PresenterChanged;
        public event EventHandler Recalculated;
        public event EventHandler<ValueChangedEventArgs<CompletionSet>> SelectedCompletionSetChanged;
        public ITrackingPoint GetTriggerPoint(ITextBuffer textBuffer) { return null; }
        public SnapshotPoint? GetTriggerPoint(ITextSnapshot textSnapshot) { return null; }
        public void Start() { IsStarted = true; }
        public void Dismiss() {
            if (Dismissed != null)
                Dismissed(this, new EventArgs());
            IsDismissed = true;
            IsStarted = false;
        }

        public void Recalculate() { }
        public bool Match() { return true; }
        public void Collapse() { }

        #endregion
        #region IPropertyOwner Members
        /// <summary>
        /// Each read returns a new PropertyCollection, so values stored on one read are not seen by
        /// the next.
        /// </summary>
        public PropertyCollection Properties { get { return new PropertyCollection(); } }
        #endregion
    }
    public class DesigTimeCompletionSet : CompletionSet {
        public DesigTimeCompletionSet(string moniker, string displayName, ITrackingSpan applicableTo, IEnumerable<Completion> completions, IEnumerable<Completion> completionBuilders)
            : base(moniker, displayName, applicableTo, completions, completionBuilders) {
            // The set starts with its first completion selected and unique; an empty list leaves
            // SelectionStatus at the base default.
            if (completions.Any())
                SelectionStatus = new CompletionSelectionStatus(completions.First(), true, true);
        }
        /// <summary>
        /// This is a no-op, so calling it leaves unchanged the selection that tests assign through
        /// SelectionStatus.
        /// </summary>
        public override void SelectBestMatch() { }
    }
}
