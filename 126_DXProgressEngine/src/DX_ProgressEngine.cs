/*
 * Serves progress visualizers to CodeRush callers and keeps at most one of them active.
 * InitializePlugIn fills a map from VisualizerType to concrete hint types, registers the plug-in
 * as the progress engine and subscribes to IDE events; FinalizePlugIn undoes each of these steps.
 * GetProgressVisualizer creates a visualizer, wrapped in AsyncWrapper when inBackground is true.
 * SetActive either makes that visualizer the active one or queues it behind the current one. Each
 * visualizer's BeforeShown and BeforeClose events call back here to position it and free the
 * active slot. IDE activation, modal-dialog and solution events show or hide the active
 * visualizer. SetActive and both visualizer handlers lock this instance while touching the active
 * slot and queue.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common.Processing;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Win32;
using System.Collections.Generic;
using EnvDTE;
using DevExpress.CodeRush.Common;

namespace DX_ProgressEngine
{
    //------------------------------------------------------------------------------
    partial class DX_ProgressEngine : StandardPlugIn, IProgressService
    {
        /// <summary>
        /// The single visualizer being shown. It is cleared by its BeforeClose event, or by
        /// CheckIsAlive once its form is disposed.
        /// </summary>
        IProgressVisualizer _ActiveVisualizer;
        /// <summary>
        /// Captured at initialization; InMainThread uses it to find the thread that owns the IDE
        /// window.
        /// </summary>
        IntPtr _IDEHandle;
        Dictionary<VisualizerType, Type> _VisualizerTypes;
        ProgressEngineOptions _Options;
        /// <summary>
        /// Set when Activate had to be put off because the IDE was modal, inactive or showing a
        /// designer. ActivateIfNeeded performs the activation once the visualizer is made visible
        /// again.
        /// </summary>
        bool _NotActivated;
        /// <summary>
        /// Visualizers waiting for the active slot, in the order SetActive first saw them; each one
        /// is hooked to this engine's handlers while it waits.
        /// </summary>
        List<IProgressVisualizer> _VisualizersToActivate;

        //---------------------------------------------------------------------------
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // The types are loaded before the engine registers, so requests that arrive after
            // registration can resolve a VisualizerType. _IDEHandle is set last; until then
            // InMainThread compares against a zero handle.
            LoadVisualizerTypes();
            CodeRush.Interfaces.RegisterProgressEngine(this);
            HookEvents();
            _IDEHandle = CodeRush.IDE.Handle;
        }

        //---------------------------------------------------------------------------
        public override void FinalizePlugIn()
        {
            // After the map is cleared, ConvertToObjectType finds nothing, so
            // GetProgressVisualizer by VisualizerType returns null.
            ClearVisualizerTypes();
            UnHookEvents();
            CodeRush.Interfaces.UnRegisterProgressEngine();
            base.FinalizePlugIn();
        }

        //---------------------------------------------------------------------------
        void LoadVisualizerTypes()
        {
            _VisualizerTypes = new Dictionary<VisualizerType, Type>();
            // Dictionary.Add throws on a duplicate key, so each VisualizerType may be mapped only
            // once.
            AddVisualizer(VisualizerType.Simple, typeof(ProgressHintSimple));
            AddVisualizer(VisualizerType.WithProgressBar, typeof(ProgressHint));
            AddVisualizer(VisualizerType.WithProgressBarAndAbort, typeof(ProgressHintWithAbort));
        }

        //---------------------------------------------------------------------------
        void ClearVisualizerTypes()
        {
            _VisualizerTypes.Clear();
        }

        //---------------------------------------------------------------------------
        void AddVisualizer(VisualizerType visualizerType, Type type)
        {
            if (_VisualizerTypes == null)
            {
                return;
            }
            _VisualizerTypes.Add(visualizerType, type);
        }

        //---------------------------------------------------------------------------
        void HookEvents()
        {
            EventNexus.AfterSolutionClosing += new DefaultHandler(ehAfterSolutionClosing);
            EventNexus.VisualStudioActivated += new DefaultHandler(ehVisualStudioActivated);
            EventNexus.VisualStudioDeactivated += new DefaultHandler(ehVisualStudioDeactivated);
            EventNexus.OptionsChanged += new OptionsChangedEventHandler(ehOptionsChanged);
            EventNexus.ModalDialogActivated += new SimpleEventHandler(ehModalDialogActivated);
            EventNexus.ModalDialogDeActivated += new SimpleEventHandler(ehModalDialogDeActivated);
        }

        //---------------------------------------------------------------------------
        void UnHookEvents()
        {
            // Each new delegate here compares equal to the one added in HookEvents (same target
            // and method), so the removal matches the earlier subscription.
            EventNexus.AfterSolutionClosing -= new DefaultHandler(ehAfterSolutionClosing);
            EventNexus.VisualStudioActivated -= new DefaultHandler(ehVisualStudioActivated);
            EventNexus.VisualStudioDeactivated -= new DefaultHandler(ehVisualStudioDeactivated);
            EventNexus.OptionsChanged -= new OptionsChangedEventHandler(ehOptionsChanged);
            EventNexus.ModalDialogActivated -= new SimpleEventHandler(ehModalDialogActivated);
            EventNexus.ModalDialogDeActivated -= new SimpleEventHandler(ehModalDialogDeActivated);
        }

        //---------------------------------------------------------------------------
        void HookEvents(IProgressVisualizer visualizer)
        {
            if (visualizer == null)
            {
                return;
            }
            visualizer.BeforeClose += visualizer_BeforeClose;
            visualizer.BeforeShown += visualizer_BeforeShown;
        }

        //---------------------------------------------------------------------------
        void UnHookEvents(IProgressVisualizer visualizer)
        {
            if (visualizer == null)
            {
                return;
            }
            visualizer.BeforeClose -= visualizer_BeforeClose;
            visualizer.BeforeShown -= visualizer_BeforeShown;
        }

        //---------------------------------------------------------------------------
        Point GetStartLocation(out HorizontalAlignment horizontalAlignment,
            out System.Windows.Forms.VisualStyles.VerticalAlignment verticalAlignment)
        {
            horizontalAlignment = HorizontalAlignment.Left;
            verticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Top;
            // The active text view is tried first, with the main window as the fallback. A text
            // view whose bottom-right corner is exactly (0,0) also counts as empty and falls
            // through.
            Point result = GetFromTextView(ref horizontalAlignment, ref verticalAlignment);
            if (!result.IsEmpty)
            {
                return result;
            }
            return GetFromMainWindow(ref horizontalAlignment, ref verticalAlignment);
        }

        //---------------------------------------------------------------------------
        Point GetFromMainWindow(ref HorizontalAlignment horizontalAlignment,
            ref System.Windows.Forms.VisualStyles.VerticalAlignment verticalAlignment)
        {
            try
            {
                Point point = Point.Empty;
                Window window = CodeRush.ApplicationObject.MainWindow;
                if (window != null)
                {
                    // The anchor is the window centre, with centred alignment. For example, Left
                    // 0, Width 1600, Top 0, Height 900 gives (800, 450). Without a main window,
                    // Empty is returned and the caller's Left/Top alignment stays as it was.
                    point.X = window.Left + window.Width / 2;
                    point.Y = window.Top + window.Height / 2;
                    horizontalAlignment = HorizontalAlignment.Center;
                    verticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
                }
                return point;
            }
            catch (Exception e)
            {
                // Any failure reading the IDE window is logged and reported as Empty.
                Log.SendException(e);
                return Point.Empty;
            }
        }

        //---------------------------------------------------------------------------
        Point GetFromTextView(ref HorizontalAlignment horizontalAlignment,
            ref System.Windows.Forms.VisualStyles.VerticalAlignment verticalAlignment)
        {
            try
            {
                Point point = Point.Empty;
                TextView view = CodeRush.Documents.ActiveTextView;
                if (view != null)
                {
                    // The hint is anchored at the text view's bottom-right screen corner and
                    // aligned Right/Bottom. For example, bounds ending at x 1200 and y 800 give
                    // (1200, 800).
                    point.Y = view.ScreenBounds.Bottom;
                    point.X = view.ScreenBounds.Right;

                    horizontalAlignment = HorizontalAlignment.Right;
                    verticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom;

                    return point;
                }
                else
                {
                    return Point.Empty;
                }

            }
            catch (Exception e)
            {
                Log.SendException(e);
                return Point.Empty;
            }
        }

        //---------------------------------------------------------------------------
        Type ConvertToObjectType(VisualizerType visualizerType)
        {
            // A null map or an unknown key gives null, which GetProgressVisualizer turns into a
            // null result.
            if (_VisualizerTypes == null)
            {
                return null;
            }

            Type type;
            if (_VisualizerTypes.TryGetValue(visualizerType, out type))
            {
                return type;
            }
            else
            {
                return null;
            }
        }

        //---------------------------------------------------------------------------
        void SetVisualizerVisibility(bool value)
        {
            if (_ActiveVisualizer == null)
            {
                return;
            }

            // While the engine is disabled, the active visualizer is hidden whatever value is
            // requested.
            if (!Enabled)
            {
                _ActiveVisualizer.Visible = false;
                return;
            }

            // Before showing, any activation that was put off earlier is completed.
            if (value)
            {
                ActivateIfNeeded();
            }

            // Visible is assigned only when it actually changes.
            if (_ActiveVisualizer.Visible != value)
            {
                _ActiveVisualizer.Visible = value;
            }
        }

        //---------------------------------------------------------------------------
        void Activate()
        {
            // Activation is put off while a modal dialog is up, while the IDE is not active, or
            // while the active window is a designer. The _NotActivated flag records this for
            // ActivateIfNeeded.
            if (CodeRush.IDE.IsModal || !CodeRush.IDE.IsActive || CodeRush.Windows.IsDesigner(CodeRush.Windows.Active))
            {
                _NotActivated = true;
                return;
            }
            else
            {
                _NotActivated = false;
                // Activate on an AsyncWrapper raises BeforeShown, which reaches
                // visualizer_BeforeShown. That handler locks this instance again. This runs inside
                // SetActive's lock on the same thread, and Monitor locks are re-entrant, so it
                // does not block.
                _ActiveVisualizer.Activate();
            }
        }

        //---------------------------------------------------------------------------
        void ActivateIfNeeded()
        {
            if (_ActiveVisualizer == null)
            {
                return;
            }

            if (_NotActivated)
            {
                _ActiveVisualizer.Activate();
            }
            // Reset in both cases, so a put-off activation is replayed at most once.
            _NotActivated = false;
        }

        //---------------------------------------------------------------------------
        void CheckIsAlive()
        {
            if (_ActiveVisualizer == null)
            {
                return;
            }

            // The visualizer is released only when it has a form and that form is disposed. A
            // visualizer whose Form is null stays active.
            if (_ActiveVisualizer.Form == null || !_ActiveVisualizer.Form.IsDisposed)
            {
                return;
            }

            UnHookEvents(_ActiveVisualizer);
            _ActiveVisualizer = null;
        }

        //---------------------------------------------------------------------------
        ProgressEngineOptions Options
        {
            get
            {
                // Created lazily; the constructor loads the stored values.
                if (_Options == null)
                {
                    _Options = new ProgressEngineOptions();
                }
                return _Options;
            }
        }

        //---------------------------------------------------------------------------
        bool InMainThread
        {
            get
            {
                uint lpdwProcessId;
                // Returns true when the calling thread is the one that owns the IDE window.
                uint lpdwThreadId = NativeMethods.GetWindowThreadProcessId(_IDEHandle, out lpdwProcessId);
                uint threadId = NativeMethods.GetCurrentThreadId();
                return (lpdwThreadId == threadId);
            }
        }

        //---------------------------------------------------------------------------
        #region IProgressService Members
        public bool Enabled
        {
            get
            {
                return Options.Enabled;
            }
        }

        //---------------------------------------------------------------------------
        public IProgressVisualizer GetProgressVisualizer(VisualizerType visualizerType)
        {
            // The thread check is passed as inBackground. A call from the IDE's thread therefore
            // gets an AsyncWrapper, and a call from any other thread gets the visualizer type
            // directly.
            return GetProgressVisualizer(visualizerType, InMainThread);
        }

        //---------------------------------------------------------------------------
        public IProgressVisualizer GetProgressVisualizer(VisualizerType visualizerType, bool inBackground)
        {
            return GetProgressVisualizer(visualizerType, inBackground, false);
        }

        //---------------------------------------------------------------------------
        public IProgressVisualizer GetProgressVisualizer(VisualizerType visualizerType, bool inBackground, bool setActive)
        {
            Type visType = ConvertToObjectType(visualizerType);
            return GetProgressVisualizer(visType, null, inBackground, setActive);
        }

        //---------------------------------------------------------------------------
        public IProgressVisualizer GetProgressVisualizer(Type visualizerType, object[] args, bool inBackground, bool setActive)
        {
            // Returns null while disabled, for an unresolved type, or whenever some visualizer is
            // already active. A second request while one is showing is refused rather than queued.
            if (!Enabled || visualizerType == null || _ActiveVisualizer != null)
            {
                return null;
            }

            IProgressVisualizer visualizer = null;
            try
            {
                if (inBackground)
                {
                    // AsyncWrapper rejects types that lack IAsyncProgressVisualizer. That
                    // exception, like any constructor failure, is logged below and yields null.
                    visualizer = new AsyncWrapper(visualizerType, args);
                }
                else
                {
                    // The "as" cast yields null when the created object is not an
                    // IProgressVisualizer.
                    visualizer = Activator.CreateInstance(visualizerType, args) as IProgressVisualizer;
                }
            }
            catch (Exception e)
            {
                Log.SendException(e);
                visualizer = null;
            }

            if (visualizer != null && setActive)
            {
                SetActive(visualizer);
            }
            return visualizer;
        }

        //---------------------------------------------------------------------------
        public bool SetActive(IProgressVisualizer visualizer)
        {
            if (!Enabled)
            {
                return false;
            }

            lock (this)
            {
                // Asking again for the already-active visualizer succeeds at once.
                if (_ActiveVisualizer == visualizer)
                {
                    return true;
                }

                // A disposed active visualizer is dropped first, so it cannot keep the slot.
                CheckIsAlive();
                // A visualizer is queued and hooked only once, however often SetActive is called
                // for it.
                if (!VisualizersToActivate.Contains(visualizer))
                {
                    VisualizersToActivate.Add(visualizer);
                    HookEvents(visualizer);
                }

                // While another visualizer holds the slot, the caller stays queued and gets false.
                if (_ActiveVisualizer != null)
                {
                    return false;
                }

                if (VisualizersToActivate.Count == 0)
                {
                    return false;
                }

                // The head of the queue wins, which may be an earlier caller. For example, if B
                // was queued while A was active, A closed, and then C calls SetActive, the queue
                // is [B, C]: B becomes active and C gets false.
                _ActiveVisualizer = VisualizersToActivate[0];
                VisualizersToActivate.Remove(_ActiveVisualizer);

                Activate();

                return _ActiveVisualizer == visualizer;
            }
        }

        //---------------------------------------------------------------------------
        public bool IsActive(IProgressVisualizer visualizer)
        {
            // Plain reference comparison, read without taking the lock.
            return visualizer == _ActiveVisualizer;
        }

        //---------------------------------------------------------------------------
        void visualizer_BeforeShown(object sender, EventArgs e)
        {
            lock (this)
            {
                if (_ActiveVisualizer == null)
                {
                    return;
                }

                // Events from queued visualizers that are not the active one are ignored.
                if (sender as IProgressVisualizer != _ActiveVisualizer)
                {
                    return;
                }

                HorizontalAlignment horizontalAlignment;
                System.Windows.Forms.VisualStyles.VerticalAlignment verticalAlignment;

                // The location is computed on the thread that raised BeforeShown and then passed
                // to the visualizer.
                Point pos = GetStartLocation(out horizontalAlignment, out verticalAlignment);
                _ActiveVisualizer.SetStartLocation(pos, horizontalAlignment, verticalAlignment);
            }
        }


        //---------------------------------------------------------------------------
        void visualizer_BeforeClose(object sender, EventArgs e)
        {
            lock (this)
            {
                IProgressVisualizer visualizer = sender as IProgressVisualizer;
                if (visualizer == null)
                {
                    return;
                }

                // The closing visualizer is unhooked and removed from both the active slot and the
                // queue. No queued visualizer is promoted here; that happens on the next SetActive
                // call.
                UnHookEvents(visualizer);

                if (_ActiveVisualizer == visualizer)
                {
                    _ActiveVisualizer = null;
                }

                if (VisualizersToActivate.Contains(visualizer))
                {
                    VisualizersToActivate.Remove(visualizer);
                }
            }
        }
        #endregion

        //---------------------------------------------------------------------------
        List<IProgressVisualizer> VisualizersToActivate
        {
            get
            {
                // Created on first use.
                if (_VisualizersToActivate == null)
                {
                    _VisualizersToActivate = new List<IProgressVisualizer>();
                }
                return _VisualizersToActivate;
            }
        }

        //---------------------------------------------------------------------------
        void ehAfterSolutionClosing()
        {
            SetVisualizerVisibility(false);
        }

        //---------------------------------------------------------------------------
        void ehVisualStudioDeactivated()
        {
            SetVisualizerVisibility(false);
        }

        //---------------------------------------------------------------------------
        void ehVisualStudioActivated()
        {
            // An IDE that comes back while a modal dialog is open keeps the visualizer hidden.
            if (CodeRush.IDE.IsModal)
            {
                SetVisualizerVisibility(false);
                return;
            }
            SetVisualizerVisibility(true);
        }

        //---------------------------------------------------------------------------
        void ehModalDialogDeActivated(System.EventArgs ea)
        {
            SetVisualizerVisibility(true);
        }

        //---------------------------------------------------------------------------
        void ehModalDialogActivated(System.EventArgs ea)
        {
            SetVisualizerVisibility(false);
        }

        //---------------------------------------------------------------------------
        void ehOptionsChanged(OptionsChangedEventArgs ea)
        {
            // Changes to other options pages are ignored.
            if (!ea.OptionsPages.Contains(typeof(OptProgressEngine)))
            {
                return;
            }

            // The first use creates the options, whose constructor loads from storage; later
            // changes reload the existing instance.
            if (_Options == null)
            {
                _Options = new ProgressEngineOptions();
            }
            else
            {
                _Options.Load();
            }
        }
    }
}
