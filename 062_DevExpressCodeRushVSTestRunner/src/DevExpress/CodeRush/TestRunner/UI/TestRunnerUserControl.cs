using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.CodeRush.TestRunner.Core;
using DevExpress.CodeRush.TestRunner.Data;
using DevExpress.CodeRush.TestRunner.UI.Helpers;
using DevExpress.CodeRush.TestRunner.UI.ResultControl;
using DevExpress.CodeRush.Wpf.Controls;

namespace DevExpress.CodeRush.TestRunner.UI {
	/// <summary>
	/// The test runner's window content: a search box over the list of the service's tests (by full name, coloured by
	/// state, filtered by the search text), and a line that sums up their outcomes. The list follows the service's
	/// changes; a double click or Enter on a test asks to show its source.
	/// </summary>
	public class TestRunnerUserControl : UserControl {
		readonly SearchTextBox searchBox = new SearchTextBox();
		readonly ListBox testList = new ListBox();
		readonly TextBlock summaryText = new TextBlock { Margin = new Thickness(2) };
		ITestRunnerService service;
		IOutcomeCollector collector;
		string filter = string.Empty;

		public TestRunnerUserControl() {
			var panel = new DockPanel();
			DockPanel.SetDock(searchBox, Dock.Top);
			DockPanel.SetDock(summaryText, Dock.Bottom);
			panel.Children.Add(searchBox);
			panel.Children.Add(summaryText);
			panel.Children.Add(testList);
			Content = panel;
			searchBox.PerformSearch += (sender, e) => { filter = e.SearchText; Refresh(); };
			testList.MouseDoubleClick += (sender, e) => NavigateToSelected();
			testList.KeyDown += (sender, e) => {
				if (e.Key == Key.Enter)
					NavigateToSelected();
			};
		}

		/// <summary>Whether the window may offer to debug tests.</summary>
		public bool IsDebugAllowed { get; set; }

		public event EventHandler<NavToSourceEventArgs> NavigateToSource;

		public void Initialize(ITestRunnerService service, IOutcomeCollector collector) {
			if (this.service != null)
				this.service.TestsChanged -= OnTestsChanged;
			this.service = service;
			this.collector = collector;
			if (service != null)
				service.TestsChanged += OnTestsChanged;
			Refresh();
		}

		void OnTestsChanged(object sender, EventArgs e) {
			if (Dispatcher.CheckAccess())
				Refresh();
			else
				Dispatcher.BeginInvoke(new Action(Refresh));
		}

		static ColorElement GetColorElement(TestInfoState state) {
			switch (state) {
				case TestInfoState.Running: return ColorElement.Running;
				case TestInfoState.Passed: return ColorElement.Passed;
				case TestInfoState.Failed: return ColorElement.Failed;
				case TestInfoState.Ignored: return ColorElement.Ignored;
				default: return ColorElement.NotRun;
			}
		}

		static Brush GetBrush(ColorElement element) {
			switch (element) {
				case ColorElement.Passed: return Brushes.ForestGreen;
				case ColorElement.Failed: return Brushes.Firebrick;
				case ColorElement.Ignored: return Brushes.DarkOrange;
				case ColorElement.Running: return Brushes.SteelBlue;
				default: return SystemColors.ControlTextBrush;
			}
		}

		void Refresh() {
			TestInfo selected = (testList.SelectedItem as ListBoxItem)?.Tag as TestInfo;
			IReadOnlyList<TestInfo> tests = service?.Tests ?? new TestInfo[0];
			testList.Items.Clear();
			foreach (TestInfo test in tests.OrderBy(t => t.GetDisplayFullName(), StringComparer.Ordinal)) {
				string name = test.GetDisplayFullName();
				if (filter.Length > 0 && name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) < 0)
					continue;
				var item = new ListBoxItem { Content = name, Tag = test, Foreground = GetBrush(GetColorElement(test.State)) };
				testList.Items.Add(item);
				if (test == selected)
					testList.SelectedItem = item;
			}
			if (collector != null) {
				ISummaryInfo summary = collector.Collect(tests);
				summaryText.Text = string.Format("Tests: {0}  Passed: {1}, Failed: {2}, Ignored: {3}", tests.Count, summary.Passed, summary.Failed, summary.Ignored);
			}
		}

		void Select(Func<TestInfo, bool> match) {
			ListBoxItem item = testList.Items.OfType<ListBoxItem>().FirstOrDefault(i => match((TestInfo)i.Tag));
			if (item == null && filter.Length > 0) {
				filter = string.Empty;
				searchBox.Text = string.Empty;
				Refresh();
				item = testList.Items.OfType<ListBoxItem>().FirstOrDefault(i => match((TestInfo)i.Tag));
			}
			if (item == null)
				return;
			testList.SelectedItem = item;
			testList.ScrollIntoView(item);
		}

		/// <summary>Selects the test in the list (clearing the search where it hides it).</summary>
		public void LocateTest(TestInfo test) {
			if (test != null)
				Select(t => t == test || t.AssemblyName == test.AssemblyName && t.Key == test.Key);
		}

		/// <summary>Selects the first test of the test's type.</summary>
		public void LocateType(TestInfo test) {
			string type = (test as MemberTestInfo)?.InstanceType;
			if (type != null)
				Select(t => t.AssemblyName == test.AssemblyName && (t as MemberTestInfo)?.InstanceType == type);
		}

		public void FocusSearchControl() {
			searchBox.FocusSearchControl();
		}

		void NavigateToSelected() {
			TestInfo test = (testList.SelectedItem as ListBoxItem)?.Tag as TestInfo;
			if (test != null)
				NavigateToSource?.Invoke(this, new NavToSourceEventArgs(test));
		}
	}
}
