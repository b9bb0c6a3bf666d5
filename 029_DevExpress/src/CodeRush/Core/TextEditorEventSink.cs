/*
 * Relays line changes from text editor windows as a TextEditorLineChanged CodeRush event,
 * subscribing in Start and detaching in Stop from the TextEditorEvents object kept in a field.
 */
using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			class TextEditorEventSink : VSEventSink {
				TextEditorEvents m_TextEditorEvents;
				protected override string Name { get { return "Text Editor"; } }
				/// <summary>
				/// A null window asks the IDE for the line changes of every text window.
				/// </summary>
				protected override void Start() {
					m_TextEditorEvents = CodeRush.ApplicationObject.Events.get_TextEditorEvents(null);
					m_TextEditorEvents.LineChanged += ehLineChanged;
				}
				protected override void Stop() {
					if (m_TextEditorEvents == null)
						return;
					m_TextEditorEvents.LineChanged -= ehLineChanged;
					m_TextEditorEvents = null;
				}

				void ehLineChanged(TextPoint startPoint, TextPoint endPoint, int hint) {
					// The hint arrives as a plain int and is cast to LineChangedHints, so
					// listeners receive the typed value with its bits intact.
					FireHandler(EventKey.TextEditorLineChanged, startPoint, endPoint, (LineChangedHints)hint);
				}
			}
		}
	}
}
