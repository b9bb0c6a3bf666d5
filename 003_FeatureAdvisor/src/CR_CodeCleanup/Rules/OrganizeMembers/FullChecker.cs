/*
 * Walks the full directives of a source file, each with a first and a last simple directive. For
 * each one it works out whether its tokens can travel with nearby code when members are reordered.
 * Results go into two dictionaries supplied by the caller. One maps each token position and
 * element to a Transfer naming a directive to leave and an element to cut. The other maps
 * directives whose region is to be deleted to the element they follow. CheckFileForFulls must run
 * first, because it sets the file and the define line that the other methods read.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup.Rules.OrganizeMembers {
    internal partial class FullChecker {
        private OrganizeMembersRule _OrganizeMembers;
        private SourceFile _File;

        /// <summary>
        /// Shared with the caller, which must hold an inner dictionary for every TokenPosition
        /// reached here, because the outer indexer is read without a check and throws
        /// KeyNotFoundException on a missing key.
        /// </summary>
        private Dictionary<TokenPosition, Dictionary<LanguageElement, Transfer>> _TransferTokens;
        /// <summary>
        /// Maps an opening or closing directive to the element recorded as following it; filled
        /// only for full directives that are not FullIfDirective and match none of the transfer
        /// cases.
        /// </summary>
        private Dictionary<PreprocessorDirective, LanguageElement> _RegionsToDelete;
        /// <summary>
        /// Most recently recorded empty full directive of the current file; a later empty one lying
        /// strictly inside its line span is not recorded again.
        /// </summary>
        private FullDirective _LastEmptyFull;
        /// <summary>
        /// An opening directive must start after this line for the transfer cases to apply, unless
        /// the closing side sits at the file's end; the fallback also skips the opening transfer at
        /// or before it.
        /// </summary>
        private int _LastDefineStartLine;

        /// <summary>
        /// Keeps references to the caller's dictionaries, so everything recorded is visible to the
        /// caller once CheckFileForFulls returns.
        /// </summary>
        internal FullChecker(OrganizeMembersRule organizeMembers,
            Dictionary<TokenPosition, Dictionary<LanguageElement, Transfer>> transferTokens,
            Dictionary<PreprocessorDirective, LanguageElement> regionsToDelete) {
            _OrganizeMembers = organizeMembers;
            _TransferTokens = transferTokens;
            _RegionsToDelete = regionsToDelete;
        }

        /// <summary>
        /// Skips support elements forward through code siblings and returns the first other
        /// element; when the chain runs out, or nextElement is null, elementAround is returned
        /// instead.
        /// </summary>
        private LanguageElement GetCorrectNextElement(LanguageElement nextElement, LanguageElement elementAround) {
            while (nextElement is SupportElement)
                nextElement = nextElement.NextCodeSibling;

            if (nextElement == null)
                return elementAround;

            return nextElement;
        }

        /// <summary>
        /// True when the element is the file itself, or the file's one and only code child, so an
        /// end directive there sits at the file's end.
        /// </summary>
        private bool InEndFileOrEndSoleFileCodeChild(LanguageElement element2After) {
            if (element2After == _File)
                return true;

            int count = 0;
            // Counts non-support children and leaves early once a second one appears or the first
            // is not element2After; a file with no code children yields false.
            foreach (var child in _File.Nodes) {
                if (!(child is SupportElement)) {
                    count++;
                    if (count > 1 || !ReferenceEquals(child, element2After))
                        return false;
                }
            }
            return count == 1;
        }

        private bool FullBrokeMember(FullDirective full) {
            TokenPosition startPosition;
            TokenPosition endPosition;
            LanguageElement cutStart;
            LanguageElement cutEnd;
            LanguageElement element2FollowStart;
            LanguageElement element2FollowEnd;
            LanguageElement element2AfterStart;
            LanguageElement element2AfterEnd;
            bool afterStartIsCodeChild;
            bool afterEndIsCodeChild;

            // Both ends are resolved the same way; the returned flag says whether tokens may be
            // transferred for that end and is passed on as supports to AddTransferTokens.
            bool startValid = GetFrom(full.FirstSimple, out startPosition, out element2FollowStart, out cutStart, out element2AfterStart, out afterStartIsCodeChild);
            bool endValid = GetFrom(full.LastSimple, out endPosition, out element2FollowEnd, out cutEnd, out element2AfterEnd, out afterEndIsCodeChild);

            // Both ends at the same position against the same cut element mark an empty full
            // directive; it never blocks, and is recorded only when the element it follows differs
            // from the element after it.
            if (startPosition == endPosition && cutStart == cutEnd) {
                if (element2FollowStart != element2AfterStart) {
                    if (_LastEmptyFull == null || full.StartLine <= _LastEmptyFull.StartLine || full.EndLine >= _LastEmptyFull.EndLine) {
                        Transfer transfer;
                        if (!_TransferTokens[startPosition].TryGetValue(element2FollowStart, out transfer))
                            transfer = new Transfer();

                        transfer.AddEmptyFull(full);
                        _TransferTokens[startPosition][element2FollowStart] = transfer;

                        _LastEmptyFull = full;
                    }
                }

                return false;
            }


            // The four transfer cases apply only when the element after the closing directive is
            // not a code child; each one returns false after recording its transfers.
            if (!afterEndIsCodeChild) {
                if (full.FirstSimple.StartLine > _LastDefineStartLine || InEndFileOrEndSoleFileCodeChild(element2AfterEnd)) {
                    if (element2AfterStart == cutEnd) {
                        // An end between tokens gets no transfer.
                        if (startPosition != TokenPosition.BetweenTokens)
                            AddTransferTokens(startValid, startPosition, cutStart, null, full.FirstSimple);
                        if (endPosition != TokenPosition.BetweenTokens)
                            AddTransferTokens(endValid, endPosition, cutEnd, full.LastSimple, null);
                        return false;
                    }
                    else if (element2AfterStart == element2AfterEnd) {

                        if (startPosition != TokenPosition.BetweenTokens)
                            AddTransferTokens(startValid, startPosition, cutStart, null, full.FirstSimple);
                        var leaveSimple = full.LastSimple;
                        // For a FullIfDirective the closing side leaves the directive after the
                        // satisfied branch rather than the last one.
                        if (full.FullType == FullDirective.FullDirectiveType.FullIfDirective)
                            leaveSimple = ((FullIfDirective)full).SimpleAfterSimpleIsSatisfied;
                        AddTransferTokens(endValid, endPosition, cutEnd, null, leaveSimple);
                        return false;
                    }
                    else if (cutStart == element2AfterEnd) {
                        var leaveSimple = full.FirstSimple;
                        var cutSimple = full.LastSimple;
                        if (full.FullType == FullDirective.FullDirectiveType.FullIfDirective) {
                            leaveSimple = ((FullIfDirective)full).SimpleIsSatisfied;
                            cutSimple = ((FullIfDirective)full).SimpleAfterSimpleIsSatisfied;
                        }
                        AddTransferTokens(startValid, startPosition, cutStart, leaveSimple, null);
                        AddTransferTokens(endValid, endPosition, cutEnd, null, cutSimple);
                        return false;
                    }
                    else if (cutStart == cutEnd) {
                        var leaveSimple = full.FirstSimple;
                        if (full.FullType == FullDirective.FullDirectiveType.FullIfDirective)
                            leaveSimple = ((FullIfDirective)full).SimpleIsSatisfied;

                        AddTransferTokens(startValid, startPosition, cutStart, leaveSimple, null);
                        AddTransferTokens(endValid, endPosition, cutEnd, full.LastSimple, null);
                        return false;
                    }
                }
            }
            if (full is FullIfDirective) // We cannot move #if\#Endif
                return true;

            // Fallback for other directive kinds: both ends are marked for region deletion and
            // their tokens transferred with supports forced to true, ignoring the flags from
            // GetFrom.
            _RegionsToDelete[full.FirstSimple] = element2FollowStart;
            if (startPosition != TokenPosition.BetweenTokens && full.FirstSimple.StartLine > _LastDefineStartLine)
                AddTransferTokens(true, startPosition, cutStart, null, full.FirstSimple);

            _RegionsToDelete[full.LastSimple] = element2FollowEnd;
            if (endPosition != TokenPosition.BetweenTokens)
                AddTransferTokens(true, endPosition, cutEnd, full.LastSimple, null);

            return false;
        }

        /// <summary>
        /// Merges into the Transfer for fromElement at fromPosition, keeping the latest-starting
        /// directive to leave and the earliest-starting element to cut, and clearing whichever
        /// would break the rule that the leave starts no later than the cut. Example: a leave
        /// starting at 100, then a cut at 50, clears the leave; a cut at 50, then a leave at 100,
        /// clears the cut.
        /// </summary>
        internal void AddTransferTokens(bool supports, TokenPosition fromPosition, LanguageElement fromElement, PreprocessorDirective leave, LanguageElement cut) {
            if (!supports)
                return;

            Transfer transfer;
            // A first call stores both arguments as given, even when both are null.
            if (!_TransferTokens[fromPosition].TryGetValue(fromElement, out transfer)) {
                _TransferTokens[fromPosition][fromElement] = new Transfer(leave, cut);
            }
            else {
                if (leave != null) {
                    if (transfer.ElementToLeave == null || transfer.ElementToLeave.Range.Start < leave.Range.Start)
                        transfer.ElementToLeave = leave;

                    if (transfer.ElementToCut != null && transfer.ElementToCut.Range.Start < transfer.ElementToLeave.Range.Start)
                        transfer.ElementToCut = null;
                }
                if (cut != null) {
                    if (transfer.ElementToCut == null || transfer.ElementToCut.Range.Start > cut.Range.Start)
                        transfer.ElementToCut = cut;

                    if (transfer.ElementToLeave != null && transfer.ElementToLeave.Range.Start > transfer.ElementToCut.Range.Start)
                        transfer.ElementToLeave = null;
                }
            }
        }

        /// <summary>
        /// Returns false when the file has no directive root or when any full directive cannot be
        /// moved. Only directives reached from the root by GoToNextFull are checked, not the root
        /// itself. _LastEmptyFull is reset so that nesting checks do not span files.
        /// </summary>
        internal bool CheckFileForFulls(SourceFile file, int lastDefineStartLine) {
            _File = file;
            _LastDefineStartLine = lastDefineStartLine;
            _LastEmptyFull = null;
            var next = _File.FullDirectiveRootNode;
            if (next == null)
                return false;

            for (var current = next.GoToNextFull(); current != null; current = current.GoToNextFull()) {
                if (FullBrokeMember(current))
                    return false;
            }
            return true;
        }
    }
}
