/*
 * Holds one process-wide parse worker that loads the cached parse data of source files from a
 * background queue. Start builds a fresh queue worker and subscribes to its started, finished and
 * item-processed events, which the singleton raises again as its own; Stop unsubscribes and
 * disposes it. While a worker exists, the Add methods collect SourceFile nodes from a solution,
 * project, file list or assembly model and enqueue them. The worker locks each item while calling
 * its LoadCache. Before Start, or after Stop, every Add, Suspend, Resume and Cancel call does
 * nothing.
 */
using System;
using System.Collections;
using DevExpress.ZenmeRix.MetaData;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Threading;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
    [EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ParseWorkerThread {
		/// <summary>
		/// Created once with the class. Start, Stop and Instance all act on this object, and the
		/// private constructor keeps it the only one.
		/// </summary>
		static ParseWorkerThread _Instance = new ParseWorkerThread();

        public event EventHandler<ProcessingStartedEventArgs> Started;
        public event EventHandler Finished;
        public event EventHandler<ItemProcessedEventArgs<SourceFile>> ItemProcessed;

		private ParseWorkerThread() {
		}

        private class BackgroundParser : BackgroundQueueWorker<SourceFile> {
            /// <summary>
            /// Runs on the worker thread. Locking the SourceFile keeps other code that locks the
            /// same file out while its cache loads; null items are skipped.
            /// </summary>
            protected override void ProcessItemAsync(SourceFile item) {
                if (item == null)
                    return;
                lock (item)
                    item.LoadCache();
            }

            protected override string ThreadName { 
                get { return "ZenmeRix Parser Thread"; } 
            }     
        }

        /// <summary>
        /// Null until Start and again after Stop; each public member checks it before use.
        /// </summary>
        private BackgroundParser _BackgroundParser;

        private void ehProcessingFinished(object sender, ProcessingFinishedEventArgs e) {
            OnFinished();
        }
        private void ehProcessingStarted(object sender, ProcessingStartedEventArgs e) {
            OnStarted(e);
        }
        private void ehItemProcessed(object sender, ItemProcessedEventArgs<SourceFile> e) {
            var handler = ItemProcessed;
            if (handler != null)
                handler(this, e);
        }
        private void OnStarted(ProcessingStartedEventArgs e) {
            if (Started != null)
                Started(this, e);
        }
        private void OnFinished() {
            if (Finished != null)
                Finished(this, EventArgs.Empty);
        }

        /// <summary>
        /// Flattens all projects of the solution into one list of their source files. Non-project
        /// nodes are skipped, and a null solution or project list gives an empty list.
        /// </summary>
        private IEnumerable<SourceFile> GetFilesFromSolution(SolutionElement solution) {
			List<SourceFile> result = new List<SourceFile>();
			if (solution == null)
				return result;
			NodeList projects = solution.ProjectElements;
			if (projects == null)
				return result;
			int count = projects.Count;
			for (int i = 0; i < count; i++) {
				ProjectElement project = projects[i] as ProjectElement;
				if (project != null)
                    result.AddRange(GetFilesFromProject(project));
			}
			return result;
		}
		private IEnumerable<SourceFile> GetFilesFromProject(ProjectElement project) {
            List<SourceFile> result = new List<SourceFile>();
			if (project == null)
				return result;
			result.AddRange(GetFiles(project.AllFiles));
			return result;
		}
        private IEnumerable<SourceFile> GetAssemblyModelsFromSolution(SolutionElement solution) {
            List<SourceFile> result = new List<SourceFile>();
            if (solution == null)
                return result;
            NodeList projects = solution.ProjectElements;
            if (projects == null)
                return result;
            int count = projects.Count;
            for (int i = 0; i < count; i++) {
                ProjectElement project = projects[i] as ProjectElement;
                if (project != null)
                    result.AddRange(GetAssemblyModelsFromProject(project));
            }
            return result;
        }
        /// <summary>
        /// Collects the assembly model of each reference that has one; the cast to SourceFile
        /// throws if a model is not a SourceFile.
        /// </summary>
        private IEnumerable<SourceFile> GetAssemblyModelsFromProject(ProjectElement project) {
            List<SourceFile> result = new List<SourceFile>();
            if (project == null)
                return result;
            NodeList assemblyReferences = project.AssemblyReferences;
            int count = assemblyReferences.Count;
            for (int i = 0; i < count; i++) {
                AssemblyReference assemblyReference = assemblyReferences[i] as AssemblyReference;
                if (assemblyReference != null) {
                    if (assemblyReference.AssemblyModel != null)
                        result.Add((SourceFile)assemblyReference.AssemblyModel);
                }
            }
            return result;
        }
		/// <summary>
		/// Keeps only nodes that are SourceFile instances, so other node kinds in the list are
		/// dropped.
		/// </summary>
		private IEnumerable<SourceFile> GetFiles(NodeList files) {
            List<SourceFile> result = new List<SourceFile>();
			if (files == null)
				return result;
			int count = files.Count;
			for (int i = 0; i < count; i++) {
				SourceFile file = files[i] as SourceFile;
				if (file != null)
					result.Add(file);
			}
			return result;
		}	
		/// <summary>
		/// A second Start first stops and disposes the running worker, so items pending in the old
		/// queue are not carried over. The old worker's handlers are detached before the new
		/// worker's are attached.
		/// </summary>
		private void StartWorker() {
			if (_BackgroundParser != null)
				StopWorker();
		    _BackgroundParser = new BackgroundParser();
            _BackgroundParser.ProcessingStarted += ehProcessingStarted;
            _BackgroundParser.ProcessingFinished += ehProcessingFinished;
            _BackgroundParser.ItemProcessed += ehItemProcessed;
		}	
		/// <summary>
		/// Handlers are removed before Dispose so that the old worker's events no longer reach this
		/// object's events.
		/// </summary>
		private void StopWorker() {
			if (_BackgroundParser == null)
				return;
            _BackgroundParser.ProcessingStarted -= ehProcessingStarted;
            _BackgroundParser.ProcessingFinished -= ehProcessingFinished;
            _BackgroundParser.ItemProcessed -= ehItemProcessed;
			_BackgroundParser.Dispose();
			_BackgroundParser = null;
		}
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Start() {
			_Instance.StartWorker();
		}
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Stop() {
			_Instance.StopWorker();
		}

        /// <summary>
        /// Drops the items still waiting in the queue.
        /// </summary>
        internal void Cancel() {
            if (_BackgroundParser == null)
                return;
            _BackgroundParser.Clear();
        }
        internal void AddFile(SourceFile file) {
            if (file == null || _BackgroundParser == null)
                return;
            _BackgroundParser.Enqueue(file);
        }
        public void AddSolution(SolutionElement solution) {
            if (solution == null || _BackgroundParser == null)
                return;
            // The whole solution is expanded into files on the caller's thread and enqueued
            // together.
            _BackgroundParser.Enqueue(GetFilesFromSolution(solution));
        }
        public void AddProject(ProjectElement project) {
            if (project == null || _BackgroundParser == null)
                return;
            _BackgroundParser.Enqueue(GetFilesFromProject(project));
        }
        public void AddFiles(NodeList files) {
            if (files == null || _BackgroundParser == null)
                return;
            _BackgroundParser.Enqueue(GetFiles(files));
        }
        /// <summary>
        /// Delegates with ScopeOptions.None; a reference without an assembly model ends at the null
        /// check of the model overload.
        /// </summary>
        public void AddReference(AssemblyReference reference){
            if (reference == null)
                return;
            AddReference(reference.AssemblyModel, ScopeOptions.None);
        }
        public void AddReference(AssemblyReference reference, ScopeOptions options){
			if ((reference == null) || (_BackgroundParser == null))
				return;
			AssemblyModelBase assemblyModel = reference.AssemblyModel;
            AddReference(assemblyModel, options);
        }
        public void AddReference(AssemblyModelBase model) {
            AddReference(model, ScopeOptions.None);
        }
        public void AddReference(AssemblyModelBase model, ScopeOptions options) {
            if ((model == null) || (_BackgroundParser == null))
                return;
            // The options are set before the model is queued, so they are already in place when
            // the worker picks it up.
            model.SetScopeOptions(options);
            _BackgroundParser.Enqueue((SourceFile)model);
        }
        public void Suspend() {
            if (_BackgroundParser == null)
                return;
            _BackgroundParser.Suspend();
        }
        public void Resume() {
            if (_BackgroundParser == null)
                return;
            _BackgroundParser.Resume();
        }
        public bool HasFilesToParse { get { return (_BackgroundParser != null) && _BackgroundParser.RemainingItems > 0; } }
        public bool IsParsing { get { return (_BackgroundParser != null) && _BackgroundParser.IsWorking; } }
        /// <summary>
        /// Returns -1 when no worker exists, which tells a stopped parser apart from an empty queue
        /// (0).
        /// </summary>
        public int ItemCount { 
            get {
                if (_BackgroundParser == null)
                    return -1;
                return _BackgroundParser.RemainingItems;
            } 
        }
        public static ParseWorkerThread Instance { get { return _Instance; } }
	}
}
