/*
 * Turns locations in a source document plus debugger evaluation results into ElementVisualInfo
 * objects, each carrying the adornment factories to draw for one code element. The public Create
 * methods work out ValueAdornmentRect or AdornmentRect positions and pass them to the private Get
 * helpers. Each helper wraps a position in a concrete factory, and some return null when there is
 * nothing to show. The factories are grouped into arrays that go to the ElementVisualInfo
 * constructor in a fixed order: transformation-layer background, value adornments,
 * transformation-layer adornments, then code background. A separate path builds
 * HideVSYellowBackgroundAdornmentFactory spans over whole lines or parts of lines for multi-line
 * visualizer locations and read-only code.
 */
namespace CR_DebuggerVisualizer {
    using CR_DebuggerVisualizer.Options;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class VisualInfoFactory {
        /// <summary>
        /// Builds hide-background spans for a location that covers several lines; a single-line
        /// location gets a bare ElementVisualInfo with no factories. The collected spans go in the
        /// fifth constructor argument, the same slot that CreateExpressionVisualInfo fills with
        /// code-background factories.
        /// </summary>
        public static ElementVisualInfo CreateExpressionVisualizerVisualInfo(TextDocument document, ExpressionTreeNodeLocation location) {
            if (location.LineCount > 1) {
                List<IAdornmentFactory> adornments = new List<IAdornmentFactory>();
                SourceRange rangeToCheck = location[0].Range;
                // Starts one line above the first range so that the gap loop below adds nothing
                // before the first range.
                int currentLine = rangeToCheck.Start.Line - 1;
                for (int line = 0; line < location.LineCount; line++) {
                    SourceRange range = location[line].Range;
                    while (currentLine + 1 != range.Start.Line) {
                        currentLine++;
                        IAdornmentFactory adornment = GetHideWholeLineVSYellowBackgroundAdornmentFactory(document, currentLine);
                        if (adornment != null) {
                            adornments.Add(adornment);
                        }
                    }
                    // Each range can add up to three spans: text before it on its line, text after
                    // it up to the padded line end, and the range itself. Null results, for empty
                    // spans, are skipped.
                    IAdornmentFactory leadingAdornment = GetHideLeadingVSYellowBackgroundAdornmentFactory(document, range, line == 0);
                    if (leadingAdornment != null) {
                        adornments.Add(leadingAdornment);
                    }
                    // The boolean passed is true only for the last range, and the helper inverts
                    // it.
                    IAdornmentFactory trailingAdornment = GetHideTrailingVSYellowBackgroundAdornmentFactory(document, range, line == location.LineCount - 1);
                    if (trailingAdornment != null) {
                        adornments.Add(trailingAdornment);
                    }
                    IAdornmentFactory codeAdornment = GetHideCodeVSYellowBackgroundAdornmentFactory(document, range);
                    if (codeAdornment != null) {
                        adornments.Add(codeAdornment);
                    }
                    // Records this range's line as the base for the next gap count.
                    currentLine = range.Start.Line;
                }
                return new ElementVisualInfo(location, null, null, null, adornments.ToArray());
            }
            return new ElementVisualInfo(location);
        }

        /// <summary>
        /// Wraps one whole-line span for the location's start line, passing false where the
        /// two-argument overload passes true.
        /// </summary>
        public static ElementVisualInfo CreateReadOnlyCodeVisualInfo(WholeLineLocation wholeLineLocation, TextDocument textDocument) {
            IAdornmentFactory adornment = GetHideWholeLineVSYellowBackgroundAdornmentFactory(textDocument, wholeLineLocation.Range.Start.Line, false);
            if (adornment == null) {
                return null;
            }
            return new ElementVisualInfo(wholeLineLocation, null, null, null, new[] { adornment });

        }

        /// <summary>
        /// Convenience overload for callers with no repeated code; it forwards EmptyDecors as the
        /// repeatedCode argument.
        /// </summary>
        public static ElementVisualInfo CreateExpressionVisualInfo(IExpressionResult result, int level, IEnumerable<FormattedString> formattedValue,
            ExpressionTreeNodeState state, ExpressionTreeNodeLocation ranges, ExpressionDecor[] epseCalls, bool isConclusiveBoolean, bool isInsideReadOnlyCode, bool lockLeft, bool lockRight) {
            return CreateExpressionVisualInfo(result, level, formattedValue, state, ranges, ExpressionDecor.EmptyDecors, epseCalls, isConclusiveBoolean, isInsideReadOnlyCode, lockLeft, lockRight);
        }

        public static ElementVisualInfo CreateExpressionVisualInfo(IExpressionResult result, int level, IEnumerable<FormattedString> formattedValue,
            ExpressionTreeNodeState state, ExpressionTreeNodeLocation ranges, ExpressionDecor[] repeatedCode, ExpressionDecor[] epseCalls, bool isConclusiveBoolean, bool isInsideReadOnlyCode, bool lockLeft, bool lockRight) {
            // Once the result is evaluated, the underline decorations in epseCalls are dropped, so
            // they show only for unevaluated expressions.
            if (result.IsEvaluated) {
                epseCalls = ExpressionDecor.EmptyDecors;
            }
            // One value rectangle per line of the range. Each is marked as holding a value only
            // when the result is evaluated and did not throw, and only the last line is flagged as
            // last.
            ValueAdornmentRect[] expressionValuelocations = new ValueAdornmentRect[ranges.LineCount];  
            for (int i = 0; i < ranges.LineCount; i++) {
                bool isLast = i == ranges.LineCount - 1;
                ValueAdornmentRect expressionValueLocation = new ValueAdornmentRect(ranges[i], level, formattedValue, !result.EvaluationThrewException && result.IsEvaluated, isLast, isInsideReadOnlyCode);
                if (lockLeft) {
                    expressionValueLocation.LockLeftIfNotFirst();
                }
                if (lockRight) {
                    expressionValueLocation.LockRightIfNotLast();
                }
                expressionValuelocations[i] = expressionValueLocation;
            }
            // Repeated-code spans sit one level above the expression. Their height comes from the
            // current color options.
            AdornmentRect[] grayedSpanLocations = new AdornmentRect[repeatedCode.Length];
            for (int i = 0; i < repeatedCode.Length; i++) {
                grayedSpanLocations[i] = new AdornmentRect(repeatedCode[i].Location, level + 1, ColorOptions.Current.LineTransformationLevelHeight);
            }
            // The value-adornment array has three consecutive blocks. With 2 lines and 1 repeated
            // span, its length is 5: slots 0 and 1 hold value adornments, slots 2 and 3 line
            // adornments, and slot 4 the repeated-code adornment. Slots can be null when the
            // result is null or the repeated text is empty.
            IAdornmentFactory[] adornments = new IAdornmentFactory[2 * ranges.LineCount + repeatedCode.Length];
            for (int i = 0; i < ranges.LineCount; i++) {
                adornments[i] = GetExpressionAdornmentFactory(expressionValuelocations[i], result, state, formattedValue, isConclusiveBoolean);
            }
            int index = ranges.LineCount;
            for (int i = index; i < 2 * ranges.LineCount; i++) {
                adornments[i] = GetExpressionLineAdornmentFactory(expressionValuelocations[i - index], result, state);
            }
            index += ranges.LineCount;
            for (int i = index; i < adornments.Length; i++) {
                adornments[i] = GetRepeatedCodeAdornmentFactory(grayedSpanLocations[i - index], repeatedCode[i - index].Text);
            }

            // index is reused as an offset. It is 1 when at least one value rectangle exists, to
            // reserve slot 0 for a fade-out around the last line's value, and 0 otherwise.
            index = expressionValuelocations.Length == 0 ? 0 : 1;
            IAdornmentFactory[] textDocumentTransformationLayerAdornmentFactories = new IAdornmentFactory[index + repeatedCode.Length];
            if (index == 1) {
                textDocumentTransformationLayerAdornmentFactories[0] = GetFadeOutAroundExpressionValueAdornmentFactory(expressionValuelocations[expressionValuelocations.Length - 1]);
            }
            // Each repeated-code span gets its own fade-out after the optional value fade.
            for (int i = index; i < textDocumentTransformationLayerAdornmentFactories.Length; i++) {
                textDocumentTransformationLayerAdornmentFactories[i] = GetFadeOutAroundRepeatedCodeAdornmentFactory(grayedSpanLocations[i - index]);
            }

            // Every line of the range gets a code-background factory and, in the next array, a
            // border factory.
            IAdornmentFactory[] codeBackgroundAdornmentFactories = new IAdornmentFactory[ranges.LineCount];
            for (int i = 0; i < ranges.LineCount; i++) {
                codeBackgroundAdornmentFactories[i] = GetCodeBackgroundAdornmentFactory(ranges[i], result, state);
            }
            IAdornmentFactory[] textDocumentTransformationLayerBackgroundAdornmentFactories = new IAdornmentFactory[ranges.LineCount + epseCalls.Length];
            for (int i = 0; i < ranges.LineCount; i++) {
                textDocumentTransformationLayerBackgroundAdornmentFactories[i] = GetCodeBorderAdornmentFactory(ranges[i], result, state);
            }
            // Underline factories for the remaining epseCalls follow the border block, one per
            // decoration.
            index = ranges.LineCount;
            for (int i = index; i < textDocumentTransformationLayerBackgroundAdornmentFactories.Length; i++) {
                textDocumentTransformationLayerBackgroundAdornmentFactories[i] = GetEpseCallAdornmentFactory(epseCalls[i - index].Location, state);
            }
            return new ElementVisualInfo(ranges, textDocumentTransformationLayerBackgroundAdornmentFactories, adornments, textDocumentTransformationLayerAdornmentFactories, codeBackgroundAdornmentFactories);
        }

        /// <summary>
        /// Shows a method's result as a single value rectangle at level 1, marked as last and as
        /// not inside read-only code. A null result, or a result whose Value is null or empty,
        /// gives a bare ElementVisualInfo without adornments.
        /// </summary>
        public static ElementVisualInfo CreateMethodExpressionVisualInfo(IExpressionResult result, IEnumerable<FormattedString> formattedValue, MethodLocation location) {
            ExpressionTreeNodeState state = new ExpressionTreeNodeState();
            if (result == null) {
                return new ElementVisualInfo(location);
            }
            ValueAdornmentRect expressionValueLocation = new ValueAdornmentRect(location, 1, formattedValue, !result.EvaluationThrewException && result.IsEvaluated, true, false);
            IAdornmentFactory methodNameAdornment = GetMethodNameAdornmentFactory(expressionValueLocation, result, state, formattedValue);
            // All companion factories (fade-out, line, border, background) are added only when the
            // value adornment exists, so no frame is drawn around an empty value.
            if (methodNameAdornment != null) {
                IAdornmentFactory fadeOutAroundExpressionValueAdornment = GetFadeOutAroundExpressionValueAdornmentFactory(expressionValueLocation);
                IAdornmentFactory[] textDocumentTransformationLayerAdornmentFactories = { fadeOutAroundExpressionValueAdornment };
                IAdornmentFactory expressionLineAdornment = GetExpressionLineAdornmentFactory(expressionValueLocation, result, state);
                IAdornmentFactory[] adornmentFactories = { methodNameAdornment, expressionLineAdornment };
                IAdornmentFactory codeBorderAdornment = GetCodeBorderAdornmentFactory(location, result, state);
                IAdornmentFactory[] textDocumentTransformationLayerBackgroundAdornmentFactories = { codeBorderAdornment };
                IAdornmentFactory codeBackgroundAdornment = GetCodeBackgroundAdornmentFactory(location, result, state);
                IAdornmentFactory[] codeBackgroundAdornmentFactories = { codeBackgroundAdornment };
                return new ElementVisualInfo(location, textDocumentTransformationLayerBackgroundAdornmentFactories, adornmentFactories,
                    textDocumentTransformationLayerAdornmentFactories, codeBackgroundAdornmentFactories);
            }
            return new ElementVisualInfo(location);
        }

        /// <summary>
        /// Same layout as the method case, but the rectangle is flagged as inside read-only code
        /// and the value comes from GetVariableAdornmentFactory. result is dereferenced before any
        /// null check, so callers must pass a non-null result.
        /// </summary>
        public static ElementVisualInfo CreateExceptionVisualInfo(IExpressionResult result, IEnumerable<FormattedString> formattedValue, ExceptionLocation location) {
            ExpressionTreeNodeState state = new ExpressionTreeNodeState();
            ValueAdornmentRect expressionValueLocation = new ValueAdornmentRect(location, 1, formattedValue, !result.EvaluationThrewException && result.IsEvaluated, true, true);
            IAdornmentFactory variableAdornment = GetVariableAdornmentFactory(expressionValueLocation, result, state, formattedValue);
            if (variableAdornment != null) {
                IAdornmentFactory fadeOutAroundExpressionValueAdornment = GetFadeOutAroundExpressionValueAdornmentFactory(expressionValueLocation);
                IAdornmentFactory[] textDocumentTransformationLayerAdornmentFactories = { fadeOutAroundExpressionValueAdornment };
                IAdornmentFactory expressionLineAdornment = GetExpressionLineAdornmentFactory(expressionValueLocation, result, state);
                IAdornmentFactory[] adornmentFactories = { variableAdornment, expressionLineAdornment };
                IAdornmentFactory codeBorderAdornment = GetCodeBorderAdornmentFactory(location, result, state);
                IAdornmentFactory[] textDocumentTransformationLayerBackgroundAdornmentFactories = { codeBorderAdornment };
                IAdornmentFactory codeBackgroundAdornment = GetCodeBackgroundAdornmentFactory(location, result, state);
                IAdornmentFactory[] codeBackgroundAdornmentFactories = { codeBackgroundAdornment };
                return new ElementVisualInfo(location, textDocumentTransformationLayerBackgroundAdornmentFactories, adornmentFactories,
                    textDocumentTransformationLayerAdornmentFactories, codeBackgroundAdornmentFactories);
            }
            return new ElementVisualInfo(location);
        }

        /// <summary>
        /// Treats an attribute initializer as a level-1 expression with a fresh state, no repeated
        /// code, no underline decorations and no locking.
        /// </summary>
        public static ElementVisualInfo CreateAttributeInitializerVisualInfo(IExpressionResult result, IEnumerable<FormattedString> formattedValue, ExpressionTreeNodeLocation ranges) {
            return CreateExpressionVisualInfo(result, 1, formattedValue, new ExpressionTreeNodeState(), ranges, ExpressionDecor.EmptyDecors, false, false, false, false);
        }

        /// <summary>
        /// Like the exception case but with caller-chosen read-only and lock flags. Locking is
        /// applied before the rectangle reaches any factory, so every factory built from it sees
        /// the locked bounds.
        /// </summary>
        public static ElementVisualInfo CreateVariableVisualInfo(IExpressionResult result, IEnumerable<FormattedString> formattedValue, VariableLocation location, bool isInsideReadOnlyCode, bool lockLeft, bool lockRight) {
            ExpressionTreeNodeState state = new ExpressionTreeNodeState();
            ValueAdornmentRect expressionValueLocation = new ValueAdornmentRect(location, 1, formattedValue, !result.EvaluationThrewException && result.IsEvaluated, true, isInsideReadOnlyCode);
            if (lockLeft) {
                expressionValueLocation.LockLeftIfNotFirst();
            }
            if (lockRight) {
                expressionValueLocation.LockRightIfNotLast();
            }
            IAdornmentFactory variableAdornment = GetVariableAdornmentFactory(expressionValueLocation, result, state, formattedValue);
            if (variableAdornment != null) {
                IAdornmentFactory fadeOutAroundExpressionValueAdornment = GetFadeOutAroundExpressionValueAdornmentFactory(expressionValueLocation);
                IAdornmentFactory[] textDocumentTransformationLayerAdornmentFactories = { fadeOutAroundExpressionValueAdornment };
                IAdornmentFactory expressionLineAdornment = GetExpressionLineAdornmentFactory(expressionValueLocation, result, state);
                IAdornmentFactory[] adornmentFactories = { variableAdornment, expressionLineAdornment };
                IAdornmentFactory codeBorderAdornment = GetCodeBorderAdornmentFactory(location, result, state);
                IAdornmentFactory[] textDocumentTransformationLayerBackgroundAdornmentFactories = { codeBorderAdornment };
                IAdornmentFactory codeBackgroundAdornment = GetCodeBackgroundAdornmentFactory(location, result, state);
                IAdornmentFactory[] codeBackgroundAdornmentFactories = { codeBackgroundAdornment };
                return new ElementVisualInfo(location, textDocumentTransformationLayerBackgroundAdornmentFactories, adornmentFactories,
                    textDocumentTransformationLayerAdornmentFactories, codeBackgroundAdornmentFactories);
            }
            return new ElementVisualInfo(location);
        }

        private static IAdornmentFactory GetHideLeadingVSYellowBackgroundAdornmentFactory(IDocument document, SourceRange range, bool firstRange) {
            // Column 1 means nothing precedes the range on its line. Otherwise the span runs from
            // column 1 up to the range start. For example, a range starting at column 9 gives
            // columns 1 to 9.
            if (range.Start.Offset == 1) {
                return null;
            }
            int line = range.Start.Line;
            SourceRange overlappingReadOnlyCode = new SourceRange(line, 1, line, range.Start.Offset);
            // Passes true for every range except the first, and a fixed final argument of 1.
            return new HideVSYellowBackgroundAdornmentFactory(overlappingReadOnlyCode, !firstRange, 1);
        }

        private static IAdornmentFactory GetHideTrailingVSYellowBackgroundAdornmentFactory(IDocument document, SourceRange range, bool lastRange) {
            int line = range.Start.Line;
            int lengthOfLine = document.LengthOfLine(line);
            // Covers from the range end to three columns past the line length. For a 20-column
            // line and a range ending at column 12, the span is 12 to 23. Null is returned when
            // that span is empty.
            SourceRange overlappingReadOnlyCode = new SourceRange(line, range.End.Offset, line, lengthOfLine + 3);
            if (overlappingReadOnlyCode.IsEmpty) {
                return null;
            }
            return new HideVSYellowBackgroundAdornmentFactory(overlappingReadOnlyCode, !lastRange, 0);
        }

        private static IAdornmentFactory GetHideCodeVSYellowBackgroundAdornmentFactory(IDocument document, SourceRange range) {
            if (range.IsEmpty) {
                return null;
            }
            // Covers the range itself and passes false, unlike the gap lines.
            return new HideVSYellowBackgroundAdornmentFactory(range, false, 0);
        }

        /// <summary>
        /// The overload used for gap lines; it passes true as hideCodeBackground.
        /// </summary>
        private static IAdornmentFactory GetHideWholeLineVSYellowBackgroundAdornmentFactory(IDocument document, int line) {
            return GetHideWholeLineVSYellowBackgroundAdornmentFactory(document, line, true);
        }

        private static IAdornmentFactory GetHideWholeLineVSYellowBackgroundAdornmentFactory(IDocument document, int line, bool hideCodeBackground) {
            int lengthOfLine = document.LengthOfLine(line);
            // Uses the same padded end as the trailing span, so the whole line plus three columns
            // is covered.
            SourceRange overlappingReadOnlyCode = new SourceRange(line, 1, line, lengthOfLine + 3);
            return new HideVSYellowBackgroundAdornmentFactory(overlappingReadOnlyCode, hideCodeBackground, 0);
        }

        private static IAdornmentFactory GetExpressionAdornmentFactory(ValueAdornmentRect location, IExpressionResult expressionResult, ExpressionTreeNodeState state, IEnumerable<FormattedString> formattedValue, bool isConclusiveBoolean) {
            // A null result yields a null slot in the caller's array, not an exception. Unlike the
            // variable and method helpers, an empty Value is still shown, and isConclusiveBoolean
            // is passed on.
            if (expressionResult == null) {
                return null;
            }
            return new ExpressionValueAdornmentFactory(expressionResult, location, state, formattedValue, isConclusiveBoolean);
        }

        private static IAdornmentFactory GetFadeOutAroundExpressionValueAdornmentFactory(ValueAdornmentRect location) {
            return new FadeOutAdornmentBackgroundAdornmentFactory(location);
        }

        private static IAdornmentFactory GetExpressionLineAdornmentFactory(ValueAdornmentRect location, IExpressionResult expressionResult, ExpressionTreeNodeState state) {
            return new ExpressionLineAdornmentFactory(location, state, expressionResult);
        }

        private static IAdornmentFactory GetEpseCallAdornmentFactory(IElementLocation epseCallLocation, ExpressionTreeNodeState state) {
            return new EpseCallUnderlineAdornmentFactory(epseCallLocation, state);
        }

        private static IAdornmentFactory GetCodeBorderAdornmentFactory(IExpressionValueLocation expressionLocation, IExpressionResult result, ExpressionTreeNodeState state) {
            return new CodeBorderAdornmentFactory(expressionLocation, result, state);
        }

        private static IAdornmentFactory GetCodeBackgroundAdornmentFactory(IExpressionValueLocation expressionLocation, IExpressionResult result, ExpressionTreeNodeState state) {
            return new CodeBackgroundAdornmentFactory(expressionLocation, result, state);
        }

        private static IAdornmentFactory GetRepeatedCodeAdornmentFactory(AdornmentRect repeatedCodeLocation, string repeatedCode) {
            // Null or empty repeated text produces a null slot, while its fade-out factory is
            // still created by the caller.
            if (string.IsNullOrEmpty(repeatedCode)) {
                return null;
            }
            return new RepeatedExpressionCodeAdornmentFactory(repeatedCodeLocation, repeatedCode);
        }

        private static IAdornmentFactory GetFadeOutAroundRepeatedCodeAdornmentFactory(AdornmentRect repeatedCodeLocation) {
            return new FadeOutAdornmentBackgroundAdornmentFactory(repeatedCodeLocation);
        }

        /// <summary>
        /// Requires both a result and a non-empty Value. Returning null here is what makes the
        /// callers fall back to a bare ElementVisualInfo.
        /// </summary>
        private static IAdornmentFactory GetVariableAdornmentFactory(ValueAdornmentRect location, IExpressionResult variableResult, ExpressionTreeNodeState state, IEnumerable<FormattedString> formattedValue) {
            if (variableResult == null) {
                return null;
            }
            if (string.IsNullOrEmpty(variableResult.Value)) {
                return null;
            }
            return new ExpressionValueAdornmentFactory(variableResult, location, state, formattedValue);
        }

        /// <summary>
        /// Applies the same checks as the variable helper. It is kept separate so that method names
        /// have their own construction point.
        /// </summary>
        private static IAdornmentFactory GetMethodNameAdornmentFactory(ValueAdornmentRect location, IExpressionResult result, ExpressionTreeNodeState state, IEnumerable<FormattedString> formattedValue) {
            if (result == null) {
                return null;
            }
            if (string.IsNullOrEmpty(result.Value)) {
                return null;
            }
            return new ExpressionValueAdornmentFactory(result, location, state, formattedValue);
        }
    }
}
