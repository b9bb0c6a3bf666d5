/*
 * Registers a NuGet engine with CodeRush for the plug-in's lifetime. InitializePlugIn queues the
 * engine setup instead of running it inline. The queued step builds a NuGetEngine, initializes it
 * against the host application object and registers it, and FinalizePlugIn unregisters it.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Core;

namespace JalbeRo
{
    public class NuGetPlugIn : StandardPlugIn
    {
        private System.ComponentModel.Container components;

        public NuGetPlugIn()
        {
            // This call is required by the Component Designer.
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            CodeRush.Synchronization.BeginInvoke(new System.Action(InitNuGetEngine));

        }

        private void InitNuGetEngine()
        {
            try
            {
                NuGetEngine nuGetEngine = new NuGetEngine();
                // Imports must be satisfied before registration so that the engine's queries reach
                // NuGet's services.
                nuGetEngine.Initialize(CodeRush.ApplicationObject);
                CodeRush.Interfaces.RegisterNuGetEngine(nuGetEngine);
            }
            catch (Exception ex)
            {
                // A failure at any step leaves no engine registered; it is only logged and not
                // rethrown.
                Log.SendException(ex);
            }
        }

        public override void FinalizePlugIn()
        {
            CodeRush.Interfaces.UnRegisterNuGetEngine();            
            base.FinalizePlugIn();
        }
   
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }

}
