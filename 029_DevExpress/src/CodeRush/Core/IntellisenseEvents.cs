using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Each delegate takes only its own args type.
  /// </summary>
  public delegate void IntellisenseSessionDismissedEventHandler(IntellisenseSessionDismissedEventArgs ea);
  public delegate void IntellisenseCollectingCompletionsEventHandler(IntellisenseCollectingCompletionsEventArgs ea);
  public delegate void IntellisenseCompletionCommitEventHandler(IntellisenseCompletionCommitEventArgs ea);

  /// <summary>
  /// Collects the completions of the Intellisense providers for one session: providers add
  /// completions to named sets (each set applies to DefaultApplicableTo unless given its own range)
  /// and may pick the set to show selected.
  /// </summary>
  public class IntellisenseCollectingCompletionsEventArgs : CheckCompletionProviderAvailabilityEventArgs {
    readonly SourceRange _DefaultApplicableTo;
    readonly Dictionary<string, CompletionSet> _CompletionSets = new Dictionary<string, CompletionSet>();

    public IntellisenseCollectingCompletionsEventArgs(TextView textView, SourcePoint caret, SourceFile fileNode, LanguageElement activeElement, SourceRange defaultApplicableTo)
      : base(textView, caret, fileNode, activeElement) {
      _DefaultApplicableTo = defaultApplicableTo;
    }

    CompletionSet GetOrAddSet(string setName) {
      CompletionSet set;
      if (!_CompletionSets.TryGetValue(setName, out set) || set == null) {
        set = new CompletionSet();
        set.Name = setName;
        set.ApplicableTo = _DefaultApplicableTo;
        _CompletionSets[setName] = set;
      }
      return set;
    }

    public void AddCompletion(string setName, Completion completion) {
      if (setName == null)
        throw new ArgumentNullException("setName");
      if (completion != null)
        GetOrAddSet(setName).Add(completion);
    }

    /// <summary>
    /// Adds the completion unless the set already holds one with the same display text.
    /// </summary>
    public void AddCompletionIfNotExist(string setName, Completion completion) {
      if (setName == null)
        throw new ArgumentNullException("setName");
      if (completion == null)
        return;
      CompletionSet set = GetOrAddSet(setName);
      foreach (Completion existing in set.Completions)
        if (existing != null && existing.DisplayText == completion.DisplayText)
          return;
      set.Add(completion);
    }

    /// <summary>
    /// Puts a whole set under the name, replacing a set collected under it before.
    /// </summary>
    public void AddCompletionSet(string setName, IList<Completion> completions, SourceRange applicableTo) {
      if (setName == null)
        throw new ArgumentNullException("setName");
      CompletionSet set = completions == null ? new CompletionSet() : new CompletionSet(completions);
      set.Name = setName;
      set.ApplicableTo = applicableTo;
      _CompletionSets[setName] = set;
    }

    public SourceRange DefaultApplicableTo { get { return _DefaultApplicableTo; } }
    public Dictionary<string, CompletionSet> CompletionSets { get { return _CompletionSets; } }
    public CompletionSet SelectedCompletionSet { get; set; }
  }

  /// <summary>
  /// Tells which completion the user committed, where: the view, caret, file and element at the
  /// caret, and the range the completion replaces.
  /// </summary>
  public class IntellisenseCompletionCommitEventArgs : EventArgs {
    public IntellisenseCompletionCommitEventArgs(TextView textView, SourcePoint caret, SourceFile fileNode, LanguageElement activeElement, Completion completion, SourceRange applicableTo) {
      TextView = textView;
      Caret = caret;
      FileNode = fileNode;
      ActiveElement = activeElement;
      Completion = completion;
      ApplicableTo = applicableTo;
    }

    public TextView TextView { get; set; }
    public SourcePoint Caret { get; private set; }
    public SourceFile FileNode { get; private set; }
    public LanguageElement ActiveElement { get; private set; }
    public Completion Completion { get; private set; }
    public SourceRange ApplicableTo { get; private set; }
  }
}
