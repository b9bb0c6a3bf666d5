using DevExpress.CodeRush.Engine;
using DevExpress.CodeRush.Decompiler.Service;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Threading;

namespace DevExpress.CodeRush.Decompiler.Plugin
{
    public class DecompilerPlugin : StandardPlugIn
    {
        [Import]
        public IDecompilerWindowEngine DecompilerWindowEngine { get; set; }

        public DecompilerPlugin()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            if (DecompilerWindowEngine != null)
            {
                System.Action action = DecompilerWindowEngine.Start;
                Application application = Application.Current;

                if (application == null)
                {
                    action();
                }
                else
                {
                    // BeginInvoke queues Start at Background priority and returns without waiting,
                    // so InitializePlugIn finishes before the engine starts.
                    application.Dispatcher.BeginInvoke(action, DispatcherPriority.Background);
                }
            }
        }

        public override void FinalizePlugIn()
        {
            if (DecompilerWindowEngine != null)
            {
                DecompilerWindowEngine.Stop();
            }

            // The engine stops before base finalization, the reverse of initialization, where the
            // base runs first.
            base.FinalizePlugIn();
        }

        private void InitializeComponent()
        {
        }
    }
}
