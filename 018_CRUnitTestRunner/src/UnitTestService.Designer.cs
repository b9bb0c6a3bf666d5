namespace CR_UnitTestRunner
{
	partial class UnitTestService
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenuStrip ctxTileMenu;
		private System.Windows.Forms.ToolStripMenuItem ctxTileRunItem;
		private DevExpress.CodeRush.Core.BigFeedback bfBuildFailed;
		private System.Windows.Forms.ToolStripMenuItem ctxTileDebugItem;
		private System.Windows.Forms.ToolStripMenuItem ctxTileCoverageItem;
		private DevExpress.CodeRush.Core.Action actRunTest;
		private DevExpress.CodeRush.Core.Action actDebugTest;
		private DevExpress.CodeRush.Core.Action actRunSolutionTests;
		private DevExpress.CodeRush.Core.Action actRunProjectTests;
		private DevExpress.CodeRush.Core.Action actRunTestsAtCursor;
		private DevExpress.CodeRush.Core.Action actRunFileTests;
		private System.Windows.Forms.ToolStripMenuItem ctxTileCopyMessage;
		private DevExpress.CodeRush.Core.Action actDebugTestsAtCursor;
		private DevExpress.CodeRush.Core.Action actRepeatLastTests;
		private DevExpress.CodeRush.Core.Action actRunFolderTests;
		private System.Windows.Forms.ToolStripSeparator ctxTileSeparator1;
		private System.Windows.Forms.ToolStripMenuItem ctxTileStopTests;
		private System.Windows.Forms.ToolStripMenuItem ctxFocusOnTree;
		private DevExpress.CodeRush.Core.Action actRunCurrentClass;
		private DevExpress.CodeRush.Core.Action actDebugCurrentClass;
		private DevExpress.CodeRush.Core.Action actRunFailedTests;
		private DevExpress.CodeRush.Core.Action actDebugFailedTests;
		private DevExpress.CodeRush.Core.Action actDebugSolution;
		private DevExpress.CodeRush.Core.Action actRunCategory;
		private DevExpress.CodeRush.Core.Action actDebugCategory;
		private DevExpress.CodeRush.Core.Action actStopTests;
		private DevExpress.CodeRush.Core.Action actShowCoverageAtCursor;
		private DevExpress.CodeRush.Core.Action actRunMultiProject;

		public UnitTestService()
		{
			if (Instance != null)
			{
				return;
			}
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ctxTileMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ctxTileRunItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxTileDebugItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxTileCoverageItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxTileCopyMessage = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxTileSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.ctxTileStopTests = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxFocusOnTree = new System.Windows.Forms.ToolStripMenuItem();
			this.bfBuildFailed = new DevExpress.CodeRush.Core.BigFeedback(this.components);
			this.actRepeatLastTests = new DevExpress.CodeRush.Core.Action(this.components);
			this.actRunTest = new DevExpress.CodeRush.Core.Action(this.components);
			this.actDebugTest = new DevExpress.CodeRush.Core.Action(this.components);
			this.actRunSolutionTests = new DevExpress.CodeRush.Core.Action(this.components);
			this.actRunProjectTests = new DevExpress.CodeRush.Core.Action(this.components);
			this.actRunTestsAtCursor = new DevExpress.CodeRush.Core.Action(this.components);
			this.actRunFileTests = new DevExpress.CodeRush.Core.Action(this.components);
			this.actDebugTestsAtCursor = new DevExpress.CodeRush.Core.Action(this.components);
			this.actRunFolderTests = new DevExpress.CodeRush.Core.Action(this.components);
			this.actRunCurrentClass = new DevExpress.CodeRush.Core.Action(this.components);
			this.actDebugCurrentClass = new DevExpress.CodeRush.Core.Action(this.components);
			this.actRunFailedTests = new DevExpress.CodeRush.Core.Action(this.components);
			this.actDebugFailedTests = new DevExpress.CodeRush.Core.Action(this.components);
			this.actDebugSolution = new DevExpress.CodeRush.Core.Action(this.components);
			this.actRunCategory = new DevExpress.CodeRush.Core.Action(this.components);
			this.actDebugCategory = new DevExpress.CodeRush.Core.Action(this.components);
			this.actStopTests = new DevExpress.CodeRush.Core.Action(this.components);
			this.actShowCoverageAtCursor = new DevExpress.CodeRush.Core.Action(this.components);
			this.actRunMultiProject = new DevExpress.CodeRush.Core.Action(this.components);
			DevExpress.CodeRush.Core.Action actShowUnitTestRunner = new DevExpress.CodeRush.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(actShowUnitTestRunner)).BeginInit();
			this.ctxTileMenu.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.actRepeatLastTests)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunTest)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actDebugTest)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunSolutionTests)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunProjectTests)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunTestsAtCursor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunFileTests)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actDebugTestsAtCursor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunFolderTests)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunCurrentClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actDebugCurrentClass)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunFailedTests)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actDebugFailedTests)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actDebugSolution)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunCategory)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actDebugCategory)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actStopTests)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actShowCoverageAtCursor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunMultiProject)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actShowUnitTestRunner
			// 
			actShowUnitTestRunner.ActionName = "UnitTestsShowRunner";
			actShowUnitTestRunner.ButtonText = "Show UnitTestRunner";
			actShowUnitTestRunner.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			actShowUnitTestRunner.Description = "Show UnitTestRunner window";
			actShowUnitTestRunner.ImageBackColor = System.Drawing.Color.Empty;
			actShowUnitTestRunner.ParentMenu = "Item";
			actShowUnitTestRunner.RegisterMenuButton = false;
			actShowUnitTestRunner.ToolbarItem.ButtonIsPressed = false;
			actShowUnitTestRunner.ToolbarItem.Caption = null;
			actShowUnitTestRunner.ToolbarItem.Enabled = true;
			actShowUnitTestRunner.ToolbarItem.Image = null;
			actShowUnitTestRunner.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actShowUnitTestRunner_Execute);
			// 
			// ctxTileMenu
			// 
			this.ctxTileMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.ctxTileRunItem,
				this.ctxTileDebugItem,
				this.ctxTileCoverageItem,
				this.ctxTileCopyMessage,
				this.ctxTileSeparator1,
				this.ctxTileStopTests,
				this.ctxFocusOnTree});
			this.ctxTileMenu.Name = "ctxTileMenu";
			this.ctxTileMenu.Size = new System.Drawing.Size(171, 120);
			this.ctxTileMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ctxTileMenu_Opening);
			// 
			// ctxTileRunItem
			// 
			this.ctxTileRunItem.Name = "ctxTileRunItem";
			this.ctxTileRunItem.Size = new System.Drawing.Size(170, 22);
			this.ctxTileRunItem.Text = "Run test";
			this.ctxTileRunItem.Click += new System.EventHandler(this.ctxTileRunItem_Click);
			// 
			// ctxTileDebugItem
			// 
			this.ctxTileDebugItem.Name = "ctxTileDebugItem";
			this.ctxTileDebugItem.Size = new System.Drawing.Size(170, 22);
			this.ctxTileDebugItem.Text = "Debug test";
			this.ctxTileDebugItem.Click += new System.EventHandler(this.ctxTileDebugItem_Click);
			// 
			// ctxTileCoverageItem
			// 
			this.ctxTileCoverageItem.Name = "ctxTileCoverageItem";
			this.ctxTileCoverageItem.Size = new System.Drawing.Size(170, 22);
			this.ctxTileCoverageItem.Text = "Run test with coverage";
			this.ctxTileCoverageItem.Click += new System.EventHandler(this.ctxTileCoverageItem_Click);
			// 
			// ctxTileCopyMessage
			// 
			this.ctxTileCopyMessage.Name = "ctxTileCopyMessage";
			this.ctxTileCopyMessage.Size = new System.Drawing.Size(170, 22);
			this.ctxTileCopyMessage.Text = "Copy message";
			this.ctxTileCopyMessage.Click += new System.EventHandler(this.ctxTileCopyMessage_Click);
			// 
			// ctxTileSeparator1
			// 
			this.ctxTileSeparator1.Name = "ctxTileSeparator1";
			this.ctxTileSeparator1.Size = new System.Drawing.Size(167, 6);
			// 
			// ctxTileStopTests
			// 
			this.ctxTileStopTests.Name = "ctxTileStopTests";
			this.ctxTileStopTests.Size = new System.Drawing.Size(170, 22);
			this.ctxTileStopTests.Text = "Stop running tests";
			this.ctxTileStopTests.Click += new System.EventHandler(this.ctxTileStopTests_Click);
			// 
			// ctxFocusOnTree
			// 
			this.ctxFocusOnTree.ImageTransparentColor = System.Drawing.Color.Lime;
			this.ctxFocusOnTree.Name = "ctxFocusOnTree";
			this.ctxFocusOnTree.Size = new System.Drawing.Size(170, 22);
			this.ctxFocusOnTree.Text = "Go to Runner";
			this.ctxFocusOnTree.Click += new System.EventHandler(this.ctxFocusOnTree_Click);
			// 
			// bfBuildFailed
			// 
			this.bfBuildFailed.Text = "";
			// 
			// actRepeatLastTests
			// 
			this.actRepeatLastTests.ActionName = "RepeatLastTests";
			this.actRepeatLastTests.ButtonText = "Repeat last test(s)";
			this.actRepeatLastTests.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.EditorContext;
			this.actRepeatLastTests.Description = "Repeat last executed or debugged tests";
			this.actRepeatLastTests.ImageBackColor = System.Drawing.Color.Empty;
			this.actRepeatLastTests.ImageIndex = 469;
			this.actRepeatLastTests.Position = 4;
			this.actRepeatLastTests.RegisterInVS = true;
			this.actRepeatLastTests.ToolbarItem.ButtonIsPressed = false;
			this.actRepeatLastTests.ToolbarItem.Caption = "Repeat last test(s)";
			this.actRepeatLastTests.ToolbarItem.Enabled = true;
			this.actRepeatLastTests.ToolbarItem.Image = null;
			this.actRepeatLastTests.ToolbarItem.ImageIndex = 469;
			this.actRepeatLastTests.ToolbarItem.Index = 23;
			this.actRepeatLastTests.ToolbarItem.PlaceIntoToolbar = true;
			this.actRepeatLastTests.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
			this.actRepeatLastTests.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRepeatLastTests_Execute);
			this.actRepeatLastTests.PositionMenuButton += new DevExpress.CodeRush.Core.PositionMenuButtonEventHandler(this.actCodeViewButton_PositionMenuButton);
			// 
			// actRunTest
			// 
			this.actRunTest.ActionName = "TestRun";
			this.actRunTest.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actRunTest.Description = "Execute test(s) at cursor (method, fixture, namespace)";
			this.actRunTest.ImageBackColor = System.Drawing.Color.Empty;
			this.actRunTest.Position = -1;
			this.actRunTest.ToolbarItem.ButtonIsPressed = false;
			this.actRunTest.ToolbarItem.Caption = null;
			this.actRunTest.ToolbarItem.Enabled = true;
			this.actRunTest.ToolbarItem.Image = null;
			this.actRunTest.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRunTest_Execute);
			// 
			// actDebugTest
			// 
			this.actDebugTest.ActionName = "TestDebug";
			this.actDebugTest.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actDebugTest.Description = "Start debugging test(s) at cursor (method, fixture, namespace)";
			this.actDebugTest.ImageBackColor = System.Drawing.Color.Empty;
			this.actDebugTest.Position = -1;
			this.actDebugTest.ToolbarItem.ButtonIsPressed = false;
			this.actDebugTest.ToolbarItem.Caption = null;
			this.actDebugTest.ToolbarItem.Enabled = true;
			this.actDebugTest.ToolbarItem.Image = null;
			this.actDebugTest.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actDebugTest_Execute);
			// 
			// actRunSolutionTests
			// 
			this.actRunSolutionTests.ActionName = "UnitTestsRunSolution";
			this.actRunSolutionTests.ButtonText = "Run test(s)";
			this.actRunSolutionTests.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.SolutionContext;
			this.actRunSolutionTests.Description = "Execute all tests for the active solution";
			this.actRunSolutionTests.ImageBackColor = System.Drawing.Color.Empty;
			this.actRunSolutionTests.ImageIndex = 458;
			this.actRunSolutionTests.Position = 3;
			this.actRunSolutionTests.RegisterInVS = true;
			this.actRunSolutionTests.ToolbarItem.ButtonIsPressed = false;
			this.actRunSolutionTests.ToolbarItem.Caption = "Run all tests";
			this.actRunSolutionTests.ToolbarItem.Enabled = true;
			this.actRunSolutionTests.ToolbarItem.Image = null;
			this.actRunSolutionTests.ToolbarItem.ImageIndex = 464;
			this.actRunSolutionTests.ToolbarItem.Index = 21;
			this.actRunSolutionTests.ToolbarItem.PlaceIntoToolbar = true;
			this.actRunSolutionTests.ToolbarItem.Target = DevExpress.CodeRush.Core.ToolbalTarget.Solution;
			this.actRunSolutionTests.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
			this.actRunSolutionTests.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRunSolutionTests_Execute);
			// 
			// actRunProjectTests
			// 
			this.actRunProjectTests.ActionName = "UnitTestsRunProject";
			this.actRunProjectTests.ButtonText = "Run test(s)";
			this.actRunProjectTests.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.ProjectContext;
			this.actRunProjectTests.Description = "Execute tests for the project selected in the Solution Explorer";
			this.actRunProjectTests.ImageBackColor = System.Drawing.Color.Empty;
			this.actRunProjectTests.ImageIndex = 458;
			this.actRunProjectTests.Position = 7;
			this.actRunProjectTests.ToolbarItem.ButtonIsPressed = false;
			this.actRunProjectTests.ToolbarItem.Caption = null;
			this.actRunProjectTests.ToolbarItem.Enabled = true;
			this.actRunProjectTests.ToolbarItem.Image = null;
			this.actRunProjectTests.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRunProjectTests_Execute);
			// 
			// actRunTestsAtCursor
			// 
			this.actRunTestsAtCursor.ActionName = "UnitTestsRunAtCursor";
			this.actRunTestsAtCursor.ButtonText = "Run test(s)";
			this.actRunTestsAtCursor.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.EditorContext;
			this.actRunTestsAtCursor.Description = "Execute test(s) at cursor (method, fixture, namespace)";
			this.actRunTestsAtCursor.ImageBackColor = System.Drawing.Color.Empty;
			this.actRunTestsAtCursor.ImageIndex = 458;
			this.actRunTestsAtCursor.Position = 2;
			this.actRunTestsAtCursor.RegisterInVS = true;
			this.actRunTestsAtCursor.ToolbarItem.BeginGroup = true;
			this.actRunTestsAtCursor.ToolbarItem.ButtonIsPressed = false;
			this.actRunTestsAtCursor.ToolbarItem.Caption = "Run active test(s)";
			this.actRunTestsAtCursor.ToolbarItem.Enabled = true;
			this.actRunTestsAtCursor.ToolbarItem.Image = null;
			this.actRunTestsAtCursor.ToolbarItem.ImageIndex = 458;
			this.actRunTestsAtCursor.ToolbarItem.Index = 20;
			this.actRunTestsAtCursor.ToolbarItem.PlaceIntoToolbar = true;
			this.actRunTestsAtCursor.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
			this.actRunTestsAtCursor.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRunTestsAtCursor_Execute);
			this.actRunTestsAtCursor.PositionMenuButton += new DevExpress.CodeRush.Core.PositionMenuButtonEventHandler(this.actCodeViewButton_PositionMenuButton);
			// 
			// actRunFileTests
			// 
			this.actRunFileTests.ActionName = "UnitTestsRunFile";
			this.actRunFileTests.ButtonText = "Run tests";
			this.actRunFileTests.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actRunFileTests.Description = "Execute tests for the file(s) selected in the Solution Explorer";
			this.actRunFileTests.ImageBackColor = System.Drawing.Color.Empty;
			this.actRunFileTests.ImageIndex = 458;
			this.actRunFileTests.ParentMenu = "Item";
			this.actRunFileTests.ToolbarItem.ButtonIsPressed = false;
			this.actRunFileTests.ToolbarItem.Caption = null;
			this.actRunFileTests.ToolbarItem.Enabled = true;
			this.actRunFileTests.ToolbarItem.Image = null;
			this.actRunFileTests.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRunFileTests_Execute);
			// 
			// actDebugTestsAtCursor
			// 
			this.actDebugTestsAtCursor.ActionName = "UnitTestsDebugAtCursor";
			this.actDebugTestsAtCursor.ButtonText = "Debug test(s)";
			this.actDebugTestsAtCursor.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.EditorContext;
			this.actDebugTestsAtCursor.Description = "Start debugging test(s) at cursor (method, fixture, namespace)";
			this.actDebugTestsAtCursor.ImageBackColor = System.Drawing.Color.Empty;
			this.actDebugTestsAtCursor.ImageIndex = 504;
			this.actDebugTestsAtCursor.Position = 3;
			this.actDebugTestsAtCursor.RegisterInVS = true;
			this.actDebugTestsAtCursor.ToolbarItem.ButtonIsPressed = false;
			this.actDebugTestsAtCursor.ToolbarItem.Caption = "Debug active test(s)";
			this.actDebugTestsAtCursor.ToolbarItem.Enabled = true;
			this.actDebugTestsAtCursor.ToolbarItem.Image = null;
			this.actDebugTestsAtCursor.ToolbarItem.ImageIndex = 504;
			this.actDebugTestsAtCursor.ToolbarItem.Index = 22;
			this.actDebugTestsAtCursor.ToolbarItem.PlaceIntoToolbar = true;
			this.actDebugTestsAtCursor.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
			this.actDebugTestsAtCursor.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actDebugTestsAtCursor_Execute);
			this.actDebugTestsAtCursor.PositionMenuButton += new DevExpress.CodeRush.Core.PositionMenuButtonEventHandler(this.actCodeViewButton_PositionMenuButton);
			// 
			// actRunFolderTests
			// 
			this.actRunFolderTests.ActionName = "RunFolderTests";
			this.actRunFolderTests.ButtonText = "Run tests";
			this.actRunFolderTests.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actRunFolderTests.Description = "Execute tests for the file(s) selected in the Solution Explorer";
			this.actRunFolderTests.ImageBackColor = System.Drawing.Color.Empty;
			this.actRunFolderTests.ImageIndex = 458;
			this.actRunFolderTests.ParentMenu = "Folder";
			this.actRunFolderTests.ToolbarItem.ButtonIsPressed = false;
			this.actRunFolderTests.ToolbarItem.Caption = null;
			this.actRunFolderTests.ToolbarItem.Enabled = true;
			this.actRunFolderTests.ToolbarItem.Image = null;
			this.actRunFolderTests.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRunFileTests_Execute);
			// 
			// actRunCurrentClass
			// 
			this.actRunCurrentClass.ActionName = "UnitTestsRunCurrentClass";
			this.actRunCurrentClass.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actRunCurrentClass.Description = "Execute tests from current class";
			this.actRunCurrentClass.ImageBackColor = System.Drawing.Color.Empty;
			this.actRunCurrentClass.ToolbarItem.ButtonIsPressed = false;
			this.actRunCurrentClass.ToolbarItem.Caption = null;
			this.actRunCurrentClass.ToolbarItem.Enabled = true;
			this.actRunCurrentClass.ToolbarItem.Image = null;
			this.actRunCurrentClass.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRunCurrentClass_Execute);
			// 
			// actDebugCurrentClass
			// 
			this.actDebugCurrentClass.ActionName = "UnitTestsDebugCurrentClass";
			this.actDebugCurrentClass.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actDebugCurrentClass.Description = "Debug tests from current class";
			this.actDebugCurrentClass.ImageBackColor = System.Drawing.Color.Empty;
			this.actDebugCurrentClass.ToolbarItem.ButtonIsPressed = false;
			this.actDebugCurrentClass.ToolbarItem.Caption = null;
			this.actDebugCurrentClass.ToolbarItem.Enabled = true;
			this.actDebugCurrentClass.ToolbarItem.Image = null;
			this.actDebugCurrentClass.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actDebugCurrentClass_Execute);
			// 
			// actRunFailedTests
			// 
			this.actRunFailedTests.ActionName = "UnitTestsRunFailed";
			this.actRunFailedTests.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actRunFailedTests.Description = "Execute all failed tests";
			this.actRunFailedTests.ImageBackColor = System.Drawing.Color.Empty;
			this.actRunFailedTests.ToolbarItem.ButtonIsPressed = false;
			this.actRunFailedTests.ToolbarItem.Caption = null;
			this.actRunFailedTests.ToolbarItem.Enabled = true;
			this.actRunFailedTests.ToolbarItem.Image = null;
			this.actRunFailedTests.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRunFailedTests_Execute);
			// 
			// actDebugFailedTests
			// 
			this.actDebugFailedTests.ActionName = "UnitTestsDebugFailed";
			this.actDebugFailedTests.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actDebugFailedTests.Description = "Debug all failed tests";
			this.actDebugFailedTests.ImageBackColor = System.Drawing.Color.Empty;
			this.actDebugFailedTests.ToolbarItem.ButtonIsPressed = false;
			this.actDebugFailedTests.ToolbarItem.Caption = null;
			this.actDebugFailedTests.ToolbarItem.Enabled = true;
			this.actDebugFailedTests.ToolbarItem.Image = null;
			this.actDebugFailedTests.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actDebugFailedTests_Execute);
			// 
			// actDebugSolution
			// 
			this.actDebugSolution.ActionName = "UnitTestsDebugSolution";
			this.actDebugSolution.ButtonText = "Run test(s)";
			this.actDebugSolution.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actDebugSolution.Description = "Debug all tests for the active solution";
			this.actDebugSolution.ImageBackColor = System.Drawing.Color.Empty;
			this.actDebugSolution.ImageIndex = 458;
			this.actDebugSolution.Position = -1;
			this.actDebugSolution.ToolbarItem.ButtonIsPressed = false;
			this.actDebugSolution.ToolbarItem.Caption = null;
			this.actDebugSolution.ToolbarItem.Enabled = true;
			this.actDebugSolution.ToolbarItem.Image = null;
			this.actDebugSolution.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actDebugSolution_Execute);
			// 
			// actRunCategory
			// 
			this.actRunCategory.ActionName = "UnitTestsRunCategory";
			this.actRunCategory.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actRunCategory.Description = "Execute tests in specific cetegory";
			this.actRunCategory.ImageBackColor = System.Drawing.Color.Empty;
			this.actRunCategory.ToolbarItem.ButtonIsPressed = false;
			this.actRunCategory.ToolbarItem.Caption = null;
			this.actRunCategory.ToolbarItem.Enabled = true;
			this.actRunCategory.ToolbarItem.Image = null;
			this.actRunCategory.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRunCategory_Execute);
			// 
			// actDebugCategory
			// 
			this.actDebugCategory.ActionName = "UnitTestsDebugCategory";
			this.actDebugCategory.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actDebugCategory.Description = "Debug tests in specific cetegory";
			this.actDebugCategory.ImageBackColor = System.Drawing.Color.Empty;
			this.actDebugCategory.ToolbarItem.ButtonIsPressed = false;
			this.actDebugCategory.ToolbarItem.Caption = null;
			this.actDebugCategory.ToolbarItem.Enabled = true;
			this.actDebugCategory.ToolbarItem.Image = null;
			this.actDebugCategory.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRunCategory_Execute);
			// 
			// actStopTests
			// 
			this.actStopTests.ActionName = "UnitTestsStopExecution";
			this.actStopTests.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actStopTests.Description = "Execute tests in specific cetegory";
			this.actStopTests.ImageBackColor = System.Drawing.Color.Empty;
			this.actStopTests.RegisterInVS = true;
			this.actStopTests.ToolbarItem.ButtonIsPressed = false;
			this.actStopTests.ToolbarItem.Caption = "Stop test(s) execution";
			this.actStopTests.ToolbarItem.Enabled = true;
			this.actStopTests.ToolbarItem.Image = null;
			this.actStopTests.ToolbarItem.ImageIndex = 91;
			this.actStopTests.ToolbarItem.Index = 24;
			this.actStopTests.ToolbarItem.PlaceIntoToolbar = true;
			this.actStopTests.ToolbarItem.Target = DevExpress.CodeRush.Core.ToolbalTarget.Solution;
			this.actStopTests.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
			this.actStopTests.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actStopTests_Execute);
			// 
			// actShowCoverageAtCursor
			// 
			this.actShowCoverageAtCursor.ActionName = "ShowCoverageAtCursor";
			this.actShowCoverageAtCursor.ButtonText = "Show coverage";
			this.actShowCoverageAtCursor.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.EditorContext;
			this.actShowCoverageAtCursor.Description = "Show coverage at cursor";
			this.actShowCoverageAtCursor.ImageBackColor = System.Drawing.Color.Empty;
			this.actShowCoverageAtCursor.ImageIndex = 514;
			this.actShowCoverageAtCursor.Position = 5;
			this.actShowCoverageAtCursor.RegisterInVS = true;
			this.actShowCoverageAtCursor.ToolbarItem.ButtonIsPressed = false;
			this.actShowCoverageAtCursor.ToolbarItem.Caption = null;
			this.actShowCoverageAtCursor.ToolbarItem.Enabled = true;
			this.actShowCoverageAtCursor.ToolbarItem.Image = null;
			this.actShowCoverageAtCursor.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actShowCoverageAtCursor_Execute);
			this.actShowCoverageAtCursor.PositionMenuButton += new DevExpress.CodeRush.Core.PositionMenuButtonEventHandler(this.actCodeViewButton_PositionMenuButton);
			// 
			// actRunMultiProject
			// 
			this.actRunMultiProject.ActionName = "UnitTestsRunSelectedProject";
			this.actRunMultiProject.ButtonText = "Run test(s)";
			this.actRunMultiProject.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actRunMultiProject.Description = "Execute tests for projects selected in the Solution Explorer";
			this.actRunMultiProject.ImageBackColor = System.Drawing.Color.Empty;
			this.actRunMultiProject.ImageIndex = 458;
			this.actRunMultiProject.ParentMenu = "Cross Project Multi Project";
			this.actRunMultiProject.Position = 7;
			this.actRunMultiProject.ToolbarItem.ButtonIsPressed = false;
			this.actRunMultiProject.ToolbarItem.Caption = null;
			this.actRunMultiProject.ToolbarItem.Enabled = true;
			this.actRunMultiProject.ToolbarItem.Image = null;
			this.actRunMultiProject.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRunMultiProject_Execute);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actShowUnitTestRunner)).EndInit();
			this.ctxTileMenu.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.actRepeatLastTests)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunTest)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actDebugTest)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunSolutionTests)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunProjectTests)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunTestsAtCursor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunFileTests)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actDebugTestsAtCursor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunFolderTests)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunCurrentClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actDebugCurrentClass)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunFailedTests)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actDebugFailedTests)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actDebugSolution)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunCategory)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actDebugCategory)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actStopTests)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actShowCoverageAtCursor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunMultiProject)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
	}
}
