/*
 * Opens a solution file from disk, parses it and caches the resulting SolutionElement for later
 * reads. The first read through Solution or GetSolution picks a loader by scanning the file's
 * header line, loads the solution with or without the stored configuration and platform,
 * optionally loads referenced assemblies, parses the solution through a SolutionParseController,
 * and then synchronizes project symbols. While parsing, the class acts as its own parse listener:
 * the progress callback is held in a field only while ParseSolution runs, so OnProjectParsed and
 * OnSolutionParsed report progress then and stay silent at other times. CloseSolution drops the
 * cache so the next read opens the file again.
 */
namespace DevExpress.ZenmeRix.StandAlone {
	using System;
	using System.IO;

	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.Common;

	public class TestSolutionInfo : ISolutionParseControllerListener {

		private string _Path;
		/// <summary>
		/// Cached result; null until an open produces a solution, and null again after
		/// CloseSolution.
		/// </summary>
		private SolutionElement _SolutionElement;
		/// <summary>
		/// When true, OpenSolution skips loading assembly references and goes straight to parsing.
		/// </summary>
		private bool _SkipMetadataLoading;
		private string _Configuration;
		private string _Platform;
		/// <summary>
		/// Set only for the duration of ParseSolution so the listener methods can report progress;
		/// null at all other times.
		/// </summary>
		IProgressCallback _ProgressCallBack;

		/// <summary>
		/// Loads metadata and leaves configuration and platform empty, so the solution is loaded
		/// with the loader's default overload.
		/// </summary>
		public TestSolutionInfo(string path)
			: this(path, false) {
		}

		public TestSolutionInfo(string path, string configuration, string platform)
			: this(path, false, configuration, platform) {
		}

		public TestSolutionInfo(string path, bool skipMetadataLoading)
			: this(path, skipMetadataLoading, string.Empty, string.Empty) {
		}

		public TestSolutionInfo(string path, bool skipMetadataLoading, string configuration, string platform) {
			_Path = path;
			_SkipMetadataLoading = skipMetadataLoading;
			_Configuration = configuration;
			_Platform = platform;
		}

		/// <summary>
		/// Opens without progress reporting and without any cancellation check.
		/// </summary>
		private SolutionElement OpenSolution(string path) {
			return OpenSolution(path, null);
		}

		/// <summary>
		/// Returns null when the file has no recognizable header or when progress reports
		/// cancellation after loading; a null result leaves the cache empty, so a later read tries
		/// again.
		/// </summary>
		private SolutionElement OpenSolution(string path, IProgressCallback progress) {
			SolutionLoaderBase solutionLoader = GetSolutionLoader(path);
			if (solutionLoader == null)
				return null;
			SolutionElement solution = null;
			// The overload taking configuration and platform is used only when both are non-empty;
			// for example, a configuration of "Debug" with an empty platform still uses the
			// default load.
			if (String.IsNullOrEmpty(_Configuration) || String.IsNullOrEmpty(_Platform))
				solution = solutionLoader.LoadFrom(path, progress);
			else
				solution = solutionLoader.LoadFrom(path, _Configuration, _Platform, progress);
			// This is the only cancellation check before symbol synchronization; the assembly
			// loading and parsing below run without one.
			if (progress != null && progress.Canceled)
				return null;
			if (!_SkipMetadataLoading) {
				// prepare assembly references
				AssemblyReferenceManager.Instance.SetParentSolution(solution);
				if (progress != null) {
					progress.Message("Loading referenced assemblies...");
					// The range is the assembly count, so each per-assembly callback's
					// UpdateProgress advances one step.
					progress.Start(AssemblyReferenceManager.Instance.Assemblies.Count);
					progress.ProgressMessage("Loading assemblies");
				}
				AssemblyReferenceManager.Instance.LoadAllAssembliesWithCallback(
					delegate(string assemblyName) {
						if (progress != null) {
							progress.Message("Loading assembly: {0}", assemblyName);
							progress.UpdateProgress();
						};
					});
			}
			// Exposes progress to the listener callbacks; the range restarts at the project count,
			// so each OnProjectParsed call advances one step.
			_ProgressCallBack = progress;
			if (progress != null)
				progress.Start(solution.ProjectElements.Count);
			SolutionParseController parseController = new SolutionParseController(this);
			try {
				parseController.ParseSolution(solution);
			} finally {
				_ProgressCallBack = null;
			}
			// Runs after the callback field is cleared and receives progress directly instead.
			SyncProjectSymbols(solution, progress);
			return solution;
		}

		private static string FindSolutionFormatLine(StreamReader reader) {
			int linesToCheck = 10; // the string should be no further than 10th line
			bool found = false;
			string formatLine = reader.ReadLine();
			for (; formatLine != null && linesToCheck > 0; linesToCheck--, formatLine = reader.ReadLine()) {
				if (formatLine.IndexOf("Microsoft Visual Studio Solution File") >= 0) {
					found = true;
					break;
				}
			}
			// On a match the loop breaks before reading again, so formatLine still holds the
			// matching line.
			if (found)
				return formatLine;
			return null;
		}

