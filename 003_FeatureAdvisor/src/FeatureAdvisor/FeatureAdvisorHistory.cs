/*
 * Keeps a newest-first history of feature advices raised through EventNexus.FeatureAdvising and
 * drives the notification UI from it. Every change to the list (add, remove, view, trim after an
 * options change) is packed into a HistoryUpdateEventArgs with New, Deleted or Changed lists. That
 * change is raised through FireHistoryUpdate on the CodeRush synchronization thread. The
 * instance's own handler then shows or hides a notification depending on whether unviewed advices
 * remain. Options load lazily and are dropped when the Feature Advisor options page changes, so
 * handlers take a snapshot of old values before re-reading them.
 */
using System;
using DevExpress.CodeRush.Core;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Threading;

namespace FeatureAdvisor {
  public class FeatureAdvisorHistory {
    #region Singleton
    static FeatureAdvisorHistory() { }
    private static FeatureAdvisorHistory _Instance;
    /// <summary>
    /// Stores itself as the shared instance. It subscribes its own handler before the code
    /// binder's, so on each history update the notification is refreshed before the binder runs.
    /// Reading Options here loads them for the first time.
    /// </summary>
    public FeatureAdvisorHistory() {
      _Instance = this;
      HistoryUpdate += ehHistoryUpdate;
      HistoryUpdate += _CodeBinder.ehHistoryUpdate;
      EventNexus.OptionsChanged += ehOptionsChanged;
      SubscribeEvents();
      RangeHighlighter.Instance.Enabled = Options.RangeHighlightingEnabled;
    }

    /// <summary>
    /// Detaches from EventNexus when the object is collected.
    /// </summary>
    ~FeatureAdvisorHistory() {
      EventNexus.OptionsChanged -= ehOptionsChanged;
      UnsubscribeEvents();
    }

    /// <summary>
    /// The constructor assigns _Instance itself, so the first access both creates and stores the
    /// shared object.
    /// </summary>
    public static FeatureAdvisorHistory Instance {
      get {
        if (_Instance == null)
          _Instance = new FeatureAdvisorHistory();
        return _Instance;
      }
    }
    #endregion

    /// <summary>
    /// Read through Options on each use, so a reloaded options object takes effect without further
    /// wiring.
    /// </summary>
    private int _MaxHistorySize { get { return Options.MaxHistorySize; } }

    private FeatureAdvisorOptions _Options;
    public FeatureAdvisorOptions Options {
      get {
        if (_Options == null)
          _Options = FeatureAdvisorOptions.Load();
        return _Options;
      }
    }

    #region Advice History
    private List<FeatureAdvice> _Advices = new List<FeatureAdvice>();
    private FeatureAdvice _CurrentAdvice;
    private AdviceCodeBinder _CodeBinder = AdviceCodeBinder.Instance;

    #region Event handlers
    /// <summary>
    /// Advice arriving from the event always starts unviewed. Exceptions are swallowed so a failure
    /// here does not reach the code raising the event.
    /// </summary>
    void ehFeatureAdvising(FeatureAdvisingEventArgs ea) {
      try {
        FeatureAdvice advice = CreateAdvice(ea);
        advice.IsViewed = false;
        AddAdvice(advice);
      }
      catch { }
    }

    /// <summary>
    /// ea.New is non-null only when an advice was added. That value tells UpdateNotification
    /// whether a notification the user closed may reappear.
    /// </summary>
    void ehHistoryUpdate(HistoryUpdateEventArgs ea) {
      try {
        UpdateNotification(ea.New != null);
      }
      catch { }
    }

