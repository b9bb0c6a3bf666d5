/*
 * Relays the IDE's document events (opening, opened, saved and closing) as CodeRush events,
 * subscribing in Start and detaching in Stop from the one DocumentEvents object kept in a field.
 * Closing is the only event wrapped in idle timer control. The editor idle timer is disabled while
 * closing listeners run and is resumed in a finally block, so an exception from a listener still
 * leaves the timer running.
 */
using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			class DocumentEventSink : VSEventSink {
				DocumentEvents m_DocumentEvents;
				protected override string Name { get { return "Document"; } }
				/// <summary>
				/// A null document asks the IDE for the events of every document.
				/// </summary>
				protected override void Start() {
					m_DocumentEvents = CodeRush.ApplicationObject.Events.get_DocumentEvents(null);
					m_DocumentEvents.DocumentClosing += ehDocumentClosing;
					m_DocumentEvents.DocumentOpened += ehDocumentOpened;
					m_DocumentEvents.DocumentOpening += ehDocumentOpening;
					m_DocumentEvents.DocumentSaved += ehDocumentSaved;
				}
				protected override void Stop() {
					if (m_DocumentEvents == null)
						return;
					m_DocumentEvents.DocumentClosing -= ehDocumentClosing;
					m_DocumentEvents.DocumentOpened -= ehDocumentOpened;
					m_DocumentEvents.DocumentOpening -= ehDocumentOpening;
					m_DocumentEvents.DocumentSaved -= ehDocumentSaved;
					m_DocumentEvents = null;
				}
				void ehDocumentClosing(EnvDTE.Document document) {
					CodeRush.EditorIdleMonitor.DisableIdleTimer();
					try {
						FireHandler(EventKey.DocumentClosing, document);
					}
					finally {
						CodeRush.EditorIdleMonitor.ResumeIdleTimer();
					}
				}
				void ehDocumentOpened(EnvDTE.Document document) {
					FireHandler(EventKey.DocumentOpened, document);
				}
				/// <summary>
				/// Opening fires before a Document object exists, so listeners get the path and the
				/// read-only flag instead.
				/// </summary>
				void ehDocumentOpening(string documentPath, bool readOnly) {
					FireHandler(EventKey.DocumentOpening, documentPath, readOnly);
				}
				void ehDocumentSaved(EnvDTE.Document document) {
					FireHandler(EventKey.DocumentSaved, document);
				}
			}
		}
	}
}
