/*
 * Extends PreviewPainter so code preview windows hide while the editor scrolls or zooms and
 * reappear shortly after it stops. Show subscribes once to the EventNexus scroll and zoom events
 * and then shows the windows. Each such event hides the windows without clearing and restarts a
 * 200 ms timer, and the timer's tick stops it and shows them again. Hide only hides the windows,
 * while Close unsubscribes and hides them with clearing. Preview expansions have multi-link tags
 * removed before display.
 */
using System;

using DevExpress.CodeRush.Core;
using EnvDTE;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using System.Drawing.Text;

namespace CybeNia
{
    #region PreviewChangesPainter

    class PreviewChangesPainter : PreviewPainter, IVSDependentUI
    {

        #region Members
        /// <summary>
        /// Created on first use by the CodePreviewPositionsTimer property; as a Windows Forms
        /// timer, its Tick is raised on the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer _CodePreviewPositionsTimer;
        /// <summary>
        /// Keeps repeated Show calls from subscribing the same handlers more than once.
        /// </summary>
        private bool _EventsAreHooked = false;
        #endregion

        private void StartTimer()
        {
            // Stop followed by Start restarts the interval, so a burst of scroll events produces
            // one reshow, 200 ms after the last event.
            CodePreviewPositionsTimer.Stop();
            CodePreviewPositionsTimer.Start();
        }

        private void HookEvents()
        {
            if (_EventsAreHooked)
                return;
            _EventsAreHooked = true;
            EventNexus.EditorScrolled += new EditorScrolledEventHandler(EventNexus_EditorScrolled);
            EventNexus.EditorZoomLevelChanged += new EditorEventHandler(EventNexus_EditorZoomLevelChanged);
        }

        /// <summary>
        /// The flag is cleared here, so a later Show will subscribe again after Close.
        /// </summary>
        private void UnHookEvents()
        {
            if (_EventsAreHooked)
            {
                _EventsAreHooked = false;
                EventNexus.EditorScrolled -= new EditorScrolledEventHandler(EventNexus_EditorScrolled);
                EventNexus.EditorZoomLevelChanged -= new EditorEventHandler(EventNexus_EditorZoomLevelChanged);
            }
        }
        
        #region Event Handlers

        private void EventNexus_EditorZoomLevelChanged(EditorEventArgs ea)
        {
            HidePreviewWindows(false);
            StartTimer();
        }

        private void EventNexus_EditorScrolled(EditorScrolledEventArgs ea)
        {
            HidePreviewWindows(false);
            StartTimer();
        }

        #endregion Event Handlers

        protected override SourceRange GetPreviewRange(DevExpress.CodeRush.Core.Replacement.FileChange change, out string expansion)
        {
            SourceRange rangeReturn = base.GetPreviewRange(change, out expansion);
            if (!String.IsNullOrEmpty(expansion))
                CodeRush.StrUtil.RemoveMultiLinkTags(ref expansion);
            return rangeReturn;
        }

        

        #region CodePreviewPositionsTimer
        private System.Windows.Forms.Timer CodePreviewPositionsTimer
        {
            get
            {
                if (_CodePreviewPositionsTimer == null)
                {
                    _CodePreviewPositionsTimer = new System.Windows.Forms.Timer();
                    _CodePreviewPositionsTimer.Interval = 200;
                    _CodePreviewPositionsTimer.Tick += new EventHandler(CodePreviewPositionsTimer_Tick);
                }
                return _CodePreviewPositionsTimer;
            }
        }

        private void CodePreviewPositionsTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so each restart yields a single tick instead of one every interval.
            CodePreviewPositionsTimer.Stop();
            ShowPreviewWindows();
        }
        #endregion CodePreviewPositionsTimer

        /// <summary>
        /// With clear set, hiding is left to the base class. Otherwise each window is hidden
        /// without clearing: a CodePreviewWindow gets HidePreview(false), and any other non-null
        /// window gets the base interface's HidePreview.
        /// </summary>
        protected override void HidePreviewWindowsInternal(bool clear)
        {
            if (clear)
            {
                base.HidePreviewWindowsInternal(clear);
            }
            else
            {
                foreach (ICodePreviewWindow window in this.PreviewWindows)
                {
                    CodePreviewWindow codePreviewWindow = window as CodePreviewWindow;
                    if (codePreviewWindow != null)
                        codePreviewWindow.HidePreview(clear);
                    else if (window != null)
                        ((ICodePreviewWindowBase)window).HidePreview();
                }
            }
        }
        public void Show()
        {
            HookEvents();
            ShowPreviewWindows();
        }

        public void Hide()
        {
            HidePreviewWindows(false);
        }

        public void Close()
        {
            UnHookEvents();
            HidePreviewWindows(true);
        }

        public bool CanShow(Window activeDteWindow, Window focused)
        {
            // The check compares references, so showing is allowed only when the active DTE window
            // is also the focused one.
            return activeDteWindow == focused;
        }
    }
    #endregion

}
