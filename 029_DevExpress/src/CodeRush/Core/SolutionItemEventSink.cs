using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			/// <summary>
			/// Relays changes to solution-level items, not those inside projects.
			/// </summary>
			class SolutionItemEventSink : VSEventSink {
				ProjectItemsEvents m_SolutionItemEvents;
				protected override string Name { get { return "Solution Items"; } }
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
