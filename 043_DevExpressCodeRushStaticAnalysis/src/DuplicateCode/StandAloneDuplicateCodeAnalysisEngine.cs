/*
 * Runs duplicate-code analysis outside the IDE by putting this class in front of a
 * DuplicateCodeEngine and registering it with DuplicateCodeService when it is built. Start
 * registers the C# parser services and the settings, then creates the engine, so every search or
 * queued task assumes Start has already run. A search first queues a task that opens the solution
 * on the engine and then asks the engine for an async search. ForceAnalysis asks for a .sln file,
 * drops the held solution and queues the work. Its callback stores the analysed solution and the
 * result in shared fields and raises the result and stop events.
 */
using System;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Threading;
using DevExpress.ZenmeRix.StandAlone;
using DevExpress.ZenmeRix.StandAlone.CodeAnalysis;
using System.Diagnostics;
using System.Windows.Forms;
using DevExpress.CodeRush.UserControls;

namespace DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode {
	public class StandAloneDuplicateCodeAnalysisEngine : IDuplicateCodeAnalysisEngine {
		/// <summary>
		/// Set only by ParseSolution, which replaces it on every call; Stop closes the solution it
		/// holds and clears it.
		/// </summary>
		FileSolutionInfo _SolutionInfo;
		IStringService _StringService;
		/// <summary>
		/// Non-null from Start until Stop, and IsActive reports exactly that.
		/// </summary>
		DuplicateCodeEngine _Engine;
		DuplicateCodeSearchTaskResult _CurrentResult;
		/// <summary>
		/// Cache read by BeginSolutionAnalysis and FindSourceFile. It is cleared by
		/// EndSolutionAnalysis and ResetState and set by the ForceAnalysis callbacks.
		/// </summary>
		SolutionElement _CurrentSolution;

		public StandAloneDuplicateCodeAnalysisEngine() {
			// Registration happens inside the constructor, so each new instance is handed to the
			// service as soon as it exists.
			DuplicateCodeService.RegisterDuplicateCodeEngine(this);
		}

		SolutionElement ParseSolution(string solutionPath, ITaskProgress progress) {
			_SolutionInfo = new FileSolutionInfo(solutionPath);
			return _SolutionInfo.Load(progress);
		}
		/// <summary>
		/// Options are read fresh on each call, but only the analysis level reaches the provider,
		/// which is registered through a static member of DuplicateCodeEngine.
		/// </summary>
		protected void SetSettingsProvider() {
			StandAloneDuplicateCodeOptions options = StandAloneDuplicateCodeOptions.LoadOptions();
			DuplicateCodeEngine.RegisterSettingsProvider(new DuplicateCodeSettingsProvider { Level = options.AnalysisLevel });
		}

		protected virtual void OnStarted() {
			OnStarted(this, EventArgs.Empty);
		}

		protected virtual void OnStarted(object sender, EventArgs e) {
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// the call cannot cause a null invocation.
			EventHandler temp = Started;
			if(temp != null)
				temp(sender, e);
		}

		protected virtual void OnStopped() {
			OnStopped(this, EventArgs.Empty);
		}

		protected virtual void OnStopped(object sender, EventArgs e) {
			EventHandler temp = Stopped;
			if(temp != null)
				temp(sender, e);
		}

		protected virtual void OnSuspended() {
			if(Suspended != null)
				Suspended(this, EventArgs.Empty);
		}

		protected virtual void OnResumed() {
			if(Resumed != null)
				Resumed(this, EventArgs.Empty);
		}

		/// <summary>
		/// A cancelled dialog returns null, and both ForceAnalysis overloads treat that as a signal
		/// to do nothing. On a chosen file, any active solution in the source model service is
		/// closed and re-pointed at that path before the new info is returned.
		/// </summary>
		public ISolutionInfo GetSolutionInfo() {
			string filename;
			using(OpenFileDialog dlg = new OpenFileDialog()) {
				dlg.Filter = "Solution file|*.sln";
				if(dlg.ShowDialog() != DialogResult.OK)
					return null;
				filename = dlg.FileName;
			}

			if(ParserServices.SourceModelService != null) {
				SolutionElement activeSolution = ParserServices.SourceModelService.ActiveSolution;
				if(activeSolution != null) {
					activeSolution.CloseSolution();
					activeSolution.SetFilePath(filename);
				}
			}
			return new FileSolutionInfo(filename);
		}

