/*
 * Coordinates two background workers: a CodeIssueQueueWorker that checks whole files and a
 * ChangeQueueWorker that processes element changes. Start creates both, hooks events (virtual
 * hooks that are empty here) and enables itself only when the parser has nothing pending; Stop
 * unhooks and then stops them. Files enter the issue queue through CheckFile, CheckFileFirst and
 * CheckUnicFile after the environment's CanCheck filter, and element edits enter the change queue
 * through ProcessChange. Finished checks return through ehChecked, which forwards results to the
 * callback, and finished changes return through ctChecked, which merges the change back into the
 * issue queue. Turning SolutionCheckIsAvailable on while enabled queues the unchecked solution
 * files; turning it off clears both queues.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Threading;

namespace DevExpress.CodeRush.StaticAnalysisTools
{
    #region CodeIssueWorkerBase
    //============================================================================================================
    public class CodeIssueWorkerBase
    {
        private CodeIssueQueueWorker _CodeIssueQueueWorker;
        private ChangeQueueWorker _ChangeQueueWorker;
        private CodeIssueWorkerCallback _Callback;
        /// <summary>
        /// This is the method or property hit by the last partial parse. SetChangeScope consumes it
        /// once, and a later parse clears it.
        /// </summary>
        private LanguageElement _RangedParseParent;
        private bool _Enabled;
        /// <summary>
        /// Invalidate sets this and SetCheckInSync clears it. Within this class it is only exposed
        /// through NeedCheck.
        /// </summary>
        private bool _NeedCheck;
        private bool _SolutionCheckIsAvailable = false;
        private CodeIssueWorkerEnvironment _Environment;

        public CodeIssueWorkerBase(CodeIssueWorkerCallback callback, CodeIssueWorkerEnvironment environment)
        {
            _Callback = callback;
            _Environment = environment;
        }

        /// <summary>
        /// Each field is nulled after Stop, so the null guards in UpdateProgress, AbortFileCheck,
        /// ehChecked and GetUpdateProgressInfo treat the workers as gone.
        /// </summary>
        private void StopWorkerThreads()
        {
            if (_CodeIssueQueueWorker != null)
            {
                _CodeIssueQueueWorker.Stop();
                _CodeIssueQueueWorker = null;
            }
            if (_ChangeQueueWorker != null)
            {
                _ChangeQueueWorker.Stop();
                _ChangeQueueWorker = null;
            }
        }

        protected void StartWorkerThreads()
        {
            // ehChecked and ctChecked are passed in as the completion handlers of the two workers.
            _CodeIssueQueueWorker = new CodeIssueQueueWorker(Environment, ehChecked);
            _CodeIssueQueueWorker.Start();

            _ChangeQueueWorker = new ChangeQueueWorker(ctChecked);
            _ChangeQueueWorker.Start();
        }

        public void Start()
        {
            StartWorkerThreads();
            HookEvents();
            // When the parser is busy or has queued files, the worker stays disabled until Enable
            // is called. While disabled, the SolutionCheckIsAvailable setter ignores changes.
            if (!ParseWorkerThread.Instance.IsParsing && !ParseWorkerThread.Instance.HasFilesToParse)
                Enable();
        }

        public void Stop()
        {
            // Events are unhooked before the workers are stopped and nulled, so hooked handlers
            // cannot reach a worker whose field is already null.
            UnhookEvents();
            StopWorkerThreads();
        }

        private void InvokeCodeIssuesCallback(SourceFile fileNode, IEnumerable<CodeIssue> oldCodeIssues, IEnumerable<CodeIssue> newCodeIssues, bool wasAborted)
        {
            _Callback(fileNode, oldCodeIssues, newCodeIssues, wasAborted);
        }

        private bool HasIssuesChecked(SourceFile fileNode)
        {
            return Environment != null && Environment.HasCachedCodeIssues(fileNode);
        }

        /// <summary>
        /// Returns null when the environment has no solution info. Otherwise it returns every
        /// non-null file, skipping those with cached issues unless forceAnalysis is set. For
        /// example, with 3 files of which 1 is cached, 2 are returned normally and all 3 when
        /// forced.
        /// </summary>
        private IEnumerable<SourceFile> GetSolutionFilesToCheck(bool forceAnalysis)
        {
            SolutionElement solutionInfo = _Environment.GetSolutionInfo();
            if (solutionInfo == null)
                return null;
            List<SourceFile> files = new List<SourceFile>();
            foreach (SourceFile sourceFile in solutionInfo.AllFiles)
            {
                if (sourceFile == null)
                    continue;
                if (HasIssuesChecked(sourceFile) == false || forceAnalysis)
                {
                    files.Add(sourceFile);
                }
            }
            return files;
        }

        private void StartSolutionCheck()
        {
            StartSolutionCheck(false);
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so the SolutionCheckIsAvailable setter never throws
        /// from here. If collection fails, the started hook is not raised.
        /// </summary>
        private void StartSolutionCheck(bool forceAnalysis)
        {
            CodeIssuesDiskLog.SendLine(">StartSolutionCheck");
            try
            {
                IEnumerable<SourceFile> files = GetSolutionFilesToCheck(forceAnalysis);
                CheckFiles(files);
                OnSolutionWideAnalysisStarted(files);
            }
            catch (Exception exception)
            {
                CodeIssuesDiskLog.SendException(exception);
            }
            finally
            {
                CodeIssuesDiskLog.SendLine("<StartSolutionCheck");
            }
        }

        private void StopSolutionCheck()
        {
            // The stopped hook runs before the queues are cleared. Items already being processed
            // are not aborted here.
            OnSolutionWideAnalysisStopped();
            if (_CodeIssueQueueWorker != null)
                _CodeIssueQueueWorker.Clear();
            if (_ChangeQueueWorker != null)
                _ChangeQueueWorker.Clear();
        }

        private void CheckFiles(IEnumerable<SourceFile> files)
        {
            if (files == null)
                return;
            foreach(SourceFile sourceFile in files)
                CheckFile(sourceFile);
        }

        /// <summary>
        /// The previous scope is always cleared first, so a full parse or null arguments leave no
        /// stale scope. For a partial parse inside a statement of method Foo, the statement is
        /// lifted to Foo and Foo becomes the ranged scope. Any scope that is not a method or
        /// property stays null.
        /// </summary>
        private void InvalidateParseInfo(AfterParseEventArgs ea)
        {
            ClearParseInfo();
            if (ea == null || ea.ParseType != ParseType.Partial)
                return;
            LanguageElement scope = ea.Parent;
            if (scope is Statement)
                scope = scope.GetParentMethodOrProperty();
            if (ElementFilters.IsMethod(scope) || ElementFilters.IsProperty(scope))
                _RangedParseParent = scope;
        }

        private void ClearParseInfo()
        {
            _RangedParseParent = null;
        }

        protected virtual void HookEvents()
        {
        }

        protected virtual void UnhookEvents()
        {
        }

        /// <summary>
        /// A replacement becomes a Remove of the old element followed by an Insert of the new one,
        /// both for the same path. When both elements are null, nothing is queued. The change
        /// worker must be started first.
        /// </summary>
        protected void ProcessChange(string path, IElement oldElement, IElement newElement)
        {
            if (oldElement != null)
            {
                ChangeDescriptor changeDescriptor = new ChangeDescriptor(path, oldElement);
                changeDescriptor.ChangeType = ChangeDescriptorType.Remove;
                _ChangeQueueWorker.Enqueue(changeDescriptor);
            }
            if (newElement != null)
            {
                ChangeDescriptor changeDescriptor = new ChangeDescriptor(path, newElement);
                changeDescriptor.ChangeType = ChangeDescriptorType.Insert;
                _ChangeQueueWorker.Enqueue(changeDescriptor);
            }
        }

        protected void SetCheckInSync()
        {
            _NeedCheck = false;
        }

        /// <summary>
        /// Files rejected by CanCheck raise OnFileCheckCanceled. Accepted files go to the front of
        /// the issue queue as an item with no change attached, which ehChecked treats as a
        /// whole-file check.
        /// </summary>
        protected void EnqueueCheckFirst(SourceFile fileNode)
        {
            CodeIssuesDiskLog.SendLine(">EnqueueCheckFirst");
            if (fileNode == null)
            {
                CodeIssuesDiskLog.SendLine("fileNode == null");
                return;
            }
            if (!CodeIssueWorkerEnvironment.CanCheck(_Environment.Options, fileNode))
            {
                OnFileCheckCanceled(fileNode);
                CodeIssuesDiskLog.SendLine("Can not check file {0}", fileNode.Name);
                return;
            }
            CodeIssuesDiskLog.SendLine("EnqueueCheckFirst for {0}", fileNode.Name);

            ChangeDescriptorItem changeItem = new ChangeDescriptorItem(null, fileNode);
            _CodeIssueQueueWorker.EnqueueFirst(changeItem);
            // These log lines dereference Thread and InnerThread, so the issue worker must be
            // started.
            CodeIssuesDiskLog.SendLine("_Thread.IsThreadAlive: {0}", _CodeIssueQueueWorker.Thread.InnerThread.IsAlive);
            CodeIssuesDiskLog.SendLine("_Thread.IsWorking: {0}", _CodeIssueQueueWorker.Thread.IsWorking);
            CodeIssuesDiskLog.SendLine("<EnqueueCheckFirst");
        }

        /// <summary>
        /// Same as EnqueueCheckFirst, except that the item is appended to the back of the queue.
        /// </summary>
        protected void EnqueueCheck(SourceFile fileNode)
        {
            CodeIssuesDiskLog.SendLine(">EnqueueCheck");
            if (fileNode == null)
            {
                CodeIssuesDiskLog.SendLine("fileNode == null");
                return;
            }
            if (!CodeIssueWorkerEnvironment.CanCheck(_Environment.Options, fileNode))
            {
                OnFileCheckCanceled(fileNode);
                CodeIssuesDiskLog.SendLine("Can not check file {0}", fileNode.Name);
                return;
            }
            CodeIssuesDiskLog.SendLine("EnqueueCheck for {0}", fileNode.Name);

            ChangeDescriptorItem changeItem = new ChangeDescriptorItem(null, fileNode);
            _CodeIssueQueueWorker.Enqueue(changeItem);
            CodeIssuesDiskLog.SendLine("_Thread.IsThreadAlive: {0}", _CodeIssueQueueWorker.Thread.InnerThread.IsAlive);
            CodeIssuesDiskLog.SendLine("_Thread.IsWorking: {0}", _CodeIssueQueueWorker.Thread.IsWorking);
            CodeIssuesDiskLog.SendLine("<EnqueueCheck");
        }

        /// <summary>
        /// This uses the instance CanCheck, which applies the same filter with the stored options.
        /// Unlike the other two enqueue methods, it raises no OnFileCheckCanceled on rejection.
        /// Only the base service's unique enqueue decides whether a duplicate is added.
        /// </summary>
        protected void EnqueueUniqueCheck(SourceFile fileNode)
        {
            if (fileNode == null)
                return;
            if (_Environment.CanCheck(fileNode) == false)
            {
                CodeIssuesDiskLog.SendLine("Can not check file {0}", fileNode.Name);
                return;
            }
            CodeIssuesDiskLog.SendLine("EnqueueUniqueCheck for {0}", fileNode.Name);
            ChangeDescriptorItem changeItem = new ChangeDescriptorItem(null, fileNode);
            _CodeIssueQueueWorker.EnqueueUnique(changeItem);
        }

        protected virtual void OnFileChecked(object sender, CodeIssuesCheckedEventArgs e)
        {
            CodeIssuesDiskLog.SendLine("OnFileChecked");
            if (e.FileNode != null)
            {
                CodeIssuesDiskLog.SendLine("FileName: {0}", e.FileNode.Name);
                CodeIssuesDiskLog.SendLine("WasAborted: {0}", e.WasAborted);
            }
            if(FileChecked != null)
                FileChecked(sender, e);
        }

        protected virtual void OnChangeChecked(object sender, ChangeCheckedEventArgs e)
        {
            CodeIssuesDiskLog.SendLine("OnChangeChecked");
            if (ChangeChecked != null)
                ChangeChecked(sender, e);
        }

        protected virtual void OnProgressUpdated(UpdateProgressInfo info)
        {
        }

        protected virtual void OnSolutionWideAnalysisStarted(IEnumerable<SourceFile> name)
        {
        }

        protected virtual void OnSolutionWideAnalysisStopped()
        {
        }

        protected virtual void OnFileCheckCanceled(SourceFile fileNode)
        {
        }

        /// <summary>
        /// Progress is reported only in solution-wide mode, and only while both workers exist.
        /// </summary>
        protected void UpdateProgress()
        {
            if (_Environment.Options.IsSolutionWide == false)
                return;
            if (_CodeIssueQueueWorker == null || _ChangeQueueWorker == null)
                return;
            OnProgressUpdated(GetUpdateProgressInfo());
        }

        protected void CheckFileFirst(SourceFile file)
        {
            CodeIssuesDiskLog.SendLine(">CheckFileFirst");
            if (file == null)
                return;
            EnqueueCheckFirst(file);
            CodeIssuesDiskLog.SendLine("<CheckFileFirst");
        }

        protected void CheckFile(SourceFile file)
        {
            CodeIssuesDiskLog.SendLine(">CheckFile");
            if (file == null)
                return;
            EnqueueCheck(file);
            CodeIssuesDiskLog.SendLine("<CheckFile");
        }

        protected void Invalidate(AfterParseEventArgs ea)
        {
            InvalidateParseInfo(ea);
            _NeedCheck = true;
        }

        protected void EnqueueFirst(ChangeDescriptorItem item)
        {
            _CodeIssueQueueWorker.EnqueueFirst(item);
        }

        /// <summary>
        /// The ranged scope is attached to one item and then cleared. Later items get no scope
        /// until another partial parse sets it again.
        /// </summary>
        protected void SetChangeScope(ChangeDescriptorItem changeItem)
        {
            if (_RangedParseParent == null)
                return;
            changeItem.Scope = _RangedParseParent;
            _RangedParseParent = null;
        }

        /// <summary>
        /// Returns null when there is no worker or it is inactive. Otherwise it appends a sync
        /// object behind all tasks already queued and returns that object.
        /// </summary>
        public ITaskSyncObject EnqueueTaskSyncObject()
        {
            if (_CodeIssueQueueWorker == null || _CodeIssueQueueWorker.IsActive == false)
                return null;
            ThreadSyncTaskObject result = new ThreadSyncTaskObject();
            _CodeIssueQueueWorker.EnqueueTask(result);
            return result;
        }

        protected CodeIssueWorkerEnvironment Environment
        {
            get { return _Environment; }
        }

        protected bool NeedCheck
        {
            get { return _NeedCheck; }
        }

        public UpdateProgressInfo GetUpdateProgressInfo()
        {
            UpdateProgressInfo info = new UpdateProgressInfo();
            // Returns an empty info when either worker is missing, as after Stop.
            CodeIssueQueueWorker codeIssueQueueWorker = _CodeIssueQueueWorker;
            ChangeQueueWorker changeQueueWorker = _ChangeQueueWorker;
            if (codeIssueQueueWorker == null || changeQueueWorker == null)
                return info;
            // Values are read through the local copies, so a Stop that nulls the fields during
            // this method does not affect them. Percent comes from the issue worker's
            // ProcessProportion.
            info.ItemCount = codeIssueQueueWorker.Thread.ItemCount;
            info.ChangeCount = changeQueueWorker.Thread.ItemCount;
            info.File = codeIssueQueueWorker.ActiveFile;
            info.Percent = codeIssueQueueWorker.ProcessProportion;
            return info;
        }

        public void CheckUnicFile(SourceFile file)
        {
            if(file == null)
                return;
            EnqueueUniqueCheck(file);
        }

        /// <summary>
        /// Enabling also invalidates with null arguments. This clears the ranged scope and sets
        /// NeedCheck.
        /// </summary>
        public void Enable()
        {
            _Enabled = true;
            Invalidate();
        }

        public void Disable()
        {
            _Enabled = false;
        }

        public void Invalidate()
        {
            Invalidate(null);
        }

        /// <summary>
        /// The active item is aborted only when its path equals filePath, ignoring case. For
        /// example, "C:\A.cs" matches "c:\a.cs". Other paths, and a worker with no active path,
        /// leave the check running.
        /// </summary>
        public void AbortFileCheck(string filePath)
        {
            if (_CodeIssueQueueWorker == null)
                return;
            if (string.IsNullOrEmpty(filePath))
                return;
            if(_CodeIssueQueueWorker.ActiveFilePath == null)
                return;
            if (string.Compare(filePath, _CodeIssueQueueWorker.ActiveFilePath, true) == 0)
                _CodeIssueQueueWorker.StopActiveItemCalculation();
        }

        public void StopCalculation()
        {
            if (_CodeIssueQueueWorker == null)
                return;
            _CodeIssueQueueWorker.StopActiveItemCalculation();
        }

        /// <summary>
        /// Queues every solution file again, including those with cached issues. This has no effect
        /// unless solution checking is available.
        /// </summary>
        public void ForceSolutionAnalaysis()
        {
            if (_SolutionCheckIsAvailable == false)
                return;
            StartSolutionCheck(true);
        }

        public bool Enabled
        {
            get { return _Enabled; }
        }

        public bool SolutionCheckIsAvailable
        {
            get { return _SolutionCheckIsAvailable; }
            // The setter is ignored while disabled, and setting the current value does nothing, so
            // a check is started or stopped only on a real change. Disable does not reset this
            // flag.
            set
            {
                if (Enabled == false)
                    return;
                if (_SolutionCheckIsAvailable == value)
                    return;
                _SolutionCheckIsAvailable = value;
                if (_SolutionCheckIsAvailable)
                    StartSolutionCheck();
                else
                    StopSolutionCheck();
            }
        }

        public bool CalculationIsActive
        {
            get { return _CodeIssueQueueWorker != null && _CodeIssueQueueWorker.CalculationIsActive; }
        }

        public event EventHandler<CodeIssuesCheckedEventArgs> FileChecked;
        public event EventHandler<ChangeCheckedEventArgs> ChangeChecked;

        /// <summary>
        /// The worker removes queued items identical to the finished one and reports whether any of
        /// them carried a change. Results reach the callback only when none did. An aborted check
        /// with no change attached calls Invalidate, which sets NeedCheck again. FileChecked and
        /// progress are raised in every case.
        /// </summary>
        private void ehChecked(object sender, CodeIssuesCheckedEventArgs e)
        {
            CodeIssuesDiskLog.SendLine(">ehChecked");
            bool containsChangedItem = false;
            if (_CodeIssueQueueWorker != null)
                _CodeIssueQueueWorker.RemoveIdenticalItems(e.ChangeItem, out containsChangedItem);
            if(containsChangedItem == false)
            {
                CodeIssuesDiskLog.SendLine("InvokeCodeIssuesCallback");
                InvokeCodeIssuesCallback(e.FileNode, e.OldCodeIssues, e.NewCodeIssues, e.WasAborted);
                if (e.WasAborted)
                {
                    if (e.ChangeItem == null || e.ChangeItem.Change == null)
                        Invalidate();
                }
            }
            OnFileChecked(sender, e);
            UpdateProgress();
            CodeIssuesDiskLog.SendLine("<ehChecked");
        }

        /// <summary>
        /// When Items is null, nothing happens, and neither ChangeChecked nor progress is raised.
        /// Otherwise the change is merged into the issue worker, which ignores a null change.
        /// </summary>
        private void ctChecked(object sender, ChangeCheckedEventArgs e)
        {
            if (e.Items == null)
                return;
            if (_CodeIssueQueueWorker != null)
                _CodeIssueQueueWorker.MergeChange(e.Change);
            OnChangeChecked(sender, e);
            UpdateProgress();
        }
    }
    //============================================================================================================
    #endregion
}
