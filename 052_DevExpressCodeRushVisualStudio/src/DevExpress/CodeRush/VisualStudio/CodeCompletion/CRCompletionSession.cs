/*
 * Wraps a Visual Studio completion session behind this code's own ICompletionSession interface.
 * The constructor subscribes to the session's selection and dismissal events. It wraps each of the
 * session's completion sets once as a CRCompletionSet and activates the wrapper of the selected
 * set. Only the selected wrapper stays active, so only it relays changes from its underlying set.
 * A selection change moves activation from the old wrapper to the new one and re-raises the change
 * in wrapper terms. Dismissal detaches both handlers, deactivates the current wrapper and forwards
 * the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.TextEditor;
using Microsoft.VisualStudio.Language.Intellisense;
using ICompletionSession = Microsoft.VisualStudio.Language.Intellisense.ICompletionSession;

namespace DevExpress.CodeRush.VisualStudio.CodeCompletion
{
  internal class CRCompletionSession : DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionSession
  {
    #region Fields

    ICompletionSession session;
    List<ICompletionSet> completionSets;
    ICompletionSet selectedCompletionSet;
    ICompletionContext context;

    #endregion Fields

    #region Constructors

    internal CRCompletionSession(ICompletionSession session, ICompletionContext context)
    {
      if (session == null)
        throw new ArgumentNullException("session");
      if (context == null)
        throw new ArgumentNullException("context");

      this.session = session;
      this.session.SelectedCompletionSetChanged += ehSelectedCompletionSetChanged;
      this.session.Dismissed += ehDismissed;
      this.context = context;

      // Built once here; completion sets the session gains later are not wrapped, and every lookup
      // sees only this list.
      completionSets = new List<ICompletionSet>(session.CompletionSets.Select(delegate(CompletionSet ct)
      {
        return CreateCompletionSet(ct, context);
      }));

      // Must follow the list's creation, because GetCompletionSet returns null while
      // completionSets is still unset.
      selectedCompletionSet = GetCompletionSet(session.SelectedCompletionSet);
      if (selectedCompletionSet != null)
        selectedCompletionSet.Activate();
    }
    #endregion Constructors

    #region Methods

    ICompletionSet GetCompletionSet(CompletionSet completionSet)
    {
      if (completionSet == null)
        return null;

      if (completionSets == null)
        return null;

      // Sets are matched by DisplayName, not by reference; if two sets share a name, the first
      // wrapper is returned.
      return completionSets.FirstOrDefault(cs => cs.DisplayName == completionSet.DisplayName);
    }

    ICompletionSet CreateCompletionSet(CompletionSet completionSet, ICompletionContext context)
    {
      if (completionSet == null)
        return null;

      return new CRCompletionSet(completionSet, context);
    }

    void ehSelectedCompletionSetChanged(object sender, Microsoft.VisualStudio.Language.Intellisense.ValueChangedEventArgs<CompletionSet> e)
    {
      // Deactivating the old wrapper before activating the new one keeps at most one wrapper
      // subscribed to its underlying set's events.
      ICompletionSet oldCompletionSet = GetCompletionSet(e.OldValue);
      if (oldCompletionSet != null)
        oldCompletionSet.Deactivate();

      ICompletionSet newCompletionSet = GetCompletionSet(e.NewValue);
      if (newCompletionSet != null)
        newCompletionSet.Activate();

      // Becomes null when the new value is null or no wrapper has the same name.
      selectedCompletionSet = newCompletionSet;

      DevExpress.CodeRush.Foundation.CodeCompletion.ValueChangedEventArgs<ICompletionSet> ea
        = new DevExpress.CodeRush.Foundation.CodeCompletion.ValueChangedEventArgs<ICompletionSet>(oldCompletionSet, newCompletionSet);
      OnSelectedCompletionSetChanged(this, ea);
    }

    void ehDismissed(object sender, EventArgs e)
    {
      if (session != null)
      {
        // Detaches both handlers so neither fires again and the session's events no longer keep
        // this wrapper reachable.
        session.Dismissed -= ehDismissed;
        session.SelectedCompletionSetChanged -= ehSelectedCompletionSetChanged;
      }

      // No longer any selected completion set
      if (selectedCompletionSet != null)
        selectedCompletionSet.Deactivate();

      OnDismissed(sender, e);
    }

    /// <summary>
    /// Dismissed passes on the session's original sender, while SelectedCompletionSetChanged is
    /// raised with this wrapper as the sender.
    /// </summary>
    protected virtual void OnDismissed(object sender, EventArgs e) =>  Dismissed?.Invoke(sender, e);
    protected virtual void OnSelectedCompletionSetChanged(object sender,
      DevExpress.CodeRush.Foundation.CodeCompletion.ValueChangedEventArgs<ICompletionSet> e) =>  SelectedCompletionSetChanged?.Invoke(sender, e);
    public void Start() => session.Start();
    public void Commit() => session.Commit();
    public void Dismiss() => session.Dismiss();

    public event EventHandler Dismissed;

    public event EventHandler<DevExpress.CodeRush.Foundation.CodeCompletion.ValueChangedEventArgs<ICompletionSet>> SelectedCompletionSetChanged;

    #endregion Methods

    #region Properties

    public ICompletionSet SelectedCompletionSet { get { return selectedCompletionSet; } }
    public IList<ICompletionSet> CompletionSets { get { return completionSets; } }
    public bool IsDismissed { get { return session.IsDismissed; } }
    public bool IsStarted { get { return session.IsStarted; } }
    /// <summary>
    /// True only when the session's property bag holds the CRRTriggerType key; a null property bag
    /// gives false through the comparison with true.
    /// </summary>
    public bool IsNamingSuggestionsSession => session.Properties?.ContainsProperty("CRRTriggerType") == true;

    /// <summary>
    /// True only when the session is live and its selected set has a status whose completion is
    /// present and marked selected; any missing link returns false.
    /// </summary>
    public bool CanCommit
    {
      get
      {
        if (session.IsDismissed)
          return false;

        if (session.SelectedCompletionSet == null)
          return false;

        if (session.SelectedCompletionSet.SelectionStatus == null)
          return false;

        if (session.SelectedCompletionSet.SelectionStatus.Completion == null)
          return false;

        if (!session.SelectedCompletionSet.SelectionStatus.IsSelected)
          return false;

        return true;
      }
    }

    /// <summary>
    /// Null when the context has no text document.
    /// </summary>
    public ITextBuffer TextBuffer => context.TextDocument?.TextBuffer;


    #endregion Properties

  }
}