    /// <summary>
    /// The old values are captured before _Options is cleared, because the Options getter reloads
    /// from storage. The comparisons below then detect which settings actually changed.
    /// </summary>
    void ehOptionsChanged(OptionsChangedEventArgs ea) {
      try {
        bool enabled = Options.Enabled;
        bool ShowBar = Options.AlwaysShowNotificationBar;
        FeatureAdvisorNotification notification = Options.Notification;
        int maxHistorySize = Options.MaxHistorySize;

        if(ea.OptionsPages.Contains(typeof(OptFeatureAdvisor)))
          _Options = null;

        if(enabled != Options.Enabled) {
          if(Options.Enabled) {
            SubscribeEvents();
            FireHistoryUpdate(new HistoryUpdateEventArgs());
          }
          else {
            UnsubscribeEvents();
            HideNotification();
          }
        }

        if(ShowBar != Options.AlwaysShowNotificationBar) {
          HideNotification();
          UpdateNotification(HasNotViewedAdvices);
        }

        if(notification != Options.Notification) {
          HideNotification();
          UpdateNotification(false);
        }

        // Keeps the first MaxHistorySize entries, which are the newest, and reports the rest as
        // Deleted. For example, 10 advices with a new maximum of 6 keep indices 0–5 and delete
        // 6–9. When nothing exceeds the limit, Deleted stays null but the update event still
        // fires.
        if(maxHistorySize != Options.MaxHistorySize) {
          List<FeatureAdvice> advices = new List<FeatureAdvice>();
          List<FeatureAdvice> forRemove = null;
          HistoryUpdateEventArgs hueargs = new HistoryUpdateEventArgs();
          for(int i = 0; i < _Advices.Count; i++) {
            FeatureAdvice advice = _Advices[i];
            if(i < Options.MaxHistorySize)
              advices.Add(advice);
            else {
              if(forRemove == null)
                forRemove = new List<FeatureAdvice>();
              forRemove.Add(advice);
            }
          }
          _Advices = advices;
          hueargs.Deleted = forRemove;
          FireHistoryUpdate(hueargs);
        }
      }
      catch { }
    }
    #endregion

    /// <summary>
    /// The BindingRanges array is cloned so the advice keeps its own array; BindingStrings is
    /// stored as the same reference.
    /// </summary>
    private FeatureAdvice CreateAdvice(FeatureAdvisingEventArgs ea) {
      return new FeatureAdvice(ea.Name, AdvisingHelper.GetFeatureAdviceType(ea.FeatureCategory)) {
        FeatureName = ea.FeatureName,
        UserElementCode = ea.UserElementCode,
        AdviceText = ea.AdviceText,
        FileName = ea.FileName,
        BindingRanges = ea.BindingRanges != null ? ea.BindingRanges.Clone() as SourceRange[] : null,
        BindingHash = ea.BindingHash,
        BindingStrings = ea.BindingStrings,
        IsCombinable = ea.IsCombinable,
        ElementType = ea.ElementType,
        LanguageID = ea.LanguageID
      };
    }

    /// <summary>
    /// AddAdvice inserts at index 0, so the oldest advice is last. On an empty list this asks for
    /// index -1, and GetAdvice returns null.
    /// </summary>
    public FeatureAdvice GetOldestAdvice() {
      return GetAdvice(AdviceCount - 1);
    }

    public FeatureAdvice GetLatestAdvice() {
      return GetAdvice(0);
    }

    /// <summary>
    /// Any out-of-range index yields null instead of throwing.
    /// </summary>
    public FeatureAdvice GetAdvice(int index) {
      if(_Advices.Count > 0 && index < _Advices.Count && index >= 0)
        return _Advices[index];
      return null;
    }

    #region Notification

    /// <summary>
    /// With unviewed advices, nothing happens if a notification is already visible. Nothing happens
    /// either if no advice was added and the user had closed the hint or margin. Otherwise the
    /// notification is shown, or hidden when all advices are viewed, marshalled to the UI thread
    /// when needed.
    /// </summary>
    private void UpdateNotification(bool newAdvice) {
      if(HasNotViewedAdvices) {
        if(NotificationHasShown() || !newAdvice && NotificationClosedByUser())
          return;

        if(CodeRush.Synchronization.InvokeRequired)
          CodeRush.Synchronization.Invoke(new SynchronizedInvoker(ShowNotification));
        else ShowNotification();
      }
      else {
        if(CodeRush.Synchronization.InvokeRequired)
          CodeRush.Synchronization.Invoke(new SynchronizedInvoker(HideNotification));
        else HideNotification();
      }
    }

