/*
 * Provides the named background thread whose worker is a CodeIssueBackgroundTaskWorker built with
 * the shared environment and checked handler, and forwards MergeChange and RemoveIdenticalItems to
 * that worker. While there is no worker, both calls do nothing and containsChangedItem is false.
 */
using System;
using DevExpress.ZenmeRix.Threading;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.StaticAnalysisTools
{
    public class CodeIssueQueueWorkerThread : BackgroundTaskThread
    {
        CodeIssueWorkerEnvironment _Environment;
        EventHandler<CodeIssuesCheckedEventArgs> _CheckedHandler;

        public CodeIssueQueueWorkerThread(CodeIssueWorkerEnvironment environment, EventHandler<CodeIssuesCheckedEventArgs> checkedHandler)
            : base("CodeRush CodeIssue Thread")
        {
            _Environment = environment;
            _CheckedHandler = checkedHandler;
        }

        /// <summary>
        /// The casts in the forwarding methods rely on Worker being of the type created here.
        /// </summary>
        public override BackgroundTaskWorker CreateBackgroundTaskWorker(string name)
        {
            return new CodeIssueBackgroundTaskWorker(name, _Environment, _CheckedHandler);
        }

        public void MergeChange(ChangeDescriptor change, IChangeDescriptorItemTaskContext context)
        {
            if (change== null || Worker == null)
                return;

            ((CodeIssueBackgroundTaskWorker)Worker).MergeChange(change, context);
        }

        public void RemoveIdenticalItems(ChangeDescriptorItem item, out bool containsChangedItem)
        {
            containsChangedItem = false;
            if (Worker == null)
                return;

            ((CodeIssueBackgroundTaskWorker)Worker).RemoveIdenticalItems(item, out containsChangedItem);
        }
   }
}
