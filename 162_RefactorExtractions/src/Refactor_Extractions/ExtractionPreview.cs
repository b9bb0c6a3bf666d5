/*
 * ExtractionPreview turns an ExtractMethodInfo into the visual preview of an extract-method
 * operation. GetPreviewArrows is the entry point. For each parameter it finds, by name range, the
 * last reference above the selection, the first and last references inside it and the first one
 * below. From these it draws incoming arrows for In and Ref parameters and outgoing arrows for
 * Out, Ref and Return, plus an arrow from the selection to the variable that receives an extracted
 * expression's value. It also sets a legend counting parameters by direction.
 * CreateCodePreviewWindow shows the calling-side code at the selection. ExtractionToTypePreview
 * groups source ranges by new field name, strikes them through and shows each name in a preview
 * window at its earliest range.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_Extractions {
    /// <summary>
    /// Static helpers only; the private constructor blocks instances.
    /// </summary>
    public sealed class ExtractionPreview {
        #region Private members
        ExtractionPreview() { }
        /// <summary>
        /// Resolves paramName as a local declared in scope of the first root statement inside the
        /// selection. It returns Empty when there are no statements, no such local, no
        /// BaseVariable, or no references. The declaration is placed at the front of the reference
        /// list so it is classified together with the uses.
        /// </summary>
        static ParamPreviewInfo CreateParamPreviewInfo(LanguageElement target, SourceRange selection, string paramName) {
            LanguageElement[] rootStatements = SourceModelUtils.GetRootStatementsInsideRange(target, selection);
            if(rootStatements == null || rootStatements.Length == 0)
                return ParamPreviewInfo.Empty;
            LanguageElement firstRootStatement = rootStatements[0];
            if(firstRootStatement == null)
                return ParamPreviewInfo.Empty;
            LanguageElement localDeclaration = CodeRush.Refactoring.FindLocalDeclaration(firstRootStatement, paramName);
            BaseVariable variable = localDeclaration as BaseVariable;
            if(variable == null)
                return ParamPreviewInfo.Empty;
            ArrayList references = variable.References;
            if(references.Count == 0)
                return ParamPreviewInfo.Empty;
            references.Insert(0, localDeclaration);
            return GetParamPreviewInfoFromReferences(selection, paramName, references);
        }
        static ParamPreviewInfo GetParamPreviewInfoFromReferences(SourceRange selection, string paramName, ArrayList references) {
            SourceRange referenceAbove = SourceRange.Empty;
            SourceRange firstInside = SourceRange.Empty;
            SourceRange lastInside = SourceRange.Empty;
            SourceRange referenceBelow = SourceRange.Empty;
            references.Sort(new ReferenceBeforeAssignmentComparer());
            bool isFirstInsideAssignment = true;
            for(int i = 0; i < references.Count; i++) {
                LanguageElement element = references[i] as LanguageElement;
                if(element == null)
                    continue;
                SourceRange currentRange = element.NameRange;
                // Once a reference inside has been seen, isFirstInsideAssignment is false, so a
                // later reference before the selection falls through to the referenceBelow branch.
                if(currentRange.Start < selection.Start && isFirstInsideAssignment)
                    referenceAbove = currentRange;
                else if(selection.Contains(currentRange)) {
                    isFirstInsideAssignment = false;
                    if(firstInside.IsEmpty)
                        firstInside = currentRange;
                    lastInside = currentRange;
                } else if(referenceBelow.IsEmpty)
                    referenceBelow = currentRange;
            }
            // Without a reference above there is no incoming flow, so firstInside is cleared;
            // without one below, lastInside is cleared, so a missing end never yields a one-sided
            // arrow pair.
            if(referenceAbove.IsEmpty)
                firstInside = SourceRange.Empty;
            if(referenceBelow.IsEmpty)
                lastInside = SourceRange.Empty;
            return new ParamPreviewInfo(paramName, referenceAbove, firstInside, lastInside, referenceBelow);
        }
        /// <summary>
        /// Fallback when no local matches. It looks up a declaration by the parameter's
        /// DefaultValue if one is set, otherwise by its MemberType, and returns Empty when nothing
        /// resolves. With a DefaultValue, the declaration and its solution-wide references are
        /// classified like local references. Otherwise all four ranges are the declaration's name
        /// range.
        /// </summary>
        static ParamPreviewInfo CreateParamInfo(LanguageElement start, SourceRange range, Param param, string paramName) {
            if(start == null || range.IsEmpty || param == null)
                return ParamPreviewInfo.Empty;
            IElement declaration;
            if(string.IsNullOrEmpty(param.DefaultValue))
                declaration = CodeRush.Source.GetDeclaration(start, param.MemberType);
            else
                declaration = CodeRush.Source.GetDeclaration(start, param.DefaultValue);
            if(declaration == null)
                return ParamPreviewInfo.Empty;
            LanguageElement declarationElement = declaration.ToLanguageElement();
            if(declarationElement == null)
                return ParamPreviewInfo.Empty;
            if(!string.IsNullOrEmpty(param.DefaultValue)) {
                ReferenceSearcher searcher = new ReferenceSearcher();
                LanguageElementCollection coll = new LanguageElementCollection();
                coll.Add(declarationElement);
                coll.AddRange(searcher.FindReferences(declarationElement.Solution as SolutionElement, declarationElement));
                return GetParamPreviewInfoFromReferences(range, paramName, coll.ToArrayList());
            }
            return new ParamPreviewInfo(paramName, declarationElement.NameRange, declarationElement.NameRange,
                declarationElement.NameRange, declarationElement.NameRange);
        }
        /// <summary>
        /// Any ArgumentDirection other than In, Out or Ref maps to In.
        /// </summary>
        static ParamDirection GetParamDirection(ArgumentDirection direction) {
            switch(direction) {
                case ArgumentDirection.In:
                    return ParamDirection.In;
                case ArgumentDirection.Out:
                    return ParamDirection.Out;
                case ArgumentDirection.Ref:
                    return ParamDirection.Ref;
                default:
                    return ParamDirection.In;
            }
        }
        #endregion
        /// <summary>
        /// Pairs each name in info.Parameters with the extracted method parameter at the same index
        /// and skips pairs where either is null. It tries local references first and falls back to
        /// CreateParamInfo. The direction is set before the emptiness check, but empty results are
        /// dropped. The return parameter gets only the local lookup, with direction Return.
        /// </summary>
        public static ParamPreviewInfoCollection CreateParamPreviewInfoCollection(ExtractMethodInfo info) {
            ParamPreviewInfoCollection result = new ParamPreviewInfoCollection();
            if(info == null)
                return result;
            StringCollection parameters = info.Parameters;
            for(int i = 0; i < parameters.Count; i++) {
                string paramName = parameters[i];
                Param param = info.ExtractedMethod.Parameters[i] as Param;
                if(paramName == null || param == null)
                    continue;
                ParamPreviewInfo data = CreateParamPreviewInfo(info.Target, info.SelectionRange, paramName);
                if(data.IsEmpty)
                    data = CreateParamInfo(info.Target, info.SelectionRange, param, paramName);
                data.Direction = GetParamDirection(param.Direction);
                if(!data.IsEmpty)
                    result.Add(data);
            }
            if(info.ReturnParameter != null) {
                string paramName = info.ReturnParameter.Name;
                ParamPreviewInfo data = CreateParamPreviewInfo(info.Target, info.SelectionRange, paramName);
                data.Direction = ParamDirection.Return;
                if(!data.IsEmpty)
                    result.Add(data);
            }
            return result;
        }
        /// <summary>
        /// Builds the legend with fixed names and colors and counts the entries by direction; a
        /// returned value adds one more Return.
        /// </summary>
        static HintSurface CreateHintLegend(ExtractMethodInfo info, ParamPreviewInfoCollection data, bool hasReturnedValue) {
            ExtractMethodHintLegend legend = new ExtractMethodHintLegend();
            legend.Input.Name = UI.ExtractMethod.Input;
            legend.Output.Name = UI.ExtractMethod.Output;
            legend.Reference.Name = UI.ExtractMethod.ReferenceValue;
            legend.Return.Name = UI.ExtractMethod.ReturnValue;

            legend.Input.ArrowColor = ExtractMethodPreviewColor.InputArrow;
            legend.Output.ArrowColor = ExtractMethodPreviewColor.OutArrow;
            legend.Reference.ArrowColor = ExtractMethodPreviewColor.ReferenceArrow;
            legend.Return.ArrowColor = ExtractMethodPreviewColor.ReturnArrow;

            legend.Input.UnderlineColor = ExtractMethodPreviewColor.InputUnderline;
            legend.Output.UnderlineColor = ExtractMethodPreviewColor.OutUnderline;
            legend.Reference.UnderlineColor = ExtractMethodPreviewColor.ReferenceUnderline;
            legend.Return.UnderlineColor = ExtractMethodPreviewColor.ReturnUnderline;

            int count = 0;
            for(int i = 0; i < data.Count; i++) {
                ParamPreviewInfo paramData = data[i];
                switch(paramData.Direction) {
                    case ParamDirection.In:
                        legend.Input.Count++;
                        count++;
                        break;
                    case ParamDirection.Out:
                        legend.Output.Count++;
                        count++;
                        break;
                    case ParamDirection.Ref:
                        legend.Reference.Count++;
                        count++;
                        break;
                    case ParamDirection.Return:
                        legend.Return.Count++;
                        count++;
                        break;
                }
            }
            if(hasReturnedValue) {
                legend.Return.Count++;
                count++;
            }
            // Output is raised to the method's out-parameter count even when their preview entries
            // were dropped. This raise does not add to count, so a method whose only parameters
            // are out parameters without preview entries gets no legend.
            int outParametersCount = info.CountOutParameters();
            legend.Output.Count = Math.Max(legend.Output.Count, outParametersCount);
            if(count == 0)
                return null;
            return legend;
        }
        /// <summary>
        /// Applies only to expression extractions. It uses the parent of the extracted expression:
        /// the left side of an Assignment or AssignmentExpression, or the InitializedValue itself
        /// for a declaration initialized by the expression. Any other parent yields null.
        /// </summary>
        static LanguageElement GetReturnValueTarget(ExtractMethodInfo info) {
            if(info == null)
                return null;
            if(!info.IsExpressionExtract)
                return null;
            if(info.Expression == null)
                return null;
            LanguageElement target = info.Expression.Parent;
            if(target is Assignment)
                return ((Assignment)target).LeftSide;
            if(target is InitializedValue)
                return target;
            if(target is AssignmentExpression)
                return ((AssignmentExpression)target).LeftSide;
            return null;
        }
        static bool HasReturnValueArrow(ExtractMethodInfo info) {
            return GetReturnValueTarget(info) != null;
        }
        /// <summary>
        /// Also sets ea.HintLegend, possibly to null when nothing is counted. A Ref parameter
        /// matches both blocks, so it gets an incoming and an outgoing arrow.
        /// </summary>
        public static ExtractMethodArrowCollection GetPreviewArrows(PrepareRefactoringPreviewEventArgs ea, ExtractMethodInfo info) {
            ParamPreviewInfoCollection paramData = CreateParamPreviewInfoCollection(info);
            bool hasReturnedValue = HasReturnValueArrow(info);
            ea.HintLegend = CreateHintLegend(info, paramData, hasReturnedValue);
            ExtractMethodArrowCollection result = new ExtractMethodArrowCollection();
            foreach(ParamPreviewInfo data in paramData) {
                // Incoming arrow: underline the reference above and point from it to the first use
                // inside the selection.
                if(data.Direction == ParamDirection.In || data.Direction == ParamDirection.Ref) {
                    ExtractMethodArrow arrow = new ExtractMethodArrow(ea.TextView);
                    Color color, arrowColor;
                    if(data.Direction == ParamDirection.Ref) {
                        color = ExtractMethodPreviewColor.ReferenceUnderline;
                        arrowColor = ExtractMethodPreviewColor.ReferenceArrow;
                    } else {
                        color = ExtractMethodPreviewColor.InputUnderline;
                        arrowColor = ExtractMethodPreviewColor.InputArrow;
                    }
                    arrow.SetUnderline(data.ReferenceAbove, Color.FromArgb(ExtractMethodPreviewColor.UnderlineOpacity, color));
                    arrow.SetRangeArrow(data.ReferenceAbove, data.FirstInside, arrowColor);
                    result.Add(arrow);
                }
                // Outgoing arrow: underline the reference below and point from the last use inside
                // to it; Ref, Return and Out differ only in color.
                if(data.Direction == ParamDirection.Out || data.Direction == ParamDirection.Ref || data.Direction == ParamDirection.Return) {
                    ExtractMethodArrow arrow = new ExtractMethodArrow(ea.TextView);
                    Color color, arrowColor;
                    if(data.Direction == ParamDirection.Ref) {
                        color = ExtractMethodPreviewColor.ReferenceUnderline;
                        arrowColor = ExtractMethodPreviewColor.ReferenceArrow;
                    } else if(data.Direction == ParamDirection.Return) {
                        color = ExtractMethodPreviewColor.ReturnUnderline;
                        arrowColor = ExtractMethodPreviewColor.ReturnArrow;
                    } else {
                        color = ExtractMethodPreviewColor.OutUnderline;
                        arrowColor = ExtractMethodPreviewColor.OutArrow;
                    }
                    arrow.SetUnderline(data.ReferenceBelow, Color.FromArgb(ExtractMethodPreviewColor.UnderlineOpacity, color));
                    arrow.SetRangeArrow(data.LastInside, data.ReferenceBelow, arrowColor);
                    result.Add(arrow);
                }
            }
            // hasReturnedValue guarantees GetReturnValueTarget returns non-null here; the arrow
            // runs from the whole selection to the receiving variable's name.
            if(hasReturnedValue) {
                SourceRange range = GetReturnValueTarget(info).NameRange;
                ExtractMethodArrow arrow = new ExtractMethodArrow(ea.TextView);
                Color color = ExtractMethodPreviewColor.ReturnUnderline;
                Color arrowColor = ExtractMethodPreviewColor.ReturnArrow;
                arrow.SetUnderline(range, Color.FromArgb(ExtractMethodPreviewColor.UnderlineOpacity, color));
                arrow.SetRangeArrow(info.SelectionRange, range, arrowColor);
                result.Add(arrow);
            }
            return result;
        }
        /// <summary>
        /// Does nothing for an empty selection. Otherwise it drops one trailing line terminator,
        /// strips tags with RemoveTagsForPreview and places the code at the top line of the
        /// selection's logical range.
        /// </summary>
        public static void CreateCodePreviewWindow(PrepareContentPreviewEventArgs ea, string callingSideCode, SourceRange selection) {
            if(selection.IsEmpty)
                return;
            string code = callingSideCode;
            if(CodeRush.StrUtil.EndsWithLineTerminator(code))
                code = CodeRush.StrUtil.RemoveLastLineTerminator(code);
            CodeRush.StrUtil.RemoveTagsForPreview(ref code);
            ea.AddCodePreview(selection.LogicalRange.Top, code);
        }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ExtractionToTypePreview {
        /// <summary>
        /// Ranges for one new field name. Empty and duplicate ranges are never stored.
        /// </summary>
        class FieldRanges {
            public SourceRangeCollection Ranges;
            public string NewName;
            public FieldRanges(string newName) {
                this.NewName = newName;
                this.Ranges = new SourceRangeCollection();
            }
            public void Add(SourceRange range) {
                if(range.IsEmpty)
                    return;
                foreach(SourceRange a in Ranges)
                    if(a == range)
                        return;
                Ranges.Add(range);
            }
            /// <summary>
            /// Earliest start among the ranges, or SourcePoint.Empty when there are none.
            /// </summary>
            public SourcePoint GetUpperPoint() {
                if(Ranges.Count == 0)
                    return SourcePoint.Empty;
                SourcePoint result = Ranges[0].Start;
                foreach(SourceRange range in Ranges)
                    if(range.StartsBefore(result.Line, result.Offset))
                        result = range.Start;
                return result;
            }
        }
        /// <summary>
        /// Linear search that returns the first group with a matching name, or null.
        /// </summary>
        class FieldRangesCollection : System.Collections.Generic.List<FieldRanges> {
            public FieldRanges FindByNewName(string newName) {
                foreach(FieldRanges ranges in this)
                    if(ranges.NewName == newName)
                        return ranges;
                return null;
            }
        }
        FieldRangesCollection _FieldsRanges;
        public ExtractionToTypePreview() {
            _FieldsRanges = new FieldRangesCollection();
        }
        /// <summary>
        /// Creates the group on first use of a name, then looks it up again so that fieldRange
        /// always refers to the stored instance.
        /// </summary>
        public void AddFieldRange(string newName, SourceRange range) {
            FieldRanges fieldRange = _FieldsRanges.FindByNewName(newName);
            if(fieldRange == null) {
                _FieldsRanges.Add(new FieldRanges(newName));
                fieldRange = _FieldsRanges.FindByNewName(newName);
            }
            fieldRange.Add(range);
        }
        /// <summary>
        /// Strikes through every stored range. A preview window is added only for groups that have
        /// ranges and a non-empty name. firstVisibleLine is the selection's start line, or 0
        /// without a selection. The window's last constructor argument is true when the insert
        /// point lies on that line. The new name is shown in blue at the group's earliest range.
        /// </summary>
        public void Show(PrepareContentPreviewEventArgs ea) {
            if(ea == null)
                return;
            foreach(FieldRanges fieldRange in _FieldsRanges) {
                foreach(SourceRange r in fieldRange.Ranges)
                    ea.AddStrikethrough(r);
                if(fieldRange.Ranges.Count == 0 || string.IsNullOrEmpty(fieldRange.NewName))
                    continue;
                int firstVisibleLine = 0;
                if(ea.TextView.Selection != null && ea.TextView.Selection.Exists) {
                    SourceRange selectionRange = ea.TextView.Selection.LogicalRange;
                    firstVisibleLine = selectionRange.Start.Line;
                }
                SourcePoint insertPoint = fieldRange.GetUpperPoint();
                CodePreviewWindow window = new CodePreviewWindow(ea.TextView, insertPoint, false, insertPoint.Line == firstVisibleLine);
                window.AddHighlightedCode(fieldRange.NewName);
                window.CodeColor = Color.Blue;
                window.ShowPreview();
                ea.AddPreviewWindow(window);
            }
        }
    }
}