    private bool NotificationHasShown() {
      return TopDockedHint.Instance.Visible || TopMarginManager.Instance.Visible || StatusBarNotifier.Instance.Visible;
    }

    private bool NotificationClosedByUser() {
      return TopDockedHint.Instance.ClosedByUser || TopMarginManager.Instance.ClosedByUser;
    }

    /// <summary>
    /// Nothing is shown while the history window is open, unless the bar is set to always show. Any
    /// Notification value other than SmallIcon or SeparateLine falls through to the status bar with
    /// the latest advice. The ClosedByUser flags are reset after showing.
    /// </summary>
    private void ShowNotification() {
      try {
        if(FeatureAdvisorHistoryWindow.Instance.IsVisible && !Options.AlwaysShowNotificationBar)
          return;

        if(Options.Notification == FeatureAdvisorNotification.SmallIcon) {
          CodeRush.Hints.AlwaysOnTop = TopDockedHint.Instance;
          CodeRush.Hints.ShowHint(TopDockedHint.Instance);
        }
        else if(Options.Notification == FeatureAdvisorNotification.SeparateLine)
          TopMarginManager.Instance.ShowMargin();
        else StatusBarNotifier.Instance.Notify(GetLatestAdvice());

        TopDockedHint.Instance.ClosedByUser = false;
        TopMarginManager.Instance.ClosedByUser = false;
      }
      catch { }
    }

    /// <summary>
    /// Hides each of the three notification kinds that is currently visible.
    /// </summary>
    private void HideNotification() {
      try {
        if(TopDockedHint.Instance.Visible)
          CodeRush.Hints.HideHint(TopDockedHint.Instance);

        if(TopMarginManager.Instance.Visible)
          TopMarginManager.Instance.HideMargin();

        if(StatusBarNotifier.Instance.Visible)
          StatusBarNotifier.Instance.HideNotification();
      }
      catch { }
    }
    #endregion

    #region Add/Remove

    public FeatureAdvice CurrentAdvice {
      get { return _CurrentAdvice; }
    }

    /// <summary>
    /// Returns -1 both when no advice is current and when the current advice has since been removed
    /// from the list.
    /// </summary>
    public int CurrentAdviceIndex {
      get {
        if(_CurrentAdvice == null)
          return -1;
        return _Advices.IndexOf(_CurrentAdvice);
      }
    }

    public IEnumerable<FeatureAdvice> Advices {
      get {
        return _Advices;
      }
    }

    public int AdviceCount {
      get {
        if(_Advices == null)
          return 0;
        return _Advices.Count;
      }
    }

    public bool ContainsAdvice(FeatureAdvice advice) {
      if(_Advices == null || advice == null)
        return false;
      return _Advices.Contains(advice);
    }

    #endregion

    /// <summary>
    /// Linear scan; true as soon as one unviewed advice is found, false on an empty list.
    /// </summary>
    public bool HasNotViewedAdvices {
      get {
        foreach(FeatureAdvice item in _Advices) {
          if(!item.IsViewed)
            return true;
        }
        return false;
      }
    }

    #region Add/Remove

    /// <summary>
    /// A duplicate is dropped only when it matches the latest advice by Name, Type and FeatureName
    /// while that advice is still unviewed. Once the user views it, the same advice is added again.
    /// At full capacity the oldest entry is evicted first, so the count stays at MaxHistorySize.
    /// Listeners are notified before AdviceCombinator sees the new advice.
    /// </summary>
    public void AddAdvice(FeatureAdvice advice) {
      if(_Advices == null)
        return;

      FeatureAdvice latestAdvice = GetLatestAdvice();
      if(latestAdvice != null &&
        latestAdvice.Name == advice.Name &&
       latestAdvice.Type == advice.Type &&
       latestAdvice.FeatureName == advice.FeatureName &&
       !latestAdvice.IsViewed)
        return;

      HistoryUpdateEventArgs hueargs = new HistoryUpdateEventArgs();
      if(_Advices.Count == _MaxHistorySize) {
        FeatureAdvice oldestAdvice = GetOldestAdvice();
        hueargs.Deleted = new List<FeatureAdvice>() { oldestAdvice };
        _Advices.Remove(oldestAdvice);
      }
      hueargs.New = new List<FeatureAdvice>() { advice };
      _Advices.Insert(0, advice);
      FireHistoryUpdate(hueargs);
      AdviceCombinator.Instance.Combine(advice);
    }

