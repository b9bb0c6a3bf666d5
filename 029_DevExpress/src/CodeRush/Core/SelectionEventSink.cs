/*
 * Relays the IDE's selection change notification as a ProjectSelectionChange CodeRush event with
 * no data, so listeners must query the current selection themselves. Start subscribes to the
 * SelectionEvents object kept in a field, and Stop detaches and clears it, doing nothing when the
 * field is already null.
 */
using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			class SelectionEventSink : VSEventSink {
				SelectionEvents m_SelectionEvents;
				protected override string Name { get { return "Selection"; } }
				protected override void Start() {
					m_SelectionEvents = CodeRush.ApplicationObject.Events.SelectionEvents;
					m_SelectionEvents.OnChange += ehOnChange;
				}
				protected override void Stop() {
					if (m_SelectionEvents == null)
						return;
					m_SelectionEvents.OnChange -= ehOnChange;
					m_SelectionEvents = null;
				}
				void ehOnChange() {
                    FireHandler(EventKey.ProjectSelectionChange, null);
				}
			}
		}
	}
}
