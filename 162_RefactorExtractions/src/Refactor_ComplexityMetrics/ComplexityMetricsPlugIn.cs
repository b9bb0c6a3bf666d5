/*
 * Hosts a plug-in that registers the ShowMetrics action and opens the complexity metrics tool
 * window when the action runs. The constructor configures the action in InitializeComponent and
 * hooks its Execute event, while InitializePlugIn and FinalizePlugIn only defer to the base class.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using System.Resources;
using System.Drawing;
namespace Refactor_ComplexityMetrics
{
    public class ComplexityMetricsPlugIn : StandardPlugIn
    {
        private DevExpress.CodeRush.Core.Action actShowMetrics;
        private System.ComponentModel.IContainer components;

        public ComplexityMetricsPlugIn()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ComplexityMetricsPlugIn));
            this.actShowMetrics = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actShowMetrics)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actShowMetrics
            // 
            this.actShowMetrics.ActionName = "ShowMetrics";
            this.actShowMetrics.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.NA;
            this.actShowMetrics.Description = "Displays the Refactor! Metrics tool window.";
            this.actShowMetrics.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
            this.actShowMetrics.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actShowMetrics_Execute);
            ((System.ComponentModel.ISupportInitialize)(this.actShowMetrics)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

	#endregion
        /// <summary>
        /// Ignores the event arguments, so every execution just shows the window.
        /// </summary>
        private void actShowMetrics_Execute(ExecuteEventArgs ea)
        {
            ComplexityMetricsWindow.ShowWindow();
        }
    }
}
