/*
 * Hooks a text edit pane window and reports its lifecycle. Window creation, the start of
 * destruction and final destruction are each forwarded to EventNexus with the pane's handle. When
 * the window is created after the core reports it is initialized, the pane is checked against the
 * expected parent chain. If the check passes, the pane is registered as a new text view.
 */
using Microsoft.VisualStudio.TextManager.Interop;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Diagnostics.TextViews;

namespace DevExpress.ZenmeRix.Gdi.TextViews
{
    internal sealed class TextEditPaneSubClasser : WindowSubClasser
    {
        private const string CLASS_NAME = "VsTextEditPane";

        private const int GIMME_FOCUS = 1066;
        private const string CLS_VsTextEditPane = "VsTextEditPane";
        private const string CLS_VsEditPane = "VsEditPane";
        private const string CLS_VsSplitterRoot = "VsSplitterRoot";

        public TextEditPaneSubClasser(HWND handle)
            : base(handle)
        { }

        /// <summary>
        /// The check passes only when the handle's class is the text edit pane, its parent is an
        /// edit pane and its grandparent is a splitter root. An empty handle at any level fails it.
        /// </summary>
        private bool IsValid(HWND handle)
        {
            // Invalid window handle
            if (handle.IsEmpty)
                return false;
            // Invalid class name
            if (handle.ClassName != CLS_VsTextEditPane)
                return false;
            // Invalid parent window handle
            HWND parent = handle.ParentHandle;
            if (parent.IsEmpty)
                return false;
            // Invalid parent class name
            if (parent.ClassName != CLS_VsEditPane)
                return false;
            // Invalid grandparent window handle
            HWND grandParent = parent.ParentHandle;
            if (grandParent.IsEmpty)
                return false;
            // Invalid grandparent class name
            if (grandParent.ClassName != CLS_VsSplitterRoot)
                return false;
            return true; // Everything OK, or at least as far as we've bothered to check
        }

        private void RegisterTextView() 
        {
            HWND textPane = Handle;
            if (!IsValid(textPane)) 
                return;

            // The lookup gives null when no text view matches this pane, and then nothing is
            // registered.
            IVsTextView activeTextView = DevExpress.CodeRush.Core.CodeRush.TextViews.FindByHandle(textPane);
            if (activeTextView != null)
                DevExpress.CodeRush.Core.CodeRush.TextViews.CreateNewTextView(activeTextView);
        }

        /// <summary>
        /// The base WndProc calls this on WM_CREATE only when the core is already initialized, and
        /// calls it before OnWindowCreate.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            RegisterTextView();
        }

        protected override void OnWindowCreate()
        {
            base.OnWindowCreate();
            
            EventNexus.OnVsTextEditPaneCreate(Handle);
        }

        protected override void OnBeforeWindowDestroy()
        {
            base.OnBeforeWindowDestroy();

            EventNexus.OnVsTextEditPaneBeforeDestroy(Handle);
        }

        protected override void OnWindowDestroy()
        {
            base.OnWindowDestroy();

            EventNexus.OnVsTextEditPaneDestroy(Handle);
        }

        protected override string ClassName
        {
            get { return CLASS_NAME; }
        }
    }
}
