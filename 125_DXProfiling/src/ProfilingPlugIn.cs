/*
 * Registers a profiling engine with CodeRush. On initialization it loads the saved profiling
 * options into fields and registers itself through CodeRush.Interfaces; on finalization it
 * unregisters and drops its table. The boolean properties and StartTask/EndTask are gated by the
 * master enable flag, while NeedProfileEvent looks up a table of event keys marked for profiling.
 * When the OptProfiling options page reports a change, the cached values are reset and reloaded.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using static DevExpress.CodeRush.Core.EventNexus;
using DevExpress.CodeRush.PlugInCore;
using System.Collections;
using DevExpress.CodeRush.Common;

namespace DX_Profiling
{
    public class ProfilingPlugIn : StandardPlugIn,
        IProfilingEngine
    {
        /// <summary>
        /// Snapshot of the loaded options; only LoadOptions and ClearData write these fields.
        /// </summary>
        private bool
            _Enable,
            _ProfileContentProviders,
            _ProfileParsing,
            _ProfileResolving,
            _ProfileTemplateExpansion,
            _LogToDisk,
            _ProfileDocumentClosing,
            _ProfileTrainingWindow,
            _ProfileDebugVisualizer;
        /// <summary>
        /// Used as a set: keys are the CodeRushEventKey values to profile and every value is true;
        /// it is null before InitFields and after ClearFields.
        /// </summary>
        private Hashtable _EventsProfilingInfos;
        private double _TimeTolerance;
        /// <summary>
        /// InitFields must run before LoadOptions, because ClearData calls Clear on the table;
        /// registration comes last, so the host only sees an engine whose options are loaded.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            InitFields();
            LoadOptions();
            CodeRush.Interfaces.RegisterProfilingEngine(this);
        }
        /// <summary>
        /// Unregisters before dropping the table; once the table is null, NeedProfileEvent answers
        /// false.
        /// </summary>
        public override void FinalizePlugIn()
        {
            CodeRush.Interfaces.UnregisterProfilingEngine();
            ClearFields();
            base.FinalizePlugIn();
        }
        private void InitFields()
        {
            _EventsProfilingInfos = new Hashtable();
        }
        private void ClearFields()
        {
            _EventsProfilingInfos = null;
        }
        private void ClearData()
        {
            _Enable = false;
            _TimeTolerance = 0;
            _ProfileContentProviders = false;
            _ProfileParsing = false;
            _ProfileResolving = false;
            _ProfileTemplateExpansion = false;
            _ProfileDocumentClosing = false;
            _ProfileTrainingWindow = false;
            _ProfileDebugVisualizer = false;
            _LogToDisk = false;
            _EventsProfilingInfos.Clear();
        }
        /// <summary>
        /// Adds only entries marked for profiling and skips null entries and keys already present,
        /// so duplicate keys in the array cause no exception.
        /// </summary>
        private void CacheEventsProfilingOptions(ProfilingOptions options)
        {
            if(options == null)
                return;
            for(int i = 0, count = options.EventProfilingInfos.Length; i < count; i++)
            {
                EventProfilingInfo info = options.EventProfilingInfos[i];
                if(info == null || !info.NeedsProfiling)
                    continue;
                if(!_EventsProfilingInfos.ContainsKey(info.EventKey))
                    _EventsProfilingInfos.Add(info.EventKey, true);
            }
        }
        /// <summary>
        /// Resets everything first, so if OptProfiling.LoadOptions returns null the engine stays
        /// fully off with LogToDisk false, unlike the true default in ProfilingOptions.
        /// </summary>
        private void LoadOptions()
        {
            ClearData();
            ProfilingOptions options = OptProfiling.LoadOptions();
            if(options == null)
                return;
            _Enable = options.Enable;
            _TimeTolerance = options.TimeTolerance;
            _ProfileContentProviders = options.ProfileContentProviders;
            _ProfileParsing = options.ProfileParsing;
            _ProfileResolving = options.ProfileResolving;
            _ProfileTemplateExpansion = options.ProfileTemplateExpansion;
            _ProfileDocumentClosing = options.ProfileDocumentClosing;
            _ProfileTrainingWindow = options.ProfileTrainingWindow;
            _ProfileDebugVisualizer = options.ProfileDebugVisualizer;
            _LogToDisk = options.LogToDisk;
            CacheEventsProfilingOptions(options);
        }
        /// <summary>
        /// Not gated by the enable flag; it answers from the cached table alone.
        /// </summary>
        public bool NeedProfileEvent(CodeRushEventKey key)
        {
            return _EventsProfilingInfos != null && _EventsProfilingInfos.ContainsKey(key);
        }
        /// <summary>
        /// Returns null while profiling is off; otherwise it creates the task with the current
        /// tolerance and starts it at once.
        /// </summary>
        public IProfilingTask StartTask(string name)
        {
            if(!_Enable)
                return null;
            ProfilingTask task = new ProfilingTask(_TimeTolerance);
            task.Start(name);
            return task;
        }
        /// <summary>
        /// Ends the task only while profiling is on, so a task started before profiling was turned
        /// off is not ended here.
        /// </summary>
        public void EndTask(IProfilingTask task)
        {
            if(task == null || !_Enable)
                return;
            task.End(true);
        }
        /// <summary>
        /// Each flag counts only while the master switch is on; for example, with ProfileParsing
        /// true and Enable false, NeedProfileParsing is false.
        /// </summary>
        public bool NeedProfileContentProviders { get { return _Enable && _ProfileContentProviders; } }
        public bool NeedProfileParsing { get { return _Enable && _ProfileParsing; } }
        public bool NeedProfileResolving { get { return _Enable && _ProfileResolving; } }
        public bool NeedProfileTemplates { get { return _Enable && _ProfileTemplateExpansion; } }
        public bool LogToDisk { get { return _Enable && _LogToDisk; } }
        public bool NeedProfileDocumentClosing
        {
            get { return _Enable && _ProfileDocumentClosing; }
        }

        public bool NeedProfileTrainingWindow
        {
            get { return _Enable && _ProfileTrainingWindow; }
        }

        public bool NeedProfileDebugVisualizer
        {
            get { return _Enable && _ProfileDebugVisualizer; }
        }
        /// <summary>
        /// Reloads only when the changed pages include OptProfiling, so unrelated option changes
        /// leave the cached values alone.
        /// </summary>
        private void ProfilingPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if(!ea.OptionsPages.Contains(typeof(OptProfiling)))
                return;
            LoadOptions();
        }
        /// <summary>
        /// InitializeComponent subscribes the OptionsChanged handler, so reloading on option
        /// changes is wired from construction on.
        /// </summary>
        public ProfilingPlugIn()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Disposes the designer components only when disposing is true, not on a finalizer call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            base.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ProfilingPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
