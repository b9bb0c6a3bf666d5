/*
 * Implements a refactoring that keeps a method parameter unchanged by copying it into a new local
 * and moving later work onto that local. The parameter comes either from the element itself or
 * from a reference resolved to its local declaration. The new local is placed at the start of the
 * member body, or replaces the first assignment when that assignment sits directly in the method
 * and nothing reads the parameter before it. The DeclarationRange and DeclarationCode properties
 * run the same steps without editing, and DeclarationRange must be read first because it records
 * which placement was chosen. Two comparers order language elements and source ranges by start
 * point.
 */
using DevExpress.CodeRush.StructuralParser;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;

namespace Refactor_Temps.SplitTemporaryVariable {
    public class RemoveRefactoring : RefactorExecutor {
        /// <summary>
        /// Written only by the DeclarationRange getter and read by DeclarationCode, so
        /// DeclarationCode reflects the placement chosen by the last DeclarationRange read and is
        /// false before any read.
        /// </summary>
        bool _TransformFirstAssignment;
        public RemoveRefactoring()
            : base() {
        }
        /// <summary>
        /// A reference that resolves to something other than a Param becomes null through the "as"
        /// cast and is then rejected by DefineDeclarationFromParam, as is any element that is
        /// neither a Param nor a reference.
        /// </summary>
        protected override bool DefineDeclaration(LanguageElement element) {
            if(element == null)
                return false;
            if(element is Param)
                return DefineDeclarationFromParam((Param)element);
            if(element is ElementReferenceExpression) {
                LanguageElement declaration = CodeRush.Refactoring.FindLocalDeclaration(element);
                return DefineDeclarationFromParam(declaration as Param);
            }
            return false;
        }
        /// <summary>
        /// Out and ref parameters and implicitly typed lambda parameters are refused; _Declaration
        /// is set only when the parameter is accepted.
        /// </summary>
        bool DefineDeclarationFromParam(Param param) {
            if(param == null
                || param.IsOutParam
                || param.IsReferenceParam
                || param is LambdaImplicitlyTypedParam)
                return false;
            _Declaration = param;
            return true;
        }
        /// <summary>
        /// Always picks the first assignment description, whatever the caret position; null when
        /// there are none.
        /// </summary>
        protected override AssignmentDescription GetActiveAssignment() {
            if(_AssignmentDescriptions == null || _AssignmentDescriptions.Count == 0)
                return null;

            return _AssignmentDescriptions[0] as AssignmentDescription;
        }
        /// <summary>
        /// The range runs from the start of the member's first child to the end of its last child
        /// and stays Empty when either child is missing, such as an empty body.
        /// </summary>
        protected override void DefinePasteRange() {
            _PasteRange = SourceRange.Empty;
            LanguageElement firstMemberChild = InformationUtils.GetFirstMemberChild(_ActiveMember);
            LanguageElement lastMemberChild = InformationUtils.GetLastMemberChild(_ActiveMember);
            if(firstMemberChild == null || lastMemberChild == null)
                return;
            SourcePoint start = firstMemberChild.Range.Start;
            SourcePoint end = lastMemberChild.Range.End;
            _PasteRange = new SourceRange(start, end);
        }
        /// <summary>
        /// Walks down BaseType while the element type is itself an array and returns the last array
        /// in that chain.
        /// </summary>
        TypeReferenceExpression GetTopLevelArray(TypeReferenceExpression type) {
            TypeReferenceExpression currentType = type;
            while(currentType.BaseType != null && currentType.BaseType.IsArrayType) {
                currentType = currentType.BaseType;
            }
            return currentType;
        }
        /// <summary>
        /// True only in C++ for a one-dimensional array parameter whose element type is a non-array
        /// type that resolves to a built-in type, and whose first assignment has an array-creation
        /// right side. The new local then becomes a pointer so that it can hold the created array.
        /// </summary>
        bool NeedChangeToPointer(TypeReferenceExpression type, Assignment assign) {
            if(!(_Declaration is Param) || !CodeRush.Language.IsCPlusPlus)
                return false;
            if(type == null || !type.IsArrayType || type.Rank != 1)
                return false;
            if(assign == null || !(assign.Expression is ArrayCreateExpression))
                return false;
            TypeReferenceExpression elementType = type.BaseType;
            if(elementType == null || elementType.HasElementType)
                return false;
            ITypeElement resolveElemType = ParserServices.SourceTreeResolver.ResolveType(elementType) as ITypeElement;
            return resolveElemType != null && CodeRush.Language.IsBuiltInType(resolveElemType.FullName);
        }
        /// <summary>
        /// Returns null when the parameter has no type reference or the code style asks for
        /// implicitly typed locals. The rank and pointer edits below are made on the clone returned
        /// here and not on the object held by _Declaration.MemberTypeReference.
        /// </summary>
        TypeReferenceExpression GetDeclarationType(AssignmentDescription assign) {
            TypeReferenceExpression resultType = null;
            if(_Declaration.MemberTypeReference == null)
                return resultType;
            if(CodeRush.CodeStyle.UseImplicitVariable)
                return resultType;
            resultType = _Declaration.MemberTypeReference.Clone() as TypeReferenceExpression;
            if(NeedChangeToPointer(resultType, assign.Assignment as Assignment)) {
                TypeReferenceExpression top = GetTopLevelArray(resultType);
                top.Rank = 0;
                top.TypeReferenceType = TypeReferenceType.Pointer;
                top.IsManaged = false;
            }
            return resultType;
        }
        /// <summary>
        /// For a parameter named "value" the text passed to FormatLocalName is "valueResult".
        /// </summary>
        protected override string ProcessDeclarationName(string oldName) {
            string result = string.Format("{0}{1}", oldName, "Result");
            return CodeRush.Strings.Get("FormatLocalName", result);
        }
        /// <summary>
        /// The default is a zero-length range at the paste start, which means inserting there. The
        /// first assignment's range is returned for replacement only when its parent is the Method
        /// itself (not a nested block) and no reference to the parameter comes before it.
        /// </summary>
        SourceRange GetNewDeclarationLocation(out bool transformFirstAssignment) {
            transformFirstAssignment = false;
            SourceRange result = new SourceRange(_PasteRange.Start, _PasteRange.Start);
            if(_AssignmentDescriptions == null || _AssignmentDescriptions.Count == 0)
                return result;
            Assignment assignment = (_AssignmentDescriptions[0] as AssignmentDescription).Assignment as Assignment;
            if(assignment == null || assignment.Parent == null ||
                !(assignment.Parent is Method) || InformationUtils.HasReferencesBeforeAssignment(assignment, _References))
                return result;
            transformFirstAssignment = true;
            return assignment.Range;
        }
        /// <summary>
        /// Indexes the first assignment description without checking, so the list must be
        /// non-empty. In the transformed form, the initializer is the text of that assignment's
        /// right side. Otherwise the new local is initialized from the parameter name.
        /// </summary>
        string GenerateDeclaration(bool transformFirstAssignment, out int namePos) {
            TypeReferenceExpression declarationType = GetDeclarationType(_AssignmentDescriptions[0] as AssignmentDescription);
            if(transformFirstAssignment) {
                Assignment assignment = (_AssignmentDescriptions[0] as AssignmentDescription).Assignment as Assignment;
                string rightSide = _ActiveDocument.GetText(assignment.Expression.Range);
                return InformationUtils.GenerateDeclaration(_NewVariableName, declarationType,
                    rightSide, assignment, true, out namePos);
            }
            return InformationUtils.GenerateDeclaration(_NewVariableName, declarationType,
                _Declaration.Name, true, out namePos);
        }
        /// <summary>
        /// Empty or zero-length ranges are left alone. Link ranges lying inside the deleted text
        /// are unbound and dropped from the list. The loop runs backwards so that RemoveAt does not
        /// shift entries that have not been visited yet.
        /// </summary>
        void RemoveCodeFromRange(SourceRange range, ArrayList linkRanges) {
            if(range.IsEmpty || range.Start == range.End)
                return;
            for(int i = linkRanges.Count - 1; i >= 0; i--) {
                if(range.Contains((SourceRange)linkRanges[i])) {
                    if(((SourceRange)linkRanges[i]).IsBoundToCode)
                        ((SourceRange)linkRanges[i]).RemoveBinding();
                    linkRanges.RemoveAt(i);
                }
            }
            _ActiveDocument.DeleteText(range.LogicalRange);
        }
        /// <summary>
        /// When the placement replaces the first assignment, its text is deleted first and the
        /// declaration is inserted where it began. The terminator checks run after that deletion,
        /// so they test the text that will surround the insertion.
        /// </summary>
        protected override void AddDeclaration(ArrayList ranges, out SourceRange nameRange,
                out bool firstAssignmentWasTransformed) {
            firstAssignmentWasTransformed = false;
            nameRange = SourceRange.Empty;
            int namePos;
            bool transformFirstAssignment;
            SourceRange declarationRange = GetNewDeclarationLocation(out transformFirstAssignment);
            string declaration = GenerateDeclaration(transformFirstAssignment, out namePos);
            if(declarationRange.IsEmpty)
                return;
            RemoveCodeFromRange(declarationRange, ranges);
            bool isStartNeed = CodeRush.StrUtil.IsStartLineTerminatorNeeded(_ActiveDocument, declarationRange.Start);
            // When code follows on the same line, a line break and that line's leading whitespace
            // are appended, so the following code keeps its indentation on a new line.
            if(CodeRush.StrUtil.IsEndLineTerminatorNeeded(_ActiveDocument, declarationRange.Start)) {
                declaration = string.Format("{0}{1}", declaration, "\r\n");
                string line = _ActiveDocument.GetLine(declarationRange.Start.Line);
                if(line != null && line != string.Empty) {
                    string leadingWhite = CodeRush.StrUtil.GetLeadingWhiteSpace(line);
                    declaration = string.Format("{0}{1}", declaration, leadingWhite);
                }
            }
            _ActiveDocument.InsertText(declarationRange.Start, declaration);
            // The name range is computed and bound while the declaration still starts at
            // declarationRange.Start, before the leading line break below moves it down a line.
            nameRange = new SourceRange(declarationRange.Start.Line,
                declarationRange.Start.Offset + namePos,
                declarationRange.Start.Line, declarationRange.Start.Offset + namePos + _NewVariableName.Length);
            nameRange.BindToCode(_ActiveDocument);
            if(isStartNeed)
                _ActiveDocument.InsertText(declarationRange.Start, "\r\n");
        }
        #region Service Information
        string Cursor {
            get {
                return CodeRush.TextCommands.Format("Cursor");
            }
        }
        string BlockAnchor {
            get {
                return CodeRush.TextCommands.Format("BlockAnchor");
            }
        }
        /// <summary>
        /// Runs the preparation steps in order (paste range, reference descriptions, filtering) and
        /// then returns the placement, setting _TransformFirstAssignment as a side effect.
        /// </summary>
        public SourceRange DeclarationRange {
            get {
                DefinePasteRange();
                DefineReferenceDescriptions();
                FilterReferenceDescriptions();
                return GetNewDeclarationLocation(out _TransformFirstAssignment);
            }
        }
        public string DeclarationCode {
            get {
                int namePos;
                return GenerateDeclaration(_TransformFirstAssignment, out namePos);
            }
        }
        #endregion
    }
    /// <summary>
    /// Orders language elements by the start of their range. A pair where either object is not a
    /// LanguageElement compares as equal.
    /// </summary>
    public class LanguageElementComparer : IComparer {
        #region IComparer Members
        public int Compare(object x, object y) {
            LanguageElement le1 = x as LanguageElement;
            LanguageElement le2 = y as LanguageElement;
            if(le1 == null || le2 == null)
                return 0;
            if(le1 != null && le2 != null) {
                if(le1.Range.Start < le2.Range.Start)
                    return -1;
                else if(le1.Range.Start == le2.Range.Start)
                    return 0;
                else if(le1.Range.Start > le2.Range.Start)
                    return 1;
            }
            return 0;
        }
        #endregion
    }
    /// <summary>
    /// Orders source ranges by start point. An Empty range compares as equal to any other range.
    /// </summary>
    public class SourceRangeComparer : IComparer {
        #region IComparer Members
        public int Compare(object x, object y) {
            SourceRange sr1 = (SourceRange)x;
            SourceRange sr2 = (SourceRange)y;
            if(sr1 == SourceRange.Empty || sr2 == SourceRange.Empty)
                return 0;
            if(sr1 != SourceRange.Empty && sr2 != SourceRange.Empty) {
                if(sr1.Start < sr2.Start)
                    return -1;
                else if(sr1.Start == sr2.Start)
                    return 0;
                else if(sr1.Start > sr2.Start)
                    return 1;
            }
            return 0;
        }
        #endregion
    }
}