		/// <summary>
		/// Substring tests run in the order shown, and the first match decides. Only a line
		/// containing 8.00 yields the Vs2003 loader; every other line, including one with none of
		/// these numbers, yields the Vs2005 loader. Being virtual, the mapping can be overridden.
		/// </summary>
		protected virtual SolutionLoaderBase CreateSolutionLoader(string format) {
			if (format.IndexOf("7.00") >= 0) {
				return new Vs2005SolutionLoader();
			}
			if (format.IndexOf("8.00") >= 0) {
				return new Vs2003SolutionLoader();
			}
			if (format.IndexOf("9.00") >= 0) {
				return new Vs2005SolutionLoader();
			}
			if (format.IndexOf("10.00") >= 0) {
				return new Vs2005SolutionLoader();
			}
			if (format.IndexOf("11.00") >= 0) {
				return new Vs2005SolutionLoader();
			}
			if (format.IndexOf("12.00") >= 0) {
				return new Vs2005SolutionLoader();
			}
			return new Vs2005SolutionLoader();
		}

		private SolutionLoaderBase GetSolutionLoader(string path) {
			// The StreamReader constructor throws if the path cannot be opened; the reader is
			// disposed when this method returns the chosen loader.
			using (StreamReader reader = new StreamReader(path)) {
				string formatLine = FindSolutionFormatLine(reader);
				if (formatLine == null)
					return null;

				return CreateSolutionLoader(formatLine);
			}
		}

		/// <summary>
		/// Restarts progress at the project count and syncs the projects in order. On cancellation
		/// it returns at once and leaves the later projects unsynced.
		/// </summary>
		private void SyncProjectSymbols(SolutionElement solution, IProgressCallback progress) {
			if (solution == null)
				return;
			NodeList projects = solution.ProjectElements;
			int count = projects.Count;
			if (count == 0)
				return;
			if (progress != null) {
				progress.Start(count);
				progress.ProgressMessage("Build project symbols");
			}
			for (int i = 0; i < count; i++) {
				if (progress != null && progress.Canceled)
					return;
				ProjectElement project = (ProjectElement)projects[i];
				if (progress != null) {
					progress.Message("Synchronize project symbols for '{0}'", project.Name);
					progress.UpdateProgress();
				}
				project.SyncProjectSymbolsAfterWait();
			}
		}


		/// <summary>
		/// Closes the cached solution and clears the cache; does nothing when no solution is
		/// cached.
		/// </summary>
		public void CloseSolution() {
			if (_SolutionElement != null) {
				_SolutionElement.CloseSolution();
				_SolutionElement = null;
			}
		}

		/// <summary>
		/// Progress is used only on the call that actually opens the solution; once a solution is
		/// cached, the argument is ignored.
		/// </summary>
		public SolutionElement GetSolution(IProgressCallback progress) {
			if (_SolutionElement == null)
				_SolutionElement = OpenSolution(Path, progress);
			return _SolutionElement;
		}

		/// <summary>
		/// The same lazy open as GetSolution, but with no progress reporting and no cancellation.
		/// </summary>
		public SolutionElement Solution {
			get {
				if (_SolutionElement == null)
					_SolutionElement = OpenSolution(Path);
				return _SolutionElement;
			}
		}
		/// <summary>
		/// True only after an open has produced a solution, not merely after an attempt.
		/// </summary>
		public bool IsSolutionParsed { get { return _SolutionElement != null; } }
		public string Path { get { return _Path; } }

		/// <summary>
		/// Changing the configuration or platform after a solution is cached has no effect until
		/// CloseSolution forces a reopen.
		/// </summary>
		public string Configuration {
			get { return _Configuration; }
			set { _Configuration = value; }
		}

		public string Platform {
			get { return _Platform; }
			set { _Platform = value; }
		}

		#region ISolutionParseControllerListener

		/// <summary>
		/// Reports only while ParseSolution runs inside OpenSolution; at other times the field is
		/// null and the call returns.
		/// </summary>
		void ISolutionParseControllerListener.OnProjectParsed(ProjectElement project) {
			if (_ProgressCallBack == null)
				return;
			_ProgressCallBack.Message("Project '{0}' parsed", project.Name);
			_ProgressCallBack.UpdateProgress();
		}

		/// <summary>
		/// Only posts a message; it does not advance the progress count.
		/// </summary>
		void ISolutionParseControllerListener.OnSolutionParsed() {
			if (_ProgressCallBack == null)
				return;
			_ProgressCallBack.Message("Solution parsed");
		}
		#endregion
	}
}
