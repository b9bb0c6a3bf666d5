using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// The document-level counterpart of AdornmentsHolder: one named layer of document adornments
  /// (CR_Editor, CR_EditorBackground, ...), grouped by feature. Each view of the document gets a
  /// view holder of the same name (CreateViewHolder), and the document host pushes every change
  /// announced here to the views.
  /// </summary>
  public class DocumentAdornmentsHolder : NamedDataDictionary<TextDocumentAdornment> {
    public DocumentAdornmentsHolder(string name)
      : base(name) {
    }

    /// <summary>
    /// The adornments are told they joined or left the holder before the change is announced.
    /// </summary>
    protected override void OnChanged(NamedDataDictionaryChangedEventArgs<TextDocumentAdornment> args) {
      foreach (TextDocumentAdornment adornment in args.AddedItems)
        adornment.HandleAddedToHolder(this);
      foreach (TextDocumentAdornment adornment in args.RemovedItems)
        adornment.HandleRemovedFromHolder(this);
      base.OnChanged(args);
    }

    /// <summary>
    /// The holder of the same name that a view of the document shows this holder's adornments in.
    /// </summary>
    public virtual IAdornmentsHolder CreateViewHolder(TextView view) {
      return new AdornmentsHolder(Name);
    }

    public void AddAdornment(TextDocumentAdornment adornment) {
      if (adornment == null)
        return;
      AddItem(adornment.Feature, adornment);
    }

    public void RemoveAdornment(TextDocumentAdornment adornment) {
      if (adornment == null)
        return;
      RemoveItem(adornment.Feature, adornment);
    }

    public void RemoveAdornments(IAdornmentOwner owner) {
      if (owner == null)
        return;
      RemoveAdornments(new IAdornmentOwner[] { owner });
    }

    /// <summary>
    /// Removes every adornment whose owner is one of the given ones, announced as one change.
    /// </summary>
    public void RemoveAdornments(IEnumerable<IAdornmentOwner> owners) {
      if (owners == null)
        return;
      HashSet<IAdornmentOwner> ownerSet = new HashSet<IAdornmentOwner>();
      foreach (IAdornmentOwner owner in owners)
        if (owner != null)
          ownerSet.Add(owner);
      BeginUpdate();
      try {
        foreach (TextDocumentAdornment adornment in GetAllItems()) {
          IAdornmentOwner owner = adornment.Owner;
          if (owner != null && ownerSet.Contains(owner))
            RemoveAdornment(adornment);
        }
      }
      finally {
        EndUpdate();
      }
    }

    public IEnumerable<TextDocumentAdornment> GetAllAdornments() {
      return GetAllItems();
    }

    public IEnumerable<TextDocumentAdornment> GetAdornments(string feature) {
      return GetItems(feature);
    }
  }
}
