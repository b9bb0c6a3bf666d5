/*
 * Relays add, remove and rename events for files in the IDE's miscellaneous files collection, that
 * is, files opened outside any project, as CodeRush events. Start subscribes all three handlers on
 * the MiscFilesEvents object and keeps it. Stop detaches them from that same object and clears the
 * field, returning early if it is null.
 */
using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			class MiscellaneousFileEventSink : VSEventSink {
				ProjectItemsEvents m_MiscellaneousFilesEvents;
				protected override string Name { get { return "Miscellaneous Files"; } }
				protected override void Start() {
					m_MiscellaneousFilesEvents = CodeRush.ApplicationObject.Events.MiscFilesEvents;
					m_MiscellaneousFilesEvents.ItemAdded += ehItemAdded;
					m_MiscellaneousFilesEvents.ItemRemoved += ehItemRemoved;
					m_MiscellaneousFilesEvents.ItemRenamed += ehItemRenamed;
				}
				protected override void Stop() {
					if (m_MiscellaneousFilesEvents == null)
						return;
					m_MiscellaneousFilesEvents.ItemAdded -= ehItemAdded;
					m_MiscellaneousFilesEvents.ItemRemoved -= ehItemRemoved;
					m_MiscellaneousFilesEvents.ItemRenamed -= ehItemRenamed;
					m_MiscellaneousFilesEvents = null;
				}

				void ehItemAdded(ProjectItem projectItem) {
					FireHandler(EventKey.MiscFileAdded, projectItem);
				}
				void ehItemRemoved(ProjectItem projectItem) {
					FireHandler(EventKey.MiscFileRemoved, projectItem);
				}
				/// <summary>
				/// Rename passes the old name along with the item, which already carries the new
				/// one.
				/// </summary>
				void ehItemRenamed(ProjectItem projectItem, string oldName) {
					FireHandler(EventKey.MiscFileRenamed, projectItem, oldName);
				}
			}
		}
	}
}
