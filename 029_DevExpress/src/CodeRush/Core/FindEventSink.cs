/*
 * Relays the IDE's find completion, with its result and whether the search was cancelled, as a
 * FindDone CodeRush event. Start subscribes to the FindEvents object kept in a field; Stop
 * detaches from it and clears it, doing nothing if the field is already null.
 */
using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			class FindEventSink : VSEventSink {
				FindEvents m_FindEvents;
				protected override string Name { get { return "Find"; } }
				protected override void Start() {
					m_FindEvents = CodeRush.ApplicationObject.Events.FindEvents;
					m_FindEvents.FindDone += ehFindDone;
				}
				protected override void Stop() {
					if (m_FindEvents == null)
						return;
					m_FindEvents.FindDone -= ehFindDone;
					m_FindEvents = null;
				}

				void ehFindDone(vsFindResult result, bool cancelled) {
					FireHandler(EventKey.FindDone, result, cancelled);
				}
			}
		}
	}
}
