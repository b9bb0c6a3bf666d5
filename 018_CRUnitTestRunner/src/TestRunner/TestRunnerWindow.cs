using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CR_UnitTestRunner.UI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls.TestRunner;

namespace CR_UnitTestRunner
{
	/// <summary>
	/// The test runner tool window: the tests the unit-test service knows, in the groups of its options, each with its
	/// state, and the totals of the results below them; it follows the service's model as tests are found and run.
	/// </summary>
	[Guid("6d1c5d3e-6a0b-4a47-9d0f-2f1e8c4b7a31"),
	 Title("Unit Test Runner")]
	public class TestRunnerWindow : ToolWindowPlugIn
	{
		static TestRunnerWindowOptions _Options;
		readonly TestTreeView _Tree = new TestTreeView();
		readonly Label _Summary = new Label { Dock = DockStyle.Bottom, Height = 20 };
		TestRunnerWindowModel _Model;

		public TestRunnerWindow()
		{
			((System.ComponentModel.ISupportInitialize)this).BeginInit();
			Instance = this;
			_Tree.Dock = DockStyle.Fill;
			Controls.Add(_Tree);
			Controls.Add(_Summary);
			Size = new System.Drawing.Size(400, 300);
			// As a designer's InitializeComponent ends: the plug-in initializes (its model follows the service).
			((System.ComponentModel.ISupportInitialize)this).EndInit();
		}
		public static TestRunnerWindow Instance { get; private set; }
		/// <summary>The window's options, read from the storage once.</summary>
		public static TestRunnerWindowOptions Options
		{
			get
			{
				if (_Options == null)
				{
					_Options = new TestRunnerWindowOptions();
					if (CodeRush.Initialized)
						_Options.Load();
				}
				return _Options;
			}
		}
		public static EnvDTE.Window ShowWindow()
		{
			return CodeRush.ToolWindows.Show(typeof(TestRunnerWindow).GUID);
		}
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			if (UnitTestService.Instance != null)
			{
				_Model = new TestRunnerWindowModel(UnitTestService.Instance, Options);
				_Model.Changed += (s, e) => RefreshView();
				RefreshView();
			}
		}
		public override void FinalizePlugIn()
		{
			if (_Model != null)
				_Model.Dispose();
			_Model = null;
			if (Instance == this)
				Instance = null;
			base.FinalizePlugIn();
		}
		public TestRunnerWindowModel Model
		{
			get { return _Model; }
		}
		void RefreshView()
		{
			if (_Model == null)
				return;
			if (InvokeRequired)
			{
				BeginInvoke(new System.Action(RefreshView));
				return;
			}
			_Tree.Fill(_Model.Groups, _Model.SelectedTest);
			_Summary.Text = _Model.Summary;
		}
		/// <summary>Selects the test in the window (it is shown when its status passes the filter).</summary>
		public void FocusTest(TestMethod test)
		{
			if (_Model == null || test == null)
				return;
			_Model.SelectedTest = test;
			_Tree.SelectTest(test);
		}
		public new void Show()
		{
			ShowWindow();
		}
	}
}
