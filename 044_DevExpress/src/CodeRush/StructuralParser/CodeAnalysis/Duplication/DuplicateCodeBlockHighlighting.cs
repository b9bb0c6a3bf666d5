using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    /// <summary>
    /// Holds highlighting infos per block and the variable maps of each matched block pair, used to
    /// find related names across duplicates.
    /// </summary>
    public class DuplicateCodeBlockHighlighting {
        // Key is DuplicateCodeBlock for the block that was initially selected
        //   & value is highlighting info related to the same block
        private Dictionary<DuplicateCodeBlock, List<HighlightingInfo>> _HighlightingMap = new Dictionary<DuplicateCodeBlock, List<HighlightingInfo>>();

        // Key is a KeyValuePair representing the selected block & the target block we are trying to match with
        // Value is Variable Mapping for the pair of blocks on the key
        private Dictionary<KeyValuePair<DuplicateCodeBlock, DuplicateCodeBlock>, IDictionary<IElement, IElement>> _MatchingMap = new Dictionary<KeyValuePair<DuplicateCodeBlock, DuplicateCodeBlock>, IDictionary<IElement, IElement>>();

        // Key is DuplicateCodeItem - block in a cluster of duplications
        //   will be used in GetHighlightingInfosForCodeItem method as a quick 
        //   solution to overcome performance issues when calculating 
        //   highlighting infos
        private Dictionary<DuplicateCodeItem, DuplicateCodeBlock> _BlockMap;
        public void Supplement(DuplicateCodeBlock block, HighlightingInfo info) {
            // Infos with a name are skipped when the block already has one for the same variable;
            // unnamed infos are always added.
            if (!string.IsNullOrEmpty(info.Name))
                if (FindHighlightingInfo(block, info.Variable) != null)
                    return;

            if (!_HighlightingMap.ContainsKey(block))
                _HighlightingMap.Add(block, new List<HighlightingInfo>());

            List<HighlightingInfo> highlightingInfos = _HighlightingMap[block];
            // Guards against a null list stored for a block, replacing it before adding.
            if (highlightingInfos == null) {
                highlightingInfos = new List<HighlightingInfo>();
                _HighlightingMap[block] = highlightingInfos;
            }

            highlightingInfos.Add(info);
        }
        public void SupplementRange(DuplicateCodeBlock block, IEnumerable<HighlightingInfo> infos) {
            foreach (HighlightingInfo info in infos)
                Supplement(block, info);
        }
        public HighlightingInfo FindHighlightingInfo(DuplicateCodeBlock block, Predicate<HighlightingInfo> predicate) {
            if (!_HighlightingMap.ContainsKey(block))
                return null;
            List<HighlightingInfo> highlightingInfos = _HighlightingMap[block];
            if (highlightingInfos == null)
                return null;
            return highlightingInfos.Find(predicate);
        }
        public HighlightingInfo FindHighlightingInfo(DuplicateCodeBlock block, IElement variable) {
            // Compares by reference, so only the same variable element is found.
            return FindHighlightingInfo(block, (currentInfo) => currentInfo.Variable == variable);
        }
        public HighlightingInfo FindHighlightingInfoByName(DuplicateCodeBlock block, string name) {
            return FindHighlightingInfo(block, (currentInfo) => currentInfo.Name == name);
        }
        /// <summary>
        /// Returns at most one info per block, the first with that name.
        /// </summary>
        public IEnumerable<HighlightingInfo> FindHighlightingInfosByName(string name) {
            List<HighlightingInfo> compactHighlightingList = new List<HighlightingInfo>();
            foreach (var item in _HighlightingMap) {
                var highlightingInfo = FindHighlightingInfoByName(item.Key, name);
                if (highlightingInfo != null)
                    compactHighlightingList.Add(highlightingInfo);
            }
            return compactHighlightingList;
        }
        /// <summary>
        /// Returns null, not an empty list, for a null or unknown block.
        /// </summary>
        public IEnumerable<HighlightingInfo> GetHighlightingInfosForBlock(DuplicateCodeBlock block) {
            if (block == null)
                return null;
            if (!_HighlightingMap.ContainsKey(block))
                return null;
            return _HighlightingMap[block];
        }
        public IEnumerable<HighlightingInfo> GetHighlightingInfosForCodeItem(DuplicateCodeItem item) {
            if (_BlockMap == null || !_BlockMap.ContainsKey(item))
                return null;
            return GetHighlightingInfosForBlock(_BlockMap[item]);
        }
        public IEnumerable<HighlightingInfo> GetHighlightingInfoRelativeToBlock(DuplicateCodeItem firstItem, DuplicateCodeItem secondItem, HighlightingInfo selectedHighlighting, SourceRange range) {
            if (_BlockMap == null || firstItem == null || secondItem == null || !_BlockMap.ContainsKey(firstItem) || !_BlockMap.ContainsKey(secondItem))
                return null;
            return GetHighlightingInfoRelativeToBlock(_BlockMap[firstItem], _BlockMap[secondItem], selectedHighlighting, range);
        }

        // This method gets the highlighting infos for the matched Duplicate Code Blocks based on the selected highlighting 
        // Steps:
        // 1) CHECK IF THE TWO BLOCKS ARE MATCHING OTHER WAYS WE LEAVE
        // 2) GET ALL THE HIGHLIGHTINGS FOR THE 2 BLOCKS 
        // 3) CHECK IF WE HAVE ANYTHING 
        // 4) GRAB THE SELECTED NORMALIZED BLOCK, WE NEED THIS BECAUSE IN THE VARIABLE MATCHING MAP THEY ARE THE VALUES
        // 5) GET THE MATCHED VARIABLE IN THE MAP
        // 6) GET THE ORIGINAL NORMALIZED VARIABLE FROM OUR MATCH
        // LAYER OF CHECKS To see if we have mapped highlightings
        // A) CHECK IF IT IS INVALID WE CAN STILL COMPARE INLINED VARIABLES
        // B) IF NOT INVALID NOW GET THE MATCHED VARIABLE
        // C) THEN GET THE MATCHED BLOCKS MAPPING FOR NORMALIZED DECLARATIONS
        // D) IF THE MATCHED VARIABLES ARE MAPPED TO THE TARGET BLOCK SHOW
        public IEnumerable<HighlightingInfo> GetHighlightingInfoRelativeToBlock(DuplicateCodeBlock selectedBlock, DuplicateCodeBlock targetBlock, HighlightingInfo selectedHighlighting, SourceRange range) {
            try {
                // STEP 1
                List<HighlightingInfo> resultInfos = new List<HighlightingInfo>();
                // An unmatched pair yields an empty list, while missing highlightings or maps
                // below yield null; callers see these differently.
                if (!BlockMatch(selectedBlock, targetBlock)) {
                    // Return empty result if blocks are not matched
                    return resultInfos;
                }
                // STEP 2
                var firstHighlightings = GetHighlightingInfosForBlock(selectedBlock);
                var otherBlockHighlightings = GetHighlightingInfosForBlock(targetBlock);
                // STEP 3
                if (firstHighlightings == null || otherBlockHighlightings == null)
                    return null;
                // STEP 4
                IElement originalSelectedVar = selectedHighlighting.Variable;
                NormalizationElementMapping firstMapping = selectedBlock.Context.GetVariableMapping();
                // Map keys are normalized variables, so the selected original variable is
                // translated first.
                var normalizedSelectedVar = firstMapping.GetNormalization(originalSelectedVar);
                var blockPair = new KeyValuePair<DuplicateCodeBlock, DuplicateCodeBlock>(selectedBlock, targetBlock);
                if (!_MatchingMap.ContainsKey(blockPair))
                    return null;
                // STEP A
                var InlinedVarIsNull = originalSelectedVar == null ? true : false;
                // STEP B
                // Start layer of checks to see if we have mapped highlightings, else also try to retrieve inlined variables
                if (InlinedVarIsNull || !_MatchingMap[blockPair].ContainsKey(normalizedSelectedVar)) {
                    foreach (var highlighting in otherBlockHighlightings) {
                        bool checkResult = false;
                        if (InlinedVarIsNull) {
                            string otherInlinedName = highlighting.GetInlinedName(targetBlock);
                            // Both inlined names are looked up for the target block, and pairs
                            // where either is missing are skipped.
                            string selectedInlinedName = selectedHighlighting.GetInlinedName(targetBlock);
                            if (string.IsNullOrEmpty(otherInlinedName) || string.IsNullOrEmpty(selectedInlinedName))
                                continue;
                            if (highlighting.WasInlined && otherInlinedName == selectedInlinedName)
                                checkResult = true;
                        }
                        else {
                            // A variable not in the map can still match a target highlighting
                            // whose inlined name in the selected block equals its name.
                            if (highlighting.WasInlined && highlighting.GetInlinedName(selectedBlock) == originalSelectedVar.Name)
                                checkResult = true;
                        }
                        if (checkResult)
                            resultInfos.Add(highlighting);
                    }
                    return resultInfos;
                }
                // The mapped target variable is normalized, so each target highlighting is
                // normalized before the reference comparison.
                var otherBlockVariableMatch = _MatchingMap[blockPair][normalizedSelectedVar];
                NormalizationElementMapping otherMapping = targetBlock.Context.GetVariableMapping();
                foreach (var highlighting in otherBlockHighlightings) {
                    var highlightingVar = otherMapping.GetNormalization(highlighting.Variable);
                    if (highlightingVar != null && highlightingVar == otherBlockVariableMatch)
                        resultInfos.Add(highlighting);
                }
                return resultInfos;
            }
            catch {
                return null;
            }
        }

        public IEnumerable<KeyValuePair<DuplicateCodeBlock, IEnumerable<HighlightingInfo>>> HighlightingInfos {
            get {
                // Lazily enumerated; changing the map while iterating throws.
                foreach (var item in _HighlightingMap) {
                    yield return new KeyValuePair<DuplicateCodeBlock, IEnumerable<HighlightingInfo>>(item.Key, item.Value);
                }
            }
        }

        internal void SetCodeItemMap(Dictionary<DuplicateCodeItem, DuplicateCodeBlock> duplicateBlockMap) {
            _BlockMap = duplicateBlockMap;
        }

        /// <summary>
        /// Stores the pair in both directions so a lookup works from whichever block is selected.
        /// </summary>
        internal void SetMatchedBlocks(DuplicateCodeBlock firstBlock, DuplicateCodeBlock secondBlock, Dictionary<IElement, IElement> variablesMap) {
            SetBlockMatching(firstBlock, secondBlock, variablesMap);
            // since we'll map to before we need the ones from the previous block as the key
            Dictionary<IElement, IElement> reverseVariablesMap = new Dictionary<IElement, IElement>();
            // Add throws if two variables map to the same one, which would abort storing the
            // reverse map.
            foreach (var item in variablesMap) { reverseVariablesMap.Add(item.Value, item.Key); }
            SetBlockMatching(secondBlock, firstBlock, reverseVariablesMap);
        }

        void SetBlockMatching(DuplicateCodeBlock targetBlock, DuplicateCodeBlock matchedBlock, IDictionary<IElement, IElement> variablesMap) {
            KeyValuePair<DuplicateCodeBlock, DuplicateCodeBlock> blockPair = new KeyValuePair<DuplicateCodeBlock, DuplicateCodeBlock>(targetBlock, matchedBlock);
            // The first map stored for a pair is kept; later matches of the same pair do not
            // replace it.
            if (!_MatchingMap.ContainsKey(blockPair))
                _MatchingMap.Add(blockPair, variablesMap);
        }

        bool BlockMatch(DuplicateCodeBlock firstBlock, DuplicateCodeBlock secondBlock) {
            KeyValuePair<DuplicateCodeBlock, DuplicateCodeBlock> blockPair = new KeyValuePair<DuplicateCodeBlock, DuplicateCodeBlock>(firstBlock, secondBlock);
            return _MatchingMap.ContainsKey(blockPair);
        }
    }
}
