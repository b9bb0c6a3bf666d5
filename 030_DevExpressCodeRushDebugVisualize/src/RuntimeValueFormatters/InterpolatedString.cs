/*
 * Colors the evaluated pieces of an interpolated string inside its displayed value, alternating
 * between two colors for consecutive interpolations. FormatDisplayValue first merges the
 * expression's literal text parts and interpolations into one list in source order. Each
 * interpolation's entry takes its evaluated value from the matching subexpression. The method then
 * walks that list against the displayed string, skipping literal text and coloring the span that
 * each interpolation result occupies.
 */
namespace DevExpress.CodeRush.DebugVisualizer.RuntimeValueFormatters {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows.Media;
	using DevExpress.CodeAnalysis;
	using DevExpress.CodeAnalysis.Debugger;
	using DevExpress.CodeRush.Foundation.Debugger;
	using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

	[Export(typeof(IRuntimeValueDisplayTextFormatter))]
	internal class InterpolatedString : IRuntimeValueDisplayTextFormatter {
		private static readonly char[] braces = { '{', '}' };

		public int Order => 70;

		public bool IsAvailable(RuntimeContext context, DisplayText displayText) {
			ExpressionInfo expression = context.GetCorrespondingExpression();
			return expression != null && expression.IsInterpolatedString;
		}

		public Task FormatDisplayValue(RuntimeContext context, FormattableString displayText, Tuple<int, int>[] formatParts) {
			InterpolatedStringFacts isFacts = LanguageFeatures.GetFeature<InterpolatedStringFacts>(context.Language);
			ExpressionInfo expression = context.GetCorrespondingExpression();
			if (isFacts == null || expression == null)
				return Task.CompletedTask;

			List<Microsoft.CodeAnalysis.SyntaxNode> textParts = isFacts.GetTextParts(expression.Node).ToList();
			List<Microsoft.CodeAnalysis.SyntaxNode> interpolations = isFacts.GetInterpolations(expression.Node).ToList();
			List<Classification> classifications = new List<Classification>();

			// The two queues are merged by span start; an empty queue counts as int.MaxValue, so
			// the other queue drains until both are empty.
			while (textParts.Count > 0 || interpolations.Count > 0) {
				Microsoft.CodeAnalysis.SyntaxNode textPart = textParts.Count > 0 ? textParts[0] : null;
				Microsoft.CodeAnalysis.SyntaxNode interpolation = interpolations.Count > 0 ? interpolations[0] : null;
				if ((textPart?.Span.Start ?? int.MaxValue) < (interpolation?.Span.Start ?? int.MaxValue)) {
					textParts.RemoveAt(0);
					classifications.Add(new Classification(ClassificationType.Text, textPart.ToString()));
				} else {
					interpolations.RemoveAt(0);
					ExpressionInfo subExpression = expression.GetSubExpressionInfo(interpolation.Span);
					// If any interpolation lacks a usable evaluation, nothing is colored, because
					// the positions after it could not be computed.
					if (subExpression?.Evaluation == null || subExpression.Evaluation.IsError || subExpression.Evaluation.HasSideEffects)
						return Task.CompletedTask;
					string interpolationResult = subExpression.Evaluation.Value;
					classifications.Add(new Classification(ClassificationType.Interpolation, interpolationResult));
				}
			}

			// Position 1 is past the opening quote of the displayed string.
			int pos = 1;
			Color red = Color.FromRgb(0xC4, 0x44, 0x44);
			Color blue = Color.FromRgb(0x2B, 0x91, 0xAF);
			Color nextColor = red;
			foreach (Classification classification in classifications) {
				if (classification.Type == ClassificationType.Text) {
					// Literal text comes from source, where a brace is written twice, so each pair
					// found counts one character less. Example: source text a{{b has length 4. The
					// brace at index 1 is found, the next search starts at 3 and finds none, so
					// pos moves by 3 for the displayed a{b.
					pos += classification.Value.Length;
					int indexOfBrace = classification.Value.IndexOfAny(braces);
					while (indexOfBrace >= 0) {
						pos--;
						indexOfBrace = classification.Value.IndexOfAny(braces, indexOfBrace + 2);
					}
				} else {
					// A string result carries quotes in its evaluated value but appears without
					// them inside the outer string, so those two characters are left out of the
					// length.
					int length = classification.Value[0] == '"' && classification.Value[classification.Value.Length - 1] == '"' ? classification.Value.Length - 2 : classification.Value.Length;
					displayText.SetColor(nextColor, pos, length);
					pos += length;
					// Consecutive interpolations get alternating colors so that adjacent results
					// stay visually distinct.
					nextColor = nextColor == red ? blue : red;
				}
			}

			return Task.CompletedTask;
		}

		private struct Classification {
			public Classification(ClassificationType type, string value) {
				Type = type;
				Value = value;
			}

			public ClassificationType Type { get; }
			public string Value { get; }
	}

		private enum ClassificationType {
			Text,
			Interpolation
		}
	}
}
