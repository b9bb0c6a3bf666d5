/*
 * Bridges shell activation broadcasts to IVSEvents as Visual Studio activated and deactivated
 * events. Start creates a VisualStudioBroadcastEvents listener only when services and VsShell are
 * both available, then subscribes to it. Stop unsubscribes, stops the listener and drops it.
 * IsModal reports false whenever no listener is running.
 */
using System;

namespace DevExpress.CodeRush.VisualStudio.Events {
    public class VsVisualStudioEvents {
        readonly IVsServices vsServices;
        readonly IVSEvents vsEvents;
        VisualStudioBroadcastEvents events;

        public VsVisualStudioEvents(IVSEvents vsEvents, IVsServices vsServices) {
            this.vsServices = vsServices;
            this.vsEvents = vsEvents;
        }

        void OnModalStateChanged() {
        }
        void ehVisualStudioActivated(object sender, EventArgs e) {
            vsEvents.RaiseVisualStudioActivated();
        }
        void ehVisualStudioDeactivated(object sender, EventArgs e) {
            vsEvents.RaiseVisualStudioDeactivated();
        }
        void ehModalStateChanged(object sender, EventArgs e) {
            OnModalStateChanged();
        }

        public void Start() {
            if (vsServices != null && vsServices.VsShell != null) {
                events = new VisualStudioBroadcastEvents();
                // The listener is started before the handlers are attached.
                events.Start(vsServices);
                events.VisualStudioActivated += ehVisualStudioActivated;
                events.VisualStudioDeactivated += ehVisualStudioDeactivated;
            }
        }
        public void Stop() {
            if (events != null) {
                events.VisualStudioActivated -= ehVisualStudioActivated;
                events.VisualStudioDeactivated -= ehVisualStudioDeactivated;
                events.Stop();
                // Clearing the field makes a second Stop do nothing and makes IsModal return
                // false.
                events = null;
            }
        }
        public bool IsModal {
            get {
                if (events == null)
                    return false;
                return events.IsModal;
            }
        }
    }
}
