/*
 * A CodeRush plug-in whose initialization and finalization only call the base class.
 * InitializeComponent creates a components container, and Dispose releases it when managed
 * disposal is requested.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
namespace GalneDor
{
    /// <summary>
    /// Contains all the CodeRush commands for this package
    /// </summary>
    public class PaintingCompatibilityPlugIn : StandardPlugIn
    {
        private IContainer components;

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        public PaintingCompatibilityPlugIn()
        {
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
            this.components = new Container();
            ((ISupportInitialize)(this)).BeginInit();
            ((ISupportInitialize)(this)).EndInit();
        }
    }
}
