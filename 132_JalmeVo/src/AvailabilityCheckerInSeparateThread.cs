/*
 * Checks, on a dedicated worker thread, which content providers for a smart-tag popup menu are
 * available, and feeds the available ones into the menu as they are found. A caller hands over a
 * menu, a location and smart-tag providers. Their content providers are queued in history order,
 * and a manual-reset event wakes the worker, which tests each one, collects hits in a shared list
 * and shows the menu on the first hit. A 300 ms UI timer moves collected hits into the menu and
 * refreshes progress. Typing, scrolling, caret moves, document deactivation, closing the menu or
 * accepting an item set a stop flag that ends the pass, and a mutex keeps a new start from
 * overlapping a running pass.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using System.Drawing;
using DevExpress.CodeRush.Diagnostics.General;
using Action = System.Action;

namespace JalmeVo {
    public class AvailabilityCheckerInSeparateThread {
        /// <summary>
        /// Tick count, in 100 ns units, taken when the worker starts a pass; progress is shown only
        /// once INT_ShowProgressInterval has passed since then.
        /// </summary>
        private long _AvailabilityCheckingStart;
        private IFeedback _Feedback;
        /// <summary>
        /// Manual-reset event set by StartAvailabilityCheckInSeparateThread to wake the worker; the
        /// worker resets it right after waking, so several Set calls made before it wakes yield a
        /// single pass.
        /// </summary>
        ManualResetEvent _WaitEvent;
        /// <summary>
        /// Stop request checked before each provider is tested; set by StopThread, cleared when a
        /// request is set up and again in the worker's finally block.
        /// </summary>
        bool _StopCheckingAvailability;
        Thread _Thread;
        /// <summary>
        /// True once the menu has been shown for the current request, so ShowPopup runs only for
        /// the first available provider.
        /// </summary>
        bool _MenuIsShown;
        SmartTagPopupMenu _PopupMenu;
        Point _PopupMenuLocation;
        /// <summary>
        /// Records whether progress was actually displayed, so FinalizeProgress clears the progress
        /// bar only in that case.
        /// </summary>
        bool _ProgressWasUpdated;
        System.Windows.Forms.Timer _Timer;
        /// <summary>
        /// Held by the worker for a whole pass and by StartAvailabilityCheckInSeparateThread while
        /// it resets state, so a new request waits until a running pass has finished; each instance
        /// gets a name with a fresh GUID.
        /// </summary>
        Mutex _Mutex;
        
        /// <summary>
        /// True from the moment a request is set up until its pass completes; the editor events
        /// abort the check only while it is true.
        /// </summary>
        bool _CheckForContextChanging;
        private object _ContextChangingLock = new object();
        /// <summary>
        /// Buffer of providers found available but not yet placed in the menu; the worker fills it
        /// and AddMenuItems empties it.
        /// </summary>
        List<ContentProvider> _AvailableProviders; // AvailabilityCheckerInSeparateThread._AvailableProviders lock this member for modification
        /// <summary>
        /// Queue for the current request, rebuilt by AddProvidersToCheck and cleared by the worker
        /// when a pass completes.
        /// </summary>
        List<ContentProvider> _ProvidersToCheck; // AvailabilityCheckerInSeparateThread._ProvidersToCheck lock this member for modification
        static AvailabilityCheckerInSeparateThread _Instance;
        private string _DisplayName;

        public event StartAvailabilityCheckingEventHandler StartChecking;
        public event ProviderAvailabilityEventHandler CheckProviderAvailabilty;
        public event ProviderAvailabilityEventHandler ProviderIsAvailable;
        public event EventHandler FinishChecking;

        /// <summary>
        /// 5,000,000 ticks of 100 ns each is 0.5 s, so checks that finish within half a second show
        /// no progress at all.
        /// </summary>
        private const long INT_ShowProgressInterval = 5000000;
        private int _ProviderIndex;
        private int _ProvidersCount;

        /// <summary>
        /// Each subscribed editor event signals a context change that aborts a running check.
        /// </summary>
        public AvailabilityCheckerInSeparateThread() {
            _AvailableProviders = new List<ContentProvider>();
            _ProvidersToCheck = new List<ContentProvider>();

            _Mutex = new Mutex(false, Guid.NewGuid().ToString() + "AvailabilityCheckerInSeparateThread");
            _WaitEvent = new ManualResetEvent(false);

            EventNexus.DocumentDeactivated += EventNexus_DocumentDeactivated;
            EventNexus.CaretMoved += EventNexus_CaretMoved;
            EventNexus.EditorScrolled += EventNexus_EditorScrolled;
            EventNexus.EditorCharacterTyped += EventNexus_EditorCharacterTyped;
        }

        /// <summary>
        /// Outside a running request this does nothing; otherwise it stops the menu timer and asks
        /// the worker to stop, which takes effect before the next provider is tested.
        /// </summary>
        private void AbortProvidersCheckIfNecessary() {
            lock (_ContextChangingLock) {
                if (!_CheckForContextChanging) {
                    return;
                }
                StopTimer();
                StopThread();
            }
        }

        void EventNexus_EditorCharacterTyped(EditorCharacterTypedEventArgs ea) {
            AbortProvidersCheckIfNecessary();
        }

        void EventNexus_EditorScrolled(EditorScrolledEventArgs ea) {
            AbortProvidersCheckIfNecessary();
        }

        void EventNexus_CaretMoved(CaretMovedEventArgs ea) {
            AbortProvidersCheckIfNecessary();
        }

        void EventNexus_DocumentDeactivated(DocumentEventArgs ea) {
            AbortProvidersCheckIfNecessary();
        }

        void OnStartChecking(List<ContentProvider> providers) {
            if (StartChecking == null)
                return;
            StartAvailabilityCheckingEventArgs e = new StartAvailabilityCheckingEventArgs(providers);
            StartChecking(this, e);
        }

        void OnCheckProviderAvailability(ContentProvider provider) {
            if (CheckProviderAvailabilty == null)
                return;
            ProviderEventArgs e = new ProviderEventArgs(provider);
            CheckProviderAvailabilty(this, e);
        }

        void OnProviderAvailable(ContentProvider provider) {
            if (ProviderIsAvailable == null)
                return;
            ProviderEventArgs e = new ProviderEventArgs(provider);
            ProviderIsAvailable(this, e);
        }

        void OnFinishChecking() {
            if (FinishChecking == null)
                return;
            EventArgs e = new EventArgs();
            FinishChecking(this, e);
        }

        /// <summary>
        /// Picks the smart-tag provider by the first matching type, in the order navigation, code,
        /// refactoring; a provider of none of these types keeps its current SmartTagProvider.
        /// </summary>
        void SetSmartTag(ContentProvider provider) {
            if (provider == null)
                return;
            if (provider is NavigationProviderBase) {
                provider.SmartTagProvider = CodeRush.Navigation.NavigationSmartTagProvider;
                return;
            }
            if (provider is CodeProvider) {
                provider.SmartTagProvider = CodeRush.CodeMod.CodeModSmartTagProvider;
                return;
            }
            if (provider is RefactoringProviderBase) {
                provider.SmartTagProvider = CodeRush.Refactoring.RefactoringSmartTagProvider;
                return;
            }
        }

        private void InitializeProgress() {
            if (_Feedback == null)
                _Feedback = new Feedback(IDEState.Interactive);
            _ProgressWasUpdated = false;
        }

        /// <summary>
        /// Called both from the worker and from the timer tick; it shows the last recorded index,
        /// count and name, but only after the pass has run for INT_ShowProgressInterval.
        /// </summary>
        private void UpdateProgress() {
            if (DateTime.Now.Ticks - _AvailabilityCheckingStart < INT_ShowProgressInterval)
                return;

            _ProgressWasUpdated = true;
            _Feedback.UpdateProgress(_ProviderIndex, _ProvidersCount);
            _Feedback.Message = "Checking availability..." + _DisplayName;
        }

        /// <summary>
        /// Stores the values in fields so the timer tick can redisplay them between worker updates.
        /// </summary>
        void UpdateProgress(string displayName, int providerIndex, int providersCount) {
            _ProvidersCount = providersCount;
            _ProviderIndex = providerIndex;
            _DisplayName = displayName;
            UpdateProgress();
        }

        void FinalizeProgress() {
            _Feedback.ClearMessage();
            _Feedback.Clear();
            if (_ProgressWasUpdated)
                _Feedback.ClearProgress();
            _ProgressWasUpdated = false;
        }

        /// <summary>
        /// Runs after FinalizeProgress, so the aborted message is what stays visible.
        /// </summary>
        private void ReportThreadAborted() {
            _Feedback.Message = "Checking aborted";
            _Feedback.ClearProgress();
        }

        /// <summary>
        /// Wraps the IsAvailable read in TimeComplexityStorer StartCalculation/EndCalculation, with
        /// EndCalculation in finally so every started measurement is ended. Any exception is logged
        /// and the provider counts as unavailable; a provider that is not a RefactoringProviderBase
        /// fails the cast and ends the same way.
        /// </summary>
        private bool ContentProviderIsAvailable(ContentProvider provider) {
            bool result = false;
            try {
                TimeComplexityStorer.Instance.StartCalculation(provider);
                try {
                    result = ((RefactoringProviderBase)provider).IsAvailable;
                }
                catch (Exception ex) {
                    Log.SendException(ex);
                }
                finally {
                    TimeComplexityStorer.Instance.EndCalculation();
                }
            }
            catch (Exception e) {
                Log.SendException(e);
            }
            return result;
        }

        /// <summary>
        /// When called from the worker, the menu change is marshalled to the menu's UI thread
        /// through Invoke.
        /// </summary>
        private void RemoveEmptyProvidersFromPopupMenu() {
            try {
                if (_PopupMenu.InvokeRequired && !_PopupMenu.IsDisposed && !_PopupMenu.Disposing)
                    _PopupMenu.Invoke(new Action(RemoveEmptySmartTagProviders));
                else
                    RemoveEmptySmartTagProviders();
            }
            catch (Exception e) {
                Log.SendException(e);
            }
        }

        /// <summary>
        /// Body of the worker thread. The outer loop never exits; an exception in one pass is
        /// logged, and the loop then waits for the next request.
        /// </summary>
        private void CheckAvailableProvidersInThread() {
            while (true) {
                try {
                    _WaitEvent.WaitOne();
                    // A manual-reset event stays signalled until it is reset, so resetting here
                    // makes the next iteration block until the next request.
                    _WaitEvent.Reset();
                    int providersToCheckCount = 0;
                    int checkedProvidersCount = 0;
                    bool passAborted = false;
                    // The count is snapshotted under the lock, so the pass covers at most that
                    // many entries even if the list changes meanwhile.
                    lock (_ProvidersToCheck) {
                        providersToCheckCount = _ProvidersToCheck.Count;
                        if (providersToCheckCount > 0)
                            OnStartChecking(_ProvidersToCheck);
                    }
                    // An empty request is skipped without taking the mutex or raising
                    // FinishChecking.
                    if (providersToCheckCount == 0) continue;
                    // Held for the whole pass, so a new request cannot replace the menu and queue
                    // mid-pass.
                    _Mutex.WaitOne();
                    _AvailabilityCheckingStart = DateTime.Now.Ticks;
                    // Paired with EndUpdate in the finally block.
                    CodeRush.Content.BeginUpdate();
                    try {
                        while (checkedProvidersCount < providersToCheckCount) {
                            if (_StopCheckingAvailability) {
                                passAborted = true;
                                break;
                            }
                            ContentProvider provider = null;
                            // Re-read under the lock at each step. If the list has shrunk,
                            // provider stays null and the slot is skipped while the counter still
                            // advances: with a snapshot of 5 and a list shrunk to 3, slots 4 and 5
                            // are skipped.
                            lock (_ProvidersToCheck) {
                                if (checkedProvidersCount < _ProvidersToCheck.Count)
                                    provider = _ProvidersToCheck[checkedProvidersCount];
                            }
                            checkedProvidersCount++;
                            if (provider != null) {
                                // The index is 1-based because the counter was already
                                // incremented: the first of 10 providers reports 1 of 10.
                                UpdateProgress(provider.DisplayName, checkedProvidersCount, providersToCheckCount);
                                OnCheckProviderAvailability(provider);
                                if (ContentProviderIsAvailable(provider)) {
                                    OnProviderAvailable(provider);
                                    SetSmartTag(provider);
                                    lock (_AvailableProviders) {
                                        _AvailableProviders.Add(provider);
                                    }
                                    // Only the first hit shows the menu; later hits wait in
                                    // _AvailableProviders for a timer tick or the final flush.
                                    if (!_MenuIsShown && !_StopCheckingAvailability) {
                                        ShowPopup();
                                    }
                                }
                            }
                        }
                        StopTimer();
                        FinalizeProgress();
                        if (passAborted)
                            ReportThreadAborted();
                        OnFinishChecking();
                        // On a completed pass, the remaining hits are flushed into the menu and
                        // the menu is hidden if it ended up empty; an aborted pass skips both.
                        if (!_StopCheckingAvailability) {
                            AddAvailableProviders();
                            RemoveEmptyProvidersFromPopupMenu();
                        }
                        lock (_ContextChangingLock) {
                            _CheckForContextChanging = false;
                        }
                        lock (_ProvidersToCheck) {
                            _ProvidersToCheck.Clear();
                        }
                    }
                    finally {
                        // Runs even after an exception, so the mutex is always released, the
                        // content update is ended and edits-while-debugging is cleared, matching
                        // the Set call made when the request started.
                        _StopCheckingAvailability = false;
                        ContentProvider.ClearAllowEditsWhileDebugging();
                        _Mutex.ReleaseMutex();
                        CodeRush.Content.EndUpdate();
                    }
                }
                catch (Exception e) {
                    Log.SendException(e);
                }
            }
        }

        delegate void AddProviderAndShowPopupDelegate(SmartTagProviderBase provider);

        /// <summary>
        /// Adds the given smart-tag provider's title and shows the menu at the saved location
        /// through _Engine, which SetEngine must have set beforehand.
        /// </summary>
        void AddProviderAndShowPopup(SmartTagProviderBase provider) {
            _PopupMenu.AddTitle(provider);
            _Engine.ShowPopupMenu(_PopupMenuLocation, _PopupMenu, false, false);
        }

        /// <summary>
        /// Shows the menu for the first collected provider; the flag is set before the call so
        /// later hits in the pass don't show it again.
        /// </summary>
        private void ShowPopup() {
            ContentProvider provider = null;
            lock (_AvailableProviders) {
                if (_AvailableProviders.Count > 0)
                    provider = _AvailableProviders[0];
            }
            if (provider == null)
                return;

            _MenuIsShown = true;
            if (_PopupMenu.InvokeRequired && !_PopupMenu.IsDisposed && !_PopupMenu.Disposing) {
                _PopupMenu.Invoke(new AddProviderAndShowPopupDelegate(AddProviderAndShowPopup), new object[] { provider.SmartTagProvider });
            }
            else {
                AddProviderAndShowPopup(provider.SmartTagProvider);
            }
        }

        /// <summary>
        /// Hides the popup when no items remain in it.
        /// </summary>
        private void RemoveEmptySmartTagProviders() {
            if (_PopupMenu.IsEmpty())
                CodeRush.SmartTags.HidePopupMenu();
        }

        /// <summary>
        /// The worker thread is created once, on the first request, and reused afterwards;
        /// IsBackground false makes it a foreground thread.
        /// </summary>
        private void CreateThread() {
            if (_Thread == null) {
                _Thread = new Thread(CheckAvailableProvidersInThread);
                _Thread.Name = "ZenmeRix ContentProviders Availability Thread";
                _Thread.Priority = ThreadPriority.Normal;
                _Thread.IsBackground = false;
                _Thread.Start();
            }
            _StopCheckingAvailability = false;
        }

        /// <summary>
        /// Only sets the flag: the worker sees it before testing the next provider, so a provider
        /// already being tested still finishes.
        /// </summary>
        private void StopThread() {
            _StopCheckingAvailability = true;
        }

        private void StopTimer() {
            if (_Timer != null)
                _Timer.Stop();
        }

        /// <summary>
        /// The timer is created once and restarted on every request; StopTimer halts it on abort
        /// and at the end of a pass.
        /// </summary>
        private void InitializeMenuTimer() {
            if (_Timer == null) {
                _Timer = new System.Windows.Forms.Timer();
                _Timer.Interval = 300;
                _Timer.Enabled = false;
                _Timer.Tick += ehTick;
            }
            _Timer.Start();
        }
        /// <summary>
        /// Runs on the menu's thread. It adds a title the first time a smart-tag provider appears,
        /// so the one added by ShowPopup is not duplicated, then adds an item for each collected
        /// provider. It empties the buffer so the next tick or flush adds only new hits; errors
        /// from highlighting the selection are ignored.
        /// </summary>
        private void AddMenuItems() {
            _PopupMenu.BeginItemsUpdate();
            try {
                for (int i = 0; i < _AvailableProviders.Count; i++) {
                    ContentProvider provider = _AvailableProviders[i];
                    if (!_PopupMenu.ContainsSmartTagProivder(provider.SmartTagProvider))
                        _PopupMenu.AddTitle(provider.SmartTagProvider);

                    _PopupMenu.AddBarItem(provider);
                }
                _PopupMenu.UpdateLocation();
                _AvailableProviders.Clear();
            }
            finally {
                _PopupMenu.EndItemsUpdate();
            }
            try {
                _PopupMenu.HighlightSelectedItem();
            } catch { }
        }

        /// <summary>
        /// Called from the timer tick on the UI thread and from the worker at the end of a pass;
        /// the lock is held across Invoke, so the worker cannot add hits while they are copied into
        /// the menu.
        /// </summary>
        private void AddAvailableProviders() {
            lock (_AvailableProviders) {
                if (_AvailableProviders == null || _AvailableProviders.Count == 0)
                    return;
                if (_PopupMenu == null)
                    return;
                try {
                    if (_PopupMenu.InvokeRequired && !_PopupMenu.IsDisposed && !_PopupMenu.Disposing) {
                        _PopupMenu.Invoke(new Action(AddMenuItems));
                    }
                    else {
                        AddMenuItems();
                    }
                }
                catch (Exception e) {
                    Log.SendException(e);
                }
            }
        }

        /// <summary>
        /// Each 300 ms tick refreshes progress and moves newly found providers into the menu.
        /// </summary>
        private void ehTick(object sender, EventArgs e) { 
            UpdateProgress();
            AddAvailableProviders();
        }

        /// <summary>
        /// Unsubscribes from the previous menu, so closing or accepting it no longer stops the new
        /// request.
        /// </summary>
        private void ClearMenu() {
            _PopupMenuLocation = Point.Empty;
            _MenuIsShown = false;
            if (_PopupMenu != null) {
                _PopupMenu.MenuClosed -= ehMenuClosed;
                _PopupMenu.Accepted -= ehAccepted;
                _PopupMenu = null;
            }
        }

        /// <summary>
        /// Rebuilds the queue: each smart-tag provider's content providers are ordered by
        /// SmartTagHistory and appended in that order. A provider yielding null, an empty set or a
        /// null sort result adds nothing, and sorted items that are not ContentProvider are
        /// dropped. A length mismatch is logged, but the sorted items are still used.
        /// </summary>
        private void AddProvidersToCheck(SmartTagProviderBase[] smartTagProviders) {
            lock (_ProvidersToCheck) {
                _ProvidersToCheck.Clear();
                foreach (SmartTagProviderBase provider in smartTagProviders) {
                    IEnumerable<ContentProvider> allCotentProviders = provider.GetAllContentProviders();
                    if (allCotentProviders == null)
                        continue;
                    List<ContentProvider> temp = new List<ContentProvider>(allCotentProviders);
                    if (temp.Count == 0)
                        continue;
                    ISmartTagItem[] sorted = SmartTagHistory.Instance.Sort(provider, temp);
                    if (sorted == null) {
                        continue;
                    }
                    if (sorted.Length != temp.Count) { 
                        Log.Send("sorted.Length != temp.Count");
                    }
                    List<ContentProvider> sortedProvider = new List<ContentProvider>();
                    foreach (ISmartTagItem item in sorted) {
                        ContentProvider range = item as ContentProvider;
                        if (range != null)
                            sortedProvider.Add(range);
                    }
                    if (sortedProvider != null)
                        _ProvidersToCheck.AddRange(sortedProvider);
                }
            }
        }

        private SmartTagEngine _Engine;

        internal void SetEngine(SmartTagEngine engine) {
            _Engine = engine;
        }

        /// <summary>
        /// Stopping first lets a running pass end at its next provider; the mutex wait then blocks
        /// until that pass releases it, after which menu, buffer and queue are replaced. On the
        /// first call the event is set before the thread exists, which still works because a
        /// manual-reset event stays signalled until the worker resets it.
        /// </summary>
        public void StartAvailabilityCheckInSeparateThread(Point location, SmartTagPopupMenu menu, SmartTagProviderBase[] smartTagProviders) {
            StopTimer();
            StopThread();
            _Mutex.WaitOne();
            ClearMenu();
            ContentProvider.SetAllowEditsWhileDebugging();
            _PopupMenu = menu;
            _PopupMenuLocation = location;
            menu.MenuClosed += ehMenuClosed;
            menu.Accepted += ehAccepted;
            lock (_AvailableProviders) {
                _AvailableProviders.Clear();
            }
            AddProvidersToCheck(smartTagProviders);
            lock (_ContextChangingLock) {
                _CheckForContextChanging = true;
            }
            _StopCheckingAvailability = false;
            InitializeMenuTimer();
            InitializeProgress();
            _Mutex.ReleaseMutex();
            _WaitEvent.Set();
            CreateThread();
        }

        /// <summary>
        /// Accepting an item ends the running pass and stops the timer.
        /// </summary>
        private void ehAccepted(object sender, ISmartTagItem item) {
            StopTimer();
            StopThread();
        }

        /// <summary>
        /// Closing the menu ends the running pass and stops the timer.
        /// </summary>
        private void ehMenuClosed(object sender, EventArgs e) {
            StopTimer();
            StopThread();
        }

        /// <summary>
        /// Created on first access and reused afterwards, so every caller shares one worker thread,
        /// queue and menu state.
        /// </summary>
        public static AvailabilityCheckerInSeparateThread Instance {
            get {
                if (_Instance == null)
                    _Instance = new AvailabilityCheckerInSeparateThread();
                return _Instance;
            }
        }
    }
}
