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
				/// <summary>
				/// Fires with no payload; handlers must query the current selection themselves.
				/// </summary>
				void ehOnChange() {
                    FireHandler(EventKey.ProjectSelectionChange, null);
				}
			}
		}
	}
}
