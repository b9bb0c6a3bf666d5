/*
 * WPF content control that hosts a Visual Studio code editor for a file opened through an
 * invisible editor, with the buffer set to the C# language service. LoadFile builds the editor and
 * makes the WPF text view host the control's content. From then on, keyboard messages are
 * translated through the text editor key bindings. OLE commands are forwarded to the view only
 * while it has keyboard focus, and every IVsFindTarget call is relayed to the view's find target,
 * so Find and Replace reach the embedded editor.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Utilities;
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Forms;

namespace DevExpress.CodeRush.VisualStudio {
    public class VsEditorControl : ContentControl, IOleCommandTarget, IVsFindTarget, IVsFindTarget2 {
        /// <summary>
        /// Bounds of the Win32 keyboard message range; CanPreProcessMessage claims only messages
        /// within it.
        /// </summary>
        const int WM_KEYFIRST = 0x100;
        const int WM_KEYLAST = 0x0109;

        /// <summary>
        /// Taken from the global services in InitializeEditor and handed to the adapter factory
        /// when the code window is created.
        /// </summary>
        Microsoft.VisualStudio.OLE.Interop.IServiceProvider oleServiceProvider;
        IVsTextView viewAdapter;
        /// <summary>
        /// The invisible editor's document text lines, which are also given to the code window as
        /// its buffer.
        /// </summary>
        IVsTextBuffer bufferAdapter;
        IWpfTextViewHost textViewHost;
        IVsInvisibleEditor invisibleEditor;
        /// <summary>
        /// Both targets come from the view adapter in InitializeEditor. They are null until a file
        /// is loaded, which makes the forwarding members below return their fallback results.
        /// </summary>
        IOleCommandTarget commandTarget;
        IVsFindTarget findTarget;

        public VsEditorControl() {
        }

        /// <summary>
        /// Every service comes from the global Visual Studio service provider, so the control needs
        /// no site of its own.
        /// </summary>
        object GetService(Type type) {
            return Package.GetGlobalService(type);
        }


        /// <summary>
        /// Drops only the forwarding targets; the earlier view, buffer and host references are
        /// overwritten later in InitializeEditor.
        /// </summary>
        void ClearOldEditor() {
            commandTarget = null;
            findTarget = null;
        }
        IContentType GetCSharpLanguageContentType() {
            IComponentModel componentModel = (IComponentModel)GetService(typeof(SComponentModel));
            var contentTypeService = componentModel.GetService<IContentTypeRegistryService>();
            return contentTypeService.GetContentType("CSharp");
        }
        /// <summary>
        /// This GUID is set on the buffer as its language service in InitializeEditor.
        /// </summary>
        Guid GetCSharpLanguageServiceGuid() {
            return new Guid("{694DD9B6-B865-4C5B-AD85-86356E9C88DC}");
        }
        /// <summary>
        /// Registers an invisible editor for the file with caching enabled, gets its document data
        /// as IVsTextLines, and builds a code window around that buffer. Any failing HRESULT throws
        /// through ErrorHandler.ThrowOnFailure, and fields assigned before the failure keep their
        /// new values.
        /// </summary>
        void InitializeEditor(string filePath) {
            ClearOldEditor();
            oleServiceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider));
            ErrorHandler.ThrowOnFailure(((IVsInvisibleEditorManager)GetService(typeof(SVsInvisibleEditorManager))).RegisterInvisibleEditor(filePath, null, (uint)_EDITORREGFLAGS.RIEF_ENABLECACHING, null, out invisibleEditor));
            IntPtr docData = IntPtr.Zero;
            Guid riid = typeof(IVsTextLines).GUID;
            // GetDocData hands back an IUnknown pointer that carries a reference. The finally
            // block releases it after GetObjectForIUnknown has given the runtime wrapper its own
            // reference.
            ErrorHandler.ThrowOnFailure(invisibleEditor.GetDocData(1, ref riid, out docData));
            try {
                IVsTextLines lines = (IVsTextLines)Marshal.GetObjectForIUnknown(docData);
                bufferAdapter = lines;
                Guid languageServiceGuid = GetCSharpLanguageServiceGuid();
                lines.SetLanguageServiceID(ref languageServiceGuid);
                IVsEditorAdaptersFactoryService adaptersFactory = ((IComponentModel)GetService(typeof(SComponentModel))).GetService<IVsEditorAdaptersFactoryService>();
                // The window is initialized with the splitter disabled before the buffer is
                // attached, and the primary view is read only after SetBuffer.
                IVsCodeWindow window = adaptersFactory.CreateVsCodeWindowAdapter(oleServiceProvider);
                ((IVsCodeWindowEx)window).Initialize(
                    (uint)_codewindowbehaviorflags.CWB_DISABLESPLITTER,
                    VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Filter,
                    "", "", 0, new INITVIEW[1]);
                ErrorHandler.ThrowOnFailure(window.SetBuffer(lines));
                ErrorHandler.ThrowOnFailure(window.GetPrimaryView(out viewAdapter));
                // The primary view's WPF host becomes the control's content in LoadFile.
                textViewHost = adaptersFactory.GetWpfTextViewHost(viewAdapter);
                commandTarget = viewAdapter as IOleCommandTarget;
                findTarget = viewAdapter as IVsFindTarget;
            }
            finally {
                if (docData != IntPtr.Zero) {
                    Marshal.Release(docData);
                }
            }
        }

        /// <summary>
        /// The argument is passed to InitializeEditor as a file path, not as text to display; each
        /// call builds a new editor.
        /// </summary>
        public void LoadFile(string content) {
            InitializeEditor(content);
            this.Content = textViewHost;
        }

        /// <summary>
        /// Claims a message only if it is in the keyboard range and the hosted editor has keyboard
        /// focus. Before LoadFile the host is null and nothing is claimed.
        /// </summary>
        public bool CanPreProcessMessage(ref Message m) {
            if (m.Msg >= WM_KEYFIRST && m.Msg <= WM_KEYLAST && textViewHost != null && textViewHost.HostControl.IsKeyboardFocusWithin)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Wraps the Windows Forms message in an OLE MSG and translates it in the text editor key
        /// binding scope. If the first call did not handle the key inside the window, a second call
        /// with VSTAEXF_NoFireCommand only checks for a binding, and its result decides the return.
        /// Otherwise the message counts as handled when the result is zero or the window handled
        /// it.
        /// </summary>
        public bool PreProcessMessage(ref Message m) {
            IVsFilterKeys2 vsFilterKeys2 = (IVsFilterKeys2)GetService(typeof(SVsFilterKeys));

            Microsoft.VisualStudio.OLE.Interop.MSG[] keyMsg = new Microsoft.VisualStudio.OLE.Interop.MSG[1];
            keyMsg[0] = new Microsoft.VisualStudio.OLE.Interop.MSG();
            keyMsg[0].hwnd = m.HWnd;
            keyMsg[0].lParam = m.LParam;
            keyMsg[0].wParam = m.WParam;
            keyMsg[0].message = (uint)m.Msg;

            Guid commandGuid;
            uint commandId;
            int fPassUpIfNotHandled;
            int fInWindowHandled;

            int result = vsFilterKeys2.TranslateAcceleratorEx(keyMsg, (uint)__VSTRANSACCELEXFLAGS.VSTAEXF_UseTextEditorKBScope, 0, new Guid[0],
                out commandGuid, out commandId, out fPassUpIfNotHandled, out fInWindowHandled);

            if (fInWindowHandled == 0) {
                result = vsFilterKeys2.TranslateAcceleratorEx(keyMsg,
                    (uint)(
                    __VSTRANSACCELEXFLAGS.VSTAEXF_NoFireCommand |
                    __VSTRANSACCELEXFLAGS.VSTAEXF_UseTextEditorKBScope),
                    0, new Guid[0],
                    out commandGuid, out commandId, out fPassUpIfNotHandled, out fInWindowHandled);
                return result == 0;
            }
            else {
                return result == 0 || fInWindowHandled != 0;
            }
        }
        /// <summary>
        /// Commands reach the view only while the hosted editor has keyboard focus and a target
        /// exists; otherwise the OLECMDERR_E_FIRST error code is returned.
        /// </summary>
        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
            if (textViewHost != null && textViewHost.HostControl.IsKeyboardFocusWithin && commandTarget != null)
                return commandTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
            else
                return (int)tag_OLECMDERR.OLECMDERR_E_FIRST;
        }
        /// <summary>
        /// Uses the same focus condition as Exec, so command status comes from the editor only
        /// while it has focus.
        /// </summary>
        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
            if (textViewHost != null && textViewHost.HostControl.IsKeyboardFocusWithin && commandTarget != null)
                return commandTarget.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
            else
                return (int)tag_OLECMDERR.OLECMDERR_E_FIRST;
        }

        /// <summary>
        /// Each find member sets its out parameters to zero or null and returns 0 (S_OK) when no
        /// file is loaded. Otherwise it delegates unchanged to the view adapter's find target.
        /// </summary>
        int IVsFindTarget.Find(string pszSearch, uint grfOptions, int fResetStartPoint, IVsFindHelper pHelper, out uint pResult) {
            pResult = 0;
            if (findTarget == null)
                return 0;
            return findTarget.Find(pszSearch, grfOptions, fResetStartPoint, pHelper, out pResult);
        }
        int IVsFindTarget.GetCapabilities(bool[] pfImage, uint[] pgrfOptions) {
            if (findTarget == null)
                return 0;
            return findTarget.GetCapabilities(pfImage, pgrfOptions);
        }
        int IVsFindTarget.GetCurrentSpan(TextSpan[] pts) {
            if (findTarget == null)
                return 0;
            return findTarget.GetCurrentSpan(pts);
        }
        int IVsFindTarget.GetFindState(out object ppunk) {
            ppunk = null;
            if (findTarget == null)
                return 0;
            return findTarget.GetFindState(out ppunk);
        }
        int IVsFindTarget.GetMatchRect(RECT[] prc) {
            if (findTarget == null)
                return 0;
            return findTarget.GetMatchRect(prc);
        }
        int IVsFindTarget.GetProperty(uint propid, out object pvar) {
            pvar = null;
            if (findTarget == null)
                return 0;
            return findTarget.GetProperty(propid, out pvar);
        }
        int IVsFindTarget.GetSearchImage(uint grfOptions, IVsTextSpanSet[] ppSpans, out IVsTextImage ppTextImage) {
            ppTextImage = null;
            if (findTarget == null)
                return 0;
            return findTarget.GetSearchImage(grfOptions, ppSpans, out ppTextImage);
        }
        int IVsFindTarget.MarkSpan(TextSpan[] pts) {
            if (findTarget == null)
                return 0;
            return findTarget.MarkSpan(pts);
        }
        int IVsFindTarget.NavigateTo(TextSpan[] pts) {
            if (findTarget == null)
                return 0;
            return findTarget.NavigateTo(pts);
        }
        int IVsFindTarget.NotifyFindTarget(uint notification) {
            if (findTarget == null)
                return 0;
            return findTarget.NotifyFindTarget(notification);
        }
        int IVsFindTarget.Replace(string pszSearch, string pszReplace, uint grfOptions, int fResetStartPoint, IVsFindHelper pHelper, out int pfReplaced) {
            pfReplaced = 0;
            if (findTarget == null)
                return 0;
            return findTarget.Replace(pszSearch, pszReplace, grfOptions, fResetStartPoint, pHelper, out pfReplaced);
        }
        int IVsFindTarget.SetFindState(object pUnk) {
            if (findTarget == null)
                return 0;
            return findTarget.SetFindState(pUnk);
        }
        /// <summary>
        /// The stored target is cast to IVsFindTarget2 at call time, so the view adapter must also
        /// implement that interface.
        /// </summary>
        int IVsFindTarget2.NavigateTo2(IVsTextSpanSet pSpans, TextSelMode iSelMode) {
            if (findTarget == null)
                return 0;
            return ((IVsFindTarget2)findTarget).NavigateTo2(pSpans, iSelMode);
        }
    }
}
