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
				/// The raw hint integer is cast to LineChangedHints so subscribers get named flags.
				/// </summary>
				void ehLineChanged(TextPoint startPoint, TextPoint endPoint, int hint) {
					FireHandler(EventKey.TextEditorLineChanged, startPoint, endPoint, (LineChangedHints)hint);
				}
			}
		}
	}
}
