/*
 * Relays the IDE's output window pane events (pane added, pane clearing and pane updated) as
 * CodeRush events, each carrying the pane. Start gets one OutputWindowEvents object and subscribes
 * to it. Stop detaches from that object and clears the field, and does nothing when the field is
 * already null.
 */
using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			class OutputWindowEventSink : VSEventSink {
				OutputWindowEvents m_OutputWindowEvents;
				protected override string Name { get { return "Output Window"; } }
				/// <summary>
				/// An empty pane name asks the IDE for the events of every pane.
				/// </summary>
				protected override void Start() {
					m_OutputWindowEvents = CodeRush.ApplicationObject.Events.get_OutputWindowEvents("");
					m_OutputWindowEvents.PaneAdded += ehPaneAdded;
					m_OutputWindowEvents.PaneClearing += ehPaneClearing;
					m_OutputWindowEvents.PaneUpdated += ehPaneUpdated;
				}
				protected override void Stop() {
					if (m_OutputWindowEvents == null)
						return;
					m_OutputWindowEvents.PaneAdded -= ehPaneAdded;
					m_OutputWindowEvents.PaneClearing -= ehPaneClearing;
					m_OutputWindowEvents.PaneUpdated -= ehPaneUpdated;
					m_OutputWindowEvents = null;
				}

				/// <summary>
				/// Each handler forwards the pane object as it is, with no filtering by pane name.
				/// </summary>
				void ehPaneAdded(OutputWindowPane pane) {
					FireHandler(EventKey.OutputWindowPaneAdded, pane);
				}
				void ehPaneClearing(OutputWindowPane pane) {
					FireHandler(EventKey.OutputWindowPaneClearing, pane);
				}
				void ehPaneUpdated(OutputWindowPane pane) {
					FireHandler(EventKey.OutputWindowPaneUpdated, pane);
				}
			}
		}
	}
}
