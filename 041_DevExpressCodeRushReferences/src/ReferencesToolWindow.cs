/*
 * Hosts the references user control inside a tool window. The constructor sets the window's icon
 * moniker and publishes the window as the static Instance. Initialize then creates the control,
 * starts it with the shared engine and adds it to the window. Public commands forward to the
 * control and do nothing until it exists. Closing stops the control, Ctrl+F focuses its search
 * box, and a few key-down messages move focus to its list before normal handling.
 */
using System;
using Microsoft.VisualStudio.Imaging.Interop;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace DevExpress.CodeRush.References {
    [Guid(ReferencesToolWindowGuid)]
    public class ReferencesToolWindow : DevExpress.CodeRush.VisualStudio.ToolWindows.DxToolWindow, IReferencesToolWindow {
        public const string ReferencesToolWindowGuid = "4625E96C-7EFB-4A12-83A5-6FB6C54201B0";
        public const string Title = "References";

        /// <summary>
        /// Instance is assigned here, before Initialize runs, so callers can reach the window while
        /// its control is still null.
        /// </summary>
        public ReferencesToolWindow() {
            BitmapImageMoniker = new ImageMoniker() {
                Guid = new Guid("1CBBE928-018B-4812-8DD7-CDDF81364BCD"),
                Id = 1,
            };
            Instance = this;
        }

        protected override void Initialize() {
            base.Initialize();
            Caption = Title;
            referencesControl = new ReferencesUserControl();
            Control = referencesControl;
            // Start relies on referencesControl being assigned just above; without it Start would
            // return without starting anything.
            ReferencesWindowEngine engine = ReferencesWindowEngine.Instance;
            Start(engine);
            AddControl(Control);
        }

        public ReferencesUserControl Control { get; private set; }
        public static ReferencesToolWindow Instance { get; set; }

        /// <summary>
        /// Returns without action when either the control or the document manager is null.
        /// </summary>
        public void Start(IDocumentManager info) {
            if (referencesControl == null || info == null)
                return;

            referencesControl.Start(info);
        }
        public void Stop() {
            if (referencesControl != null)
                referencesControl.Stop();
        }
        /// <summary>
        /// Passing false keeps results in the current tab; the method below passes true to open a
        /// new tab.
        /// </summary>
        public void SearchAllReferences() {
            if (referencesControl != null)
                referencesControl.SearchReferences(false);
        }
        public void SearchAllReferencesInNewTab() {
            if (referencesControl != null)
                referencesControl.SearchReferences(true);
        }
        protected override void OnClose() {
            Stop();
        }
        protected override bool CanHandleCtrlFKeyDown() {
            return true;
        }
        /// <summary>
        /// Reports false when no control exists yet; otherwise reports the result of the search-box
        /// focus call.
        /// </summary>
        protected override bool HandleCtrlFKeyDown() {
            if (Control == null)
                return false;

            return Control.FocusSearchControl();
        }
        const int WM_KEYDOWN = 0x100;
        const int WM_ACTIVATE = 0x6;
        /// <summary>
        /// Only four key codes trigger the list focus; exceptions from it are logged and swallowed,
        /// so the message still reaches base processing.
        /// </summary>
        protected override bool PreProcessMessage(ref System.Windows.Forms.Message m) {
            if (m.Msg == WM_KEYDOWN)
                try {
                    if ((m.WParam == (IntPtr)38) ||
                        (m.WParam == (IntPtr)40) ||
                        (m.WParam == (IntPtr)33) ||
                        (m.WParam == (IntPtr)34))
                        Control.FocusListIfNeeded();
                } catch (Exception ex) {
                    DevExpress.CodeRush.Platform.Diagnostics.Log.SendException(ex);
                }
            return base.PreProcessMessage(ref m);
        }

        /// <summary>
        /// False until Initialize has created the control.
        /// </summary>
        public bool HasLocations {
            get { return referencesControl != null && referencesControl.HasLocations; }
        }

        ReferencesUserControl referencesControl;
    }
}
