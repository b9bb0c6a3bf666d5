/*
 * Relays add, remove and rename events for items in the IDE's solution items collection, as
 * opposed to items inside projects, as CodeRush solution item events. Start subscribes three
 * handlers on the SolutionItemsEvents object and keeps it. Stop detaches them from that object,
 * clears the field and returns early if it is null.
 */
using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			class SolutionItemEventSink : VSEventSink {
				ProjectItemsEvents m_SolutionItemEvents;
				protected override string Name { get { return "Solution Items"; } }
				protected override void Start() {
					m_SolutionItemEvents = CodeRush.ApplicationObject.Events.SolutionItemsEvents;
					m_SolutionItemEvents.ItemAdded += ehItemAdded;
					m_SolutionItemEvents.ItemRemoved += ehItemRemoved;
					m_SolutionItemEvents.ItemRenamed += ehItemRenamed;
				}
				protected override void Stop() {
					if (m_SolutionItemEvents == null)
						return;
					m_SolutionItemEvents.ItemAdded -= ehItemAdded;
					m_SolutionItemEvents.ItemRemoved -= ehItemRemoved;
					m_SolutionItemEvents.ItemRenamed -= ehItemRenamed;
					m_SolutionItemEvents = null;
				}
				/// <summary>
				/// Each handler forwards the ProjectItem unchanged under its own event key.
				/// </summary>
				void ehItemAdded(ProjectItem projectItem) {
					FireHandler(EventKey.SolutionItemAdded, projectItem);
				}
				void ehItemRemoved(ProjectItem projectItem) {
					FireHandler(EventKey.SolutionItemRemoved, projectItem);
				}
				void ehItemRenamed(ProjectItem projectItem, string oldName) {
					FireHandler(EventKey.SolutionItemRenamed, projectItem, oldName);
				}
			}
		}
	}
}
