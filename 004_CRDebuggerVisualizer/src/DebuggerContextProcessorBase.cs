/*
 * Shared base for debugger context processors: subclasses supply the processor name and the
 * per-stop ProcessContext work, and this class gives them helpers to call.
 * IsBooleanConditionSatisfied reads a condition's value from the debugger's evaluated expression
 * tree. GetBooleanConditionAdornment turns a true or false result into a small branch icon tile
 * placed just after the condition, pulled back so it does not run into a following bracket or node
 * on the same line. GetNextStatementAdornment builds a purple tile just left of a point.
 * Subclasses raise NeedRefresh through OnNeedRefresh and override CleanUp to drop any state they
 * keep.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer
{
    abstract class DebuggerContextProcessorBase : IDebuggerContextProcessor
    {
        private const float FLOAT_TileOpacity = 1f;

        private static List<INextStatementVisitor> nextStatementVisitors = new List<INextStatementVisitor>() {
                                                                                                                     new SkippableElementVisitor(), new IfVisitor(), new ElseVisitor(), new ForVisitor(), 
                                                                                                                     new ForeachVisitor(), new SimpleStatementVisitor()
                                                                                                                 };
        #region IDebuggerContextProcessor Members
        public abstract string Name { get; }
        public abstract DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged);

        /// <summary>
        /// Raised only through OnNeedRefresh; nothing in this base class calls that method itself.
        /// </summary>
        public event EventHandler NeedRefresh;
        #endregion

        /// <summary>
        /// Pairs the tile with the next-statement point and the purple image used for
        /// next-statement markers.
        /// </summary>
        private TileIconData GetNextStatementIconData(SourceRange tileRange, SourcePoint nextStatementLocationPoint)
        {
            return new TileIconData(tileRange, nextStatementLocationPoint, IconImage.Purple);
        }

        protected virtual void OnNeedRefresh(EventArgs e)
        {
            // The handler is copied to a local first, so a subscriber that removes itself on
            // another thread between the null check and the call cannot cause a null invocation.
            EventHandler handler = this.NeedRefresh;
            if (handler != null) handler(this, e);
        }

        protected LanguageElement GetNextStatementElement(LanguageElement element, StatementEntryPoint entryPoint, out SourcePoint nextStatementPoint)
        {
            nextStatementPoint = SourcePoint.Empty;
            return null;
        }

        private NextStatementResult ProcessVisitors(LanguageElement startElement, LanguageElement visitedStatement, StatementEntryPoint entryPoint, bool firstCheck)
        {
            foreach (INextStatementVisitor nextStmentVisitor in nextStatementVisitors)
            {
                NextStatementResult result = nextStmentVisitor.FindNextStatement(startElement, visitedStatement, entryPoint, firstCheck);
                if (result.IsProcessed)
                    return result;
            }

            return NextStatementResult.CannotProcess();
        }

        private SourcePoint GetFirstOnLineElementRange(LanguageElement statement, SourcePoint startPoint)
        {
            if (statement == null) 
                return SourcePoint.Empty;

            SourcePoint point = startPoint;
            LanguageElement element = statement;

            while (element.StartLine == point.Line && element.PreviousSibling != null)
            {
                point = element.Range.Start;
                element = element.PreviousSibling;
            }
            if (element.StartLine != point.Line)
                return point;
            return GetFirstOnLineElementRange(element.Parent, point); 
        }

		/// <summary>
		/// Gives a three-state answer. It returns true or false when the debugger holds an
		/// evaluated top expression tree with a boolean value. With no tree, it also answers when
		/// the condition is a primitive literal tested as a boolean. Null means unknown: a null
		/// condition, an unevaluated node, a non-boolean value, or no tree for a non-literal. The
		/// loop processors treat the null case as its own branch.
		/// </summary>
		protected bool? IsBooleanConditionSatisfied(IDebuggerContext context, Expression booleanCondition)
		{
			if (booleanCondition == null)
				return null;
		    ExpressionTree expressionTree = context.GetKnownTopExpressionTree(booleanCondition.Range, SimpleExpressionResultFactory.Instance);
		    if(expressionTree == null){
                if (booleanCondition is IPrimitiveExpression)
                    return booleanCondition.TestValueAsBool;
			    return null;
		    }

		    ExpressionTreeNode exceptionTreeNode = expressionTree.TopNode;
            
            if (!exceptionTreeNode.IsEvaluated)
                return null;
            if (exceptionTreeNode.IsBooleanTrueValue)
                return true;
            if (exceptionTreeNode.IsBooleanFalseValue)
                return false;
            return null;
		}

        /// <summary>
        /// Returns null when the ShowBooleanConditionIcons option is off or the computed tile range
        /// is empty. The bracket ranges and node starts are obstacles on the condition's line that
        /// the tile must avoid.
        /// </summary>
        protected IAdornmentFactory GetBooleanConditionAdornment(bool conditionResult, SourcePoint conditionEnd, SourceRange openBracketRange, SourceRange closeBracketRange, SourcePoint firstNodeStart, SourcePoint firstDetailNodeStart)
        {
            if(!DebuggerVisualizerOptions.Current.ShowBooleanConditionIcons)
                return null;
            SourceRange tileRange = GetBooleanConditionTileRange(conditionEnd, openBracketRange, closeBracketRange, firstNodeStart, firstDetailNodeStart);
            if (tileRange.IsEmpty)
                return null;
           TileIconData iconData = GetBooleanConditionIconData(tileRange, conditionEnd, conditionResult);
           if (iconData == null)
               return null;
           return new DocumentTileIconFactory(tileRange, new BooleanConditionPainter(), iconData);
        }

        private TileIconData GetBooleanConditionIconData(SourceRange tileRange, SourcePoint conditionEnd, bool conditionResult)
        {
            // A two-column tile gets icon width 16 and a one-column tile gets 8; the height is 16
            // in both cases.
            int width = tileRange.End.Offset - tileRange.Start.Offset == 2 ? 16 : 8;
            IconImage image = conditionResult ? IconImage.TrueBranch : IconImage.FalseBranch; 
            return new BooleanTileIconData(tileRange, conditionEnd,image, width, 16);
        }

		/// <summary>
		/// By default the tile covers two columns starting one past the condition end, so an end at
		/// offset 10 gives columns 11 to 13. Obstacles are applied in order: open bracket, first
		/// node, first detail node, closing bracket. Each call sees the offsets left by the one
		/// before. Example: a bracket at offset 11 is a gap of 1, so the start offset becomes 0 and
		/// the width 1, giving columns 10 to 11.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.SourceRange GetBooleanConditionTileRange(SourcePoint conditionEndPoint, SourceRange openBracketRange, SourceRange closeBracketRange, SourcePoint firstNodeStart, SourcePoint firstDetailNodeStart)
		{
		    int tileStartOffset = 1;
		    int tileRangeWidth = 2;
		    int conditionEndOffset = 0;
            CalculateConditionAdornmentTilePositionFromBracket(conditionEndPoint, openBracketRange, ref conditionEndOffset, ref tileStartOffset, ref tileRangeWidth);
		    CalculateConditionAdornmentTilePositionFromNode(conditionEndPoint, firstNodeStart, ref conditionEndOffset, ref tileStartOffset, ref tileRangeWidth);
		    CalculateConditionAdornmentTilePositionFromNode(conditionEndPoint, firstDetailNodeStart, ref conditionEndOffset, ref tileStartOffset, ref tileRangeWidth);
		    CalculateConditionAdornmentTilePositionFromBracket(conditionEndPoint, closeBracketRange, ref conditionEndOffset, ref tileStartOffset, ref tileRangeWidth);
			return new SourceRange(conditionEndPoint.Line, conditionEndPoint.Offset + conditionEndOffset + tileStartOffset, conditionEndPoint.Line, conditionEndPoint.Offset + conditionEndOffset + tileStartOffset + tileRangeWidth);
		}

        /// <summary>
        /// The gap is measured from the shifted end, which is the condition end plus
        /// conditionEndOffset. A gap of 2 or less moves the tile onto the end column. A gap of 1 or
        /// less also narrows it to one column. A gap of 0 or less restores the default placement
        /// and adds the bracket's width to conditionEndOffset. A bracket on another line, or one
        /// starting at or before the condition end, changes nothing.
        /// </summary>
        private static void CalculateConditionAdornmentTilePositionFromBracket(SourcePoint conditionEnd, SourceRange bracketRange, ref int conditionEndOffset, ref int tileStartOffset, ref int tileRangeWidth)
        {
            if (bracketRange.Start.Line == conditionEnd.Line && bracketRange.Start.Offset > conditionEnd.Offset)
            {
                if (bracketRange.Start.Offset <= conditionEnd.Offset + conditionEndOffset + 2)
                    tileStartOffset = 0;
                if (bracketRange.Start.Offset <= conditionEnd.Offset + conditionEndOffset + 1)
                    tileRangeWidth = 1;
                if (bracketRange.Start.Offset <= conditionEnd.Offset + conditionEndOffset)
                {
                    tileStartOffset = 1;
                    tileRangeWidth = 2;
                    conditionEndOffset = conditionEndOffset + (bracketRange.End.Offset - bracketRange.Start.Offset);
                }
            }
        }

        /// <summary>
        /// Uses the same gap rules as for brackets. The difference is that a node starting at or
        /// before the shifted end clears conditionEndOffset and sets the tile start one column
        /// before the condition end.
        /// </summary>
        private static void CalculateConditionAdornmentTilePositionFromNode(SourcePoint conditionEnd, SourcePoint nodeStart, ref int conditionEndOffset, ref int tileStartOffset, ref int tileRangeWidth)
        {
            if (nodeStart.Line == conditionEnd.Line && nodeStart.Offset > conditionEnd.Offset)
            {
                if (nodeStart.Offset <= conditionEnd.Offset + conditionEndOffset + 2)
                    tileStartOffset = 0;
                if (nodeStart.Offset <= conditionEnd.Offset + conditionEndOffset + 1)
                    tileRangeWidth = 1;
                if (nodeStart.Offset <= conditionEnd.Offset + conditionEndOffset)
                {
                    conditionEndOffset = 0;
                    tileStartOffset = -1;
                }
            }
        }

        /// <summary>
        /// The tile spans the two columns that end at the given point on its line; a point at
        /// offset 12 gives columns 10 to 12. It is drawn by the condition-icon painter with the
        /// purple image.
        /// </summary>
        protected IAdornmentFactory GetNextStatementAdornment( SourcePoint nextStatementLocation)
        {
            SourceRange tileRange = new SourceRange(nextStatementLocation.Line, nextStatementLocation.Offset - 2, nextStatementLocation.Line, nextStatementLocation.Offset);
            if(tileRange.IsEmpty) 
                return null;
            TileIconData iconData = GetNextStatementIconData(tileRange, nextStatementLocation);
            if (iconData == null) 
                return null;
            return new DocumentTileIconFactory(tileRange, new BooleanConditionPainter(), iconData);
        }

        /// <summary>
        /// True when CodeRush reports the element's language ID as a Basic language.
        /// </summary>
        protected bool IsVbLanguage(LanguageElement element)
        {
            string languageId = CodeRush.Language.GetLanguageID(element);
            return CodeRush.Language.IsBasicLanguage(languageId);
        }

        /// <summary>
        /// Does nothing here; the loop processors override it and call this base first.
        /// </summary>
        public virtual void CleanUp()
        {
        }
    }
}