		/// <summary>
		/// While a solution is cached, the given solutionInfo is ignored and the cached one comes
		/// back. A new load happens only after EndSolutionAnalysis.
		/// </summary>
		public SolutionElement BeginSolutionAnalysis(ITaskProgress progress, ISolutionInfo solutionInfo) {
			if(_CurrentSolution != null)
				return _CurrentSolution;
			_CurrentSolution = solutionInfo.Load(progress);
			return _CurrentSolution;
		}

		public void EndSolutionAnalysis() {
			_CurrentSolution = null;
		}
		#region IDuplicateCodeAnalysisEngine  Members

		public event EventHandler NewResultsWereFound;
		public event EventHandler Started;
		public event EventHandler Stopped;

		/// <summary>
		/// The order matters here: the string service is read only after the parser services are
		/// registered, and Started is raised only once the engine has been started.
		/// </summary>
		public void Start() {
			ParserServicesManager.Instance.Register(LanguageID.CSharp, Core.VisualStudioVersion.Comet);
			SetSettingsProvider();
			_StringService = ParserServices.StringService;
			_Engine = new DuplicateCodeEngine();
			_Engine.Start();
			OnStarted();
		}

		/// <summary>
		/// The engine and the parsed solution are released only when present, while the parser
		/// services are unregistered and Stopped is raised on every call.
		/// </summary>
		public void Stop() {
			if(_Engine != null) {
				_Engine.Stop();
				_Engine = null;
			}
			if(_SolutionInfo != null) {
				if(_SolutionInfo.Solution != null)
					_SolutionInfo.Solution.CloseSolution();
				_SolutionInfo = null;
			}
			ParserServicesManager.Instance.UnRegister();
			OnStopped();
		}

		public ITaskSyncObject SearchForDuplicateCodeAsync(string solutionPath, ITaskProgress progress, Action<DuplicateCodeSearchTaskResult> callback) {
			// The int argument is not used. If parsing yields null, the solution is not opened,
			// but the search below is still requested.
			Action<int> firstAction = a => {
				SolutionElement solution = ParseSolution(solutionPath, progress);
				if(solution == null) return;

				_Engine.OpenSolution(solution, progress);
			};

			_Engine.EnqueueTask(firstAction, 0);
			return _Engine.SearchForDuplicateCodeAsync(progress, callback);
		}

		/// <summary>
		/// The solution is opened in a task queued before the search is requested. The caller's
		/// callback is wrapped so that unused source-model and assembly-reference data is released
		/// before the result is passed on.
		/// </summary>
		public ITaskSyncObject SearchForDuplicateCodeAsync(SolutionElement solution, ITaskProgress progress, Action<DuplicateCodeSearchTaskResult> callback) {
			Action<int> firstAction =
				a => {
					_Engine.OpenSolution(solution, progress);
				};

			_Engine.EnqueueTask(firstAction, 0);
			Action<DuplicateCodeSearchTaskResult> callbackWrapper =
				result => {
					foreach(ProjectElement project in solution.AllProjects)
						project.SourceModel.RemoveUnusedData(false);
					AssemblyReferenceManager.Instance.RemoveUnusedData(false);

					callback(result);
				};
			return _Engine.SearchForDuplicateCodeAsync(progress, callbackWrapper);
		}

		/// <summary>
		/// Turns the parameterless action into the Action&lt;int&gt; the engine queue expects. A
		/// null action is queued as a no-op.
		/// </summary>
		public void EnqueueTask(SimpleAction taskAction) {
			Action<int> enqueueTaskAction =
				a => {
					if(taskAction != null)
						taskAction();
				};
			_Engine.EnqueueTask(enqueueTaskAction, 0);
		}

