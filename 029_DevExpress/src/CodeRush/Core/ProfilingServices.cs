/*
 * Exposes a profiling engine to the rest of CodeRush and registers itself with the structural
 * parser as its profiling service. The engine lives in a static field that other code sets through
 * Engine. The getter asks the loader to demand the "Profiling" service at most once so that the
 * field gets populated. Every public member forwards to that engine and falls back to false or
 * null when no engine is present, so callers can make profiling calls unconditionally.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using static DevExpress.CodeRush.Core.EventNexus;

namespace DevExpress.CodeRush.Core
{
    public sealed class ProfilingServices : Service, IProfilingEngine, DevExpress.CodeRush.StructuralParser.IProfilingService
    {
        /// <summary>
        /// Shared across instances and assigned only through the Engine setter.
        /// </summary>
        private static IProfilingEngine _Engine;
        /// <summary>
        /// Records that the one-time demand has been made, so a missing engine is not requested
        /// again.
        /// </summary>
        private static bool _EngineWasChecked;
        internal ProfilingServices()
        {
        }

        /// <summary>
        /// Paired with FinalizeService, which unregisters it again.
        /// </summary>
        protected internal override void InitializeService(InitializeCause cause)
        {
            StructuralParser.ParserServices.RegisterProfilingService(this);
        }

        protected internal override void FinalizeService(FinalizeCause cause)
        {
            StructuralParser.ParserServices.UnregisterProfilingService();
        }

        protected internal override string Name
        {
            get { return "Profiling"; }
        }

        internal static IProfilingEngine Engine
        {
            get
            {
                // Returns null without marking the check as done, so the demand is still tried
                // once a loader exists.
                if (CodeRush.LoaderEngine == null)
                    return null;
                if (_EngineWasChecked)
                    return _Engine;
                // Set before demanding, so a call that arrives while the demand is running returns
                // the current field instead of demanding again.
                _EngineWasChecked = true;
                if (_Engine == null)
                    CodeRush.LoaderEngine.DemandService("Profiling");
                return _Engine;
            }
            set
            {
                // Replacing one engine with another throws. Assigning null clears the slot, after
                // which a new engine can be set.
                if ((_Engine != null) && (value != null))
                    throw new InvalidOperationException("IProfilingServices.Engine is already set.");
                _Engine = value;
            }
        }

        #region IProfilingEngine Members
        [
            EditorBrowsable(EditorBrowsableState.Never)
        ]
        public bool NeedProfileEvent(CodeRushEventKey key)
        {
            return Engine != null && Engine.NeedProfileEvent(key);
        }

        public IProfilingTask Task(string name)
        {
            if (Engine == null)
                return null;
            // Forwards to the engine's StartTask, and the result pairs with EndTask; a null result
            // means no engine is present.
            return Engine.StartTask(name);
        }

        [
            EditorBrowsable(EditorBrowsableState.Never), 
            Obsolete("Use Task method instead")
        ]
        public IProfilingTask StartTask(string name)
        {
            return Task(name);
        }

        public void EndTask(IProfilingTask task)
        {
            if (Engine == null)
                return;
            Engine.EndTask(task);
        }

        [
            EditorBrowsable(EditorBrowsableState.Never)
        ]
        public bool NeedProfileContentProviders
        {
            get { return Engine != null && Engine.NeedProfileContentProviders; }
        }

        [
            EditorBrowsable(EditorBrowsableState.Never)
        ]
        public bool NeedProfileParsing
        {
            get { return Engine != null && Engine.NeedProfileParsing; }
        }

        [
            EditorBrowsable(EditorBrowsableState.Never)
        ]
        public bool NeedProfileResolving
        {
            get { return Engine != null && Engine.NeedProfileResolving; }
        }

        [
            EditorBrowsable(EditorBrowsableState.Never)
        ]
        public bool NeedProfileTemplates
        {
            get { return Engine != null && Engine.NeedProfileTemplates; }
        }

        [
            EditorBrowsable(EditorBrowsableState.Never)
        ]
        public bool NeedProfileDocumentClosing
        {
            get { return Engine != null && Engine.NeedProfileDocumentClosing; }
        }

        [
            EditorBrowsable(EditorBrowsableState.Never)
        ]
        public bool NeedProfileTrainingWindow
        {
            get { return Engine != null && Engine.NeedProfileTrainingWindow; }
        }

        [
            EditorBrowsable(EditorBrowsableState.Never)
        ]
        public bool NeedProfileDebugVisualizer
        {
            get { return (Engine != null) && Engine.NeedProfileDebugVisualizer; }
        }

        public bool LogToDisk
        {
            get { return Engine != null && Engine.LogToDisk; }
        }
        #endregion
    }
}
