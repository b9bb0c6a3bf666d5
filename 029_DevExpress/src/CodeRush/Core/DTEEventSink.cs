/*
 * Relays the IDE's environment events (mode changes, start of shutdown, macro runtime reset and
 * startup complete) as CodeRush events. Start keeps the DTEEvents object in a field and subscribes
 * to it. Stop unsubscribes from that same object and clears the field, and it returns at once if
 * Start never ran or Stop already ran, so a second Stop does nothing.
 */
using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			class DTEEventSink : VSEventSink {
				DTEEvents m_DTEEvents;
				protected override string Name { get { return "DTE"; } }
				protected override void Start() {
					m_DTEEvents = CodeRush.ApplicationObject.Events.DTEEvents;
					m_DTEEvents.ModeChanged += ehModeChanged;
					m_DTEEvents.OnBeginShutdown += ehOnBeginShutdown;
					m_DTEEvents.OnMacrosRuntimeReset += ehOnMacrosRuntimeReset;
					m_DTEEvents.OnStartupComplete += ehOnStartupComplete;
				}
				protected override void Stop() {
					if (m_DTEEvents == null)
						return;
					m_DTEEvents.ModeChanged -= ehModeChanged;
					m_DTEEvents.OnBeginShutdown -= ehOnBeginShutdown;
					m_DTEEvents.OnMacrosRuntimeReset -= ehOnMacrosRuntimeReset;
					m_DTEEvents.OnStartupComplete -= ehOnStartupComplete;
					m_DTEEvents = null;
				}

				void ehModeChanged(vsIDEMode lastMode) {
                    FireHandler(EventKey.DTEModeChanged, lastMode);
				}
				/// <summary>
				/// Events that carry no data pass null as their argument.
				/// </summary>
				void ehOnBeginShutdown() {
					FireHandler(EventKey.DTEBeginShutdown, null);
				}
				void ehOnMacrosRuntimeReset() {
					FireHandler(EventKey.DTEMacrosRuntimeReset, null);
				}
				void ehOnStartupComplete() {
					FireHandler(EventKey.DTEStartupComplete, null);
				}
			}
		}
	}
}
