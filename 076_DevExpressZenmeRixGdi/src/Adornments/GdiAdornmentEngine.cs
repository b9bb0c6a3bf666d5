/*
 * Keeps a text view's adornments in step with editor events. Scrolls are batched: the first scroll
 * arms a short timer, later scrolls are ignored while it runs, and the tick runs the document's
 * decorator pass for the remembered view. View activation, editor mapping changes and deletions
 * with a Height above 1 cancel any pending tick and act on their view at once. `_View` and the
 * timer are shared by every handler. `Clear` detaches the handlers and disposes the timer, so no
 * call that touches the timer may follow it.
 */
#region Using Directives

using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing;
using DevExpress.ZenmeRix.Win32;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Common;
using Microsoft.VisualStudio.TextManager.Interop;
using Timer = DevExpress.CodeRush.Win32.Timer;

#endregion

namespace DevExpress.ZenmeRix.Gdi.Adornments
{    
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;

    class GdiAdornmentEngine : IAdornmentsEngine
    {
        AdornmentFactory _AdornmentFactory;
        GdiBindingManager _BindingManager;

        /// <summary>
        /// Fires one decorator pass for `_View`. It is created stopped, so `Enabled` is false until
        /// a scroll starts it.
        /// </summary>
        Timer _AdornmentsUpdateTimer;
        /// <summary>
        /// The view the pending tick will process. Only `ProcessUpdateTimer` sets it. The tick and
        /// each immediate handler null it, so a cancelled tick leaves no leftover view behind.
        /// </summary>
        TextView _View;

        public GdiAdornmentEngine()
        {
            _AdornmentFactory  = new AdornmentFactory();
            _BindingManager = new GdiBindingManager();

            _AdornmentsUpdateTimer = new Timer();
            _AdornmentsUpdateTimer.Interval = 25;
            _AdornmentsUpdateTimer.Stop();

            // Each registered creator builds one decorator kind for a given host, which gives
            // every host four decorators from this engine.
            CodeRush.Adornments.RegisterAdornmentDecoratorCreator(host => new LanguageElementAdornmentDecorator(host));
            CodeRush.Adornments.RegisterAdornmentDecoratorCreator(host => new RegionDirectiveAdormentDecorator(host));
            CodeRush.Adornments.RegisterAdornmentDecoratorCreator(host => new CodeIssueAdornmentDecorator(host));
            CodeRush.Adornments.RegisterAdornmentDecoratorCreator(host => new EditorAdornmentDecorator(host));

            EventNexus.EditorScrolled += ehEditorScrolled;
            EventNexus.TextViewActivated += ehTextViewActivated;
            EventNexus.PreTextChanged += ehPreTextChanged;
            EventNexus.EditorMappingChanged += ehEditorMappingChanged;
            
            _AdornmentsUpdateTimer.Tick += ehAdornmentsUpdateTimerTick;
        }

        void ehAdornmentsUpdateTimerTick(object sender, EventArgs e)
        {
            try
            {
                // Stopping first makes the tick one-shot, so the next scroll can arm a fresh
                // timer.
                StopTimer();
                // The view may close between the scroll and the tick, so a disposed or disposing
                // view is skipped and only cleared.
                if (_View != null
                    && !_View.IsDisposed
                    && !_View.IsDisposing)
                    ProcessDecorators(_View);

                _View = null;
            }
            catch (Exception ex)
            {
                // Logged rather than rethrown, so a failing pass does not escape the timer
                // callback.
                Log.SendException(ex);
            }
        }

        private void ProcessDecorators(TextView view)
        {
            if (view == null)
                return;

            TextDocument document = view.TextDocument;

            if (document == null)
                return;

            document.ProcessDecoratorsForView(view);
        }

        private void UpdateAdornments(TextView view)
        {
            if (view == null)
                return;

            TextDocument document = view.TextDocument;

            if (document == null)
                return;


            document.UpdateAdornments();
        }

        private void ProcessUpdateTimer(TextView view)
        {
            // While a tick is pending, later scrolls are dropped and the first scrolled view is
            // kept. Ten quick scrolls of one view therefore give a single pass.
            if (_AdornmentsUpdateTimer.Enabled)
                return;

            StopTimer();
            _View = view;
            StartTimer();
        }

        /// <summary>
        /// Detaches every editor event handler and releases the timer. `_AdornmentsUpdateTimer` is
        /// null afterwards.
        /// </summary>
        public void Clear()
        {
            EventNexus.EditorScrolled -= ehEditorScrolled;
            EventNexus.TextViewActivated -= ehTextViewActivated;
            EventNexus.PreTextChanged -= ehPreTextChanged;
            EventNexus.EditorMappingChanged -= ehEditorMappingChanged;

            StopTimer();
            _AdornmentsUpdateTimer.Tick -= ehAdornmentsUpdateTimerTick;
            _AdornmentsUpdateTimer.Dispose();

            _AdornmentsUpdateTimer = null;

            _View = null;
        }

        public void Update()
        {
            
        }

        public void Update(IAdornmentsHolder holder)
        {
        }

        /// <summary>
        /// The view is not consulted; the color comes from the global Visual Studio selected-text
        /// setting.
        /// </summary>
        public object GetSelectedTextBackgroundColor(TextView view)
        {
            return CodeRush.VSSettings.SelectedText.BackgroundColor;
        }

        public string GetVSTextDocumentFileName(IVsTextBuffer bufferAdaprter)
        {
            return string.Empty;
        }

        #region IAdornmentsEngine Interface Implementation
        public AdornmentFactory AdornmentFactory { get { return _AdornmentFactory; } }
        public BindingManager BindingManager { get { return _BindingManager; } }
        #endregion      

        private void StopTimer()
        {
            _AdornmentsUpdateTimer.Stop();
        }

        private void StartTimer()
        {
            _AdornmentsUpdateTimer.Start();
        }

        void ehEditorScrolled(EditorScrolledEventArgs ea)
        {
            ProcessUpdateTimer(ea.TextView);
        }

        void ehEditorMappingChanged(EditorMappingChangedEventArgs ea)
        {
            // A mapping change refreshes adornments right away with `UpdateAdornments` rather than
            // running the decorator pass, and it drops any pending scroll tick.
            StopTimer();
            _View = null;
            UpdateAdornments(ea.TextView);
        }

        void ehTextViewActivated(TextViewEventArgs ea)
        {
            // Activation runs the decorator pass immediately, so a pending scroll tick is
            // cancelled first to avoid a second pass.
            StopTimer();
            _View = null;
            ProcessDecorators(ea.TextView);
        }

        void ehPreTextChanged(TextChangedEventArgs ea)
        {
            // Only deletions whose `Deletion.Height` exceeds 1 trigger a pass; smaller deletions
            // do nothing here. The pass targets the document's active view, before the text
            // changes.
            if (ea.Deletion.Height > 1)
            {
                StopTimer();
                _View = null;
                ProcessDecorators(ea.TextDocument.ActiveView);
            }
        }                
    }
}
