/*
 * Folds a try region and its handlers into one ExceptionBlock. Apply finds a TryStart marker and
 * its matching TryEnd, and FindHandlers finds each following HandlerStart/HandlerEnd pair of that
 * same try. The try body, handler bodies and filter bodies are cut out as sublists and optimized
 * with the full rule set, and the range from TryStart to the last HandlerEnd is replaced. Markers
 * are matched by TryInfo and, for handler ends, also HandlerInfo, through Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Decompiler.Optimize.Instructions;
using DevExpress.CodeRush.Metadata.MethodBody;

namespace DevExpress.CodeRush.Decompiler.Optimize.Rules {
    class ExceptionBlockRule: OptimizeRule {
        /// <summary>
        /// Returns start index, end index, kind and catch type for each handler of tryInfo,
        /// searching onward from index; each search resumes at the previous handler end, and it
        /// stops at the first missing HandlerStart or a HandlerStart without its matching
        /// HandlerEnd, so an unpaired start drops that handler and all after it.
        /// </summary>
        List<Tuple<int, int, ExceptionRegionKind, Handle>>  FindHandlers(BlockList blocks, int index, TryInfo tryInfo) {
            var result = new List<Tuple<int, int, ExceptionRegionKind, Handle>>();
            while (true) {
                int handlerStartIndex = blocks.FindIndex(index, block => IsExceptionRegionMarker(block, ExceptionRegionMarkerKind.HandlerStart, tryInfo));
                if (handlerStartIndex < 0)
                    return result;
                var handlerStart = (ExceptionRegionMarker)blocks[handlerStartIndex];
                int handlerEndIndex = blocks.FindIndex(handlerStartIndex, block => IsExceptionRegionMarker(block, ExceptionRegionMarkerKind.HandlerEnd, tryInfo, handlerStart.HandlerInfo));
                if (handlerEndIndex < 0)
                    return result;
                var handlerInfo = handlerStart.HandlerInfo;
                result.Add(new Tuple<int, int, ExceptionRegionKind, Handle>(handlerStartIndex, handlerEndIndex, handlerInfo.Kind, handlerInfo.CatchType));
                index = handlerEndIndex;
            }
        }
        public override bool Apply(BlockList blocks, IEnumerable<IOptimizeRule> rules) {
            for (int i = 0; i < blocks.Count; i++) {
                var tryStart = blocks[i] as IExceptionRegionMarker;
                if (tryStart != null && tryStart.Kind == ExceptionRegionMarkerKind.TryStart) {
                    var tryInfo = tryStart.TryInfo;
                    int tryEndIndex = blocks.FindIndex(i, block => IsExceptionRegionMarker(block, ExceptionRegionMarkerKind.TryEnd, tryInfo));
                    if (tryEndIndex >= 0) {
                        var handlers = FindHandlers(blocks, tryEndIndex, tryInfo);
                        if (handlers.Count > 0) {
                            int endIndex = tryEndIndex;
                            var implicitHandlers = new List<ExceptionBlock.Handler>();
                            foreach (var handler in handlers) {
                                int handlerStartIndex = handler.Item1;
                                int handlerEndIndex = handler.Item2;
                                // The marker blocks are excluded; only the blocks strictly between
                                // HandlerStart and HandlerEnd form the handler body.
                                var handlerBlocks = blocks.GetSubList(handlerStartIndex + 1, handlerEndIndex - 1);
                                BlockList filterBlocks = null;
                                var handlerKind = handler.Item3;
                                if (handlerKind == ExceptionRegionKind.Filter) {
                                    // A filter's code sits between the previous region end and its
                                    // handler start; for example, with TryEnd at 10 and a filter
                                    // handler starting at 14, blocks 11..13 are the filter.
                                    filterBlocks = blocks.GetSubList(endIndex + 1, handlerStartIndex - 1);
                                    filterBlocks.ApplyRules(rules);
                                }
                                // endIndex ends as the last HandlerEnd, the right edge of the
                                // range that is replaced.
                                endIndex = Math.Max(endIndex, handlerEndIndex); 
                                implicitHandlers.Add(new ExceptionBlock.Handler(handlerKind, handler.Item4, handlerBlocks, filterBlocks));
                            }
                            // Inline adjustments are made before the nested rules run on the try
                            // and handler bodies.
                            RemoveRedundantInlines(blocks, i, endIndex);
                            var innerBlocks = blocks.GetSubList(i + 1, tryEndIndex - 1);
                            innerBlocks.ApplyRules(rules);
                            foreach (var handler in implicitHandlers)
                                handler.Blocks.ApplyRules(rules);
                            var newBlock = new ExceptionBlock(blocks[i].Start, blocks[endIndex].End, innerBlocks, implicitHandlers);
                            blocks.Replace(i, endIndex, newBlock);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Scans blocks start..end for leave blocks that have an inlined block. Those whose inlined
        /// block begins at the last block's End instruction are collected, and all others are
        /// marked as inlined. If exactly one was collected, its inlined block is cleared; with zero
        /// or several, every collected one is marked as inlined too.
        /// </summary>
        private void RemoveRedundantInlines(BlockList blocks, int start, int end) {
            int endInstructionIndex = blocks[end].End;
            var inner = new List<ILeaveBlock>();
            for (int i = start; i <= end; i++) {
                var leaveBlock = blocks[i] as ILeaveBlock;
                if (leaveBlock != null) {
                    var inlinedBlock = leaveBlock.InlinedBlock;
                    if (inlinedBlock != null) {
                        if (inlinedBlock.Start == endInstructionIndex)
                            inner.Add(leaveBlock);
                        else
                            leaveBlock.MarkAsInlined();
                    }
                }
            }
            if (inner.Count() == 1)
                inner.Single().SetInlinedBlock(null);
            else {
                foreach (var leaveBlock in inner)
                    leaveBlock.MarkAsInlined();
            }
        }

        bool IsExceptionRegionMarker(IBlock block, ExceptionRegionMarkerKind kind, TryInfo tryInfo) {
            var region = block as IExceptionRegionMarker;
            return region != null && region.Kind == kind && tryInfo.Equals(region.TryInfo);
        }
        /// <summary>
        /// Also requires HandlerInfo to match, so the HandlerEnd of another handler of the same try
        /// is not taken.
        /// </summary>
        bool IsExceptionRegionMarker(IBlock block, ExceptionRegionMarkerKind kind, TryInfo tryInfo, HandlerInfo handlerInfo) {
            var region = block as IExceptionRegionMarker;
            return region != null && region.Kind == kind && tryInfo.Equals(region.TryInfo) && handlerInfo.Equals(region.HandlerInfo);
        }
    }
}