		/// <summary>
		/// Blocks until the returned task signals. If no task comes back, it returns at once
		/// without waiting.
		/// </summary>
		public void SearchForDuplicateCode(string solutionPath, ITaskProgress progress, Action<DuplicateCodeSearchTaskResult> callback) {
			ITaskSyncObject task = SearchForDuplicateCodeAsync(solutionPath, progress, callback);
			if(task != null)
				task.WaitOne();
		}

		public void SearchForDuplicateCode(SolutionElement solutionElement, ITaskProgress progress, Action<DuplicateCodeSearchTaskResult> callback) {
			ITaskSyncObject task = SearchForDuplicateCodeAsync(solutionElement, progress, callback);
			if(task != null)
				task.WaitOne();
		}

		public void ShowCode(INodeInfo nodeInfo) {
			if(nodeInfo != null)
				ShowCode(nodeInfo.File, nodeInfo.Range);
		}

		public void ShowCodeAndHint(INodeInfo nodeInfo) {
			ShowCode(nodeInfo.File, nodeInfo.Range);
		}

		/// <summary>
		/// Opens the file with whatever the shell associates with it. The range is used only to
		/// reject empty selections, and a missing file returns silently.
		/// </summary>
		public void ShowCode(SourceFile file, SourceRange range) {
			if(file == null || range.IsEmpty)
				return;
			string path = file.Name;
			if(!System.IO.File.Exists(path)) return;
			try {
				Process.Start(new ProcessStartInfo(path));
			}
			catch {
				MessageBox.Show(String.Format("File {0} failed to open, please try to open it manually.", path));
			}
		}

		public void ShowCodeAndHint(SourceFile file, SourceRange range) {
			ShowCode(file, range);
		}

		public virtual void ShowOptions(System.Windows.Forms.IWin32Window parent) {
		}

		protected DuplicateCodeOptions GetOptions() {
			StandAloneDuplicateCodeOptions options = StandAloneDuplicateCodeOptions.LoadOptions();
			return options.ToDuplicateCodeOptions();
		}

		public IStringService StringService {
			get { return _StringService; }
		}

		public bool IsActive {
			get { return _Engine != null; }
		}

		public virtual void NewResultsFound(DuplicateCodeSearchTaskResult result) {
			if(NewResultsWereFound != null)
				NewResultsWereFound(this, EventArgs.Empty);
		}

		/// <summary>
		/// Stop and Start raise Stopped and then Started. The cached solution and result are
		/// cleared only after the new engine is running.
		/// </summary>
		public void ResetState() {
			Stop();
			Start();
			_CurrentSolution = null;
			_CurrentResult = null;
		}
		#endregion

		public SourceFile FindSourceFile(string filePath) {
			if(_CurrentSolution == null) return null;
			return _CurrentSolution.FindSourceFile(filePath);
		}

		public bool CheckChangesWereMadeSinceLastCheck() {
			return false;
		}

		public void ForceAnalysis() {
			ForceAnalysis(null);
		}