    public void RemoveAdvice(FeatureAdvice forRemove) {
      if(forRemove == null)
        return;
      RemoveAdvice(new List<FeatureAdvice>() { forRemove });
    }

    /// <summary>
    /// The items are copied into a new list before removal. Clear passes _Advices itself, and
    /// removing from the list being enumerated would throw.
    /// </summary>
    public void RemoveAdvice(IEnumerable<FeatureAdvice> forRemove) {
      if(forRemove == null)
        return;

      HistoryUpdateEventArgs hueargs = new HistoryUpdateEventArgs();
      hueargs.Deleted = new List<FeatureAdvice>(forRemove);
      foreach(FeatureAdvice item in hueargs.Deleted) {
        _Advices.Remove(item);
      }
      FireHistoryUpdate(hueargs);
    }

    public void Clear() {
      RemoveAdvice(_Advices);
    }

    /// <summary>
    /// Marks every advice viewed and fires Changed only if at least one flag actually flipped.
    /// </summary>
    public void ViewAll() {
      List<FeatureAdvice> changedItems = new List<FeatureAdvice>();
      foreach(FeatureAdvice item in Advices) {
        if(!item.IsViewed) {
          item.IsViewed = true;
          changedItems.Add(item);
        }
      }

      if(changedItems.Count == 0)
        return;
      HistoryUpdateEventArgs hueargs = new HistoryUpdateEventArgs();
      hueargs.Changed = changedItems;
      FireHistoryUpdate(hueargs);
    }

    /// <summary>
    /// An advice not in the list gives IndexOf -1, which makes no advice current.
    /// </summary>
    public FeatureAdvice ViewAdvice(FeatureAdvice advice) {
      if(CurrentAdvice == advice)
        return _CurrentAdvice;
      return ViewAdvice(_Advices.IndexOf(advice));
    }

    /// <summary>
    /// Any out-of-range index clears the current advice, and Changed then carries a single null
    /// entry. Asking for -1 while nothing is current returns null without firing an event.
    /// </summary>
    public FeatureAdvice ViewAdvice(int index) {
      if(CurrentAdviceIndex == index)
        return _CurrentAdvice;

      if(index < 0 || index >= _Advices.Count)
        _CurrentAdvice = null;
      else _CurrentAdvice = _Advices[index];
      if(_CurrentAdvice != null)
        _CurrentAdvice.IsViewed = true;

      HistoryUpdateEventArgs hueargs = new HistoryUpdateEventArgs();
      hueargs.Changed = new List<FeatureAdvice>() { _CurrentAdvice };
      FireHistoryUpdate(hueargs);
      return _CurrentAdvice;
    }
    #endregion

    #endregion

    #region Event Handling
    public event HistoryUpdateEventHandler HistoryUpdate;

    /// <summary>
    /// Handlers always run on the CodeRush synchronization thread; the call is invoked there when
    /// raised from another thread.
    /// </summary>
    private void FireHistoryUpdate(HistoryUpdateEventArgs ea) {
      if(HistoryUpdate == null)
        return;

      if(CodeRush.Synchronization.InvokeRequired)
        CodeRush.Synchronization.Invoke(new SynchronizedInvoker(delegate { HistoryUpdate(ea); }));
      else HistoryUpdate(ea);
    }
    #endregion

    /// <summary>
    /// Subscribes only while the advisor is enabled. It is called from the constructor and again
    /// when the Enabled option turns on.
    /// </summary>
    private void SubscribeEvents() {
      if(!Options.Enabled)
        return;
      EventNexus.FeatureAdvising += ehFeatureAdvising;
    }

    private void UnsubscribeEvents() {
      EventNexus.FeatureAdvising -= ehFeatureAdvising;
    }
  }
}
