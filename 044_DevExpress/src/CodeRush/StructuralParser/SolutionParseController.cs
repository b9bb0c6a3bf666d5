/*
 * Queues solutions, projects and files on the shared parse worker thread and reports completion to
 * an optional listener. After queuing a project's or a solution's work, the controller queues a
 * marker file behind it. When the worker calls the marker's LoadCache, the marker posts to the
 * synchronization context captured when it was created. That post raises Processed, whose handler
 * marks the project parsed and calls the listener.
 */
using System;
using System.Threading;

namespace DevExpress.CodeRush.StructuralParser {

	public class SolutionParseController : ISolutionProcessor {

		/// <summary>
		/// Captures the creating thread's SynchronizationContext. When there is none, LoadCache
		/// posts nothing and Processed never fires.
		/// </summary>
		private class SolutionParsedMarker : SourceFile {
			private SynchronizationContext _SyncContext;
			private SendOrPostCallback _ProcessedSender;
			public SolutionParsedMarker()
				: base() {
				this._SyncContext = SynchronizationContext.Current;
				this._ProcessedSender = new SendOrPostCallback(this.ProcessedSender);
			}

			public event EventHandler Processed;

			private void ProcessedSender(object state) {
				this.OnProcessed(state);
			}

			private void OnProcessed(object state) {
				EventHandler processed = this.Processed;
				if (processed != null)
					processed(this, EventArgs.Empty);
			}

			/// <summary>
			/// Posts rather than sends, so the event runs asynchronously on the captured context,
			/// not on the worker's thread.
			/// </summary>
			public override void LoadCache() {
				if (this._SyncContext != null)
					this._SyncContext.Post(this._ProcessedSender, null);
			}
		}

		/// <summary>
		/// Carries its project so the finish handler can mark that project as parsed.
		/// </summary>
		private class ProjectParsedMarker : SolutionParsedMarker {
			public ProjectParsedMarker(ProjectElement project)
				: base() {
				this.SetProject(project);
			}
		}

		private ParseWorkerThread _WorkerThread;
		private ISolutionParseControllerListener _Listener;

		public SolutionParseController()
			: this(null) {
		}

		public SolutionParseController(ISolutionParseControllerListener listener) {
			this._Listener = listener;
			this._WorkerThread = ParseWorkerThread.Instance;
		}

		/// <summary>
		/// Detaches the handler, since each marker fires only once, then tells the listener the
		/// solution is done.
		/// </summary>
		private void ehSolutionParseFinished(object sender, EventArgs e) {
			SolutionParsedMarker solMarker = sender as SolutionParsedMarker;
			if (solMarker != null) {
				solMarker.Processed -= new EventHandler(this.ehSolutionParseFinished);
			}

			if (this._Listener != null)
				this._Listener.OnSolutionParsed();
		}

		/// <summary>
		/// The project is marked parsed only when a listener is set, and then it is reported.
		/// </summary>
		private void ehProjectParseFinished(object sender, EventArgs e) {
			ProjectParsedMarker prjMarker = sender as ProjectParsedMarker;
			if (prjMarker != null) {
				prjMarker.Processed -= new EventHandler(this.ehProjectParseFinished);
			}

			if (this._Listener != null) {
				ProjectElement project = prjMarker.Project as ProjectElement;
				if (project != null)
					project.ProjectIsParsed = true;

				this._Listener.OnProjectParsed(project);
			}
		}

		#region ISolutionProcessor Implementation
		void ISolutionProcessor.ProcessSolution(SolutionElement solution) {
			this.ParseSolution(solution);
		}

		/// <summary>
		/// Clears the parsed flag so the project reads as unparsed until its marker fires.
		/// </summary>
		void ISolutionProcessor.ProcessProject(ProjectElement project) {
			if (project != null)
				project.ProjectIsParsed = false;
			this.ParseProject(project);
		}

		void ISolutionProcessor.ProcessFiles(NodeList files) {
			this.ParseFiles(files);
		}
		#endregion

		/// <summary>
		/// Queues every project in the solution, each followed by its own marker, and queues the
		/// solution marker last, behind all project markers.
		/// </summary>
		public void ParseSolution(SolutionElement solution) {
			if (solution == null)
				return;
			SolutionParsedMarker solMarker = new SolutionParsedMarker();
			solMarker.Processed += new EventHandler(this.ehSolutionParseFinished);

			NodeList nodes = solution.ProjectElements;
			if (nodes == null)
				return;

			int nodsLength = nodes.Count;
			for (int i = 0; i < nodsLength; i++) {
				ProjectElement project = nodes[i] as ProjectElement;
				if (project != null)
					this.ParseProject(project);
			}
			this._WorkerThread.AddFile(solMarker);
		}

		/// <summary>
		/// Queues the project's work first, then its marker, so the marker sits behind that work.
		/// </summary>
		public void ParseProject(ProjectElement project) {
			ProjectParsedMarker prjMarker = new ProjectParsedMarker(project);
			prjMarker.Processed += new EventHandler(this.ehProjectParseFinished);
			this._WorkerThread.AddProject(project);
			this._WorkerThread.AddFile(prjMarker);
		}

		public void ParseFiles(NodeList files) {
			this._WorkerThread.AddFiles(files);
		}
	}
}
