/*
 * Internal spell checker contract: check files, walk and fix ErrorMarker results, and expose
 * options, dictionaries and the background worker.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_SpellChecker
{
	internal interface ISpellCheckerService
	{
		void AddToDictionary(ErrorMarker marker);

		void Fix(string suggestion, ErrorMarker marker);

		void FixAll(string suggestion, ErrorMarker marker);

		/// <summary>
		/// The overloads differ only by delegate: MarkerVisitor returns a MarkerVisitResult,
		/// AllMarkerVisitor returns void.
		/// </summary>
		void VisitMarkers(MarkerVisitor visitor);

		void VisitMarkers(AllMarkerVisitor visitor);

		/// <summary>
		/// Check takes either a file name or a SourceFile.
		/// </summary>
		void Check(string fileName);

		void Check(SourceFile file);

		void ReloadDicitionaries();

		void ShowInCode(ErrorMarker marker);

		bool HasCustomDictionary { get; }

		SpellDictionary CustomDictionary { get; }

		SpellCheckerOptions Options { get; }

		SpellcheckerBackgroundWorker BackgroundChecker { get; }
	}
}
