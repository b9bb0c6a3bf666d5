/*
 * Lists, sets, removes and clears named text classifications on ranges of a text view. The
 * marker-based members instead work by file name, range and marker type, update the classification
 * of one marker, or drop a marker type from a Visual Studio IVsTextLines buffer.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.TextMarkers;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.ZenmeRix.TextClassification {
	public interface ITextClassificationEngine {
		IEnumerable<string> GetTextClassifications(TextView textView, SourceRange range);
		void ClearTextClassification(TextView textView, SourceRange range);
		void RemoveTextClassification(TextView textView, string classificationId, SourceRange range);
		void SetTextClassification(TextView textView, string classificationId, SourceRange range, ClassificationProperties classification);
		void UpdateMarkerClassification(ITextMarker marker);
		void RemoveMarkerTypeFromVS(IVsTextLines buffer, int markerType);
		void RemoveTextClassification(string fileName, SourceRange range, TextMarkerType markerType);
		void SetTextClassification(string fileName, SourceRange range, TextMarkerType markerType);
	}
}
