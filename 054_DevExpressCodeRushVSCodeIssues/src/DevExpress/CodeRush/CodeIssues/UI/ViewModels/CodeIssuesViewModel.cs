using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using DevExpress.CodeRush.CodeIssues.Core;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Mvvm;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.CodeIssues.UI.ViewModels {
	/// <summary>
	/// The code issues window's model: the engine's issues that match the filter (by message, id or file, ignoring
	/// case), taken again when the engine reports a change while the window is visible, and when it is shown; the
	/// selected issue, stepped to the next or previous one.
	/// </summary>
	public class CodeIssuesViewModel : ViewModelBase, ICodeIssuesViewModel {
		ICodeIssuesEngine engine;
		SynchronizationContext context;
		CodeIssue selectedIssue;
		string filter = string.Empty;
		bool isVisible = true;

		public ObservableCollection<CodeIssue> Issues { get; } = new ObservableCollection<CodeIssue>();

		public CodeIssue SelectedIssue {
			get { return selectedIssue; }
			set { SetProperty(ref selectedIssue, value); }
		}

		public string Filter {
			get { return filter; }
			set {
				if (SetProperty(ref filter, value ?? string.Empty))
					Refresh();
			}
		}

		public void RegisterService(object service) {
			ServiceContainer.RegisterService(service);
		}

		public void Start(ICodeIssuesEngine engine) {
			Stop();
			this.engine = engine;
			context = SynchronizationContext.Current ?? new SynchronizationContext();
			if (engine != null)
				engine.IssuesChanged += OnIssuesChanged;
			Refresh();
		}

		public void Stop() {
			if (engine != null)
				engine.IssuesChanged -= OnIssuesChanged;
			engine = null;
		}

		void OnIssuesChanged(object sender, EventArgs e) {
			if (isVisible)
				context.Post(state => Refresh(), null);
		}

		public void OnVisibleChanged(bool oldValue, bool newValue) {
			isVisible = newValue;
			if (newValue && !oldValue)
				Refresh();
		}

		bool Matches(CodeIssue issue) {
			return filter.Length == 0 || new[] { issue.Message, issue.Id, issue.FilePath }.Any(text => text != null && text.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0);
		}

		void Refresh() {
			CodeIssue selected = SelectedIssue;
			Issues.Clear();
			foreach (CodeIssue issue in (engine?.Issues ?? new CodeIssue[0]).Where(Matches))
				Issues.Add(issue);
			SelectedIssue = Issues.FirstOrDefault(issue => selected != null && issue.FilePath == selected.FilePath && issue.Span == selected.Span && issue.Id == selected.Id);
		}

		async void Analyze(IEnumerable<Document> documents) {
			if (engine == null || documents == null)
				return;
			try {
				await engine.AnalyzeAsync(documents.ToArray());
			}
			catch (Exception e) {
				Log.SendException(e);
			}
		}

		public void AnalyzeActiveSolution() {
			Analyze(engine?.GetActiveSolution()?.Projects.SelectMany(project => project.Documents));
		}

		public void AnalyzeActiveProject() {
			AnalyzeProject(engine?.GetActiveProject());
		}

		public void AnalyzeActiveDocument() {
			AnalyzeDocument(engine?.GetActiveDocument());
		}

		public void AnalyzeProject(Project project) {
			Analyze(project?.Documents);
		}

		public void AnalyzeDocument(Document document) {
			Analyze(document == null ? null : new[] { document });
		}

		int SelectedIndex => SelectedIssue == null ? -1 : Issues.IndexOf(SelectedIssue);

		public bool CanSelectNextLocation() {
			return SelectedIndex < Issues.Count - 1;
		}

		public bool CanSelectPreviousLocation() {
			return SelectedIndex > 0;
		}

		public object SelectNextLocation() {
			if (CanSelectNextLocation())
				SelectedIssue = Issues[SelectedIndex + 1];
			return SelectedIssue;
		}

		public object SelectPreviousLocation() {
			if (CanSelectPreviousLocation())
				SelectedIssue = Issues[SelectedIndex - 1];
			return SelectedIssue;
		}
	}
}