		/// <summary>
		/// Given a solution, no dialog is shown and the queued task skips BeginSolutionAnalysis.
		/// With null, the dialog decides, and cancelling returns before any event is raised.
		/// </summary>
		public void ForceAnalysis(ITaskProgress progress, SolutionElement solution) {
			IDuplicateCodeAnalysisEngine engine = (IDuplicateCodeAnalysisEngine)this;
			ISolutionInfo solutionInfo = null;
			if(solution == null) {
				solutionInfo = engine.GetSolutionInfo();
				if(solutionInfo == null)
					return;
			}
			// Closes the solution the engine already holds, and drops the cached one, before a new
			// analysis begins.
			if(_Engine != null)
				_Engine.CloseSolution();
			EndSolutionAnalysis();

			// Raised on the calling thread before the work is queued.
			OnAnalysisStarted();

			Action<DuplicateCodeSearchTaskResult> duplicateCodeSearchTaskFinishedCallBack =
				(result) => {
				engine.EndSolutionAnalysis();

				_CurrentSolution = solution;
				_CurrentResult = result;

				NewResultsFound(result);

				OnAnalysisStopped();
			};
			// Runs as an engine task. On any exception the message is shown and the finish
			// callback gets a null result, so AnalysisStopped still fires and the stored result
			// becomes null.
			SimpleAction beginAnalysisAction = () => {
				try {
					if(solution == null)
						solution = engine.BeginSolutionAnalysis(progress, solutionInfo);

					engine.SearchForDuplicateCodeAsync(solution, progress, duplicateCodeSearchTaskFinishedCallBack);
				}
				catch(Exception e) {
					progress.ShowMessage(e.Message);

					if(duplicateCodeSearchTaskFinishedCallBack != null)
						duplicateCodeSearchTaskFinishedCallBack(null);
				}
			};
			engine.EnqueueTask(beginAnalysisAction);
		}

		/// <summary>
		/// Always asks for a solution file; otherwise it follows the two-argument overload, and
		/// progress is null-checked before showing an error.
		/// </summary>
		public void ForceAnalysis(ITaskProgress progress) {
			IDuplicateCodeAnalysisEngine engine = (IDuplicateCodeAnalysisEngine)this;
			ISolutionInfo solutionInfo = engine.GetSolutionInfo();
			if(solutionInfo == null)
				return;
			if(_Engine != null)
				_Engine.CloseSolution();
			EndSolutionAnalysis();

			OnAnalysisStarted();
			// Declared before both lambdas, so the value assigned inside the queued task is the
			// one the finish callback stores.
			SolutionElement solution = null;
			Action<DuplicateCodeSearchTaskResult> duplicateCodeSearchTaskFinishedCallBack =
				(result) => {
				engine.EndSolutionAnalysis();

				_CurrentSolution = solution;
				_CurrentResult = result;

				NewResultsFound(result);

				OnAnalysisStopped();
			};
			SimpleAction beginAnalysisAction = () => {
				try {
					solution = engine.BeginSolutionAnalysis(progress, solutionInfo);
					engine.SearchForDuplicateCodeAsync(solution, progress, duplicateCodeSearchTaskFinishedCallBack);
				}
				catch(Exception e) {
					if(progress != null)
						progress.ShowMessage(e.Message);

					if(duplicateCodeSearchTaskFinishedCallBack != null)
						duplicateCodeSearchTaskFinishedCallBack(null);
				}
			};
			engine.EnqueueTask(beginAnalysisAction);
		}

		/// <summary>
		/// Null until an analysis finishes, and null again after a failed run or ResetState.
		/// </summary>
		public DuplicateCodeSearchTaskResult GetCurrentResults() {
			return _CurrentResult;
		}

		public SolutionElement GetCurrentResultsSolution() {
			return _CurrentSolution;
		}

		protected virtual void OnAnalysisStarted() {
			if(AnalysisStarted != null) {
				AnalysisStarted(this, EventArgs.Empty);
			}
		}

		protected virtual void OnAnalysisStopped() {
			if(AnalysisStopped != null) {
				AnalysisStopped(this, EventArgs.Empty);
			}
		}

		protected virtual void OnDuplicateCodeItemsRemoved(DuplicateCodeItemsRemovedEventArgs args) {
			if(DuplicateCodeItemsRemoved != null)
				DuplicateCodeItemsRemoved(this, args);
		}

		/// <summary>
		/// Both capability flags are fixed at false for this engine.
		/// </summary>
		public bool CanConsolidateCode {
			get { return false; }
		}

		public bool CanSortClustersByConsolidationAvailability {
			get { return false; }
		}

		public event EventHandler AnalysisStarted;
		public event EventHandler AnalysisStopped;
		public event RemovedDuplicateItemsEventHandler DuplicateCodeItemsRemoved;

		public event EventHandler Suspended;

		public event EventHandler Resumed;
	}
}
