/*
 * Computes and applies the text edits that replace a local temporary with calls to a query method.
 * GetChanges checks the local's declaration and each of its references against the local's first
 * and second assignments. Each one is either replaced with the calling code, removed, or left
 * alone. Apply adds the query method text at the active document's insertion point, applies all
 * edits together, then selects a linked identifier in the result. Edits target the file name in
 * info, and an empty name yields no edits.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Temps.ReplaceTempWithQuery {
    public class RefactoringLogic {
        /// <summary>
        /// Returns an empty string when info is null. A trailing line terminator is trimmed from
        /// the code before the location adjusts it. In script mode the text is wrapped in server
        /// script tags and followed by the output of the EndFormat text command.
        /// </summary>
        private string GetQueryExpansion(RefactoringInfo info, TargetPickerLocation location, bool isScript) {
            using(SharedStringBuilder builder = CodeRush.StrUtil.GetSharedStringBuilder()) {
                if(info != null) {
                    string expression = info.Code;
                    if (CodeRush.StrUtil.EndsWithLineTerminator(expression))
                        expression = CodeRush.StrUtil.RemoveLastLineTerminator(expression);
                    if (isScript)
                        builder.Append("<script runat=\"server\">\r\n");
                    builder.Append(location.AdjustExpansion(expression));
                    if(isScript) {
                        builder.Append("</script>\r\n");
                        builder.Append(CodeRush.TextCommands.Format("EndFormat", new string[] { "true", "true" }));
                    }
                }
                return builder.ToString();
            }
        }
        /// <summary>
        /// True when reference is the assignment itself or lies within its left side, so a use
        /// inside the assigned value does not count. Elements that are neither Assignment nor
        /// AssignmentExpression give false unless they are reference itself.
        /// </summary>
        private bool AssignmentContains(LanguageElement assignment, LanguageElement reference) {
            if(!assignment.Contains(reference))
                return false;
            if(assignment == reference)
                return true;
            LanguageElement leftExpression = null;
            if(assignment is Assignment)
                leftExpression = ((Assignment)assignment).LeftSide;
            else if(assignment is AssignmentExpression)
                leftExpression = ((AssignmentExpression)assignment).LeftSide;
            if(leftExpression == null)
                return false;
            return leftExpression.Contains(reference);
        }
        /// <summary>
        /// Decides whether a reference gets the calling code. A write made by the first assignment
        /// is replaced only for an initialized variable that has a later assignment. With a second
        /// assignment, only non-declaration references ending before it qualify; without one, every
        /// other non-declaration reference does. Example: for int x; x = a*b; Use(x); with no
        /// second assignment, Use(x) is replaced.
        /// </summary>
        private bool IsReferenceForReplace(LanguageElement firstAssignment, LanguageElement secondAssignment, LanguageElement reference, bool initializedVariable) {
            if((firstAssignment != null) && AssignmentContains(firstAssignment, reference)) {
                if(secondAssignment != null)
                    return initializedVariable;
                return false;
            }
            if(secondAssignment != null) {
                if(!reference.EndsBefore(secondAssignment) || reference is Variable)
                    return false;
            }
            if((secondAssignment == null) && (reference is Variable))
                return false;
            return true;
        }
        /// <summary>
        /// Only reached once replacement is refused. With no second assignment everything left is
        /// removed, such as the declaration and the x = a*b statement above. With a second
        /// assignment only non-declaration references before it go, so the declaration stays to
        /// hold the later value.
        /// </summary>
        private bool IsReferenceForRemove(LanguageElement secondAssignment, LanguageElement reference) {
            if(secondAssignment != null) {
                if(reference is Variable)
                    return false;
                return reference.EndsBefore(secondAssignment);
            }
            return true;
        }
        private void UpDateChanges(bool forPreView, RefactoringInfo info, FileChangeCollection changes, LanguageElement firstAssignment, LanguageElement secondAssignment, LanguageElement reference, bool initializedVariable) {
            string filename = info.FileName;
            if(String.IsNullOrEmpty(filename))
                return;
            if(IsReferenceForReplace(firstAssignment, secondAssignment, reference, initializedVariable)) {
                SourceRange refRange;
                // For a plain assignment only its right side is swapped, which keeps the
                // assignment statement; an initialized value likewise swaps just its expression.
                if((firstAssignment is Assignment) && AssignmentContains(firstAssignment, reference))
                    refRange = ((Assignment)firstAssignment as Assignment).Expression.Range;
                else if(reference is InitializedValue)
                    refRange = ((InitializedValue)reference as InitializedValue).Expression.Range;
                else
                    refRange = reference.Range;
                changes.Add(new FileChange(filename, refRange, info.CallingCodeExpansion));
            } else if(IsReferenceForRemove(secondAssignment, reference)) {
                SourceRange refRange;
                LanguageElement nodeForRemove;
                if(AssignmentContains(firstAssignment, reference))
                    nodeForRemove = firstAssignment;
                else
                    nodeForRemove = reference;
                // Preview marks the node's own range, while the real edit removes the node's cut
                // range.
                if(forPreView)
                    refRange = nodeForRemove.Range;
                else
                    refRange = nodeForRemove.GetCutRange();
                changes.Add(new FileChange(filename, refRange, String.Empty));
            }
        }
        private void InsertQueryExpansion(FileChangeCollection changeCollection, RefactoringInfo info, TargetPickerLocation location, bool isScript) {
            string filename = info.FileName;
            if(String.IsNullOrEmpty(filename))
                return;
            string expansion = GetQueryExpansion(info, location, isScript);
            // The query text is placed at the active text document's insertion point but recorded
            // under info's file name.
            SourcePoint insertPoint = CodeRush.Documents.ActiveTextDocument.GetInsertionPoint();
            FileChange change = new FileChange(filename, insertPoint, expansion);
            changeCollection.Add(change);
        }
        private void SetLinks(TextDocument document, FileSourceRangeCollection resultRanges) {
            // Only the last resulting range is checked; if linked identifiers lie there, the first
            // one's range is selected from bottom to top.
            FileSourceRangeCollection file_ranges = resultRanges.GetRangesFromData();
            if(file_ranges.Count > 0) {
                int index = file_ranges.Count - 1;
                ILinkedIdentifier[] linked = CodeRush.LinkedIdentifiers.Find(document, file_ranges[index].Range);
                if(linked.Length > 0) {
                    SourceRange range = linked[0].Range;
                    CodeRush.Selection.SelectRange(range.Bottom, range.Top);
                }
            }
        }
        internal static ArrayList CollectAssignments(LanguageElement local) {
            return CodeRush.Refactoring.CollectAssignments(local);
        }
        /// <summary>
        /// An initialized variable is its own first assignment, so for it the collected assignments
        /// begin with the second one.
        /// </summary>
        internal static LanguageElement GetFirstAssignment(LanguageElement local) {
            if(local is InitializedVariable)
                return local;
            ArrayList assignments = CollectAssignments(local);
            if(assignments.Count > 0)
                return assignments[0] as LanguageElement;
            return null;
        }
        internal static LanguageElement GetSecondAssignment(LanguageElement local) {
            ArrayList assignments = CollectAssignments(local);
            if((local is InitializedVariable) && (assignments.Count > 0))
                return assignments[0] as LanguageElement;
            if(assignments.Count > 1)
                return assignments[1] as LanguageElement;
            return null;
        }
        public void Apply(TextDocument document, LanguageElement target, TargetPickerLocation location, RefactoringInfo info, bool isScript) {
            if((document == null) || (target == null) || (location == null) || (info == null))
                return;
            // Changes are built with forPreView false so removals use cut ranges. The insertion
            // joins the same collection, so every edit applies in one call before SetLinks reads
            // the resulting ranges.
            FileChangeCollection changes = GetChanges(info, false);
            InsertQueryExpansion(changes, info, location, isScript);
            FileSourceRangeCollection resultRanges = CodeRush.File.ApplyChanges(changes, true, true);
            SetLinks(document, resultRanges);
        }
        public FileChangeCollection GetChanges(RefactoringInfo info, bool forPreView) {
            FileChangeCollection changes = new FileChangeCollection();
            if(info == null)
                return changes;
            LanguageElement target = info.Target;
            if(target == null)
                return changes;
            LanguageElement firstAssignment = GetFirstAssignment(target);
            LanguageElement secondAssignment = GetSecondAssignment(target);
            ArrayList reference_list = info.References;
            for(int i = 0; i < reference_list.Count; i++) {
                LanguageElement reference = reference_list[i] as LanguageElement;
                UpDateChanges(forPreView, info, changes, firstAssignment, secondAssignment, reference, target is InitializedVariable);
            }
            // The declaration itself is checked last under the same rules, so it is removed, kept,
            // or, when initialized and assigned again, replaced with the calling code.
            UpDateChanges(forPreView, info, changes, firstAssignment, secondAssignment, target, target is InitializedVariable);
            return changes;
        }
    }
}
