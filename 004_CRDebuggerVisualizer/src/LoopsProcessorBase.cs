/*
 * Base for processors that show an iteration counter beside loops while debugging. On each stop
 * ProcessContext finds the loop that is the active element or directly encloses it. It then asks
 * the subclass through IncrementIteration whether this stop starts a new pass. If so, it adds a
 * tile after the end of the loop's first line showing a per-loop count. Subclasses pick their
 * loops through IsValidLoop and may supply next-statement lookup; shared helpers find the first
 * body node and test whether a stop sits on a block's braces.
 */
using System;
using System.Collections.Generic;
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DelimiterCapableBlock = DevExpress.CodeRush.StructuralParser.DelimiterCapableBlock;
using VBFor = DevExpress.CodeRush.StructuralParser.VB.VBFor;

namespace CR_DebuggerVisualizer
{
    abstract class LoopsProcessorBase : DebuggerContextProcessorBase
    {
        /// <summary>
        /// Holds the iteration count for each loop element. Counts are raised only when a tile is
        /// built and reset only by CleanUp.
        /// </summary>
        private Dictionary<LanguageElement, int> _LoopIterationsCount = new Dictionary<LanguageElement, int>();

        /// <summary>
        /// No active element, or no matching loop, returns null rather than an empty result. The
        /// option is checked first, so IncrementIteration, which may record state in a subclass, is
        /// not called while counters are hidden.
        /// </summary>
        public override DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged)
        {
            LanguageElement activeElement = context.ActiveElement;
            if (activeElement == null)
                return null;
            LanguageElement parentLoop = GetParentLoop(activeElement);
            if (parentLoop == null)
                return null;
            var result = new DebugContextProcessorResult();

            if (DebuggerVisualizerOptions.Current.ShowLoopCounters && IncrementIteration(context, parentLoop))
            {
                IAdornmentFactory loopIterationTileIcon = GetLoopTileIcon(context.TextDocument, parentLoop);
                result.AddElementVisualInfo(new ElementVisualInfo(new LanguageElementLocation(parentLoop), loopIterationTileIcon));
            }
            return result;
        }

        protected virtual bool IncrementIteration(IDebuggerContext context, LanguageElement loop)
        {
            return false;
        }

        protected virtual LanguageElement GetLoopNextStatementElement(IDebuggerContext context, LanguageElement activeElement, LanguageElement parentLoop, out SourcePoint nextStatementPoint)
        {
            nextStatementPoint = SourcePoint.Empty;
            return null;
        }

        /// <summary>
        /// A loop seen for the first time is stored as 0 and then incremented, so the first call
        /// returns 1.
        /// </summary>
        protected int GetAndIncrementLoopIterationsCount(LanguageElement activeElement)
        {
            if (!_LoopIterationsCount.ContainsKey(activeElement))
                _LoopIterationsCount.Add(activeElement, 0);
            _LoopIterationsCount[activeElement]++;
            return _LoopIterationsCount[activeElement];
        }

        /// <summary>
        /// The tile starts two columns past the end of the loop's first line and is six columns
        /// wide; a line ending at offset 30 gives columns 32 to 38. Each call raises the count, so
        /// a tile should be built only for a confirmed new iteration.
        /// </summary>
        protected IAdornmentFactory GetLoopTileIcon(TextDocument activeTextDocument, LanguageElement activeElement)
        {
            SourceRange lineRange = activeTextDocument.GetLineRange(activeElement.StartLine);
            SourceRange tileRange = new SourceRange(lineRange.End.Line, lineRange.End.Offset + 2, lineRange.End.Line, lineRange.End.Offset + 8);
            TileIconData iconData = new TileIconData(tileRange, tileRange.End, IconImage.Red);
            int iterationCount = GetAndIncrementLoopIterationsCount(activeElement);
            iconData.TextValue = iterationCount.ToString();
            return new DocumentTileIconFactory(tileRange, new LoopIterationPainter(), iconData);
        }

        /// <summary>
        /// Only one level is examined: if GetParentLoopOrFinallyTarget returns something
        /// IsValidLoop rejects, no further ancestors are searched and the result is null.
        /// </summary>
        private LanguageElement GetParentLoop(LanguageElement element)
        {
            if (element == null)
                return null;
            if (IsValidLoop(element))
                return element;
            LanguageElement parentLoop = element.GetParentLoopOrFinallyTarget();
            if (IsValidLoop(parentLoop))
                return parentLoop;
            return null;
        }

        /// <summary>
        /// Skips child nodes that are support elements, preprocessor directives or not
        /// LanguageElements, and returns null when none are left.
        /// </summary>
        protected LanguageElement GetFirstNode(LanguageElement element)
        {
            if (element == null)
                return null;
            int count = element.NodeCount;
            for (int i = 0; i < count; i++)
            {
                LanguageElement node = element.Nodes[i] as LanguageElement;
                if (node != null && !(node is SupportElement) && !(node is PreprocessorDirective))
                {
                    return node;
                }
            }
            return null;
        }

        protected bool HasBraces(DelimiterCapableBlock block)
        {
            return !block.BlockStart.IsEmpty && !block.BlockEnd.IsEmpty;
        }

        protected bool IsAtFirstNode(LanguageElement loop, LanguageElement activeElement)
        {
            if (loop.NodeCount == 0)
                return false;
            LanguageElement firstNode = GetFirstNode(loop);
            if (firstNode == null)
                return false;
            return firstNode.Range.Contains(activeElement.Range.Start);
        }

        /// <summary>
        /// True only when the block itself is the active element and the stop's statement range
        /// starts inside the block's opening delimiter. A stop on a nested element never matches.
        /// </summary>
        protected bool IsAtOpenCurlyBrace(DelimiterCapableBlock block, IDebuggerContext context)
        {
            LanguageElement activeElement = context.ActiveElement;
            if (block == activeElement)
                return block.BlockStart.Contains(context.StatementRange.Start);
            return false;
        }

        protected bool IsAtClosingCurlyBrace(DelimiterCapableBlock block, IDebuggerContext context)
        {
            LanguageElement activeElement = context.ActiveElement;
            if (block == activeElement)
                return block.BlockEnd.Contains(context.StatementRange.Start);
            return false;
        }

        /// <summary>
        /// Defaults to false, so a subclass that does not override it finds no loop, and
        /// ProcessContext returns null.
        /// </summary>
        protected virtual bool IsValidLoop(LanguageElement element)
        {
            return false;
        }

        /// <summary>
        /// Clears and then drops the counters; no counting is possible on this processor
        /// afterwards.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            _LoopIterationsCount.Clear();
            _LoopIterationsCount = null;
        }

    }
}
