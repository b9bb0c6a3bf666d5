using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CR_TrainingWindow {
    /// <summary>
    /// The browser the training window and its options pages show their report pages in: the page
    /// is shown at the zoom chosen in the window's tool bar and, with "go to editor" on, the
    /// browser doesn't take the focus from the editor when it loads a page (IProtectFocus).
    /// </summary>
    public class CRWindowBrowser : WebBrowser {
        const int S_OK = 0;
        const int E_NOINTERFACE = unchecked((int)0x80004002);

        public CRWindowBrowser() {
            AllowWebBrowserDrop = false;
            IsWebBrowserContextMenuEnabled = false;
        }

        /// <summary>
        /// The custom zoom when set, else the chosen preset, else 100 (as the window's tool bar reads them).
        /// </summary>
        internal static int ZoomValue {
            get {
                if (Settings.EditZoomValue > 0)
                    return Math.Min(Math.Max(Settings.EditZoomValue, Settings.MinZoomValue), Settings.MaxZoomValue);
                if (Settings.FixedZoomValue > 0)
                    return Settings.FixedZoomValue;
                return 100;
            }
        }

        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e) {
            base.OnDocumentCompleted(e);
            if (Document != null && Document.Body != null)
                Document.Body.Style = string.Format("zoom:{0}%", ZoomValue);
        }

        protected override WebBrowserSiteBase CreateWebBrowserSiteBase() {
            return new FocusProtectingSite(this);
        }

        class FocusProtectingSite : WebBrowserSite, IOleServiceProvider, IProtectFocus {
            public FocusProtectingSite(WebBrowser host) : base(host) {
            }

            public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject) {
                if (guidService == typeof(IProtectFocus).GUID && riid == typeof(IProtectFocus).GUID) {
                    ppvObject = Marshal.GetComInterfaceForObject(this, typeof(IProtectFocus));
                    return S_OK;
                }
                ppvObject = IntPtr.Zero;
                return E_NOINTERFACE;
            }

            public void AllowFocusChange(ref bool pfAllow) {
                if (Settings.GoToEditor)
                    pfAllow = false;
            }
        }
    }
}
