/*
 * Works out which variable occurrences to highlight in each block of a cluster of duplicate code
 * items. Each item is first turned into a normalized block. Then every ordered pair of blocks is
 * matched with HighlightingDuplicateBlockMatching, and only full matches contribute anything. For
 * a full match, the variable map is stored for the pair in both directions. The second block gets
 * one highlighting info per original variable, covering its declaration and reference ranges, and
 * inlined expression pairs are merged in after that. The public cluster overload attaches the
 * item-to-block map last, so lookups by code item work on the returned object.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class HighlightingEngine {
        /// <summary>
        /// Builds a new normalizer for each block. The rules provider gets the block range before
        /// Get is called, so the rules it returns are built for that range.
        /// </summary>
        SourceTreeNormalizer GetNormalizer(SourceRange range) {
            SourceTreeNormalizer normalizer = new SourceTreeNormalizer();
            CachingNormalizationResolverProvider provider = new CachingNormalizationResolverProvider();
            normalizer.SetNormalizationResolverProvider(provider);
            BlockNormalizationRulesProvider rulesProvider = new BlockNormalizationRulesProvider();
            rulesProvider.BlockRange = range;
            normalizer.SetRules(rulesProvider.Get());
            return normalizer;
        }
        /// <summary>
        /// Returns null when no block can be built from the item. Otherwise the block is normalized
        /// with rules made for the item's own range.
        /// </summary>
        DuplicateCodeBlock GetNormalizedDuplicateCodeBlock(DuplicateCodeItem item) {
            DuplicateCodeBlock block = DuplicateCodeBlock.FromDuplicateCodeItem(item);
            if (block == null)
                return null;
            var normalizer = GetNormalizer(item.Range);
            block.Normalize(normalizer);
            return block;
        }

        // Key in the dictionary below: Duplication item (having the classification & range of the block)
        Dictionary<DuplicateCodeItem, DuplicateCodeBlock> GetNormalizedBlocksMap(DuplicateCodeCluster cluster) {
            // Items that yield no block are left out of the map. If an item appeared twice in
            // Duplicates, Add would throw.
            Dictionary<DuplicateCodeItem, DuplicateCodeBlock> normalizedBlockMap = new Dictionary<DuplicateCodeItem, DuplicateCodeBlock>();
            foreach (DuplicateCodeItem duplicate in cluster.Duplicates) {
                DuplicateCodeBlock normalizedBlock = GetNormalizedDuplicateCodeBlock(duplicate);
                if (normalizedBlock != null)
                    normalizedBlockMap.Add(duplicate, normalizedBlock);
            }
            return normalizedBlockMap;
        }

        private static HighlightingInfo FindHighlightingInfoInCollection(List<HighlightingInfo> highlightingInfos, IBaseVariable variable) {
            return highlightingInfos.Find(info => info.Name == variable.Name);
        }
        /// <summary>
        /// Runs only when both expression lists are non-empty and of equal length, so index i pairs
        /// the two sides. For example, with 2 and 2 entries both pairs are processed, but with 2
        /// and 1 nothing is. A pair is skipped when neither expression traces back to an inlined
        /// variable declaration.
        /// </summary>
        void ProcessInlinedVariablesIfNeeded(DuplicateCodeBlock firstBlock, DuplicateCodeBlock secondBlock, 
            DuplicateCodeBlockMatchingResult matchResult, DuplicateCodeBlockHighlighting result) {
            bool hasInlinedVariables = matchResult.Expressions1 != null && matchResult.Expressions1.Count > 0
                && matchResult.Expressions2 != null && matchResult.Expressions2.Count > 0
                && matchResult.Expressions1.Count == matchResult.Expressions2.Count;
            if (!hasInlinedVariables)
                return;
            for (int i = 0; i < matchResult.Expressions2.Count; i++) {
                Expression firstExpression = matchResult.Expressions1[i];
                Expression secondExpression = matchResult.Expressions2[i];
                IBaseVariable variableOfFirstExpression = firstBlock.GetOriginalInlinedVariableDeclaration(firstExpression);
                IBaseVariable variableOfSecondExpression = secondBlock.GetOriginalInlinedVariableDeclaration(secondExpression);
                if (variableOfFirstExpression != null || variableOfSecondExpression != null) {
                    // Here only the first block's expression came from an inlined variable. The
                    // new info has no variable, covers just the second expression's range and
                    // carries the first block's variable name.
                    if (variableOfSecondExpression == null) {
                        HighlightingInfo firstInfo = new HighlightingInfo(null, new List<SourceRange>() { secondExpression.Range }, SourcePoint.Empty);
                        firstInfo.AddInlinedName(firstBlock, variableOfFirstExpression.Name);
                        result.Supplement(secondBlock, firstInfo);
                    } else {
                        // When the second block already has an info under that variable name, it
                        // is tagged with the inlined names instead of being added again.
                        HighlightingInfo existingInfo = result.FindHighlightingInfoByName(secondBlock, variableOfSecondExpression.Name);
                        if (existingInfo != null) {
                            existingInfo.AddInlinedName(secondBlock, variableOfSecondExpression.Name);
                            if (variableOfFirstExpression != null)
                                existingInfo.AddInlinedName(firstBlock, variableOfFirstExpression.Name);
                        } else {
                            // Without an existing info, a new one is built from the declaration
                            // and reference ranges. It is dropped when those ranges come back
                            // null.
                            var firstHighlightingRanges = GetHighlightingRanges(secondBlock, variableOfSecondExpression);
                            if (firstHighlightingRanges != null) {
                                HighlightingInfo firstInfo = new HighlightingInfo(variableOfSecondExpression, firstHighlightingRanges, SourcePoint.Empty);
                                firstInfo.AddInlinedName(secondBlock, variableOfSecondExpression.Name);
                                result.Supplement(secondBlock, firstInfo);
                            }
                        }
                    }
                }
            }
        }

        // This method calculates the infos to highlight
        // Steps:
        // 1) CHECK IF THE CLUSTER IS NULL
        // 2) RETRIVE THE NORMALIZED BLOCKS MAP
        // 3) CALCULATE HIGHLIGHTING
        // 4) MAP THE NORMALIZED CODE ITEMS OVER TO THE BLOCK
        // 5) return the result
        public DuplicateCodeBlockHighlighting CalculateHighlightings(DuplicateCodeCluster cluster) {
            // STEP 1
            if(cluster == null)
                return null;
            // STEP 2
            // This returns a map of the blocks for their respective code items
            Dictionary<DuplicateCodeItem, DuplicateCodeBlock> duplicateBlockMap = GetNormalizedBlocksMap(cluster);
            // STEP 3 
            DuplicateCodeBlockHighlighting result = CalculateHighlightings(duplicateBlockMap.Values);
            // STEP 4
            if (result != null)
                result.SetCodeItemMap(duplicateBlockMap);
            // STEP 5
            return result;
        }

        // This method calculates the highlighting
        // Steps:
        // 1) Init the result HighlightingInformatios
        // 2) Make a copy of the current blocks to not modify the original collection given
        // 3) if we have a valid set of blocks loop through them
        // 4) loop again and compare the other highlighting blocks for the normalized members
        // 5) check if we have a complete match
        // 6) mmap the variables
        // 7) calculate infos
        // 8) supplement our result with calculated highligthing information
        public DuplicateCodeBlockHighlighting CalculateHighlightings(IEnumerable<DuplicateCodeBlock> blocks) {
            // STEP 1
            DuplicateCodeBlockHighlighting result = new DuplicateCodeBlockHighlighting();
            // STEP 2
            List<DuplicateCodeBlock> nonNullBlocks = new List<DuplicateCodeBlock>(blocks);
            
            // STEP 3
            if(nonNullBlocks.Count < 1)
                return result;

            // Both loops cover every index, so each ordered pair is tried, including (A,B), (B,A)
            // and a block paired with itself. Blocks that are null or have no normalized method
            // are skipped on either side.
            int nonNullBlocksCount = nonNullBlocks.Count;
            for (int firstIndex = 0; firstIndex < nonNullBlocksCount; firstIndex++) {
                DuplicateCodeBlock firstBlock = nonNullBlocks[firstIndex];
                if (firstBlock == null)
                    continue;
                IElement firstBlockMethod = firstBlock.NormalizedBlockMethod;
                if (firstBlockMethod == null)
                    continue;

                // STEP 4
                for (int secondIndex = 0; secondIndex < nonNullBlocksCount; secondIndex++) {
                    DuplicateCodeBlock secondBlock = nonNullBlocks[secondIndex];
                    if (secondBlock == null)
                        continue;
                    IElement secondBlockMethod = secondBlock.NormalizedBlockMethod;
                    if (secondBlockMethod == null)
                        continue;
                    
                    // calculate highlighting infos for the second block
                    HighlightingDuplicateBlockMatching matching = new HighlightingDuplicateBlockMatching(firstBlock, secondBlock);

                    // STEP 5
                    var matchResult = matching.Match(firstBlockMethod.Children, secondBlockMethod.Children);
                    // A partial match adds nothing at all: no mapping, no infos and no inlined
                    // processing.
                    if (!matchResult.FullMatch)
                        continue;

                    // STEP 6
                    // Tell our result block that we've matched them already, bi-directionally
                    result.SetMatchedBlocks(firstBlock, secondBlock, matching.VariablesMap);

                    // STEP 7
                    var infos = CalculateHighlightingInfos(secondBlock);

                    // STEP 8
                    result.SupplementRange(secondBlock, infos);

                    // Runs after SupplementRange, so the infos just added for the second block can
                    // be found by name and extended.
                    ProcessInlinedVariablesIfNeeded(firstBlock, secondBlock, matchResult, result);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null for a null block, context or variable. Otherwise the list starts with the
        /// declaration's name range, which is the parameter's original declaration where one is
        /// found. The first name range of each original reference follows in the order the
        /// references come.
        /// </summary>
        private IEnumerable<SourceRange> GetHighlightingRanges(DuplicateCodeBlock block, IBaseVariable local) {
            if (block == null || block.Context == null || local == null)
                return null;
            IEnumerable<IElement> references = block.GetOriginalReferences(local);
            List<SourceRange> highlightingInfos = new List<SourceRange>();
            IBaseVariable originalDeclaration = block.GetOriginalDeclarationForParameterIfPossible(local);
            SourceRange highlightingRange = originalDeclaration.FirstNameRange;
            highlightingInfos.Add(highlightingRange);
            foreach (IElement reference in references) {
                SourceRange referenceRange = reference.FirstNameRange;
                highlightingInfos.Add(referenceRange);
            }
            return highlightingInfos;
        }

        /// <summary>
        /// Gives one info per original variable in the block's context. This runs for the second
        /// block of every fully matched pair, so a block's infos are rebuilt for each partner. When
        /// an info with a non-empty name is supplemented, it is dropped if the block already has
        /// one for the same variable.
        /// </summary>
        List<HighlightingInfo> CalculateHighlightingInfos(DuplicateCodeBlock block) {
            if (block == null || block.Context == null)
                return null;
            List<HighlightingInfo> infosToReturn = new List<HighlightingInfo>();
            IEnumerable<IBaseVariable> localVariables = block.Context.GetOriginalVariables();
            foreach (IBaseVariable local in localVariables) {
                IEnumerable<SourceRange> hightlightings = GetHighlightingRanges(block, local);
                infosToReturn.Add(new HighlightingInfo(local, hightlightings, SourcePoint.Empty));
            }
            return infosToReturn;
        }
    }
}
