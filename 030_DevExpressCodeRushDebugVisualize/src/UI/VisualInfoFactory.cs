/*
 * Builds the adornment models that the debug visualizer draws over editor text for evaluated
 * expressions, variables and multi-line expression trees, and produces the formatted value text
 * and extra preview data they show. Each Create method returns an ElementVisualInfo that wraps a
 * location and an array of ITextRelativeAdornmentModel, or only the location when there is nothing
 * to draw. FormatEvaluatedValue returns the FormattableString type that both value-building
 * methods take. GetAdditionalData returns the kind of object they accept as additionalData, whose
 * presence turns on the icon. Color and host options come from DebugVisualizerService.Instance or
 * from the passed options provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.DebugVisualizer.Variables;
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Wpf;
using JetBrains.Annotations;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
	/// <summary>
	/// Exported through MEF under IVisualInfoFactory, so consumers import it by that interface
	/// rather than constructing it.
	/// </summary>
	[Export(typeof(IVisualInfoFactory))]
	class VisualInfoFactory : IVisualInfoFactory {
		/// <summary>
		/// Builds only HideVSYellowBackgroundModel instances that cover the text around and between
		/// the lines of a multi-line tree; a tree on one line gets a bare ElementVisualInfo with no
		/// models.
		/// </summary>
		public ElementVisualInfo CreateExpressionVisualizerVisualInfo(ITextDocument document, IElementLocation treeLocation, ExpressionTreeNodeLocation topNodeLocation) {
		    if (topNodeLocation.LineCount <= 1)
			    return new ElementVisualInfo(treeLocation);
			List<ITextRelativeAdornmentModel> textSpans = new List<ITextRelativeAdornmentModel>();
			int firstUnrenderedLine = topNodeLocation[0].LineSpan.Start.Line - 1;
			for (int i = 0; i < topNodeLocation.LineCount; i++) {
				LinePositionSpan nodeSpan = topNodeLocation[i].LineSpan;
				int lineToFill = nodeSpan.Start.Line;
				while (firstUnrenderedLine + 1 != lineToFill) {
					firstUnrenderedLine++;
					int newLineLength = document.TextBuffer.GetLineLengthIncludingLineBreak(firstUnrenderedLine);
					// The end column is one past the length including the line break, so the span
					// reaches beyond the whole line and its break.
					LinePositionSpan linePositionSpan = new LinePositionSpan(new LinePosition(firstUnrenderedLine, 0), new LinePosition(firstUnrenderedLine, newLineLength + 1));
					HideVSYellowBackgroundModel emptyLineBackgroundModel = new HideVSYellowBackgroundModel(linePositionSpan, textSpanIsExactMatch: true, order: 0);
					textSpans.Add(emptyLineBackgroundModel);
				}

				if (nodeSpan.Start.Character > 0) {
					// Covers the space between the start of the line and a node that begins in the middle of it.
					LinePositionSpan linePositionSpan = new LinePositionSpan(new LinePosition(lineToFill, 0), new LinePosition(lineToFill, nodeSpan.Start.Character));
					// Only the leading gap on the first line is matched loosely and drawn with
					// order 1; leading gaps on later lines use an exact match.
					bool isFirstVisibleLine = i == 0;
					HideVSYellowBackgroundModel only1stLineBackgroundModel = new HideVSYellowBackgroundModel(linePositionSpan, textSpanIsExactMatch: !isFirstVisibleLine, order: 1);
					textSpans.Add(only1stLineBackgroundModel);
				}

				if (nodeSpan.Start != nodeSpan.End) { // to not attempt to create span with the same start and end, leading to Debug.Fail exceptions later
					HideVSYellowBackgroundModel nodeTextHiddingModel = new HideVSYellowBackgroundModel(nodeSpan, textSpanIsExactMatch: false, order: 0);
					textSpans.Add(nodeTextHiddingModel);
				}

				// Covers the part of the line after the node ends, up to one past the line's full
				// length; only the last line's trailing part is matched loosely.
				int lineLength = document.TextBuffer.GetLineLengthIncludingLineBreak(lineToFill);
				LinePositionSpan lastLineSpan = new LinePositionSpan(new LinePosition(lineToFill, nodeSpan.End.Character), new LinePosition(lineToFill, lineLength + 1));
				bool isLastLine = i == topNodeLocation.LineCount - 1;
				HideVSYellowBackgroundModel lastLineHiddingModel = new HideVSYellowBackgroundModel(lastLineSpan, textSpanIsExactMatch: !isLastLine, order: 0);
				textSpans.Add(lastLineHiddingModel);

				// Marks this line as covered, so the next iteration fills only lines after it.
				firstUnrenderedLine = lineToFill;
			}

			return new ElementVisualInfo(
				treeLocation,
				owner: null,
				adornmentModels: textSpans.ToArray());
		}

		static Microsoft.CodeAnalysis.SyntaxToken[] EmptyTokens = new Microsoft.CodeAnalysis.SyntaxToken[0];

		/// <summary>
		/// Returns just the spans when there is no formatted value. Otherwise it builds one
		/// ValueAdornmentRect per line, rects for the repeated code tokens, and the models that
		/// draw them, plus side-effect call models when the evaluation has no value.
		/// </summary>
		public ElementVisualInfo CreateExpressionVisualInfo(IOptionsProvider optionsProvider,
													 FormattableString formattableString,
													 [CanBeNull] object additionalData,
													 ITextBuffer buffer,
													 IVisualInfoOwner owner,
													 ExpressionInfo expression,
													 int level,
													 bool isNestedTopNode,
													 ExpressionTreeNodeState state,
													 ExpressionTreeNodeState parentState,
													 ExpressionTreeNodeLocation spans,
													 IElementLocationWithModel<SideEffectCallModel>[] epseCalls) {
			if (formattableString == null) {
				return new ElementVisualInfo(spans);
			}
			// Set before the rects are built, so parts of the string without their own color use
			// the expression value color.
			formattableString.SetDefaultColor(optionsProvider.ColorOptions.ExpressionValueValueTextColor);

			ValueAdornmentRect[] valueAdornmentRects = new ValueAdornmentRect[spans.LineCount];
			for (int i = 0; i < spans.LineCount; i++) {
				bool lastLine = i == (spans.LineCount - 1);
				// The rect counts as a top node at level 1 or for a nested top node. The icon is
				// drawn when preview data exists or the string carries an error or side-effect
				// icon.
				var valueAdornmentRect = new ValueAdornmentRect(spans[i],
																level,
																parentState,
																level == 1 || isNestedTopNode,
																formattableString,
																drawIcon: (additionalData != null) || formattableString.HasIcon(EvaluationIcon.ERROR) || formattableString.HasIcon(EvaluationIcon.SIDE_EFFECT),
																drawValue: lastLine,
																needsAdditionalBottomGap: expression.AdheresToReadOnlyCode);
				if (expression.LockLeft)
					valueAdornmentRect.LockLeftIfNotFirst();
				if (expression.LockRight)
					valueAdornmentRect.LockRightIfNotLast();
				valueAdornmentRects[i] = valueAdornmentRect;
			}

			// Each repeated token gets a rect one level deeper than the expression, on a tracking
			// span over the token, and its raw text as the string to show.
			Microsoft.CodeAnalysis.SyntaxToken[] repeatedCode = expression.RepeatedCode.ToArray();
			var repeatedCodeRects = new AdornmentRect[repeatedCode.Length];
			var repeatedCodeFormattableStrings = new string[repeatedCode.Length];
			for (int i = 0; i < repeatedCode.Length; i++) {
				Microsoft.CodeAnalysis.SyntaxToken token = repeatedCode[i];
				repeatedCodeRects[i] = new AdornmentRect(new ElementLocation(buffer.CreateTrackingSpan(token.Span, true)), level + 1, state, 13);
				repeatedCodeFormattableStrings[i] = token.Text;
			}

			List<ITextRelativeAdornmentModel> models = new List<ITextRelativeAdornmentModel>();
			// Every line also gets a background and a border model, so three lines give 2 + 3 + 3
			// + 2, or 10 models, before any repeated code.
			for (int i = 0; i < spans.LineCount; i++) {
				ValueAdornmentRect valueAdornmentRect = valueAdornmentRects[i];
				if (valueAdornmentRect.DrawValue) {
					models.Add(new ValueModel(valueAdornmentRect, expression.Evaluation, state, optionsProvider, additionalData));
					models.Add(new FadeOutBackgroundModel(new ValueAdornmentRect[] { valueAdornmentRect }, optionsProvider.HostOptions));
				} else {
					models.Add(new ExpressionLineModel(valueAdornmentRect, expression.Evaluation, state));
				}
				models.Add(new CodeBackgroundModel(spans[i], expression.Evaluation, state, optionsProvider.ColorOptions));
				models.Add(new CodeBorderModel(spans[i], expression.Evaluation, state, optionsProvider.ColorOptions));
			}

			// The repeated code model and its fade-out share the same rect array, so both cover
			// exactly the same tokens.
			if (repeatedCode.Length != 0) {
				models.Add(new RepeatedCodeModel(repeatedCodeRects, repeatedCodeFormattableStrings, optionsProvider));
				models.Add(new FadeOutBackgroundModel(repeatedCodeRects, optionsProvider.HostOptions));
			}

			// Side-effect calls are shown only when the expression produced no value. A call's
			// model is created once and stored on its location object; later calls reuse it and
			// only make it observe the current state.
			if (!expression.Evaluation.HasValue) {
				for (int i = 0; i < epseCalls.Length; i++) {
					var locationWithModel = epseCalls[i];
					if (locationWithModel.Model == null) {
						locationWithModel.Model = new SideEffectCallModel(epseCalls[i], optionsProvider.ColorOptions);
					}
					locationWithModel.Model.Observe(state);
					models.Add(locationWithModel.Model);
				}
			}

			return new ElementVisualInfo(spans, owner, models.ToArray());
		}

		/// <summary>
		/// The single-location variable counterpart: always level 1, a top node with no parent
		/// state, and the value is always drawn.
		/// </summary>
		public ElementVisualInfo CreateVariableVisualInfo(FormattableString formattableString,
													[CanBeNull] object additionalData,
													IVisualInfoOwner owner,
													VariableInfo variable,
													VariableLocation location,
													bool lockLeft,
													bool lockRight) {
			if (formattableString == null) {
				return new ElementVisualInfo(location);
			}

			// A fresh state per call, shared only by the models built here.
			ExpressionTreeNodeState state = new ExpressionTreeNodeState();
			var debuggerService = DebugVisualizerService.Instance;
			var optionsProvider = debuggerService.OptionsProvider;
			var colorOptions = optionsProvider.ColorOptions;
			var customization = optionsProvider.HostOptions;
			var valueAdornmentRect = new ValueAdornmentRect(location,
															level: 1,
															parentState: null,
															isTopNode: true,
															formattableDisplayValue: formattableString,
															drawIcon: (additionalData != null) || formattableString.HasIcon(EvaluationIcon.ERROR) || formattableString.HasIcon(EvaluationIcon.SIDE_EFFECT),
															drawValue: true,
															needsAdditionalBottomGap: variable.AdheresToReadOnlyCode);

			if (lockLeft)
				valueAdornmentRect.LockLeftIfNotFirst();
			if (lockRight)
				valueAdornmentRect.LockRightIfNotLast();

			var valueModel = new ValueModel(valueAdornmentRect, variable, state, optionsProvider, additionalData);
			if (valueModel == null) {
				return new ElementVisualInfo(location);
			}
			// All five models share the one value rect or the location, so lock settings applied
			// above affect the value, line and fade-out together.
			FadeOutBackgroundModel fadeOutBackgroundModel = new FadeOutBackgroundModel(new ValueAdornmentRect[] { valueAdornmentRect }, customization);
			ExpressionLineModel variableLineModel = new ExpressionLineModel(valueAdornmentRect, variable, state);
			CodeBorderModel codeBorderModel = new CodeBorderModel(location, variable, state, colorOptions);
			CodeBackgroundModel codeBackgroundModel = new CodeBackgroundModel(location, variable, state, colorOptions);
			return new ElementVisualInfo(location,
				owner,
				valueModel,
				fadeOutBackgroundModel,
				variableLineModel,
				codeBorderModel,
				codeBackgroundModel
				);
		}

		/// <summary>
		/// For assignments that have a current value, the result is the current value, an arrow and
		/// the future value; otherwise it formats the single runtime value using the caller's
		/// isConclusiveBoolean.
		/// </summary>
		public async Task<FormattableString> FormatEvaluatedValue(IExpressionEvaluator evaluator, object info, IEvaluationInfo evaluationInfo, bool isConclusiveBoolean) {
			var currentAndFutureValues = evaluationInfo as IHaveCurrentAndFutureValues;
			if (currentAndFutureValues != null) { // Assignment statements case
				var colorOptions = DebugVisualizerService.Instance.OptionsProvider.ColorOptions;
				IRuntimeValue currentValue = currentAndFutureValues.GetCurrentRuntimeValue();
				if (currentValue != null) {
					// Both halves of an assignment pass isConclusiveBoolean as false; only the
					// plain path below forwards the caller's flag.
					FormattableString valueString = await DebugVisualizerService.Instance.GetFormattedValue(evaluator,
																											info,
																											currentValue,
																											isModified: currentAndFutureValues.IsModifiedCurrentValue,
																											isConclusiveBoolean: false,
																											evaluationHasSideEffects: currentAndFutureValues.HasSideEffects,
																											evaluationThrewException: currentAndFutureValues.ThrewException,
																											evaluationIsEngineError: evaluationInfo.IsEvaluationEngineError,
																											isLeftSideOfAssignment: evaluationInfo.IsLeftSideOfAssignment).ConfigureAwait(false);
					IRuntimeValue futureValue = currentAndFutureValues.GetFutureRuntimeValue();
					// The arrow and future part are added while the second phase is pending even
					// if the future value is still null, which is why a question-mark fallback is
					// passed for it.
					if (currentAndFutureValues.WaitingForSecondPhase || futureValue != null) { // Current value is ready or we're waiting for future value.
						// GetFormattedValue may yield null here, so the arrow starts the string
						// instead of being appended.
						if (valueString == null) {
							valueString = colorOptions.ArrowFormattedString;
						}
						else {
							valueString.Append(colorOptions.ArrowFormattedString);
						}
						FormattableString futureValueString = await DebugVisualizerService.Instance.GetFormattedValue(evaluator, 
																													  info, 
																													  futureValue, 
																													  currentAndFutureValues.IsModifiedFutureValue, 
																													  isConclusiveBoolean: false, 
																													  evaluationHasSideEffects: currentAndFutureValues.HasSideEffects,
																													  evaluationThrewException: currentAndFutureValues.ThrewException, 
																													  evaluationIsEngineError: evaluationInfo.IsEvaluationEngineError,
																													  isLeftSideOfAssignment: evaluationInfo.IsLeftSideOfAssignment,
																													  fallbackValue: colorOptions.QuestionMarkFormattedString).ConfigureAwait(false);
						if (valueString == null) {
							valueString = futureValueString;
						} else {
							valueString.Append(futureValueString);
						}
					}
					// When nothing is pending and there is no future value, only the current value
					// is returned.
					return valueString;
				}
			}
			// Reached for non-assignments, or for assignments whose current value is null.
			return await DebugVisualizerService.Instance.GetFormattedValue(evaluator,
																		   info, 
																		   evaluationInfo.GetRuntimeValue(),
																		   isModified: evaluationInfo.IsModified,
																		   isConclusiveBoolean: isConclusiveBoolean,
																		   evaluationHasSideEffects: evaluationInfo.HasSideEffects,
																		   evaluationThrewException: evaluationInfo.ThrewException,
																		   evaluationIsEngineError: evaluationInfo.IsEvaluationEngineError,
																		   isLeftSideOfAssignment: evaluationInfo.IsLeftSideOfAssignment).ConfigureAwait(false);
		}
		
		/// <summary>
		/// Returns a WPF Color for color or brush values and image data for anything else. It
		/// returns null for missing info, errors, side effects or thrown exceptions, so failed
		/// evaluations never get a preview.
		/// </summary>
		public async Task<object> GetAdditionalData(IEvaluationInfo evaluationInfo) {
			if (evaluationInfo == null || evaluationInfo.IsError || evaluationInfo.HasSideEffects || evaluationInfo.ThrewException)
				return null;
			IRuntimeValue runtimeValue = evaluationInfo.GetRuntimeValue();
			if (runtimeValue == null)
				return null;
			// A SolidColorBrush is replaced by its Color child, then handled by the color branch
			// below.
			if (runtimeValue.Type == "System.Windows.Media.SolidColorBrush") {
				runtimeValue = await runtimeValue.GetChildValueAsync("Color", exactTypeMatchRequired: true).ConfigureAwait(false);
				if (runtimeValue == null)
					return null;
			}
			if (runtimeValue.Type == "System.Windows.Media.Color" || runtimeValue.Type == "System.Drawing.Color") {
				// Each channel must be present and parse as a byte, or the whole result is null,
				// so no partial color is built; "255" parses, while "256" or an empty value gives
				// null.
				IRuntimeValue aValue = await runtimeValue.GetChildValueAsync("A", exactTypeMatchRequired: true).ConfigureAwait(false);
				byte a;
				if (aValue == null || String.IsNullOrEmpty(aValue.Value) || !Byte.TryParse(aValue.Value, out a))
					return null;

				IRuntimeValue rValue = await runtimeValue.GetChildValueAsync("R", exactTypeMatchRequired: true).ConfigureAwait(false);
				byte r;
				if (rValue == null || String.IsNullOrEmpty(rValue.Value) || !Byte.TryParse(rValue.Value, out r))
					return null;

				IRuntimeValue gValue = await runtimeValue.GetChildValueAsync("G", exactTypeMatchRequired: true).ConfigureAwait(false);
				byte g;
				if (gValue == null || String.IsNullOrEmpty(gValue.Value) || !Byte.TryParse(gValue.Value, out g))
					return null;

				IRuntimeValue bValue = await runtimeValue.GetChildValueAsync("B", exactTypeMatchRequired: true).ConfigureAwait(false);
				byte b;
				if (bValue == null || String.IsNullOrEmpty(bValue.Value) || !Byte.TryParse(bValue.Value, out b))
					return null;
				// Color here is System.Windows.Media.Color, so a System.Drawing.Color value also
				// comes back as a WPF color.
				return Color.FromArgb(a, r, g, b);
			}
			// Any other type is handed to GetImageData with the runtime value re-read from the
			// evaluation info.
			return DebugVisualizerService.Instance.GetImageData(evaluationInfo.GetRuntimeValue());
		}
	}
}
