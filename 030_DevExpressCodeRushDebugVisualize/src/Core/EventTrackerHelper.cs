using System.IO;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Services;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.DebugVisualizer.Core {
	/// <summary>Sends the visualizer's usage events to the engine's event tracker.</summary>
	static class EventTrackerHelper {
		/// <summary>Sends the event with the kind of the active document (its file's extension) after it, when there is one.</summary>
		public static void SendWithDocumentInfo(string eventAction) {
			string filePath = ServiceLocator.GetService<ITextDocumentServices>()?.ActiveTextDocument?.FilePath;
			string extension = string.IsNullOrEmpty(filePath) ? null : Path.GetExtension(filePath).TrimStart('.');
			EventTracker.Send(string.IsNullOrEmpty(extension) ? eventAction : eventAction + "_" + extension);
		}
	}
}
