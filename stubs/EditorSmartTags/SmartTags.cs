// Stand-in for the IDE editor's smart-tag API, which the editor SDK packages served here no longer
// hold: the interfaces a smart-tag source, action and session implement, the action set that groups
// actions, and the broker that starts sessions. Only what 080 calls; the IDE implements the broker
// and the session.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;

namespace Microsoft.VisualStudio.Language.Intellisense
{
    /// <summary>How much of a smart tag shows: the glyph alone, its button, or its open menu.</summary>
    public enum SmartTagState
    {
        Collapsed,
        Intermediate,
        Expanded
    }

    /// <summary>A factoid tag stays while its span is there; an ephemeral one goes with the caret.</summary>
    public enum SmartTagType
    {
        Factoid,
        Ephemeral
    }

    /// <summary>One command of a smart tag's menu; its action sets, when it has any, make a sub-menu.</summary>
    public interface ISmartTagAction
    {
        void Invoke();
        ReadOnlyCollection<SmartTagActionSet> ActionSets { get; }
        ImageSource Icon { get; }
        string DisplayText { get; }
        bool IsEnabled { get; }
    }

    /// <summary>A group of actions shown together in a smart tag's menu.</summary>
    public class SmartTagActionSet
    {
        readonly ReadOnlyCollection<ISmartTagAction> _Actions;

        public SmartTagActionSet(ReadOnlyCollection<ISmartTagAction> actions)
        {
            if (actions == null)
                throw new ArgumentNullException("actions");
            _Actions = actions;
        }

        public ReadOnlyCollection<ISmartTagAction> Actions
        {
            get { return _Actions; }
        }
    }

    /// <summary>A smart tag shown in a view: where it applies, its state and the action sets its sources add.</summary>
    public interface ISmartTagSession : IIntellisenseSession
    {
        SmartTagState State { get; set; }
        SmartTagType Type { get; }
        ITrackingSpan ApplicableToSpan { get; set; }
        ITrackingSpan TagSpan { get; set; }
        ReadOnlyObservableCollection<SmartTagActionSet> ActionSets { get; }
        event EventHandler StateChanged;
    }

    /// <summary>Adds a buffer's action sets to each smart tag session started over it.</summary>
    public interface ISmartTagSource : IDisposable
    {
        void AugmentSmartTagSession(ISmartTagSession session, IList<SmartTagActionSet> smartTagActionSets);
    }

    /// <summary>Exported through MEF: makes the smart-tag source of a buffer.</summary>
    public interface ISmartTagSourceProvider
    {
        ISmartTagSource TryCreateSmartTagSource(ITextBuffer textBuffer);
    }

    /// <summary>The editor's service that starts smart tag sessions in a view.</summary>
    public interface ISmartTagBroker
    {
        ISmartTagSession CreateSmartTagSession(ITextView textView, SmartTagType type, ITrackingPoint triggerPoint, SmartTagState state);
        bool IsSmartTagActive(ITextView textView);
    }
}
