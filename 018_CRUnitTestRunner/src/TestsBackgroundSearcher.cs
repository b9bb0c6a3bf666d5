/*
 * Keeps a queue of code elements waiting to be searched for unit tests and drains it on one
 * low-priority background thread. Callers add elements at the back or the front, and a hashtable
 * keyed by element name mirrors the linked list so repeats can be refused. A manual-reset event
 * wakes the worker, which waits until items are queued and the solution-parsed flag is set. For
 * each batch it opens a resolver session, builds fresh caches for fixture checks and partial-type
 * base classes, and hands every dequeued item to ProcessItemAsync. It then tears the caches down
 * and raises SearchFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.ToolWindows;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Parser;

namespace CR_UnitTestRunner
{
    public partial class TestsBackgroundSearcher : IDisposable
    {
        #region Members

        /// <summary>
        /// Processing order; EnqueueFirst puts an item at the head so it is taken next. Every read
        /// and write happens under lock(this).
        /// </summary>
        private LinkedList<QueueItem> _Queue = new LinkedList<QueueItem>();
        private Thread _Thread;
        private bool _Disposing;
        private bool _Cleared;
        /// <summary>
        /// Maps element Name to its QueueItem, keyed by name only. EnqueueInternal refuses a second
        /// element with a queued name, while EnqueueFirstInternal overwrites the entry. Dequeue
        /// removes the key by name, and removing an absent key from a Hashtable does nothing.
        /// </summary>
        private Hashtable _QueueHash = new Hashtable();
        /// <summary>
        /// Set by the SolutionParsed handler and cleared after the solution closes; while it is
        /// false the worker does not start a batch, even with items queued.
        /// </summary>
        private bool _SolutionParsed;
        /// <summary>
        /// Per provider, a Hashtable from type to a boxed bool fixture answer. It is created at the
        /// start of each batch and set to null after it, so it is only valid on the worker thread
        /// during a batch.
        /// </summary>
        private Hashtable _TypeIsTestFixture;
        /// <summary>
        /// Partial type FullName mapped to the base type first reached from it in this batch. This
        /// lets a later scan of another file of the same partial type stop before walking the same
        /// base again.
        /// </summary>
        private Dictionary<string, ITypeElement> _ProcessedPartialTypeBaseClasses;
        /// <summary>
        /// Added and removed counts both reset when the queue empties. For example, adding 3 items
        /// and dequeuing 3 sets both back to 0 on the last dequeue.
        /// </summary>
        private int _AddedItemsCount;
        private int _RemovedItemsCount;
        private UnitTestService _UnitService;
        private SourceTreeResolver _Resolver;
        private SynchronizationContext _MainContext;
        /// <summary>
        /// Manual reset and initially unsignaled. Enqueues, SolutionParsed and Dispose() call Set;
        /// only the worker calls Reset, after it wakes.
        /// </summary>
        private System.Threading.ManualResetEvent _WaitHandler;

        #endregion

        #region .ctor

        /// <summary>
        /// A null service throws. The two solution events stay subscribed until Dispose() or the
        /// finalizer removes them.
        /// </summary>
        public TestsBackgroundSearcher(UnitTestService service)
        {
            if (service == null)
                throw new ArgumentNullException("service", "service is null.");

            _UnitService = service;
            _MainContext = SynchronizationContext.Current;
            _WaitHandler = new System.Threading.ManualResetEvent(false);

            EventNexus.SolutionParsed += new EventHandler(EventNexus_SolutionParsed);
            EventNexus.AfterSolutionClosing += new DefaultHandler(EventNexus_AfterSolutionClosing);
        }

        /// <summary>
        /// Dispose(false) sets the disposing flag and clears the queue, but does not signal the
        /// wait handle.
        /// </summary>
        ~TestsBackgroundSearcher()
        {
            Dispose(false);
            EventNexus.SolutionParsed -= new EventHandler(EventNexus_SolutionParsed);
            EventNexus.AfterSolutionClosing -= new DefaultHandler(EventNexus_AfterSolutionClosing);

            _WaitHandler = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A background thread does not keep the process alive, and the lowest priority leaves the
        /// UI thread ahead of the search.
        /// </summary>
        private void StartThread()
        {
            _Thread = new Thread(new ThreadStart(ProcessQueueAsync));
            _Thread.Priority = ThreadPriority.Lowest;
            _Thread.IsBackground = true;
            _Thread.Name = "ZenmeRix UnitTests Searcher Thread";
            _Thread.Start();
        }

        /// <summary>
        /// Returns false for a source file whose document still awaits a full parse, for an element
        /// BuildHelper.ShouldBuild rejects, or for a name already queued. The worker starts lazily
        /// on the first accepted call.
        /// </summary>
        private bool EnqueueInternal(IElement item, bool needPartialClassSearch)
        {
            if (WaitingForFullParse(item))
                return false;

            if (!BuildHelper.ShouldBuild(item))
                return false;

            if (!this.IsThreadAlive)
                this.StartThread();

            lock (this)
            {
                // The name check and the Add share one lock, so two callers cannot both add the
                // same name; Hashtable.Add would throw on a duplicate key.
                if (_QueueHash.Contains(item.Name))
                    return false;

                QueueItem queueItem = new QueueItem(item, needPartialClassSearch);
                _Queue.AddLast(queueItem);

                _QueueHash.Add(item.Name, queueItem);
                _WaitHandler.Set();
            }

            _Cleared = false;
            _AddedItemsCount++;

            return true;
        }

        /// <summary>
        /// Only a SourceFile whose Document is a TextDocument can be waiting; any other element
        /// reports false.
        /// </summary>
        private bool WaitingForFullParse(IElement item)
        {
            SourceFile sourceFile = item as SourceFile;
            if (sourceFile == null)
                return false;

            TextDocument td = sourceFile.Document as TextDocument;
            if (td == null)
                return false;

            return td.ParseState == DocumentParseState.WaitingForFullParse;
        }

        /// <summary>
        /// Skips both the parse-state check and the duplicate check. An older entry with the same
        /// name stays in the list, so that element can be processed twice.
        /// </summary>
        private bool EnqueueFirstInternal(IElement item, bool needPartialClassSearch)
        {            
            if (!BuildHelper.ShouldBuild(item))
                return false; 

            if (!this.IsThreadAlive)
                this.StartThread();

            lock (this)
            {
                QueueItem queueItem = new QueueItem(item, needPartialClassSearch);
                _Queue.AddFirst(queueItem);

                // The indexer replaces an existing key instead of throwing as Add would.
                _QueueHash[item.Name] = queueItem;
                _WaitHandler.Set();
            }

            _Cleared = false;
            _AddedItemsCount++;

            return true;
        }

        /// <summary>
        /// Relies on GetNextItem having seen a non-empty queue, because RemoveFirst on an empty
        /// LinkedList throws.
        /// </summary>
        private QueueItem DequeueInternal()
        {
            lock (this)
            {
                LinkedListNode<QueueItem> result = _Queue.First;
                _Queue.RemoveFirst();
                if (result != null && result.Value != null && result.Value.Element != null)
                    _QueueHash.Remove(result.Value.Element.Name);
                _RemovedItemsCount++;

                // When the last item leaves, the counts restart, so TotalCount reflects only the
                // current run of work.
                if (_Queue.Count == 0)
                    ClearStatistic();

                return result.Value;
            }
        }

        private void ClearStatistic()
        {
            _AddedItemsCount = 0;
            _RemovedItemsCount = 0;
        }

        /// <summary>
        /// Null means the queue is empty, which ends the loop in ProcessQueueItems.
        /// </summary>
        private QueueItem GetNextItem()
        {
            if (this.GetItemCount() == 0)
                return null;

            return DequeueInternal();
        }

        private int GetItemCount()
        {
            lock (this)
            {
                return _Queue.Count;
            }
        }

        private void WaitForQueueChange()
        {
            // The count is read again after Reset, so an item enqueued between WaitOne and Reset
            // is still seen and the loop exits. It starts at zero to force at least one wait
            // unless disposal has begun, which ends the wait. It
            // also keeps waiting while the solution is not parsed, even with items queued.
            for (int itemsCount = 0; !_Disposing && (itemsCount == 0 || !_SolutionParsed); itemsCount = GetItemCount())
            {
                // Any Set wakes this wait: an enqueue, the SolutionParsed handler or Dispose().
                _WaitHandler.WaitOne();

                lock (this)
                {
                    // Reset takes the same lock the enqueue paths hold while they add and Set.
                    // Because of this, a Set cannot land between this wait ending and the Reset
                    // unseen, and the count re-read covers it.
                    _WaitHandler.Reset();
                }
            }
        }

        /// <summary>
        /// One batch follows each wake. Items enqueued while the batch runs are taken by the same
        /// loop until the queue is empty, all within one resolver session.
        /// </summary>
        private void ProcessQueueAsync()
        {
            while (!_Disposing)
            {
              try
              {
                WaitForQueueChange();
                if (_Disposing)
                    return;

                try
                {
                  try
                  {
                    // A single resolver and BuildHelper cache are shared by every item in the
                    // batch; the finally block releases both.
                    Resolver.BeginResolve();
                    BuildHelper.PrepareCache();

                    _TypeIsTestFixture = new Hashtable();
                    _ProcessedPartialTypeBaseClasses = new Dictionary<string, ITypeElement>();
                    ProcessQueueItems();
                  }
                  catch { } // catch all

                }
                finally
                {
                  // Dropping _Resolver makes the Resolver property build a new one for the next
                  // batch.
                  Resolver.EndResolve();
                  _Resolver = null;
                  _TypeIsTestFixture.Clear();
                  _TypeIsTestFixture = null;
                  _ProcessedPartialTypeBaseClasses.Clear();
                  _ProcessedPartialTypeBaseClasses = null;

                  AttributeCache.ClearCache();
                  BuildHelper.ClearCache();
                  // Runs on this worker thread, so SearchFinished subscribers run here too, after
                  // the caches are cleared.
                  OnFinishCheck();
                }
              }
              catch (Exception e)
              {
                // The exception is logged and the outer loop goes back to waiting for the next
                // batch.
                LogBase<Log>.SendExceptionSync(e);
              }
            }
        }

        /// <summary>
        /// Each item's exceptions are swallowed so that one failing item does not stop the rest of
        /// the batch.
        /// </summary>
        private void ProcessQueueItems()
        {
            for (QueueItem item = GetNextItem(); item != null; item = GetNextItem())
            {
                try
                {
                    this.ProcessItemAsync(item);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// For every type in the file that spans more than one file, enqueues the other files. For
        /// example, a partial class in A.cs and B.cs, queued as A.cs with the flag set, adds B.cs
        /// with the flag false, so B.cs does not queue A.cs back.
        /// </summary>
        private void AddFromPartialClasses(QueueItem item)
        {
            if (item == null || !item.NeedPartialClassSearch)
                return;

            SourceFile file = item.File;
            if (file == null)
                return;

            // every type element: the parser's types report their own kind (class, struct...), none LanguageElementType.Type
            ElementTypeFilter filter = new ElementTypeFilter(typeof(ITypeElement));
            foreach (ITypeElement type in file.GetElementEnumerator(filter))
            {
                if (type.Files.Count <= 1)
                    continue;

                foreach (ISourceFile elementFile in type.Files)
                {
                    // since we call AddFromPartialClasses for file from partial class
                    // we need to check if the file is qualified, and if it is, skip it.
                    // otherwise it wil? result in duplicated items
                    if (file.Name == elementFile.Name)
                        continue;

                    this.EnqueueUnique(elementFile, false);
                }
            }
        }

        /// <summary>
        /// Walks outward from the element's containing type through its enclosing types and asks
        /// the providers in array order. It returns the first type any provider calls a fixture,
        /// with that provider, or null.
        /// </summary>
        private ITypeElement GetParentFixture(IElement element, UnitTestProvider[] providers, out UnitTestProvider provider)
        {
            provider = null;

            if (element == null)
                return null;

            for (ITypeElement type = element.ParentType; type != null; type = type.ParentType)
            {
                foreach (UnitTestProvider unitTestProvider in providers)
                {
                    if (unitTestProvider.TypeIsTestFixture(type, this.Resolver))
                    {
                        provider = unitTestProvider;
                        return type;
                    }
                }
            }

            return null;             
        }

        private void CollectTestMethods(UnitTestProvider[] providers, IElement scope, TestMethodCollection result)
        {
            if (scope == null || result == null)
                return;

            // An empty fileName makes the per-type pass accept members from every file rather than
            // only this one.
            string fileName = scope is ISourceFile ? scope.Name : string.Empty;

            ElementTypeFilter filter = new ElementTypeFilter(typeof(ITypeElement));
            foreach (ITypeElement type in scope.GetElementEnumerator(filter))
            {
                CollectTestMethods(providers, type, scope as ISourceFile, result, fileName);
            }

        }

        /// <summary>
        /// Abstract types are skipped. When several providers call the type a fixture, the last one
        /// in the array wins, because the loop never breaks.
        /// </summary>
        private void CollectTestMethods(UnitTestProvider[] providers, ITypeElement type, ISourceFile file, TestMethodCollection result, string fileName)
        {
            if (providers == null || type == null || result == null)
                return;

            if (type.IsAbstract)
                return;

            // Names of override members already collected from a more derived type. For example,
            // if Derived overrides Test1, the virtual Test1 met later on Base is skipped.
            List<string> overridenMethods = new List<string>();
            List<IMemberElement> addedMethods = new List<IMemberElement>();
            List<IElement> addedMethodDeclarations = new List<IElement>();

            UnitTestProvider currentProvider = null;
            foreach (UnitTestProvider provider in providers)
            {
                Hashtable isFixtureCache = _TypeIsTestFixture[provider] as Hashtable;
                if (isFixtureCache == null)
                {
                    isFixtureCache = new Hashtable();
                    _TypeIsTestFixture[provider] = isFixtureCache;
                }

                bool isFixture = false;
                // A missing entry means the type is unchecked for this provider; otherwise the
                // boxed bool is reused for the rest of the batch.
                if (isFixtureCache[type] != null)
                    isFixture = (bool)isFixtureCache[type];
                else
                {
                    isFixture = provider.TypeIsTestFixture(type, Resolver);
                    isFixtureCache[type] = isFixture;
                }
                if (isFixture)
                    currentProvider = provider;
            }

            if (currentProvider == null)
                return;

            ElementTypeFilter filter = new ElementTypeFilter(currentProvider.MemberTypes);

            //Iterate this type then base types
            for (ITypeElement currentType = type; currentType != null; )
            {
                foreach (IElement element in currentType.GetElementEnumerator(filter))
                {
                    IMemberElement member = element as IMemberElement;
                    if (member == null)
                        continue;

                    bool memberIsOverride = member.IsOverride;
                    if ((memberIsOverride || member.IsAbstract || member.IsVirtual) && overridenMethods.Contains(member.Name))
                        continue;

                    // Only members declared directly on currentType are taken; members whose
                    // ParentType is another type are skipped.
                    if (member.ParentType != currentType)
                        continue;

                    if (CheckIfPartialAlreadyAdded(member, addedMethods, addedMethodDeclarations))
                        continue;

                    bool memberIsFromCurrentFile = (member.FirstFile != null && member.FirstFile.Name == fileName);

                    // Base-type members are always considered, while members of the starting type
                    // are limited to the current file unless fileName is empty. For example,
                    // scanning A.cs of a partial fixture also spread over B.cs skips B.cs's
                    // members, and those are reported when B.cs is scanned.
                    if ((currentType != type || string.IsNullOrEmpty(fileName)) || memberIsFromCurrentFile)
                    {
                        this.CollectTestMethods(currentProvider, member, type, file, result);
                        if (memberIsOverride)
                            overridenMethods.Add(member.Name);
                    }
                    else if (currentType == type && !memberIsFromCurrentFile && member.IsOverride)
                    {
                        // Check whether override member could be a test
                        AddTestMethodEventArgs e = new AddTestMethodEventArgs(member, currentType, (file == null) ? null : file.Name, this.Resolver);
                        // An override in another file of the starting type is not collected here.
                        // If the provider says it is a test, its name is recorded so the base
                        // version is not collected from this file instead.
                        currentProvider.OnAddTestMethod(e);

                        if (e.IsTestMethod)
                            overridenMethods.Add(member.Name);
                    }
                }

                // When the provider allows tests from base types, the loop moves to the base type;
                // otherwise it ends after this type.
                if (currentProvider.SupportsTestsFromBaseTypes)
                {
                    IProjectElement prevProject = currentType.Project;  
                    ITypeElement prevType = currentType;

                    currentType = currentType.GetBaseType(Resolver);

                    if (currentType != null && !currentProvider.SupportsTestsFromReferencedBaseTypes)
                    {
                        // Without support for referenced base types, the walk stops at a base that
                        // comes from an assembly or lies in another project.
                        if (currentType.InReferencedAssembly || currentType.Project != prevProject)
                            currentType = null;
                    }

                    // For a partial fixture in A.cs and B.cs deriving Base, scanning A.cs records
                    // Fixture to Base and walks Base. Scanning B.cs finds the same pair and stops,
                    // so Base's tests are not reported twice in one batch.
                    if ((currentType != null) && (prevType != null) && prevType.IsPartial)
                    {
                        ITypeElement res;
                        if (_ProcessedPartialTypeBaseClasses.TryGetValue(prevType.FullName, out res))
                        {
                            if (res == currentType)
                                currentType = null;
                        }
                        else
                            _ProcessedPartialTypeBaseClasses.Add(prevType.FullName, currentType);
                    }
                }
                else
                    currentType = null;
            }

        }

        /// <summary>
        /// Applies only to members of partial types. A match is the same member reference, or the
        /// same parent type with the same declaration. Otherwise the member and its declaration are
        /// stored at the same index in the two lists and false is returned.
        /// </summary>
        private bool CheckIfPartialAlreadyAdded(IMemberElement method, List<IMemberElement> addedMethods, List<IElement> addedMethodDeclarations)
        {
            if (method == null || addedMethods == null)
                return false;

            if (method.ParentType == null || !method.ParentType.IsPartial)
                return false;

            IElement declaration = method.GetDeclaration();
            for (int i = 0; i < addedMethods.Count; i++)
            {
                IMemberElement m = addedMethods[i];
                if (m == method)
                    return true;

                if (method.ParentType == m.ParentType)
                {
                    IElement currentDeclaration = addedMethodDeclarations[i];
                    if (declaration == currentDeclaration)
                        return true;
                }
            }

            addedMethods.Add(method);
            addedMethodDeclarations.Add(declaration);
            return false;
        }

        /// <summary>
        /// Rejects a member when neither it nor the fixture has a project, or when the provider
        /// does not see it as a test method. Otherwise it returns whatever AddTestMethodIfPossible
        /// reports.
        /// </summary>
        private bool CollectTestMethods(UnitTestProvider provider, IMemberElement method, ITypeElement fixture, ISourceFile file, TestMethodCollection result)
        {
            if (provider == null || method == null || fixture == null || result == null)
                return false;

            if (method.Project == null && fixture.Project == null)
                return false;

            if (!provider.QualifiesAsTestMethod(method))
                return false;

            return provider.AddTestMethodIfPossible(method, fixture, file, result, Resolver);
        }

        /// <summary>
        /// _Disposing is set first so that the worker loop and OnFinishCheck stop. Only the
        /// explicit path signals the handle to wake a blocked worker.
        /// </summary>
        private void Dispose(bool disposing)
        {
            _Disposing = true;
            Clear();

            if (disposing)
            {
                EventNexus.SolutionParsed -= new EventHandler(EventNexus_SolutionParsed);
                EventNexus.AfterSolutionClosing -= new DefaultHandler(EventNexus_AfterSolutionClosing);
                lock (this)
                {
                    _WaitHandler.Set();
                }
            }
        }

        /// <summary>
        /// Compares element type, Name and FullName, not references, so two distinct objects for
        /// the same declaration count as the same.
        /// </summary>
        private bool AreSame(IElement first, IElement second)
        {
            if (first.ElementType != second.ElementType)
                return false;

            if (first.Name != second.Name)
                return false;

            if (first.FullName != second.FullName)
                return false;

            return true;
        }

        /// <summary>
        /// Looks up the name, then confirms with AreSame. A queued element that only shares the
        /// name does not count here, but EnqueueInternal still refuses it by name.
        /// </summary>
        private bool ContansItem(IElement item)
        {
            lock (this)
            {
                QueueItem queueItem = _QueueHash[item.Name] as QueueItem;
                if (queueItem != null && AreSame(queueItem.Element, item))
                    return true;

                return false;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private SourceTreeResolver Resolver
        {
            get
            {
                if (_Resolver == null)
                    _Resolver = new SourceTreeResolver();

                return _Resolver;
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Does nothing if the worker was never started.
        /// </summary>
        public void Abort()
        {
            if (_Thread == null)
                return;
            _Thread.Abort();
        }

        /// <summary>
        /// A null item is ignored and the accept-or-refuse result is discarded.
        /// </summary>
        public void Enqueue(IElement item, bool needPartialClassSearch)
        {
            if (item == null)
                return;

            this.EnqueueInternal(item, needPartialClassSearch);
        }

        /// <summary>
        /// False when the item is null, an equal element is already queued, or EnqueueInternal
        /// refuses it.
        /// </summary>
        public bool EnqueueUnique(IElement item, bool needPartialClassSearch)
        {
            if (item == null || this.ContansItem(item))
                return false;

            return this.EnqueueInternal(item, needPartialClassSearch);
        }

        /// <summary>
        /// Puts the item at the head without the duplicate and parse-state checks that the other
        /// enqueue paths apply.
        /// </summary>
        public bool EnqueueFirst(IElement item, bool needPartialClassSearch)
        {
            return EnqueueFirstInternal(item, needPartialClassSearch);
        }

        public void Enqueue(IEnumerable<IElement> items, bool needPartialClassSearch)
        {
            if (items == null)
                return;

            foreach (IElement item in items)
            {
                EnqueueInternal(item, needPartialClassSearch);
            }
        }

        /// <summary>
        /// Each element is checked against the queue as it stands at that moment, so repeats inside
        /// the same sequence are also caught.
        /// </summary>
        public void EnqueueUnique(IEnumerable<IElement> items, bool needPartialClassSearch)
        {
            if (items == null)
                return;

            foreach (IElement item in items)
            {
                if (this.ContansItem(item))
                    continue;
                EnqueueInternal(item, needPartialClassSearch);
            }
        }

        /// <summary>
        /// _Cleared suppresses SearchFinished and ScopeChecked until the next enqueue resets it.
        /// The counts are not reset, and an item already being processed is not stopped.
        /// </summary>
        public void Clear()
        {
            lock (this)
            {
                _Queue.Clear();
                _QueueHash.Clear();
                _Cleared = true;
            }
        }

        #endregion

        #region Static

        /// <summary>
        /// A source file maps to its proxy, and any other element to its match in the project's
        /// snapshot structure when the source model is a ProjectSourceModelCache. If no match is
        /// found, the original element is returned.
        /// </summary>
        public static IElement GetLiteElement(IElement item)
        {
            if (item == null)
                return null;

            IElement result = null;
            if (item is SourceFile)
                result = (item as SourceFile).GetSourceFileProxy();
            else
            {
                if (item.Project != null)
                {
                    ProjectSourceModelCache cache = item.Project.SourceModel as ProjectSourceModelCache;
                    if (cache != null)
                        result = cache.FindElementInSnapshotStructure(item);
                }
            }

            if (result == null)
                result = item;

            return result;
        }

        #endregion

        #region Properties

        /// <summary>
        /// False before the first accepted enqueue starts the worker, and after that thread has
        /// ended.
        /// </summary>
        public bool IsThreadAlive
        {
            get
            {
                return (_Thread != null && _Thread.IsAlive);
            }
        }

        public int RemainingItems
        {
            get
            {
                return GetItemCount();
            }
        }

        /// <summary>
        /// Items added since the queue was last empty. With TotalCount 10 and RemainingItems 4, six
        /// have been dequeued, unless Clear emptied the queue meanwhile.
        /// </summary>
        public int TotalCount
        {
            get
            {
                return _AddedItemsCount;
            }
        }

        #endregion

        #region Events
        private void EventNexus_SolutionParsed(object sender, EventArgs e)
        {
            // The flag is set before the signal, so the woken worker's loop condition already sees
            // it as true.
            _SolutionParsed = true;
            lock (this)
            {
                _WaitHandler.Set();   
            }
        }

        private void EventNexus_AfterSolutionClosing()
        {
            // Only the flag changes; queued items remain and wait for the next SolutionParsed.
            _SolutionParsed = false;
        }
        #endregion

        #region Custom Events

        public delegate void FinishCheckHandler();
        public event FinishCheckHandler SearchFinished;

        public delegate void ScopeCheckedHandler(IElement scope, TestMethodCollection tests);
        public event ScopeCheckedHandler ScopeChecked;

        /// <summary>
        /// Polls every 100 ms while the service is loading, then raises SearchFinished unless
        /// disposal has begun or the queue was cleared.
        /// </summary>
        private void OnFinishCheck()
        {
            while (!_Disposing && _UnitService.ServiceState == TestServiceState.Loading)
                Thread.Sleep(100);

            if (_Disposing || _Cleared)
                return;

            if (SearchFinished != null)
                SearchFinished();
        }

        /// <summary>
        /// Uses the same polling as OnFinishCheck, but this wait does not check _Disposing, and
        /// only _Cleared suppresses the event.
        /// </summary>
        private void OnScopeChecked(IElement scope, TestMethodCollection tests)
        {
            while (_UnitService.ServiceState == TestServiceState.Loading)
                Thread.Sleep(100);

            if (_Cleared)
                return;

            if (ScopeChecked != null)
                ScopeChecked(scope, tests);
        }

        #endregion

        #region QueueItem

        /// <summary>
        /// Pairs an element with its partial-search flag; both are set once in the constructor.
        /// </summary>
        private class QueueItem
        {
            public QueueItem(IElement element, bool needPartialClassSearch)
            {
                this.Element = element;
                this.NeedPartialClassSearch = needPartialClassSearch;
            }

            public IElement Element { get; private set; }
            public bool NeedPartialClassSearch { get; private set; }
            /// <summary>
            /// Null for any element that is not a SourceFile, which AddFromPartialClasses treats as
            /// nothing to do.
            /// </summary>
            public SourceFile File
            {
                get
                {
                    return this.Element as SourceFile;
                }
            }
            /// <summary>
            /// Recomputed through GetLiteElement on each access rather than stored.
            /// </summary>
            public IElement LiteElement
            {
                get
                {
                    return GetLiteElement(this.Element);
                }
            }
            public IProjectElement Project
            {
                get
                {
                    if (this.Element == null)
                        return null;
                    return this.Element.Project;
                }
            }
        }
        #endregion
    }
}
