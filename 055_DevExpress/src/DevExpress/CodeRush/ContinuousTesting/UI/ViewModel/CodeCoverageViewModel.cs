using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using DevExpress.CodeRush.ContinuousTesting.Core;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.ContinuousTesting.UI.ViewModel {
	/// <summary>
	/// The code coverage window's model: the methods the test runs reached that match the filter (by name or file,
	/// ignoring case), taken again when the coverage changes; the selected method with the tests that reach it.
	/// </summary>
	public class CodeCoverageViewModel : ViewModelBase {
		IContinuousTestingEngine engine;
		SynchronizationContext context;
		IMethodInfo selectedMethod;
		string filter = string.Empty;

		public ObservableCollection<IMethodInfo> Methods { get; } = new ObservableCollection<IMethodInfo>();
		public ObservableCollection<IMethodInfo> CoveringTests { get; } = new ObservableCollection<IMethodInfo>();

		public IMethodInfo SelectedMethod {
			get { return selectedMethod; }
			set {
				SetProperty(ref selectedMethod, value);
				RefreshCoveringTests();
			}
		}

		public string Filter {
			get { return filter; }
			set {
				if (SetProperty(ref filter, value ?? string.Empty))
					Refresh();
			}
		}

		IContinuousTestingService Service {
			get { return engine?.ContinuousTestingService; }
		}

		public void Initialize(IContinuousTestingEngine engine) {
			Close();
			this.engine = engine;
			context = SynchronizationContext.Current ?? new SynchronizationContext();
			if (Service != null)
				Service.Changed += OnCoverageChanged;
			Refresh();
		}

		public void Close() {
			if (Service != null)
				Service.Changed -= OnCoverageChanged;
			engine = null;
		}

		void OnCoverageChanged(object sender, EventArgs e) {
			context.Send(state => Refresh(), null);
		}

		/// <summary>Selects the method (clearing a filter that hides it), so that its covering tests are listed.</summary>
		public void LocateActive(IMethodInfo info) {
			if (info == null)
				return;
			if (!Matches(info))
				Filter = string.Empty;
			SelectedMethod = Methods.FirstOrDefault(method => method.Name == info.Name);
		}

		/// <summary>Opens the selected method's file at its first line.</summary>
		public void NavigateToSelected() {
			if (SelectedMethod == null || engine?.NavigationService == null)
				return;
			engine.NavigationService.NavigateTo(SelectedMethod.FilePath, SelectedMethod.SequencesSpan.Start.Line, SelectedMethod.SequencesSpan.Start.Character);
		}

		bool Matches(IMethodInfo method) {
			return filter.Length == 0 || new[] { method.Name, method.FilePath }.Any(text => text != null && text.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0);
		}

		void Refresh() {
			string selected = SelectedMethod?.Name;
			Methods.Clear();
			foreach (IMethodInfo method in (Service?.Methods ?? new IMethodInfo[0]).Where(Matches).OrderBy(method => method.Name))
				Methods.Add(method);
			SelectedMethod = Methods.FirstOrDefault(method => method.Name == selected);
		}

		void RefreshCoveringTests() {
			CoveringTests.Clear();
			foreach (IMethodInfo test in (Service?.GetCoveringTests(selectedMethod) ?? new IMethodInfo[0]).OrderBy(test => test.Name))
				CoveringTests.Add(test);
		}
	}
}
