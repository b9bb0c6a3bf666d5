/*
 * Moves a class member into another access section by editing the active document's text.
 * ChangeElementSectionVisibility takes node indexes from the class as parsed and handles the text
 * after the member first. There it either deletes trailing specifiers or reopens the old section
 * with its label. It then handles the text before the member, either deleting preceding specifiers
 * so the member joins a section that already has the new access, or inserting the new label.
 * Collected deletions run back to front, and a final reparse removes any specifier directly
 * followed by another.
 */
using System;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.VSCore;

namespace TelraTro {
	public class CppVisibility {
		public CppVisibility() {
        }
        /// <summary>
        /// приводит в соответствие формат кода
        /// </summary>
        private void CheckForDuplicateVisibilities(TextDocument textDocument, LanguageElement parentElement) {
            if (parentElement == null || textDocument == null)
                return;
            SourcePoint startPoint = parentElement.Range.Start;
            textDocument.ParseIfNeeded();
            // After ParseIfNeeded the class is fetched again at its start point, so its node list
            // reflects the edits just made.
            LanguageElement element = textDocument.GetNodeAt(startPoint);
            if (element == null)
                return;
            if (element.NodeCount > 1) {
                LanguageElementCollection removedNodes = new LanguageElementCollection();
                // Of two adjacent specifiers the earlier one is marked, so in a run like public:
                // private: protected: only the last stays. Lines are deleted from the bottom up so
                // the marked line numbers stay valid.
                for (int i = 0; i < element.NodeCount - 1; i++) {
                    MemberVisibilitySpecifier visibility = element.Nodes[i] as MemberVisibilitySpecifier;
                    MemberVisibilitySpecifier nextVisibility = element.Nodes[i + 1] as MemberVisibilitySpecifier;
                    if (visibility != null && nextVisibility != null) {
                        removedNodes.Add(visibility);
                        continue;
                    }
                }
                for (int i = removedNodes.Count - 1; i >= 0; i--) {
                    textDocument.DeleteLine(removedNodes[i].Range.Start.Line);
                }
            }
        }
        public void ChangeElementSectionVisibility(AccessSpecifiedElement element, MemberVisibility newVisibility) {
            if (!ElementParentIsClass(element))
                return;
            TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
            if (textDocument == null)
                return;
            Class cls = element.Parent as Class;
            if (cls == null)
                return;
            MemberVisibility currentVisibility = element.Visibility;
            // Both names come from GetVisibilityName, which throws for a visibility the language
            // cannot name, before any text is changed; equal names leave nothing to do.
            string elementVisibility = GetElementVisibility(element);
            string newVisibilityName = GetVisibilityName(newVisibility);
            if (string.Equals(newVisibilityName, elementVisibility)) {
                return;
            }
            bool insertVisibility = true;
            NodeList nodes = cls.Nodes;
            int elementIndex = nodes.IndexOf(element);
            int lastIndex = nodes.Count - 1;
            if (elementIndex == lastIndex) {
                insertVisibility = false;
            }
            else if (nodes[elementIndex + 1] is MemberVisibilitySpecifier) {
                // When DeleteEndVisibility deletes the following specifiers, nothing after the
                // member needs the old label, so none is inserted. Otherwise the label is still
                // inserted, and the final duplicate check removes it because it then sits directly
                // before another specifier.
                insertVisibility = !DeleteEndVisibility(nodes, elementIndex + 1, newVisibilityName, textDocument);
            }
            SourceRange range = SourceRange.Empty;
            // The text after the member is edited before the text in front of it, so the member's
            // start point and line from the earlier parse still match the document.
            if (insertVisibility) {
                SourcePoint endOrigPoint = element.Range.End;
                string visibilityText = "\n" + elementVisibility + ":";
                range = textDocument.InsertText(endOrigPoint, visibilityText);
                textDocument.Format(range);
            }
            bool needInsertPrevVisibility = InsertPrevVisibility(nodes, element.Range.Start.Line, elementIndex - 1, newVisibilityName);
            if (needInsertPrevVisibility) {
                SourcePoint startOrigPoint = element.Range.Start;
                string visibilityText = newVisibilityName + ":\n";
                range = textDocument.InsertText(startOrigPoint, visibilityText);
                textDocument.Format(range);
            }
            CheckForDuplicateVisibilities(textDocument, cls);
        }
        private string GetElementVisibility(AccessSpecifiedElement element) {
            return GetVisibilityName(element.Visibility);
        }
        /// <summary>
        /// Walks downward from startLine to endLine inclusive, so deleting a line never shifts one
        /// still to be checked. It does nothing when startLine is below endLine or when either is
        /// 0.
        /// </summary>
        private static void DeleteEmptyLines(TextDocument document, int startLine, int endLine) {
            if (startLine == 0 || endLine == 0)
                return;
            for(int i = startLine; i >= endLine; i--) {
                DeleteEmptyLine(document, i);
            }
        }
        private static void DeleteEmptyLine(TextDocument document, int lineIndex) {
            string line = document.GetLine(lineIndex);
            if (line != null) {
                line = line.Trim();
            }
            if (CodeRush.StrUtil.IsNullOrEmpty(line)) {
                document.DeleteLine(lineIndex);
                return;
            }
        }
        private bool IsEqualVisibility(MemberVisibility visibility, string nameVisibility) {
            string visibilityName = GetVisibilityName(visibility);
            return string.Equals(visibilityName, nameVisibility);
        }
        /// <summary>
        /// Returns true, meaning a new label is needed, when the member is at index 0 or 1 or the
        /// node before it is not a specifier. Example: in public: int a; private: int b; moving b
        /// to public deletes private: and returns false, so b joins the section of a.
        /// </summary>
        private bool InsertPrevVisibility(NodeList nodes, int startLine, int index, string newVisibilityName) {
            if (index < 1) {
                return true;
            }
			MemberVisibilitySpecifier visibility = nodes[index] as MemberVisibilitySpecifier;
            if (visibility == null)
                return true;
            SourceRangeCollection rangeList = new SourceRangeCollection();
            bool result = DeleteCurrentMemberVisibility(nodes, index, newVisibilityName, rangeList);
            if (result) {
                int lastIndex = rangeList.Count - 1;
                SourceRange range = SourceRange.Empty;
                TextDocument textDoc = CodeRush.Documents.ActiveTextDocument;
                // The ranges are in document order, so deleting from the last keeps earlier ranges
                // valid. The blank lines left between the first deleted specifier and the member
                // are then removed.
                for (int i = lastIndex; i >= 0; i--) {
                    range = rangeList[i];
                    textDoc.DeleteText(range);
                }
                if (lastIndex >= 0) {
                    range = rangeList[0];
                    int endLine = range.Start.Line;
                    DeleteEmptyLines(textDoc, startLine, endLine);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Recurses toward the start of the class through consecutive specifiers; the recursive
        /// call adds earlier ranges first, so the list ends up in document order. A specifier is
        /// removed when the node before it has the new visibility, or when the removal chain
        /// reaches such a node.
        /// </summary>
        private bool DeleteCurrentMemberVisibility(NodeList nodes, int index, string newVisibilityName, SourceRangeCollection rangeList) {
            if (index < 1) {
                return false;
            }
            LanguageElement element = nodes[index] as LanguageElement;
            if (element == null)
                return false;
            int prevIndex = index - 1;
            LanguageElement prevElement = nodes[prevIndex] as LanguageElement;
            SourceRange range = element.Range;
            if (prevElement.ElementType == LanguageElementType.AccessSpecifier && prevElement is MemberVisibilitySpecifier) {
                MemberVisibility memberVisibility = ((MemberVisibilitySpecifier)prevElement).MemberVisibility;
                bool result = IsEqualVisibility(memberVisibility, newVisibilityName);
                bool nextResult = DeleteCurrentMemberVisibility(nodes, prevIndex, newVisibilityName, rangeList);
                if (result || nextResult) {
                    rangeList.Add(range);
                    return true;
                }
            }
            else if (prevElement is AccessSpecifiedElement) {
                AccessSpecifiedElement elem = prevElement as AccessSpecifiedElement;
                MemberVisibility visibility = elem.Visibility;
                bool result = IsEqualVisibility(visibility, newVisibilityName);
                if (result) {
                    rangeList.Add(range);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Recurses forward through consecutive specifiers and deletes from the last one back. A
        /// specifier is deleted when it names the new visibility, when the run reaches the end of
        /// the class, or when a later one in the run was deleted, so every specifier before a
        /// deleted one in the run goes too. True means deleted, or index past the end.
        /// </summary>
        public bool DeleteEndVisibility(NodeList nodes, int index, string newVisibilityName, TextDocument textDoc) {
            if (index >= nodes.Count) {
                return true;
            }
            LanguageElement element = nodes[index] as LanguageElement;
            if (element == null || element.ElementType != LanguageElementType.AccessSpecifier || !(element is MemberVisibilitySpecifier))
                return false;
            int nextIndex = index + 1;
            bool nextResult = false;
            if (nextIndex < nodes.Count) {
                LanguageElement nextElement = nodes[nextIndex] as LanguageElement;
                if (nextElement.ElementType == LanguageElementType.AccessSpecifier && nextElement is MemberVisibilitySpecifier) {
                    nextResult = DeleteEndVisibility(nodes, nextIndex, newVisibilityName, textDoc);
                }
            }
            else {
                // Specifiers with nothing after them govern no members, so reaching the end of the
                // nodes counts as deletable.
                nextResult = true;
            }
            MemberVisibility visibility = ((MemberVisibilitySpecifier)element).MemberVisibility;
            bool result = IsEqualVisibility(visibility, newVisibilityName);
            if (nextResult || result) {
                SourceRange range = element.Range;
                textDoc.DeleteText(range);
                DeleteEmptyLines(textDoc, range.Start.Line, range.End.Line);
                return true;
            }
            return false;
        }
        private bool ElementParentIsClass(AccessSpecifiedElement element) {
            if (element == null)
                return false;
            LanguageElement parent = element.Parent;
            if (parent == null || !(parent is Class))
                return false;
            return true;
        }
        private string GetVisibilityName(MemberVisibility newVisibility) {
            string visibilityName;
            bool result = CodeRush.Language.GetVisibility(newVisibility, out visibilityName);
            if (!result) {
                throw new ArgumentException(string.Format("Cannot change visibility to {0} because it is not supported " +
                    "by this language.", newVisibility), "newVisibility");
            }
            return visibilityName;
        }
    }
}
