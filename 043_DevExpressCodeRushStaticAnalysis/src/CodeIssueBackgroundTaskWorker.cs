/*
 * Keeps the queue of per-item check tasks consistent as new changes arrive. MergeChange looks for
 * a queued change that the incoming change excludes and strips that change's pending items from
 * the queue and from the incoming change. It then enqueues one ChangeItemTask for each affected
 * item of the incoming change. RemoveIdenticalItems drops queued tasks whose descriptor matches a
 * given item. The queue walks run under QueueLock, and RemoveItem takes the lock again, which
 * works because a C# lock is reentrant for the same thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ZenmeRix.Threading;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StaticAnalysisTools
{
    public class CodeIssueBackgroundTaskWorker : BackgroundTaskWorker
    {
        CodeIssueWorkerEnvironment _Environment;
        EventHandler<CodeIssuesCheckedEventArgs> _CheckedHandler;

        public CodeIssueBackgroundTaskWorker(string name, CodeIssueWorkerEnvironment environment, EventHandler<CodeIssuesCheckedEventArgs> checkedHandler)
            : base(name)
        {
            _Environment = environment;
            _CheckedHandler = checkedHandler;
        }

        public void MergeChange(ChangeDescriptor change, IChangeDescriptorItemTaskContext context)
        {
            if (change == null)
                return;

            lock (QueueLock)
            {
                ChangeDescriptor excludedChange = FindFirstExcludedChange(change);
                if (excludedChange == null)
                {
                    EnqueueChange(change, context);
                    return;
                }
                // If the task context reports the excluded change as running, only its unchecked
                // items are dropped and its checked items are carried into the new change;
                // otherwise all of its affected items are dropped.
                if (context.ActiveDescriptor == excludedChange)
                    MergeWithActiveChange(excludedChange, change);
                else
                    MergeWithChange(excludedChange, change);

                EnqueueChange(change, context);
            }
        }

        /// <summary>
        /// When the item has no Change, the first identical queued task stays and the rest are
        /// removed, and containsChangedItem reports whether any existed. For example, three matches
        /// leave one and report true. With a Change, every match is removed and containsChangedItem
        /// stays false.
        /// </summary>
        public void RemoveIdenticalItems(ChangeDescriptorItem changeItem, out bool containsChangedItem)            
        {
            containsChangedItem = false;
            if (changeItem == null)
                return;

            lock (QueueLock)
            {
                List<ChangeItemTask> items = GetIdenticalItems(changeItem);
                if (changeItem.Change == null)
                {
                    RemoveItemsExceptFirst(items, out containsChangedItem);
                    return;
                }
                RemoveItems(items);
            }
        }

        void RemoveItems(List<ChangeItemTask> items)
        {
            foreach (ChangeItemTask task in items)
                RemoveItem(task);
        }

        void RemoveItemsExceptFirst(IEnumerable<ChangeItemTask> items, out bool containsChangedItem)
        {
            containsChangedItem = false;
            if (items == null)
                return;

            bool isFirst = true;
            foreach (ChangeItemTask task in items)
            {
                containsChangedItem = true;
                if (!isFirst)
                    RemoveItem(task);
                isFirst = false;
            }
        }

        /// <summary>
        /// Matching uses ChangeItemTask.AreSame, so two null descriptors or two descriptors that
        /// IsEqualTo reports equal count as identical.
        /// </summary>
        List<ChangeItemTask> GetIdenticalItems(ChangeDescriptorItem changeItem)
        {
            if (changeItem == null)
                return null;

            List<ChangeItemTask> tasks = new List<ChangeItemTask>();
            foreach (BackgroundTaskBase task in Queue)
            {
                ChangeItemTask itemTask = task as ChangeItemTask;
                if (itemTask == null)
                    continue;
                if (itemTask.AreSame(changeItem))
                    tasks.Add(itemTask);
            }
            return tasks;
        }

        void MergeWithActiveChange(ChangeDescriptor excludedChange, ChangeDescriptor change)
        {
            if (excludedChange == null || change == null)
                return;

            IEnumerable<ChangeDescriptorItem> items = excludedChange.UnCheckedItems;
            RemoveItems(items);
            change.RemoveIdenticalItems(items);
            change.AddNewItems(excludedChange.CheckedItems);
        }

        void MergeWithChange(ChangeDescriptor excludedChange, ChangeDescriptor change)
        {
            if (excludedChange == null || change == null)
                return;

            ChangeDescriptorItem[] items = excludedChange.AffectedItemsArray;
            RemoveItems(items);
            change.RemoveIdenticalItems(items);
        }

        void RemoveItems(IEnumerable<ChangeDescriptorItem> items)
        {
            if (items == null)
                return;

            foreach (ChangeDescriptorItem item in items)
                RemoveItem(item);
        }

        /// <summary>
        /// Removes the first queued task whose Descriptor == item, then detaches the item from its
        /// change even when no task was found.
        /// </summary>
        void RemoveItem(ChangeDescriptorItem item)
        {
            lock (QueueLock)
            {
                ChangeItemTask task = null;
                foreach (BackgroundTaskBase queueItem in Queue)
                {
                    task = queueItem as ChangeItemTask;
                    if (task != null && task.Descriptor == item)
                        break;

                    task = null;
                }
                if (task != null)
                    RemoveItem(task);
            }
            ChangeDescriptor change = item.Change;
            if (change != null)
                change.RemoveItem(item);
        }

        /// <summary>
        /// Every task made here shares the same context, environment and handler.
        /// </summary>
        void EnqueueChange(ChangeDescriptor change, IChangeDescriptorItemTaskContext context)
        {
            foreach (ChangeDescriptorItem item in change.AffectedItems)
            {
                Enqueue(new ChangeItemTask(item, context, _Environment, _CheckedHandler));
            }
        }

        /// <summary>
        /// Collects the distinct queued descriptors in queue order and returns the change of the
        /// first one that the incoming change Excludes. For example, queued items from changes A, A
        /// and B, with the new change excluding B, return B. Only that one change is merged per
        /// call.
        /// </summary>
        ChangeDescriptor FindFirstExcludedChange(ChangeDescriptor change)
        {
            if (change == null || Queue.Count == 0)
                return null;

            List<ChangeDescriptorItem> items = new List<ChangeDescriptorItem>();
            foreach (BackgroundTaskBase task in Queue)
            {
                ChangeItemTask itemTask = task as ChangeItemTask;
                if (itemTask == null)
                    continue;
                if (!items.Contains(itemTask.Descriptor))
                    items.Add(itemTask.Descriptor);
            }

            int count = items.Count;
            for (int i = 0; i < count; i++)
            {
                ChangeDescriptorItem item = items[i];
                if (change.Excludes(item.Change))
                    return item.Change;
            }
            return null;
        }
    }
}
