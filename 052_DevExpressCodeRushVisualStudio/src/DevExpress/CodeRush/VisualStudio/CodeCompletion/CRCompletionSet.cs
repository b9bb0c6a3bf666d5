/*
 * Wraps a Visual Studio completion set and exposes its completions, completion builders and
 * selection status as CRCompletion and CRCompletionSelectionStatus wrappers. The constructor
 * builds the wrappers. Activate and Deactivate attach and detach listeners on the underlying set.
 * While the set is active, selection changes are rewrapped and re-raised, and a changed completion
 * list is rebuilt in full. Completions are matched between the two sides by DisplayText; this is
 * how a selection status finds its wrapper and how SelectCompletion finds the underlying item.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.TextEditor;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.CodeRush.VisualStudio.CodeCompletion
{
  internal class CRCompletionSet : ICompletionSet, ITextCompletionSet
  {
    #region Fields

    CompletionSet completionSet;
    List<ICompletion> completions;
    List<ICompletion> completionBuilders;
    ICompletionSelectionStatus selectionStatus;
    ICompletionContext context;

    #endregion Fields

    #region Constructors

    internal CRCompletionSet(CompletionSet completionSet, ICompletionContext context)
    {
      if (completionSet == null)
        throw new ArgumentNullException("completionSet");

      if (context == null)
        throw new ArgumentNullException("context");

      this.completionSet = completionSet;
      this.context = context;
      // Completions are wrapped before the selection status because CreateSelectionStatus looks up
      // its completion in this list.
      this.completions = new List<ICompletion>(CreateCompletions(completionSet.Completions, context));
      // Builders are wrapped only here; the collection-changed handler rebuilds completions but
      // not this list.
      this.completionBuilders = new List<ICompletion>(CreateCompletions(completionSet.CompletionBuilders, context));
      this.selectionStatus = CreateSelectionStatus(completionSet.SelectionStatus);
    }

    #endregion Constructors

    #region Methods

    void ehCompletionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // We don't do incremental updates to the collection; the whole list is rebuilt.
      IEnumerable<ICompletion> newCompletions = CreateCompletions(completionSet.Completions, this.context);
      // The deferred query reads the underlying set's list, not this one, so clearing here does
      // not empty its source. The same list object is kept, so callers holding Completions see the
      // new items.
      this.completions.Clear();
      this.completions.AddRange(newCompletions);
      // A Reset action tells listeners to reread the whole list instead of applying item-level
      // changes.
      NotifyCollectionChangedEventArgs ea2 = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
      OnCompletionsChanged(this, ea2);
    }

    void ehSelectionStatusChanged(object sender, Microsoft.VisualStudio.Language.Intellisense.ValueChangedEventArgs<CompletionSelectionStatus> e)
    {
      ICompletionSelectionStatus oldSelectionStatus = selectionStatus;
      // The previous wrapper is reported unchanged as the old value; a null new status becomes a
      // null wrapper.
      ICompletionSelectionStatus newSelectionStatus = CreateSelectionStatus(e.NewValue);
      selectionStatus = newSelectionStatus;

      DevExpress.CodeRush.Foundation.CodeCompletion.ValueChangedEventArgs<ICompletionSelectionStatus> ea
        = new DevExpress.CodeRush.Foundation.CodeCompletion.ValueChangedEventArgs<ICompletionSelectionStatus>(oldSelectionStatus, newSelectionStatus);
      OnSelectionStatusChanged(this, ea);
    }

    ICompletion GetCompletion(Microsoft.VisualStudio.Language.Intellisense.Completion completion)
    {
      if (completion == null)
        return null;

      // Returns the first wrapper with equal DisplayText, or null; for example, two items both
      // shown as Foo both map to the first Foo wrapper.
      return completions.FirstOrDefault(c => c.DisplayText == completion.DisplayText);
    }

    Microsoft.VisualStudio.Language.Intellisense.Completion GetCompletion(ICompletion completion)
    {
      // Reverse lookup into the underlying set, with the same first-match-by-DisplayText rule; it
      // yields null when no item has that text.
      return completionSet.Completions.FirstOrDefault(c => c.DisplayText == completion.DisplayText);
    }

    IEnumerable<ICompletion> CreateCompletions(System.Collections.Generic.IList<Microsoft.VisualStudio.Language.Intellisense.Completion> completions, ICompletionContext context)
    {
      if (completions == null)
        return null;

      // Select is deferred, so a new wrapper is created for each item every time the result is
      // enumerated.
      return completions.Select(c => CreateCompletion(c, context));
    }

    ICompletion CreateCompletion(Microsoft.VisualStudio.Language.Intellisense.Completion completion, ICompletionContext context)
    {
      return new CRCompletion(completion, context);
    }

    ICompletionSelectionStatus CreateSelectionStatus(Microsoft.VisualStudio.Language.Intellisense.CompletionSelectionStatus selectionStatus)
    {
      if (selectionStatus == null)
        return null;

      ICompletion completion = GetCompletion(selectionStatus.Completion);

      return new CRCompletionSelectionStatus(selectionStatus, completion);
    }

    public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CompletionsChanged;
    public event EventHandler<DevExpress.CodeRush.Foundation.CodeCompletion.ValueChangedEventArgs<ICompletionSelectionStatus>> SelectionStatusChanged;

    protected virtual void OnCompletionsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      NotifyCollectionChangedEventHandler handler = CompletionsChanged;

      if (handler != null)
        handler(sender, e);
    }

    protected virtual void OnSelectionStatusChanged(object sender, DevExpress.CodeRush.Foundation.CodeCompletion.ValueChangedEventArgs<ICompletionSelectionStatus> e)
    {
      EventHandler<DevExpress.CodeRush.Foundation.CodeCompletion.ValueChangedEventArgs<ICompletionSelectionStatus>> handler = SelectionStatusChanged;
      if (handler != null)
        handler(sender, e);
    }

    #endregion Methods

    #region Properties

    /// <summary>
    /// Rebuilds the underlying applicable span in the context document's buffer and creates a new
    /// tracking span on each read. The span is resolved against its own buffer's current snapshot,
    /// converted with ToTextSpan, and given the same positions in the document buffer. Example:
    /// characters 40 to 45 in the underlying buffer become 40 to 45 there. Returns null if either
    /// buffer is missing.
    /// </summary>
    public ITrackingSpan ApplicableTo
    {
      get
      {
        var applicableTo = completionSet.ApplicableTo;
        if (applicableTo?.TextBuffer == null)
          return null;

        Microsoft.VisualStudio.Text.SnapshotSpan snapshotSpan = applicableTo.GetSpan(applicableTo.TextBuffer.CurrentSnapshot);
        ITextDocument crTextDocument = context.TextDocument;

        if (crTextDocument?.TextBuffer == null)
          return null;

        ITrackingSpan trackingSpan = crTextDocument.TextBuffer.CreateTrackingSpan(snapshotSpan.ToTextSpan(), true);
        return trackingSpan;
      }
    }

    public string DisplayName { get { return completionSet.DisplayName; } }
    public IList<ICompletion> Completions { get { return completions; } }
    public IList<ICompletion> CompletionBuilders { get { return completionBuilders; } }
    public ICompletionSelectionStatus SelectionStatus { get { return selectionStatus; } }

    #endregion Properties

    /// <summary>
    /// Assigns a new status object to the underlying set instead of changing the existing one; a
    /// completion with no matching DisplayText gives a status with a null completion. If the set
    /// raises SelectionStatusChanged while this wrapper is active, ehSelectionStatusChanged rewraps
    /// the new status.
    /// </summary>
    public void SelectCompletion(ICompletion completion, bool isSelected, bool isUnique)
    {
      Microsoft.VisualStudio.Language.Intellisense.Completion existingCompletion = GetCompletion(completion);
      completionSet.SelectionStatus = new CompletionSelectionStatus(existingCompletion, isSelected, isUnique);
    }

    /// <summary>
    /// Each call adds the handlers again, so calls must pair with Deactivate, as
    /// CRCompletionSession does on selection changes. List changes are tracked only when the
    /// underlying Completions implements INotifyCollectionChanged.
    /// </summary>
    public void Activate()
    {
      completionSet.SelectionStatusChanged += ehSelectionStatusChanged;

      if (completionSet.Completions is INotifyCollectionChanged completions)
        completions.CollectionChanged += ehCompletionsCollectionChanged;
    }

    public void Deactivate()
    {
      completionSet.SelectionStatusChanged -= ehSelectionStatusChanged;

      if (completionSet.Completions is INotifyCollectionChanged completions)
        completions.CollectionChanged -= ehCompletionsCollectionChanged;
    }
  }
}
