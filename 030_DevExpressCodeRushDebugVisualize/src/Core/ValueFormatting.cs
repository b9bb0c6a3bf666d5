/*
 * Contracts for value adornment models with evaluation state and a line and character range, and
 * for adornments placed relative to text in a named layer. Value locations add preferred and
 * maximal spans. Mergeable locations can absorb other value locations and later drop the merged
 * ones.
 */
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using System.Windows;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public interface IValueAdornmentModel
	{
		int Level { get; set; }
		bool IsEvaluated { get; }
		bool EvaluationThrewException { get; }
		bool EvaluationHasEngineError { get; }
		string Value { get; }
		bool IsModified { get; }
		int Line { get; }
		int StartCharacter { get; }
		int EndCharacter { get; }
		ISymbol ReferencedVariable { get; }
		bool IsMeaningfulValue { get; }
		bool IsVisible { get; }
		/// <summary>
		/// Takes the text view, so the point is computed relative to that view.
		/// </summary>
		Point GetLocation(ITextView textView);
	}

	public interface ITextRelativeAdornmentModel : IDocumentAdornmentModel
	{
		string Layer { get; }
		int Line { get; }
		int StartCharacter { get; }
		int EndCharacter { get; }
	}

	public interface IValueLocation : IElementLocation
	{
		/// <summary>
		/// Preferred and max spans are each given both as offsets and as line positions.
		/// </summary>
		TextSpan PreferredSpan { get; }
		TextSpan MaxSpan { get; }
		LinePositionSpan PreferredLineSpan { get; }
		LinePositionSpan MaxLineSpan { get; }
		ISymbol ReferencedVariable { get; }
	}

	interface IMergeableValueLocation : IValueLocation, IElementLocation
	{
		void Merge(IValueLocation other);
		void ClearMergedLocations();
	}
}
