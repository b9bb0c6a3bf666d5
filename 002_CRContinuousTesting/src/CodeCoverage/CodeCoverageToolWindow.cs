/*
 * Hosts the WPF code-coverage view inside a CodeRush WinForms tool window and adds a toolbar that
 * chooses where the code view pane sits. The View property creates the view on first access and
 * then wires its CodeCoverageViewModel to the shared CodeCoverageWindowEngine. InitializePlugIn
 * puts that view into the ElementHost, and FinalizePlugIn closes the view model before the base
 * teardown. The three toolbar check items, LocateActive and the static Show/Hide helpers all pass
 * their work on to the view model or to CodeRush.ToolWindows.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.Windows.Forms.Integration;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;
using System.Windows;
using CR_ContinuousTesting.UI.ViewModel;
using CR_ContinuousTesting.UI;
using DevExpress.CodeRush.Diagnostics.Core;
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.UI.View;

namespace CR_ContinuousTesting.CodeCoverage
{
    /// <summary>
    /// The Guid below is the identity that ShowWindow and HideWindow pass to CodeRush.ToolWindows
    /// through typeof(...).GUID.
    /// </summary>
    [Title("Code Coverage")]
    [Guid("D4F647A6-17CC-405E-8107-AD38C1EC7D6B")]
    [ComVisible(true)]
    public class CodeCoverageToolWindow : ToolWindowPlugIn, CR_ContinuousTesting.CodeCoverage.ICodeCoverageToolWindow
    {  
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Empty after InitializeComponent; InitializePlugIn gives it the WPF view as its child.
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost wpfHost;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarManager barManager1;
        private DevExpress.ZenmeRix.Controls.XtraBars.Bar barMenu;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem btnCodeViewDontDisplay;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem btnCodeViewOnRight;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem btnCodeViewOnBottom;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;

        public CodeCoverageToolWindow()
        {
            InitializeComponent();
        }

        #region Initialization

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // This is usually the first read of View, so it creates the view and runs Initialize
            // before the host gets it.
            this.wpfHost.Child = View;
        }

        #endregion

        public override void FinalizePlugIn()
        {
            // The view model is closed before base finalization so it can release engine state
            // while the plug-in still exists.
            Shutdown();
            base.FinalizePlugIn();
        }


        private CodeCoverageView view;
        public CR_ContinuousTesting.UI.View.CodeCoverageView View
        {
            get
            {
                if (view != null)
                {
                    return view;
                }

                // The field is assigned before Initialize runs, so the View reads inside
                // Initialize get this cached instance and do not recurse.
                view = new CodeCoverageView();
                Initialize();
                return view;
            }
        }

        private void Initialize()
        {
            // A view whose DataContext is not a CodeCoverageViewModel is left unwired, and its
            // toolbar states stay at their defaults.
            var viewModel = View.DataContext as CodeCoverageViewModel;
            if (viewModel == null)
            {
                return;
            }


            var engine = CodeCoverageWindowEngine.Instance;
            if (engine == null)
                return;
            viewModel.Initialize(engine);

            // Syncs the toolbar check states to the orientation the view model already holds, so
            // the window opens with the saved layout.
            InitializeControls(viewModel.SplitterOrientation);
        }

        private void Shutdown()
        {
            // If the view was never created, reading View here creates and initializes it first.
            var viewModel = View.DataContext as CodeCoverageViewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.Close();
        }

        private void btnCodeView_CheckedChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
            var viewModel = View.DataContext as CodeCoverageViewModel;
            if (viewModel == null)
            {
                return;
            }

            // The right button is checked first and the bottom button second; if neither is
            // checked the result is Collapsed, e.g. only bottom checked gives Vertical.
            SplitterOrientation res = SplitterOrientation.Collapsed;
            if (btnCodeViewOnRight.Checked)
            {
                res = SplitterOrientation.Horizontal;
            }
            else if (btnCodeViewOnBottom.Checked)
            {
                res = SplitterOrientation.Vertical;
            }

            viewModel.SplitterOrientation = res;
        }

        private void InitializeControls(SplitterOrientation orientation)
        {
            // Each button is checked only when its orientation matches, so exactly one of the
            // three reflects the given value.
            btnCodeViewDontDisplay.Checked = orientation == SplitterOrientation.Collapsed;
            btnCodeViewOnRight.Checked = orientation == SplitterOrientation.Horizontal;
            btnCodeViewOnBottom.Checked = orientation == SplitterOrientation.Vertical;
        }



        public void LocateActive(IMethodInfo info)
        {
            // A null method is ignored, and nothing in the view model changes.
            if(info == null)
                return;

            var viewModel = View.DataContext as CodeCoverageViewModel;
            if(viewModel == null)
            {
                return;
            }

            viewModel.LocateActive(info);
        }

        protected override void Dispose(bool disposing)
        {
            // components owns barManager1, which was built with this container, so disposing it
            // also releases the toolbar.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The layout puts a 24-pixel top bar dock above an ElementHost that fills the rest. The
        /// Tools bar holds the three check items, which share GroupIndex 1 and the one
        /// CheckedChanged handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CodeCoverageToolWindow));
            this.wpfHost = new System.Windows.Forms.Integration.ElementHost();
            this.barManager1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
            this.barMenu = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.btnCodeViewDontDisplay = new DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem();
            this.btnCodeViewOnRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem();
            this.btnCodeViewOnBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem();
            this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();

            this.wpfHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpfHost.Location = new System.Drawing.Point(0, 24);
            this.wpfHost.Name = "wpfHost";
            this.wpfHost.Size = new System.Drawing.Size(709, 408);
            this.wpfHost.TabIndex = 0;
            this.wpfHost.Child = null;

            this.barManager1.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
                this.barMenu});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Images = this.Images16x16;
            this.barManager1.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
                this.btnCodeViewDontDisplay,
                this.btnCodeViewOnRight,
                this.btnCodeViewOnBottom});
            this.barManager1.MainMenu = this.barMenu;
            this.barManager1.MaxItemId = 27;

            this.barMenu.BarName = "Tools";
            this.barMenu.DockCol = 0;
            this.barMenu.DockRow = 0;
            this.barMenu.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
            this.barMenu.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
                new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnCodeViewDontDisplay, true),
                new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnCodeViewOnRight),
                new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnCodeViewOnBottom)});
            this.barMenu.OptionsBar.AllowQuickCustomization = false;
            this.barMenu.OptionsBar.DrawDragBorder = false;
            this.barMenu.OptionsBar.UseWholeRow = true;
            this.barMenu.Text = "Tools";

            this.btnCodeViewDontDisplay.GroupIndex = 1;
            this.btnCodeViewDontDisplay.Hint = "Hide code view";
            this.btnCodeViewDontDisplay.Id = 1;
            this.btnCodeViewDontDisplay.ImageIndex = 169;
            this.btnCodeViewDontDisplay.Name = "btnCodeViewDontDisplay";
            this.btnCodeViewDontDisplay.CheckedChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnCodeView_CheckedChanged);

            this.btnCodeViewOnRight.GroupIndex = 1;
            this.btnCodeViewOnRight.Hint = "Show code view on right";
            this.btnCodeViewOnRight.Id = 2;
            this.btnCodeViewOnRight.ImageIndex = 326;
            this.btnCodeViewOnRight.Name = "btnCodeViewOnRight";
            this.btnCodeViewOnRight.CheckedChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnCodeView_CheckedChanged);

            this.btnCodeViewOnBottom.GroupIndex = 1;
            this.btnCodeViewOnBottom.Hint = "Show code view below";
            this.btnCodeViewOnBottom.Id = 3;
            this.btnCodeViewOnBottom.ImageIndex = 370;
            this.btnCodeViewOnBottom.Name = "btnCodeViewOnBottom";
            this.btnCodeViewOnBottom.CheckedChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnCodeView_CheckedChanged);

            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(709, 24);

            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 432);
            this.barDockControlBottom.Size = new System.Drawing.Size(709, 0);

            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 24);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 408);

            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(709, 24);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 408);

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.wpfHost);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.ImageIndex = ((IntSerializedObject)(resources.GetObject("$this.ImageIndex")));
            this.MinimumSize = new System.Drawing.Size(100, 100);
            this.Name = "CodeCoverageToolWindow";
            this.Size = new System.Drawing.Size(709, 432);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        public static EnvDTE.Window ShowWindow()
        {
            // Returns the window object that CodeRush.ToolWindows gives back for this GUID.
            return CodeRush.ToolWindows.Show(typeof(CodeCoverageToolWindow).GUID);
        }

        public static EnvDTE.Window HideWindow()
        {
            return CodeRush.ToolWindows.Hide(typeof(CodeCoverageToolWindow).GUID);
        }
    }
}
