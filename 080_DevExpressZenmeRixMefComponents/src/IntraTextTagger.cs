/*
 * Keeps a cache of adornments, each paired with its WPF visual and a snapshot span, and hands them
 * to the editor as intra-text adornment tags. Adding or removing adornments updates the cache and
 * queues span notifications, which are merged and raised later on the view's dispatcher. Buffer
 * edits are queued separately and, once processed, refresh only the cached adornments they touch.
 * Cached spans are moved to the current snapshot lazily, only when the buffer version has changed.
 * Layout changes drop adornments outside the formatted lines and raise AdornmentRemoved so the
 * owner can discard their visuals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Tagging;
using SnapshotLineNumber = System.Int32;
using Microsoft.VisualStudio.Text.Editor;
using System.Windows;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Diagnostics.General;

namespace DevExpress.ZenmeRix.MefComponents {
  public class IntraTextTagger : ITagger<IntraTextAdornmentTag>, IAdornmentVisualizer {
    public const string STR_DXIntraTextTagger = "DXIntraTextTagger";

    private IWpfTextView _View;
    /// <summary>
    /// Buffer version that the cached spans were last translated to; CorrectSnapshotIfNeeded
    /// compares against it.
    /// </summary>
    private int _SnapshotVersion;
    /// <summary>
    /// True while an AsyncTagsChanged call is queued on the dispatcher, so later posts only append
    /// spans; read and written under the lock on _ChangedSpans.
    /// </summary>
    private bool _ChangedPosted;

    /// <summary>
    /// Values are the spans used for tagging and get translated to newer snapshots, while each key
    /// keeps the span it was created with.
    /// </summary>
    private Dictionary<AdornmentData, SnapshotSpan> _AdornmentCache = new Dictionary<AdornmentData, SnapshotSpan>();
    /// <summary>
    /// A non-empty list means an AsyncUpdate call is already queued; access is guarded by locking
    /// this list.
    /// </summary>
    private List<SnapshotSpan> _InvalidatedSpans = new List<SnapshotSpan>();
    private List<SnapshotSpan> _ChangedSpans = new List<SnapshotSpan>();

    public IntraTextTagger(IWpfTextView view) {
      _SnapshotVersion = view.TextBuffer.CurrentSnapshot.Version.VersionNumber;
      _View = view;
      _View.TextBuffer.Changed += new EventHandler<TextContentChangedEventArgs>(ehBufferChanged);
      // A new delegate with the same target and method compares equal, so this removes the handler
      // attached above.
      _View.Closed += delegate { _View.TextBuffer.Changed -= new EventHandler<TextContentChangedEventArgs>(ehBufferChanged); };
      _View.LayoutChanged += new EventHandler<TextViewLayoutChangedEventArgs>(ehLayoutChanged);
    }

    #region ITagger Members
    public event EventHandler<SnapshotSpanEventArgs> TagsChanged;
    /// <summary>
    /// Yields each cached entry that has a visual and whose span, moved to the requested snapshot,
    /// intersects the requested spans; a normalized collection shares one snapshot, so spans[0]
    /// stands for all of them.
    /// </summary>
    public IEnumerable<ITagSpan<IntraTextAdornmentTag>> GetTags(NormalizedSnapshotSpanCollection spans) {
      if (spans == null || spans.Count == 0 || _AdornmentCache == null || _AdornmentCache.Count == 0)
        yield break;
      foreach (KeyValuePair<AdornmentData, SnapshotSpan> kvSpan in _AdornmentCache) {
        if (kvSpan.Key.Visual == null)
          continue;
        SnapshotSpan snapshotSpan = kvSpan.Value;
        try {
          if (spans[0].Snapshot != snapshotSpan.Snapshot)
            snapshotSpan = snapshotSpan.TranslateTo(spans[0].Snapshot, SpanTrackingMode.EdgeExclusive);
          IIntraTextAdornment intraTextAdornment = kvSpan.Key.Adornment as IIntraTextAdornment;
          // An adornment that does not hide text gets a zero-length span at its start, so the
          // visual is inserted before the text instead of replacing it; a span of 10..15 becomes
          // 10..10.
          if (intraTextAdornment != null && !intraTextAdornment.HideText)
            snapshotSpan = new SnapshotSpan(snapshotSpan.Start, 0);
          if (!spans.IntersectsWith(new NormalizedSnapshotSpanCollection(snapshotSpan)))
            continue;
        }
        catch (Exception ex) {
          // A span that cannot be translated is logged and that entry is skipped, so one bad entry
          // does not end the enumeration.
          Log.SendException(ex);
          continue;
        }
        // The removal callback routes through OnAdornmentRemoved to the AdornmentRemoved event.
        yield return new TagSpan<IntraTextAdornmentTag>(snapshotSpan, new IntraTextAdornmentTag(kvSpan.Key.Visual, ehAdornmentRemoved, PositionAffinity.Successor));
      }
    }
    #endregion

    #region IntraTextTagger Members
    public event RemoveAdornmentEventHandler AdornmentRemoved;
    public bool AddAdornment(AdornmentPositioningBehavior behavior, SnapshotSpan? snapshotSpan,
      TextViewAdornment adornment, UIElement visual) {
      // Returns false without touching the cache when the span, the visual or the adornment is
      // missing.
      if (!snapshotSpan.HasValue || snapshotSpan == null || visual == null || adornment == null)
        return false;

      try {
        // Keys are lookup records, so matching is by adornment reference with a linear scan; an
        // adornment already present returns false and keeps its existing entry.
        foreach (AdornmentData key in _AdornmentCache.Keys)
          if (key.Adornment == adornment)
            return false;

        _AdornmentCache[new AdornmentData(adornment, snapshotSpan, visual)] = snapshotSpan.Value;
        PostTagsChangedFor(snapshotSpan);
        return true;
      }
      catch (Exception ex) {
        Log.SendException(ex);
        return false;
      }
    }

    /// <summary>
    /// Removes the first entry for the adornment and posts its cached span; unlike
    /// RemoveAdornments, it does not raise AdornmentRemoved itself.
    /// </summary>
    public void RemoveAdornment(AdornmentBase adornment) {
      if (_AdornmentCache == null || _AdornmentCache.Count == 0)
        return;

      try {
        SnapshotSpan? invalidatecSpan = null;
        AdornmentData adornmentKey = null;
        foreach (KeyValuePair<AdornmentData, SnapshotSpan> kvPair in _AdornmentCache)
          if (kvPair.Key.Adornment == adornment) {
            adornmentKey = kvPair.Key;
            invalidatecSpan = kvPair.Value;
            break;
          }

        if (adornmentKey == null)
          return;

        _AdornmentCache.Remove(adornmentKey);
        PostTagsChangedFor(invalidatecSpan);
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
    }

    public void RemoveAdornments(IEnumerable<AdornmentBase> adornments) {
      if (_AdornmentCache == null || _AdornmentCache.Count == 0)
        return;
      try {
        // Cached spans are brought to the current snapshot first so that Min and Max below compare
        // points from a single snapshot.
        CorrectSnapshotIfNeeded(_View.TextBuffer.CurrentSnapshot);
        List<SnapshotSpan> spans = GetCachedSpans(adornments);
        if (spans == null || spans.Count == 0)
          return;

        // One covering span is posted; removed spans 5..8 and 20..25 give 5..25.
        SnapshotPoint start = spans.Select(span => span.Start).Min();
        SnapshotPoint end = spans.Select(span => span.End).Max();
        PostTagsChangedFor(new SnapshotSpan(start, end));

      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
    }

    public void RemoveAllAdornments() {
      try {
        if (_AdornmentCache == null || _AdornmentCache.Count == 0)
          return;

        CorrectSnapshotIfNeeded(_View.TextBuffer.CurrentSnapshot);

        SnapshotPoint start = _AdornmentCache.Values.Select(span => span.Start).Min();
        SnapshotPoint end = _AdornmentCache.Values.Select(span => span.End).Max();
        PostTagsChangedFor(new SnapshotSpan(start, end));
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
      finally {
        // The finally block empties the cache and the pending edits even when the notification
        // fails; AdornmentRemoved is not raised for these entries.
        if (_AdornmentCache != null)
          _AdornmentCache.Clear();
        if (_InvalidatedSpans != null)
          _InvalidatedSpans.Clear();
      }
    }

    #endregion

    private void CorrectSnapshotIfNeeded(ITextSnapshot newSnapshot) {
      if (_SnapshotVersion == newSnapshot.Version.VersionNumber)
        return;

      _SnapshotVersion = newSnapshot.Version.VersionNumber;
      // The cache is rebuilt rather than updated in place; keys are reused and only the span
      // values are translated.
      _AdornmentCache = Translate(_AdornmentCache, newSnapshot);
    }

    private Dictionary<AdornmentData, SnapshotSpan> Translate(Dictionary<AdornmentData, SnapshotSpan> dictionary, ITextSnapshot newSnapshot) {
      if (dictionary == null)
        return null;
      Dictionary<AdornmentData, SnapshotSpan> result = new Dictionary<AdornmentData, SnapshotSpan>();
      foreach (var pair in dictionary)
        result[pair.Key] = pair.Value.TranslateTo(newSnapshot, SpanTrackingMode.EdgeExclusive);
      return result;
    }
    private void OnAdornmentRemoved(AdornmentBase adornment, UIElement visual) {
      if (adornment == null)
        return;
      if (AdornmentRemoved != null)
        AdornmentRemoved(adornment, visual);
    }
    /// <summary>
    /// Also removes each found entry and raises AdornmentRemoved for it; adornments not in the
    /// cache are skipped and add no span.
    /// </summary>
    private List<SnapshotSpan> GetCachedSpans(IEnumerable<AdornmentBase> adornments) {
      List<SnapshotSpan> spans = new List<SnapshotSpan>();
      foreach (AdornmentBase adornment in adornments) {
        AdornmentData key = null;
        foreach (var kvPair in _AdornmentCache)
          if (kvPair.Key.Adornment == adornment) {
            key = kvPair.Key;
            spans.Add(kvPair.Value);
            break;
          }
        if (key != null) {
          _AdornmentCache.Remove(key);
          if (AdornmentRemoved != null)
            AdornmentRemoved(key.Adornment, key.Visual);
        }
      }
      return spans;
    }
    private void ehAdornmentRemoved(object tag, UIElement element) {
      OnAdornmentRemoved(tag as AdornmentBase, element);
    }
    private void OnTagsChangedAsync(SnapshotSpan? span) {
      TextView view = TextViewServices.GetZenmeRixTextView(_View);
      // While the ZenmeRix view's layout is out of sync, the span is re-posted, so the
      // notification keeps returning on later dispatcher turns until layout catches up.
      if (view != null && !view.IsLayoutInSync) {
        PostTagsChangedFor(span);
        return;
      }
      OnTagsChanged(span);
    }
    private void OnTagsChanged(SnapshotSpan? span) {
      if (!span.HasValue || TagsChanged == null)
        return;
      // EdgeInclusive widens the translated span to cover text typed at its edges.
      SnapshotSpanEventArgs args = new SnapshotSpanEventArgs(span.Value.TranslateTo(_View.TextBuffer.CurrentSnapshot, SpanTrackingMode.EdgeInclusive));
      TagsChanged(this, args);
    }
    private void PostTagsChangedFor(SnapshotSpan? span) {
      // With no TagsChanged subscribers the span is dropped, not queued.
      if (!span.HasValue || TagsChanged == null)
        return;
      lock (_ChangedSpans) {
        _ChangedSpans.Add(span.Value);
        if (_ChangedPosted)
          return;
        _ChangedPosted = true;
        // Only the first post since the last flush queues AsyncTagsChanged; later posts before it
        // runs are merged into the same call.
        _View.VisualElement.Dispatcher.BeginInvoke(new System.Action(AsyncTagsChanged));
      }
    }
    private void AsyncTagsChanged() {
      lock (_ChangedSpans) {
        // Posted spans can come from different snapshots, so each is translated before the bounds
        // are taken; 3..4 and 30..40 merge into 3..40.
        SnapshotPoint start = _ChangedSpans.Select(span => span.TranslateTo(_View.TextBuffer.CurrentSnapshot, SpanTrackingMode.EdgeInclusive).Start).Min();
        SnapshotPoint end = _ChangedSpans.Select(span => span.TranslateTo(_View.TextBuffer.CurrentSnapshot, SpanTrackingMode.EdgeInclusive).End).Max();
        _ChangedSpans.Clear();
        _ChangedPosted = false;
        // Raised inside the lock; a handler posting again on this thread re-enters the lock and
        // queues a fresh flush, since _ChangedPosted is already false.
        OnTagsChanged(new SnapshotSpan(start, end));
      }
    }
    private void InvalidateSpans(IList<SnapshotSpan> spans) {
      lock (_InvalidatedSpans) {
        bool wasEmpty = _InvalidatedSpans.Count == 0;
        _InvalidatedSpans.AddRange(spans);
        // A dispatcher update is queued only when the list goes from empty to non-empty; later
        // edits join that pending batch.
        if (wasEmpty && _InvalidatedSpans.Count > 0) {
          _View.VisualElement.Dispatcher.BeginInvoke(new System.Action(AsyncUpdate));
        }
      }
    }
    private void AsyncUpdate() {
      try {
        List<SnapshotSpan> spans;
        lock (_InvalidatedSpans) {
          // Spans are copied and the list cleared under the lock, so edits arriving during
          // processing start a new batch and a new dispatcher call.
          spans = _InvalidatedSpans.Select(s => s.TranslateTo(_View.TextBuffer.CurrentSnapshot, SpanTrackingMode.EdgeInclusive)).ToList();
          _InvalidatedSpans.Clear();
        }

        if (spans.Count == 0)
          return;

        List<SnapshotSpan> affectedSpans = new List<SnapshotSpan>();
        NormalizedSnapshotSpanCollection normalizedSpans = new NormalizedSnapshotSpanCollection(spans);

        // Cached spans are translated before the intersection test so both sides use the current
        // snapshot.
        CorrectSnapshotIfNeeded(_View.TextBuffer.CurrentSnapshot);
        foreach (var kvpair in _AdornmentCache)
          if (normalizedSpans.IntersectsWith(new NormalizedSnapshotSpanCollection(kvpair.Value)))
            affectedSpans.Add(kvpair.Value);

        if (affectedSpans.Count == 0)
          return;

        SnapshotPoint start = affectedSpans.Select(span => span.Start).Min();
        SnapshotPoint end = affectedSpans.Select(span => span.End).Max();
        // Goes through OnTagsChangedAsync so the event is held back while the view's layout is out
        // of sync.
        OnTagsChangedAsync(new SnapshotSpan(start, end));
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
    }
    private void ehBufferChanged(object sender, TextContentChangedEventArgs args) {
      if (_AdornmentCache == null || _AdornmentCache.Count == 0)
        return;

      try {
        // Each change's NewSpan is taken against the After snapshot, giving the edited ranges in
        // the post-edit text.
        List<SnapshotSpan> spans = args.Changes.Select(change => new SnapshotSpan(args.After, change.NewSpan)).ToList();
        InvalidateSpans(spans);
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
    }
    private void ehLayoutChanged(object sender, TextViewLayoutChangedEventArgs e) {
      if (_AdornmentCache == null || _AdornmentCache.Count == 0)
        return;

      try {
        SnapshotSpan visibleSpan = _View.TextViewLines.FormattedSpan;

        // Entries to drop are gathered into a list first, because removing from the dictionary
        // while enumerating it would throw; the test uses each key's original span, translated to
        // the snapshot of the formatted lines.
        foreach (AdornmentData key in new List<AdornmentData>(_AdornmentCache.Where(keyValuePair => {
          SnapshotSpan span = keyValuePair.Key.Span.Value;
          span = span.TranslateTo(visibleSpan.Snapshot, SpanTrackingMode.EdgeExclusive);
          return !span.IntersectsWith(visibleSpan);
        }).Select(keyValuePair => keyValuePair.Key))) {
          _AdornmentCache.Remove(key); // Remove adornment that is no longer visible

          OnAdornmentRemoved(key.Adornment, key.Visual); // Raise this event in order to remove the adornment's visual element from the text view

          // The key's original span is posted; AsyncTagsChanged translates it to the current
          // snapshot before raising the event.
          if (key.Span != null)
            PostTagsChangedFor(key.Span.Value); // Need to still fire the tags changed event so that the intratext adornment is refreshed.
        }
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
    }
  }
}
