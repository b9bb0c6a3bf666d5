using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.GenerateTests
{
	partial class CreateTestsPlugIn
	{
		private System.ComponentModel.IContainer components = null;

		TestGeneratorOptions _Options = new TestGeneratorOptions();
		#region Constructor, Dispose
		public CreateTestsPlugIn()
		{
			InitializeComponent();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			this.tpCreateTests = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
			this.hintCreateTests = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
			this.actCreateTests = new DevExpress.CodeRush.Core.Action(this.components);
			this.ahQueuedTest = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			this.bfGeneratedTests = new DevExpress.CodeRush.Core.BigFeedback(this.components);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpCreateTests)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCreateTests)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ahQueuedTest)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// tpCreateTests
			// 
			this.tpCreateTests.BigHint = null;
			this.tpCreateTests.CenterLocationAfterSelect = true;
			this.tpCreateTests.Code = null;
			insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint1.ArrowFillOpacity = 30;
			insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint1.LineColor = System.Drawing.Color.Red;
			insertionPoint1.LineOpacity = 200;
			this.tpCreateTests.InsertionPoint = insertionPoint1;
			this.tpCreateTests.IsModalMode = true;
			this.tpCreateTests.ShortcutsHint = this.hintCreateTests;
			this.tpCreateTests.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpCreateTests_TargetSelected);
			this.tpCreateTests.Canceled += new System.EventHandler(this.tpCreateTests_Canceled);
			// 
			// hintCreateTests
			// 
			this.hintCreateTests.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Normal;
			this.hintCreateTests.Behavior = "Behavior";
			this.hintCreateTests.FeatureDetail = null;
			this.hintCreateTests.Key = "Key";
			shortcutsHintRow1.ActionName = "Refactor Target Move Up";
			shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow1.RowName = "";
			shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow2.ActionName = "Refactor Target Move Down";
			shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow2.RowName = "";
			shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow3.ActionName = "Refactor Accept";
			shortcutsHintRow3.Behavior = "$<b>Place test(s)</b> at the target location.";
			shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Accept;
			shortcutsHintRow3.RowName = "";
			shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow4.ActionName = "Refactor Cancel";
			shortcutsHintRow4.Behavior = "$<b>Skip</b> tests for class.";
			shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow4.RowName = "";
			shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.GroupSeparator;
			this.hintCreateTests.Shortcuts.Add(shortcutsHintRow1);
			this.hintCreateTests.Shortcuts.Add(shortcutsHintRow2);
			this.hintCreateTests.Shortcuts.Add(shortcutsHintRow3);
			this.hintCreateTests.Shortcuts.Add(shortcutsHintRow4);
			this.hintCreateTests.Title = "Create Unit Tests -- Targeting";
			this.hintCreateTests.UserGuidePage = null;
			// 
			// actCreateTests
			// 
			this.actCreateTests.ActionName = "GenerateTestFromRuntime";
			this.actCreateTests.ButtonText = "Generate Unit Test";
			this.actCreateTests.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actCreateTests.Description = "Create method test using runtime values";
			this.actCreateTests.ImageBackColor = System.Drawing.Color.Empty;
			this.actCreateTests.ToolbarItem.ButtonIsPressed = false;
			this.actCreateTests.ToolbarItem.Caption = null;
			this.actCreateTests.ToolbarItem.Image = null;
			this.actCreateTests.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCreateTests_Execute);
			this.actCreateTests.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actCreateTests_CheckAvailability);
			// 
			// ahQueuedTest
			// 
			this.ahQueuedTest.Color = System.Drawing.Color.DarkGray;
			this.ahQueuedTest.Feature = null;
			this.ahQueuedTest.OptionsPath = null;
			this.ahQueuedTest.ResetDisplayCountOnStartup = false;
			this.ahQueuedTest.Text = "New test using these argument values";
			// 
			// bfGeneratedTests
			// 
			this.bfGeneratedTests.Text = null;
			// 
			// CreateTestsPlugIn
			// 
			this.DebuggerEnterDesignMode += new DevExpress.CodeRush.Core.DebuggerEnterDesignModeHandler(this.CreateTestsPlugIn_DebuggerEnterDesignMode);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpCreateTests)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCreateTests)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ahQueuedTest)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		private DevExpress.CodeRush.PlugInCore.TargetPicker tpCreateTests;
		private DevExpress.CodeRush.Core.ShortcutsHint hintCreateTests;
		private DevExpress.CodeRush.Core.Action actCreateTests;
		private DevExpress.CodeRush.PlugInCore.ActionHint ahQueuedTest;
		private DevExpress.CodeRush.Core.BigFeedback bfGeneratedTests;
	}
}
