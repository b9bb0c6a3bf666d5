/*
 * Builds an ordered list of insertion points around a target syntax node and its siblings, then
 * acts as a cursor over that list. The constructor asks the language helper for the sibling nodes.
 * For each sibling it adds points from its leading trivia, plus one at the node start unless that
 * trivia holds a doc comment. It then adds points under the last sibling it visited, and selects
 * an index based on the target node. Navigation methods clamp the index and move the cursor. When
 * any precondition fails, the list is empty and the index is -1, so every getter returns null.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeAnalysis;
using System.Linq;
using DevExpress.CodeAnalysis.TargetPicker;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker {
    public class TargetPickerLocationProvider : ITargetPickerLocationProvider {
        /// <summary>
        /// Ordered from top to bottom as built. Every exit path of the constructor assigns it
        /// through SetLocations.
        /// </summary>
        TargetPickerLocation[] possibleLocations;
        /// <summary>
        /// Cursor into possibleLocations. -1 marks the empty list.
        /// </summary>
        int currentIndex;
        readonly Document document;

        public TargetPickerLocationProvider(TargetPickerInfo info, ITargetPickerLanguageHelper languageHelper, bool canMoveBelow) {
            if(info == null || languageHelper == null) {
                SetEmptyLocations();
                return;
            }
            document = info.TargetDocument;
            // A null TargetDocument yields a null model and reaches the empty fallback below.
            var model = document?.GetSemanticModelSync();
            var targetNode = info.TargetNode;

            if(document == null || targetNode == null || model == null) {
                SetEmptyLocations();
                return;
            }

            // A replacement whose target is a type declaration gets no locations at all.
            bool isReplacement = (info.Info as TargetPickerChangeInfo)?.Info is ReplacementInfo;
            if(isReplacement && languageHelper.IsTypeDeclaration(targetNode)) {
                SetEmptyLocations();
                return;
            }
            // Local symbols are looked up on the node the change will insert, which GetTargetNode
            // may pick instead of the target node. A null result stops with an empty list.
            var usedLocalSymbols = languageHelper.GetUsedLocalSymbols(GetTargetNode(info), model);
            if(usedLocalSymbols == null) {
                SetEmptyLocations();
                return;
            }
            var locations = new List<TargetPickerLocation>();
            var siblingNodes = languageHelper.GetChildNodes(targetNode, model, usedLocalSymbols);
            if(siblingNodes == null || !siblingNodes.Any()) {
                SetEmptyLocations();
                return;
            }
            // Stays 0 when the target node is not among the siblings, so the first location is
            // selected.
            var selectedIndex = 0;
            SyntaxNode lastSiblingNode = null;
            foreach(var siblingNode in siblingNodes) {
                var triviaList = siblingNode.GetLeadingTrivia();
                foreach(var positionInfo in languageHelper.GetTriviaInsertionInfos(triviaList)) {
                    locations.Add(CreateLocation(siblingNode, TargetPickerLocationType.Above, positionInfo));
                }
                // The plain node-start point is added only when none of the leading trivia is a
                // doc comment.
                if(!triviaList.Any((tr) => languageHelper.IsDocComment(tr))) {
                    locations.Add(CreateLocation(siblingNode, TargetPickerLocationType.Above, languageHelper.CreateInsertionInfo(siblingNode.SpanStart, false, false)));
                }
                if(siblingNode == targetNode) {
                    // Example: sibling A and target B each add two points, so Count is 4 after B.
                    // InsertAfter selects index 4, the first point added after B, which is the
                    // next sibling's or an under point. Otherwise index 3 is selected, the last
                    // point added for B.
                    selectedIndex = info.InsertAfter ? locations.Count : locations.Count - 1;
                    // Without canMoveBelow the loop stops at the target, so no sibling below it is
                    // offered and the under points are built from the target itself.
                    if(!canMoveBelow) {
                        lastSiblingNode = siblingNode;
                        break;
                    }
                }
                lastSiblingNode = siblingNode;
            }
            // Always non-null here, because the sibling list was checked to be non-empty and every
            // pass of the loop sets it. The under points come from the leading trivia of the token
            // after the last sibling, ending with that token's start.
            if(lastSiblingNode != null) {
                var lastToken = lastSiblingNode.GetLastToken();
                var nextToken = lastToken.GetNextToken();
                foreach(var positionInfo in languageHelper.GetTriviaInsertionInfos(nextToken.LeadingTrivia)) {
                    locations.Add(CreateLocation(lastSiblingNode, TargetPickerLocationType.Under, positionInfo));
                }
                locations.Add(CreateLocation(lastSiblingNode, TargetPickerLocationType.Under, languageHelper.CreateInsertionInfo(nextToken.SpanStart, false, false)));
            }
            SetLocations(locations.ToArray(), selectedIndex);
        }
        /// <summary>
        /// Returns the single new node of an InsertionBeforeInfo change. Any other change type, a
        /// null node list, or a list with zero or several nodes falls back to info.TargetNode.
        /// </summary>
        SyntaxNode GetTargetNode(TargetPickerInfo info) {
            if(info == null)
                return null;
            var changeInfo = info.Info as TargetPickerChangeInfo;
            if(changeInfo == null)
                return info.TargetNode;
            var insertionInfo = changeInfo.Info as InsertionBeforeInfo;
            if(insertionInfo == null || insertionInfo.NewNodes == null)
                return info.TargetNode;
            if(insertionInfo.NewNodes.Count() != 1)
                return info.TargetNode;
            var node = insertionInfo.NewNodes.FirstOrDefault();
            if(node == null)
                return info.TargetNode;
            return node;
        }

        TargetPickerLocation CreateLocation(SyntaxNode node, TargetPickerLocationType type, IInsertionPositionInfo positionInfo) {
            return new TargetPickerLocation(node, type, positionInfo);
        }
        void SetEmptyLocations() {
            SetLocations(new TargetPickerLocation[0], -1);
        }
        void SetLocations(TargetPickerLocation[] locations, int index) {
            this.possibleLocations = locations;
            this.currentIndex = index;
        }
        /// <summary>
        /// Bounds-checked lookup that returns null when the index is out of range, including -1 on
        /// the empty list.
        /// </summary>
        TargetPickerLocation GetLocation(int index) {
            if(index < 0 || index >= possibleLocations.Length)
                return null;
            return possibleLocations[index];
        }
        /// <summary>
        /// Moves the cursor only when the lookup succeeds, so a failed step leaves the current
        /// position unchanged.
        /// </summary>
        TargetPickerLocation GetNewLocation(int index) {
            var location = GetLocation(index);
            if(location == null)
                return null;
            this.currentIndex = index;
            return location;
        }

        #region ITargetPickerLocationProvider
        public TargetPickerLocation GetCurrentLocation() {
            return GetLocation(currentIndex);
        }
        public TargetPickerLocation GetNextLocation(int positions = 1) {
            // Clamped at the last index. Example: with 5 locations, cursor 3 and positions 4,
            // min(4, 7) gives 4. On an empty list min(-1, ...) gives -1, which returns null.
            var nextIndex = Math.Min(possibleLocations.Length - 1, currentIndex + positions);
            return GetNewLocation(nextIndex);
        }
        public TargetPickerLocation GetPrevLocation(int positions = 1) {
            // Clamped at 0. On an empty list, index 0 fails the bounds check and null is returned.
            var prevIndex = Math.Max(0, currentIndex - positions);
            return GetNewLocation(prevIndex);
        }
        public TargetPickerLocation GetFirstLocation() {
            return GetNewLocation(0);
        }
        public TargetPickerLocation GetLastLocation() {
            // Length - 1 is -1 on an empty list, which gives null.
            return GetNewLocation(possibleLocations.Length - 1);
        }
        public Document Document { get { return document; } }
        public int LocationsCount {
            get {
                if(this.possibleLocations == null)
                    return 0;
                return this.possibleLocations.Length;
            }
        }
        #endregion
    }
}
