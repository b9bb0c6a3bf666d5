/*
 * Relays COM events from one IVsTextView to IVSEvents. Gaining and losing focus raise text view
 * activated and deactivated. A scroll info change raises an editor scrolled event carrying the WPF
 * view and the scroll bar. Caret line and buffer changes are ignored. Start must be called to
 * connect through the view's connection point, and Stop disconnects with the stored cookie.
 */
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.VisualStudio.Events {
    public class TextViewEventsListener : IVsTextViewEvents {
        public TextViewEventsListener(IVsServices vsServices, IVSEvents vsEvents, IVsTextView vsView) {
            this.vsServices = vsServices;
            this.vsEvents = vsEvents;
            this.vsView = vsView;
        }
        void IVsTextViewEvents.OnChangeCaretLine(IVsTextView view, int iNewLine, int iOldLine) {
        }
        void IVsTextViewEvents.OnChangeScrollInfo(IVsTextView view, int bar, int minUnit, int maxUnits, int visibleUnits, int firstVisibleUnit) {
            OnScrolled((ScrollBarConstants)bar);
        }
        void IVsTextViewEvents.OnKillFocus(IVsTextView view) {
            vsEvents.RaiseTextViewDeactivated(view);
        }
        void IVsTextViewEvents.OnSetBuffer(IVsTextView view, IVsTextLines pBuffer) {
        }
        void IVsTextViewEvents.OnSetFocus(IVsTextView view) {
            vsEvents.RaiseTextViewActivated(view);
        }
        protected void OnScrolled(ScrollBarConstants bar) {
            // Falls back to VSServices.Instance when no services were injected; with neither
            // available, no scroll event is raised.
            IVsServices services = vsServices ?? VSServices.Instance;
            if (services == null)
                return;
            IWpfTextView view = services.GetWpfTextView(vsView);
            // The args are filled, raised and then cleared, so handlers must read the view and bar
            // during the call and not keep them.
            EditorScrolledEventArgs args = new EditorScrolledEventArgs();
            args.SetValues(view, bar);
            vsEvents.RaiseVSEditorScrolled(args);
            args.ClearValues();
        }
        IVsServices vsServices;
        IVSEvents vsEvents;
        IVsTextView vsView;

        public void Start() {
            // A view without connection points stays unconnected; the cookie stays 0, so Stop then
            // does nothing.
            if(vsView is IConnectionPointContainer) {
                Guid guidSink = typeof(IVsTextViewEvents).GUID;
                ((IConnectionPointContainer)vsView).FindConnectionPoint(ref guidSink, out eventSink);
                eventSink.Advise(this, out connectionCookie);
            }
        }
        public void Stop() {
            // Resetting the cookie to 0 makes a second Stop do nothing.
            if(connectionCookie > 0) {
                eventSink.Unadvise(connectionCookie);
                connectionCookie = 0;
            }
        }
        uint connectionCookie;
        IConnectionPoint eventSink;
    }
}
