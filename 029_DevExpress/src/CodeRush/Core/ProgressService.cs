/*
 * Gives CodeRush access to a progress engine held in a static field that other code assigns
 * through Engine. While that field is null and a loader exists, every read of Engine asks the
 * loader to demand the "Progress" service. It logs an error if the demand reports failure. Each
 * public member forwards to the engine and returns false or null when none is available.
 */
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Common.Processing;
using DevExpress.CodeRush.Diagnostics.General;

namespace DevExpress.CodeRush.Core
{
    public class ProgressService : Service, IProgressService
    {
        static IProgressService _Engine;

        internal ProgressService()
        {
        }

        protected internal override string Name
        {
            get { return "Progress"; }
        }

        internal static IProgressService Engine
        {
            get
            {
                // The demand repeats on every read until an engine has been assigned, so a failed
                // attempt is retried on the next read.
                if (_Engine == null && CodeRush.LoaderEngine != null)
                {
                    DemandResult demandResult = CodeRush.LoaderEngine.DemandService("Progress");
                    // DemandResult is tested as flags: any result with the Failed bit set counts
                    // as a failure, whatever other bits it carries.
                    if ((demandResult & DemandResult.Failed) == DemandResult.Failed)
                        Log.SendErrorWithStackTrace("Attempt to demand ProgressService has failed.");
                }
                return _Engine;
            }
            set
            {
                // Only replacing one engine with another is refused; setting null clears it.
                if (_Engine != null && value != null)
                {
                    throw new InvalidOperationException("ProgressService.Engine is already set.");
                }
                _Engine = value;
            }
        }

        public bool SetActive(IProgressVisualizer visualizer)
        {
            return Engine != null && Engine.SetActive(visualizer);
        }

        public bool IsActive(IProgressVisualizer visualizer)
        {
            return Engine != null && Engine.IsActive(visualizer);
        }

        public IProgressVisualizer GetProgressVisualizer(VisualizerType visualizerType)
        {
            return Engine != null ? Engine.GetProgressVisualizer(visualizerType) : null;
        }

        public IProgressVisualizer GetProgressVisualizer(VisualizerType visualizerType, bool inBackground)
        {
            return Engine != null ? Engine.GetProgressVisualizer(visualizerType, inBackground) : null;
        }
        
        public IProgressVisualizer GetProgressVisualizer(VisualizerType visualizerType, bool inBackground, bool setActive)
        {
            return Engine != null ? Engine.GetProgressVisualizer(visualizerType, inBackground, setActive) : null;
        }
        
        public IProgressVisualizer GetProgressVisualizer(Type visualizerType, object[] args, bool inBackground, bool setActive)
        {
            return Engine != null ? Engine.GetProgressVisualizer(visualizerType, args, inBackground, setActive) : null;
        }
    }
}
