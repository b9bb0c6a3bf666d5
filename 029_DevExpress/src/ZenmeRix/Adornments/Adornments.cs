/*
 * Keeps a document's adornments in named holders and copies holder changes into every open text
 * view of that document. It also supplies a decorator that builds adornments for the language
 * elements visible in those views. Callers add, remove or replace adornments through the host,
 * which routes them to holders by name. Each registered holder's Changed event reaches
 * ehHolderChanged. That handler removes the view adornments of removed items and registers added
 * items with each view under the holder's name. Batch operations wrap holder work in
 * BeginUpdate/EndUpdate, so one Changed event covers the whole batch.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Adornments.Painters;

namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// Many public members lock on the instance; because Monitor locks are reentrant, public methods
  /// that call other locking members do not deadlock.
  /// </summary>
  public class DocumentAdornmentsHost {
    private TextDocument _Document;
    /// <summary>
    /// Maps holder name to holder. Close sets it to null; after that, GetHolders, GetHolderNames
    /// and AddViewAdornments return empty results or do nothing.
    /// </summary>
    private Dictionary<string, DocumentAdornmentsHolder> _AdornmentHolders;
    /// <summary>
    /// Decorators added by RegisterDecorator; Close closes each one and drops the list.
    /// </summary>
    private List<AdornmentDecorator> _AdornmentDecorators;

    public DocumentAdornmentsHost(TextDocument document) {
      _Document = document;
      _AdornmentHolders = new Dictionary<string, DocumentAdornmentsHolder>();
      _AdornmentDecorators = new List<AdornmentDecorator>();
    }

    /// <summary>
    /// Removes the per-view adornments of each removed document adornment from every text view.
    /// Each view's work is batched between BeginAdornmentsHostUpdate and EndAdornmentsHostUpdate,
    /// and null views or items are skipped.
    /// </summary>
    private void ProcessRemovedItems(IEnumerable<TextDocumentAdornment> items) {
      if (items == null || Document == null)
        return;
      var views = Document.GetTextViews(false);
      foreach (var view in views) {
        if (view == null)
          continue;
        view.BeginAdornmentsHostUpdate();
        try {
          foreach (var item in items) {
            if (item != null) {
              // Copies the item's Adornments into a new list, so the view receives a snapshot
              // rather than the live collection.
              List<TextViewAdornment> adornments = new List<TextViewAdornment>(item.Adornments);
              view.RemoveAdornments(adornments);
            }
          }
        }
        finally {
          // Runs in finally so every BeginAdornmentsHostUpdate is matched even if a removal
          // throws.
          view.EndAdornmentsHostUpdate();
        }
      }
    }

    /// <summary>
    /// The document adornment creates its view-specific adornment. A null result means it produces
    /// nothing for this view; otherwise the result is added under the holder's name.
    /// </summary>
    private void AddAdornmentToView(string holder, TextView view, TextDocumentAdornment item) {
      TextViewAdornment adornment = item.RegisterAdornmentForView(view);
      if (adornment == null)
        return;
      view.AddAdornment(holder, adornment);
    }

    /// <summary>
    /// Registers every added item with every view of the document, one update batch per view.
    /// </summary>
    private void ProcessAddedItems(string holder, IEnumerable<TextDocumentAdornment> items) {
      if (items == null || Document == null)
        return;
      var views = Document.GetTextViews(false);
      if (views == null)
        return;
      foreach (var view in views) {
        view.BeginAdornmentsHostUpdate();
        try {
          foreach (var item in items)
            AddAdornmentToView(holder, view, item);
        }
        finally {
          view.EndAdornmentsHostUpdate();
        }
      }
    }

    /// <summary>
    /// Called once per view adornment by the internal RemoveViewAdornments(string, ...). It tells
    /// each adornment in the holder to drop its link to that view adornment.
    /// </summary>
    private void RemoveViewAdornments(DocumentAdornmentsHolder holder, TextViewAdornment adornment) {
      var items = holder.GetAllAdornments();
      foreach (var item in items)
        item.UnregisterViewAdornment(adornment);
    }

    void ClearAdornmentsByOwner(DocumentAdornmentsHolder holder, IAdornmentOwner owner) {
      holder.RemoveAdornments(owner);
    }

    /// <summary>
    /// Removes from the holder every adornment whose owner appears in the list, so SetAdornments
    /// can replace an owner's earlier adornments.
    /// </summary>
    void ClearAdornmentsByOwner(DocumentAdornmentsHolder holder, AdornmentList adornments) {
      if (adornments == null)
        return;
      var owners = adornments.GetAdornmentOwners();
      if (owners == null)
        return;
      holder.RemoveAdornments(owners);
    }

    void RemoveAdornments(DocumentAdornmentsHolder holder, IAdornmentOwner owner) {
      if (holder == null)
        return;
      holder.BeginUpdate();
      try {
        ClearAdornmentsByOwner(holder, owner);
      }
      finally {
        holder.EndUpdate();
      }
    }

    /// <summary>
    /// Replaces adornments: it first clears everything owned by the owners in the new list, then
    /// adds the list's TextDocumentAdornment entries. Both steps share one BeginUpdate/EndUpdate,
    /// so the holder reports the removals and additions together. For example, if owner A had 3
    /// adornments and the new list holds 2 from A, one event reports 3 removed and 2 added. The
    /// early return below still reaches EndUpdate.
    /// </summary>
    void SetAdornments(DocumentAdornmentsHolder holder, AdornmentList adornments) {
      if (holder == null)
        return;

      holder.BeginUpdate();
      try {
        ClearAdornmentsByOwner(holder, adornments);
        if (adornments == null)
          return;
        foreach (var adornmentBase in adornments) {
          // Entries of other adornment types are skipped.
          TextDocumentAdornment adornment = adornmentBase as TextDocumentAdornment;
          if (adornment != null)
            holder.AddAdornment(adornment);
        }
      }
      finally {
        holder.EndUpdate();
      }
    }

    /// <summary>
    /// Keeps only TextDocumentAdornment entries, then hands them to the public batch overload.
    /// </summary>
    void AddAdornments(string holderName, AdornmentList adornments) {
      if (adornments == null)
        return;
      List<TextDocumentAdornment> documentAdornments = new List<TextDocumentAdornment>();
      foreach (var adornmentBase in adornments) {
        var adornment = adornmentBase as TextDocumentAdornment;
        if (adornment != null)
          documentAdornments.Add(adornment);
      }
      AddAdornments(holderName, documentAdornments);
    }

    /// <summary>
    /// Brings a view up to date with the adornments already held by every holder, using one
    /// host-update batch for all holders.
    /// </summary>
    internal void AddViewAdornments(TextView view) {
      if (view == null || _AdornmentHolders == null)
        return;
      view.BeginAdornmentsHostUpdate();
      try {
        foreach (var holderName in _AdornmentHolders.Keys) {
          DocumentAdornmentsHolder holder = _AdornmentHolders[holderName];
          var adornments = holder.GetAllAdornments();
          foreach (var adornment in adornments)
            AddAdornmentToView(holderName, view, adornment);
        }
      }
      finally {
        view.EndAdornmentsHostUpdate();
      }
    }

    /// <summary>
    /// An unknown holder name does nothing; adornments must not be null.
    /// </summary>
    internal void RemoveViewAdornments(string holderName, IEnumerable<TextViewAdornment> adornments) {
      var holder = FindHolder(holderName);
      if (holder == null)
        return;
      foreach (var adornment in adornments)
        RemoveViewAdornments(holder, adornment);
    }

    /// <summary>
    /// Calls ResetUpdate on each holder from the GetHolders snapshot.
    /// </summary>
    internal void ResetUpdate() {
      var holders = GetHolders();
      if (holders == null || holders.Length == 0)
        return;
      foreach (var holder in holders)
        holder.ResetUpdate();
    }

    /// <summary>
    /// The four convenience methods send the adornment to a fixed holder name; if that holder is
    /// not registered, the adornment is dropped.
    /// </summary>
    public void AddAdornment(TextDocumentAdornment adornment) {
      AddAdornment("CR_Editor", adornment);
    }

    public void AddForegroundAdornment(TextDocumentAdornment adornment) {
      AddAdornment("CR_EditorForeground", adornment);
    }

    public void AddBackgroundAdornment(TextDocumentAdornment adornment) {
      AddAdornment("CR_EditorBackground", adornment);
    }

    public void AddOutliningAdornment(TextDocumentAdornment adornment) {
      AddAdornment("CR_Outlining", adornment);
    }

    /// <summary>
    /// Adds outside any batch, so the holder reports this change on its own. An empty name, a null
    /// adornment or an unregistered name does nothing.
    /// </summary>
    public void AddAdornment(string holderName, TextDocumentAdornment adornment) {
      if (string.IsNullOrEmpty(holderName) || adornment == null)
        return;
      DocumentAdornmentsHolder holder = FindHolder(holderName);
      if (holder == null)
        return;
      holder.AddAdornment(adornment);
    }

    /// <summary>
    /// One batch per call means the holder raises a single Changed event for all added adornments;
    /// null entries are skipped.
    /// </summary>
    public void AddAdornments(string holderName, IEnumerable<TextDocumentAdornment> adornments) {
      if (adornments == null)
        return;
      if (string.IsNullOrEmpty(holderName))
        return;
      lock (this) {
        DocumentAdornmentsHolder holder = FindHolder(holderName);
        if (holder == null)
          return;

        holder.BeginUpdate();
        try {
          foreach (var adornment in adornments) {
            if (adornment != null)
              holder.AddAdornment(adornment);
          }
        }
        finally {
          holder.EndUpdate();
        }
      }
    }

    /// <summary>
    /// adornments[holderName] is an AdornmentList, so the private overload runs: it filters to
    /// TextDocumentAdornment and then batches. Names without a registered holder are skipped.
    /// </summary>
    public void AddAdornments(AdornmentSet adornments) {
      if (adornments == null)
        return;
      lock (this) {
        foreach (string holderName in adornments.Holders)
          AddAdornments(holderName, adornments[holderName]);
      }
    }

    /// <summary>
    /// Each removal is separate and not batched, so holders may report once per adornment.
    /// </summary>
    public void RemoveAdornments(IEnumerable<TextDocumentAdornment> adornments) {
      if (adornments == null)
        return;
      foreach (var adornment in adornments)
        RemoveAdornment(adornment);
    }

    /// <summary>
    /// The caller names no holder, so the adornment is removed from every holder. Nothing happens
    /// while the document is disposing or after it is disposed.
    /// </summary>
    public void RemoveAdornment(TextDocumentAdornment adornment) {
      lock (this) {
        if (Document.IsDisposed || Document.IsDisposing)
          return;
        foreach (DocumentAdornmentsHolder holder in _AdornmentHolders.Values)
          holder.RemoveAdornment(adornment);
      }
    }

    /// <summary>
    /// Removes each named list from its holder in one batch per holder; names without a registered
    /// holder are skipped.
    /// </summary>
    public void RemoveAdornments(AdornmentSet adornments) {
      if (adornments == null)
        return;
      lock (this) {
        string[] holders = adornments.Holders;
        foreach (var holderName in holders) {
          DocumentAdornmentsHolder holder = FindHolder(holderName);
          if (holder != null) {
            holder.BeginUpdate();
            try {
              AdornmentList list = adornments[holderName];
              // A continue inside try still runs finally, so BeginUpdate stays balanced.
              if (list == null)
                continue;
              foreach (var adornment in list)
                holder.RemoveAdornment(adornment as TextDocumentAdornment);
            }
            finally {
              holder.EndUpdate();
            }
          }
        }
      }
    }

    /// <summary>
    /// Walks a copied array of names and removes the owner's adornments from each holder in its own
    /// batch.
    /// </summary>
    public void RemoveAdornments(IAdornmentOwner owner) {
      if (owner == null)
        return;
      lock (this) {
        string[] holders = GetHolderNames();
        foreach (var holderName in holders) {
          DocumentAdornmentsHolder holder = FindHolder(holderName);
          if (holder != null)
            RemoveAdornments(holder, owner);
        }
      }
    }

    /// <summary>
    /// Replaces adornments only in holders named by the set; other holders are untouched.
    /// </summary>
    public void SetAdornments(AdornmentSet adornments) {
      if (adornments == null)
        return;
      lock (this) {
        foreach (string holderName in adornments.Holders) {
          DocumentAdornmentsHolder holder = FindHolder(holderName);
          if (holder != null)
            SetAdornments(holder, adornments[holderName]);
        }
      }
    }

    /// <summary>
    /// Removals are applied to the views before additions, the same order SetAdornments uses on the
    /// holder.
    /// </summary>
    void ehHolderChanged(object sender, NamedDataDictionaryChangedEventArgs<TextDocumentAdornment> args) {
      DocumentAdornmentsHolder holder = sender as DocumentAdornmentsHolder;
      if (holder == null)
        return;
      ProcessRemovedItems(args.RemovedItems);
      ProcessAddedItems(holder.Name, args.AddedItems);
    }
    /// <summary>
    /// A null holder is ignored and a duplicate name throws ArgumentException. The handler is
    /// attached before the holder is stored in the table.
    /// </summary>
    public void RegisterHolder(DocumentAdornmentsHolder holder) {
      if (holder == null)
        return;
      lock (this) {
        string name = holder.Name;
        if (FindHolder(name) != null)
          throw new ArgumentException(string.Format("The holder with name {0} already exists", name));
        holder.Changed += ehHolderChanged;
        _AdornmentHolders.Add(name, holder);
      }
    }

    /// <summary>
    /// An unknown name gives null, which the overload ignores.
    /// </summary>
    public void UnregisterHolder(string holderName) {
      lock (this) {
        DocumentAdornmentsHolder holder = FindHolder(holderName);
        UnregisterHolder(holder);
      }
    }

    /// <summary>
    /// Only stops notifications and drops the table entry; the holder's contents are not cleared.
    /// </summary>
    public void UnregisterHolder(DocumentAdornmentsHolder holder) {
      if (holder == null)
        return;
      lock (this) {
        holder.Changed -= ehHolderChanged;
        _AdornmentHolders.Remove(holder.Name);
      }
    }

    /// <summary>
    /// Returns a copy, so callers can iterate while holders are registered or removed.
    /// </summary>
    public string[] GetHolderNames() {
      if (_AdornmentHolders == null)
        return new string[0];
      string[] result = new string[_AdornmentHolders.Count];
      _AdornmentHolders.Keys.CopyTo(result, 0);
      return result;
    }

    public DocumentAdornmentsHolder[] GetHolders() {
      if (_AdornmentHolders == null)
        return new DocumentAdornmentsHolder[0];
      DocumentAdornmentsHolder[] result = new DocumentAdornmentsHolder[_AdornmentHolders.Count];
      _AdornmentHolders.Values.CopyTo(result, 0);
      return result;
    }

    /// <summary>
    /// Lookup under the lock; returns null for unknown names.
    /// </summary>
    public DocumentAdornmentsHolder FindHolder(string holderName) {
      lock (this) {
        return _AdornmentHolders.ContainsKey(holderName) ? _AdornmentHolders[holderName] : null;
      }
    }

    public void RegisterDecorator(AdornmentDecorator decorator) {
      lock (this) {
        _AdornmentDecorators.Add(decorator);
      }
    }

    /// <summary>
    /// Each holder is cleared before its handler is detached, so a Changed event raised by Clear
    /// still reaches ehHolderChanged and removes the adornments from the views. Afterwards both
    /// tables are null.
    /// </summary>
    public void Close() {
      if (_AdornmentHolders != null) {
        DocumentAdornmentsHolder[] adornmentHolders = GetHolders();
        foreach (var holder in adornmentHolders) {
          holder.Clear();
          holder.Changed -= ehHolderChanged;
        }
        _AdornmentHolders.Clear();
        _AdornmentHolders = null;
      }
      if (_AdornmentDecorators != null) {
        foreach (var decorator in _AdornmentDecorators)
          decorator.Close();
        _AdornmentDecorators.Clear();
        _AdornmentDecorators = null;
      }
    }
    public TextDocument Document { get { return _Document; } }
    /// <summary>
    /// Returns the live list, or null after Close.
    /// </summary>
    public IEnumerable<AdornmentDecorator> Decorators { get { return _AdornmentDecorators; } }
  }

  /// <summary>
  /// Draws an insert-symbol marker with a painter placed at the start of its frame's range, using
  /// the adornment's fill and outline colors.
  /// </summary>
  public class InsertSymbolViewAdornment : CodeViewAdornment {
    public InsertSymbolViewAdornment(IElementFrame binding) : this(string.Empty, binding) { }
    public InsertSymbolViewAdornment(string feature, IElementFrame binding) : base(feature, binding) { }

    public override void Render(IDrawingSurface context) {
      ViewElementFrameInfo info = GetViewElementFrameInfo();
      InsertSymbolAdornmentPainter painter = new InsertSymbolAdornmentPainter(info, info.Range.Start);
      painter.FillColor = FillColorProperty;
      painter.OutlineColor = OutlineColorProperty;
      painter.Render(context);
    }
  }

  /// <summary>
  /// Covers a source range; NewAdornment makes each view's adornment an InsertSymbolViewAdornment.
  /// </summary>
  public class InsertSymbolDocAdornment : CodeDocumentAdornment {
    public InsertSymbolDocAdornment(SourceRange range) : base(range) { }
    protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding) {
      return new InsertSymbolViewAdornment(feature, binding);
    }
  }

  /// <summary>
  /// Caches one AdornmentSet per decorated element. Each pass decorates only elements newly visible
  /// in some view and removes the adornments of cached elements that are no longer visible. The
  /// IsUpdating guard in the public entry points makes re-entrant calls do nothing.
  /// </summary>
  public class LanguageElementAdornmentDecorator : AdornmentDecorator {
    /// <summary>
    /// Used as a set of the elements seen during one pass, collected across all views.
    /// </summary>
    private class VisibleElementsTable : Dictionary<LanguageElement, LanguageElement> { }
    /// <summary>
    /// Stores an entry even when decoration returned null, so the element is not decorated again
    /// until its entry is removed.
    /// </summary>
    private Dictionary<LanguageElement, AdornmentSet> _DecoratedElements;

    public LanguageElementAdornmentDecorator(DocumentAdornmentsHost host) : base(host) {
      _DecoratedElements = new Dictionary<LanguageElement, AdornmentSet>();
    }
    /// <summary>
    /// Returns null when there is no host or document, or when the file node is not a SourceFile.
    /// </summary>
    SourceFile GetFileNode() {
      if (Host == null || Host.Document == null)
        return null;
      return Host.Document.FileNode as SourceFile;
    }
    /// <summary>
    /// Collects sets for newly visible elements from every view that is in layout sync and can be
    /// decorated. A GetTextViews exception counts as having no views. With no views, it returns the
    /// empty set before pruning, so cached elements stay.
    /// </summary>
    AdornmentSet GetVisibleAdornmentsInDocument(TextDocument document) {
      AdornmentSet result = new AdornmentSet();
      if (document == null)
        return result;
      TextView[] textViews = null;
      try {
        textViews = document.GetTextViews(false);
      }
      catch (Exception) {
        textViews = new TextView[0];
      }
      if (textViews == null || textViews.Length == 0)
        return result;
      // Shared by all views, so an element visible in any view survives pruning.
      VisibleElementsTable visibleElements = new VisibleElementsTable();
      foreach (var view in textViews) {
        if (view != null && view.IsLayoutInSync && view.CanBeDecorated)
          DecorateNodesInView(view, result, visibleElements);
      }
      RemoveAdornmentsForHiddenElements(visibleElements);
      return result;
    }
    /// <summary>
    /// Collects the keys first, because removing from _DecoratedElements while enumerating its Keys
    /// would throw InvalidOperationException.
    /// </summary>
    void RemoveAdornmentsForHiddenElements(VisibleElementsTable visibleElements) {
      List<LanguageElement> elementsToRemove = new List<LanguageElement>();
      Dictionary<LanguageElement, AdornmentSet>.KeyCollection decoratedElements = _DecoratedElements.Keys;
      foreach (var element in decoratedElements) {
        if (!visibleElements.ContainsKey(element))
          elementsToRemove.Add(element);
      }
      RemoveAdornments(elementsToRemove);
    }
    void RemoveAdornments(IEnumerable<LanguageElement> elements) {
      if (elements == null)
        return;
      foreach (var element in elements)
        RemoveAdornments(element);
    }
    /// <summary>
    /// The element must already be cached, because the indexer throws KeyNotFoundException
    /// otherwise. Every shown caller passes keys taken from the cache.
    /// </summary>
    void RemoveAdornments(LanguageElement element) {
      if (element == null)
        return;
      AdornmentSet elementAdornments = _DecoratedElements[element];
      if (elementAdornments != null)
        Host.RemoveAdornments(elementAdornments);
      _DecoratedElements.Remove(element);
    }
    bool IsDecorated(LanguageElement element) {
      return _DecoratedElements.ContainsKey(element);
    }
    /// <summary>
    /// The delegate marks each appropriate node as visible, even one already decorated, then
    /// decorates only the new ones and merges their sets into the shared result.
    /// </summary>
    void DecorateNodesInView(TextView view, AdornmentSet adornments, VisibleElementsTable visibleElements) {
      TextDocument document = Host.Document;
      NodeIterationEventHandler nodeIterator = delegate(NodeIterationEventArgs ea) {
        LanguageElement node = ea.LanguageElement;
        if (!IsAppropriate(node))
          return;
        if (!visibleElements.ContainsKey(node))
          visibleElements.Add(node, node);
        if (IsDecorated(node))
          return;
        AdornmentSet elementAdornments = DecorateLanguageElement(document, node);
        if (elementAdornments != null) {
          adornments.CombineWith(elementAdornments);
        }
      };
      LanguageElement rootNode = GetRootNodeForDecoration(document);
      if (rootNode != null) {
        int left = -1, right = -1;
        view.GetDisplayLeftAndRightColumns(out left, out right);
        // One line past the view's bottom, clamped to the document: BottomLine 40 gives 41, or 30
        // if the document has 30 lines.
        int bottomLine = view.BottomLine + 1;
        if (bottomLine > document.LineCount)
          bottomLine = document.LineCount;
        IterateNodesInRange(document, rootNode, view.TopLine, 1, bottomLine, 0, left, right, nodeIterator, null);
      }
    }
    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so callers check IsDecorated or remove the entry
    /// first. SetOwner ties the set to this decorator, whose RemoveDecoratorAdornments later
    /// removes by owner.
    /// </summary>
    AdornmentSet DecorateLanguageElement(TextDocument document, LanguageElement element) {
      AdornmentSet adornments = DecorateElement(document, element);
      _DecoratedElements.Add(element, adornments);
      if (adornments != null)
        SetOwner(adornments);
      return adornments;
    }
    /// <summary>
    /// Only considers cached elements whose range intersects the given range; elements never
    /// decorated are not returned.
    /// </summary>
    IEnumerable<LanguageElement> GetLanguageElements(SourceRange range) {
      List<LanguageElement> result = new List<LanguageElement>();
      Dictionary<LanguageElement, AdornmentSet>.KeyCollection elements = _DecoratedElements.Keys;
      foreach (var element in elements) {
        SourceRange elementRange = element.Range;
        if (range.IntersectsWith(elementRange))
          result.Add(element);
      }
      return result;
    }
    void UpdateAdornments(IEnumerable<LanguageElement> elements) {
      if (elements == null)
        return;
      foreach (var element in elements)
        UpdateAdornments(element);
    }
    /// <summary>
    /// Drops the element's old set from the host, decorates the element again and pushes the new
    /// set.
    /// </summary>
    void UpdateAdornments(LanguageElement element) {
      RemoveAdornments(element);
      AdornmentSet adornments = DecorateLanguageElement(Host.Document, element);
      if (adornments != null)
        Host.AddAdornments(adornments);
    }
    /// <summary>
    /// The default root is the document's file node, obtained without forcing a parse.
    /// </summary>
    protected virtual LanguageElement GetRootNodeForDecoration(TextDocument document) {
      return document.FileNodeWithoutParse;
    }
    protected virtual AdornmentSet DecorateElement(TextDocument document, LanguageElement element) {
      return DevExpress.CodeRush.Core.CodeRush.Adornments.DecorateLanguageElement(document, element);
    }
    /// <summary>
    /// The default accepts every non-null element.
    /// </summary>
    protected virtual bool IsAppropriate(LanguageElement element) {
      return element != null;
    }
    protected virtual void IterateNodesInRange(TextDocument textDocument, LanguageElement startNode, int startLine, int startColumn, int stopLine, int stopColumn, int leftColumn, int rightColumn, NodeIterationEventHandler nodeIterator, NodeIterationEventArgs ea) {
      DevExpress.CodeRush.Core.CodeRush.Source.IterateVisibleNodesInRange(textDocument, startNode, startLine, 1, stopLine, rightColumn, leftColumn, rightColumn, nodeIterator, ea);
    }
    /// <summary>
    /// TearDown must detach exactly these three handlers.
    /// </summary>
    protected override void SetUp() {
      EventNexus.AfterParse += ehAfterParse;
      EventNexus.RegionsCollapsed += ehRegionsCollapsed;
      EventNexus.RegionsExpanded += ehRegionsExpanded;
    }

    protected override void TearDown() {
      EventNexus.AfterParse -= ehAfterParse;
      EventNexus.RegionsCollapsed -= ehRegionsCollapsed;
      EventNexus.RegionsExpanded -= ehRegionsExpanded;
    }
    /// <summary>
    /// Returns the sets for newly visible elements; hidden elements are pruned as a side effect.
    /// </summary>
    protected override AdornmentSet CalculateAdornments() {
      var doc = Host.Document;
      return GetVisibleAdornmentsInDocument(doc);
    }

    /// <summary>
    /// When an update is already running, a nested call does nothing instead of starting a second
    /// pass.
    /// </summary>
    public override void UpdateAdornments() {
      if (IsUpdating)
        return;
      BeginUpdate();
      try {
        Update();
      }
      finally {
        EndUpdate();
      }
    }
    /// <summary>
    /// Refreshes only cached elements that intersect the range.
    /// </summary>
    public override void UpdateAdornments(SourceRange range) {
      if (IsUpdating)
        return;
      BeginUpdate();
      try {
        IEnumerable<LanguageElement> elements = GetLanguageElements(range);
        UpdateAdornments(elements);
      }
      finally {
        EndUpdate();
      }
    }
    protected Dictionary<LanguageElement, AdornmentSet> DecoratedElements { get { return _DecoratedElements; } }
    /// <summary>
    /// Empties the cache and removes all adornments this decorator owns from every holder.
    /// </summary>
    public override void RemoveDecoratorAdornments() {
      _DecoratedElements.Clear();
      Host.RemoveAdornments(this);
    }
    /// <summary>
    /// Ignores views of other documents. For a matching view it recomputes across all of the
    /// document's views, not just this one.
    /// </summary>
    public override void DecorateView(TextView view) {
      if (IsUpdating)
        return;
      BeginUpdate();
      try {
        if (Host == null || Host.Document == null)
          return;
        TextDocument document = Host.Document;
        if (view.TextDocument != document)
          return;
        AdornmentSet adornments = GetVisibleAdornmentsInDocument(document);
        if (adornments != null)
          Host.AddAdornments(adornments);
      }
      finally {
        EndUpdate();
      }
    }
    /// <summary>
    /// Clears the cache after the base call, so the next pass decorates every visible element
    /// again.
    /// </summary>
    public override void Invalidate() {
      if (IsUpdating)
        return;
      BeginUpdate();
      try {
        base.Invalidate();
        _DecoratedElements.Clear();
      }
      finally {
        EndUpdate();
      }
    }
    /// <summary>
    /// Reacts only to parses of this document's file, comparing paths case-insensitively.
    /// </summary>
    void ehAfterParse(AfterParseEventArgs ea) {
      if (!DevExpress.CodeRush.Core.CodeRush.IsLoaded || Host == null || Host.Document == null)
        return;
      SourceFile fileNode = Host.Document.FileNodeWithoutParse as SourceFile;
      if (fileNode == null || string.Compare(ea.FileName, fileNode.FilePath, true) != 0)
        return;
      // When the call comes from a thread that needs marshalling, the update is skipped, not
      // invoked.
      if (DevExpress.CodeRush.Core.CodeRush.Synchronization.InvokeRequired)
        return;
      UpdateAdornments();
    }
    /// <summary>
    /// Region expand and collapse refresh the adornments only when this host's document is the
    /// active one.
    /// </summary>
    void ehRegionsExpanded(RegionsExpandedEventArgs ea) {
      TextDocument document = DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument;
      if (document == null || document != Host.Document)
        return;
      UpdateAdornments();

    }
    void ehRegionsCollapsed(RegionsCollapsedEventArgs ea) {
      TextDocument document = DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument;
      if (document == null || document != Host.Document)
        return;
      UpdateAdornments();
    }
  }
}
