/*
 * Runs code-issue checks on a background task thread. Each ChangeDescriptorItem queued here is
 * wrapped in a ChangeItemTask that carries this worker as its context, together with the
 * environment and the checked handler. The base service places the task at the front, at the back,
 * or only if it is not already queued. The thread built by CreateBackgroundTaskThread gets the
 * same environment and handler, and MergeChange and RemoveIdenticalItems are forwarded to it. The
 * Active* and flag properties are plain settable fields describing the item in progress, and
 * StopActiveItemCalculation reads them to abort it.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Threading;

namespace DevExpress.CodeRush.StaticAnalysisTools
{
    #region CodeIssueQueueWorker
    //============================================================================================================
    public class CodeIssueQueueWorker : BackgroundTaskService, IChangeDescriptorItemTaskContext
    {
        /// <summary>
        /// Both arguments are stored without checks and then passed to the thread and to every
        /// task.
        /// </summary>
        public CodeIssueQueueWorker(CodeIssueWorkerEnvironment environment, EventHandler<CodeIssuesCheckedEventArgs> checkedHandler) : base()
        {
            _Environment = environment;
            _CheckedHandler = checkedHandler;
        }

        /// <summary>
        /// The base service calls this override to get its thread. MergeChange,
        /// RemoveIdenticalItems and ProcessProportion cast or read Thread, so they depend on this
        /// returning a CodeIssueQueueWorkerThread.
        /// </summary>
        protected override BackgroundTaskThread CreateBackgroundTaskThread()
        {
            return new CodeIssueQueueWorkerThread(_Environment, _CheckedHandler);
        }

        public void EnqueueFirst(ChangeDescriptorItem item)
        {
            base.EnqueueFirst(new ChangeItemTask(item, this, _Environment, _CheckedHandler));
        }

        public void Enqueue(ChangeDescriptorItem item)
        {
            base.EnqueueTask(new ChangeItemTask(item, this, _Environment, _CheckedHandler));
        }

        public void EnqueueUnique(ChangeDescriptorItem item)
        {
            base.EnqueueUniqueTask(new ChangeItemTask(item, this, _Environment, _CheckedHandler));
        }

        public void MergeChange(ChangeDescriptor change)
        {
            // If no thread exists yet, the change is dropped silently.
            if (change == null || Thread == null)
                return;
            ((CodeIssueQueueWorkerThread)Thread).MergeChange(change, this);
        }

        public void RemoveIdenticalItems(ChangeDescriptorItem item, out bool containsChangedItem)
        {
            // The out value is set before the guard, so callers read false when the item or the
            // thread is missing.
            containsChangedItem = false;
            if (item == null || Thread == null)
                return;
            ((CodeIssueQueueWorkerThread)Thread).RemoveIdenticalItems(item, out containsChangedItem);
        }

        public void StopActiveItemCalculation()
        {
            // Only an item that is being calculated can be aborted. Otherwise IsAborted is left
            // untouched.
            if (!_CalculationIsActive)
                return;
            _IsAborted = true;
            // The resolver is copied to a local so that a concurrent reset of ActiveResolver to
            // null between the check and the call cannot cause a null dereference.
            ScopeReferencesResolver resolver = _ActiveResolver;
            if (resolver != null)
                resolver.StopResolving();
        }

        private CodeIssueWorkerEnvironment _Environment;
        private EventHandler<CodeIssuesCheckedEventArgs> _CheckedHandler;

        private ChangeDescriptor _ActiveDescriptor;
        public ChangeDescriptor ActiveDescriptor
        {
            get { return _ActiveDescriptor; }
            set { _ActiveDescriptor = value; }
        }

        private string _ActiveFile;
        public string ActiveFile
        {
            get { return _ActiveFile; }
            set { _ActiveFile = value; }
        }

        private string _ActiveFilePath;
        public string ActiveFilePath
        {
            get { return _ActiveFilePath; }
            set { _ActiveFilePath = value; }
        }

        private bool _CalculationIsActive;
        public bool CalculationIsActive
        {
            get { return _CalculationIsActive; }
            set { _CalculationIsActive = value; }
        }

        private bool _IsAborted;
        public bool IsAborted
        {
            get { return _IsAborted; }
            set { _IsAborted = value; }
        }

        private ScopeReferencesResolver _ActiveResolver;
        public ScopeReferencesResolver ActiveResolver
        {
            get { return _ActiveResolver; }
            set { _ActiveResolver = value; }
        }

        public int ProcessProportion
        {
            get
            {
                // This reads straight from the thread, so the worker must be started first.
                return Thread.ProcessProportion;
            }
        }
    }
    //============================================================================================================
    #endregion
}
