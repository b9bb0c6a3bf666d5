/*
 * Loads a solution from the path given at construction and relays the parser's progress reports to
 * the caller's ITaskProgress. Each Load closes any previous TestSolutionInfo and creates a new one
 * for the path. It then passes this object as the IProgressCallback to GetSolution and reports the
 * parse time. The callback members forward only while _TaskProgress is set, which happens only
 * inside ParseSolution. IsSolutionParsed and Solution read from the latest TestSolutionInfo, so
 * both report nothing before the first Load.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Win32;

namespace DevExpress.ZenmeRix.StandAlone.CodeAnalysis {
	public class FileSolutionInfo : ISolutionInfo, IProgressCallback {
		string _SolutionFilePath;
		ITaskProgress _TaskProgress;
		TestSolutionInfo _TestSolutionInfo;
		public FileSolutionInfo(string solutionFilePath) {
			_SolutionFilePath = solutionFilePath;
		}
		private SolutionElement ParseSolution(string solutionPath, ITaskProgress progress) {
			// Each call replaces the held TestSolutionInfo, so the old one is closed first.
			if (_TestSolutionInfo != null) {
				_TestSolutionInfo.CloseSolution();
			}
			_TestSolutionInfo = new TestSolutionInfo(solutionPath);
			HighResolutionTimer ht = HighResolutionTimer.StartNew();
			if (progress != null)
				progress.ShowMessage("Parsing solution...");
			// Set before GetSolution so that the parser's callbacks on this object reach the
			// caller. It is cleared afterward, so callbacks outside a parse are dropped.
			_TaskProgress = progress;
			SolutionElement result = _TestSolutionInfo.GetSolution(this);
			double duration = ht.Stop();
			if (progress != null) {
				progress.ShowMessage(String.Format("Done in {0} sec.", duration));
				progress.ShowMessage(String.Empty);
			}
			_TaskProgress = null;
			return result;
		}
		#region ISolutionInfo Members

		public SolutionElement Load(ITaskProgress progress) {
			return ParseSolution(_SolutionFilePath, progress);
		}
		public bool IsSolutionParsed {
			get { return _TestSolutionInfo != null && _TestSolutionInfo.IsSolutionParsed; }
		}
		public SolutionElement Solution {
			get {
				if (IsSolutionParsed)
					return _TestSolutionInfo.Solution;
				return null;
			}
		}
		#endregion
		#region IProgressCallback Members
		void IProgressCallback.Message(string message) {
			if (_TaskProgress == null)
				return;
			_TaskProgress.ShowMessage(message);
		}

		void IProgressCallback.Message(string format, params string[] args) {
			if (_TaskProgress == null)
				return;
			_TaskProgress.ShowMessage(String.Format(format, args));
		}

		void IProgressCallback.Start(int count) {
			if (_TaskProgress == null)
				return;
			_TaskProgress.Start(count);
		}
		void IProgressCallback.UpdateProgress() {
			if (_TaskProgress == null)
				return;
			_TaskProgress .UpdateProgress();
		}

		void IProgressCallback.ProgressMessage(string msg) {
			if (_TaskProgress == null)
				return;
			_TaskProgress.ProgressMessage(msg);
		}

		/// <summary>
		/// With no progress attached, parsing is never reported as cancelled.
		/// </summary>
		bool IProgressCallback.Canceled {
			get { return _TaskProgress != null && _TaskProgress.IsCancelled; }
		}
		#endregion
	}
}
