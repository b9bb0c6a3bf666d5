/*
 * Marker lifecycle hooks; MarkerUndoUnit calls CleanUp before removing a marker.
 */
using DevExpress.CodeRush.Core;

namespace DX_MarkerEngine {
	internal interface IMarkerHelper {
		void CleanUp ();
		void TextDocumentClosing ();
		void TextDocumentOpening (DevExpress.CodeRush.Core.TextDocument document);
	}
}
