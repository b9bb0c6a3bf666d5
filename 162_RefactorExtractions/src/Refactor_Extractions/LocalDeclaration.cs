/*
 * Wraps a declared local or parameter as a range of a text buffer, together with the text
 * references for its name and initializer and a collection of its references. The usage queries
 * scan that collection in order. They report whether the local is read or modified before, inside
 * or after a given range, and they find the first reference that is a plain assignment. The
 * properties read the type, name range and initializer from the underlying syntax element. ToLink
 * writes the link text into the name reference.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;


namespace Refactor_Extractions
{
    public class LocalDeclaration : CodeRange
    {
        #region Members
        /// <summary>
        /// Only read and written through IsImplicit.
        /// </summary>
        bool _IsImplicit;
        LanguageElement _Element;
        /// <summary>
        /// ToLink writes into this reference's text, so it must be set before ToLink is called.
        /// </summary>
        TextReference _NameReference;
        /// <summary>
        /// When set, GetInitializer returns this reference's text instead of reading the
        /// initializer from the document.
        /// </summary>
        TextReference _InitReference;
        /// <summary>
        /// Created empty by both constructors. Every query below scans it and skips entries that
        /// aren't LocalReference.
        /// </summary>
        CodeRangeCollection _LocalReferences;
        #endregion // Members
        #region Constructors
        #region LocalDeclaration (SmartTextBuffer buffer, SourceRange range, LanguageElement element)
        /// <summary>
        /// element.Name is read before anything else, so element must not be null.
        /// </summary>
        public LocalDeclaration(SmartTextBuffer buffer, SourceRange range, LanguageElement element)
            : base(buffer, range)
        {
            _Name = element.Name;
            _Element = element;
            _LocalReferences = new CodeRangeCollection();
        }
        #endregion
        #region LocalDeclaration (LanguageElement element)
        /// <summary>
        /// Uses the base class's parameterless constructor, so no buffer or range is given.
        /// </summary>
        public LocalDeclaration(LanguageElement element)
        {
            _Name = element.Name;
            _Element = element;
            _LocalReferences = new CodeRangeCollection();
        }
        #endregion
        #endregion // Constructors
        #region Methods
        #region GetInitializer
        /// <summary>
        /// Returns empty when the element has no initializer. Otherwise it prefers the
        /// InitReference text and falls back to the document text over the initializer's range. It
        /// is empty when neither is available.
        /// </summary>
        string GetInitializer()
        {
            Expression exp = GetInitializerExpression();
            if (exp == null)
                return string.Empty;

            string initializer = string.Empty;
            TextDocument textDocument = (TextDocument)exp.Document;
            if (InitReference != null)
                initializer = InitReference.Text;
            else if (textDocument != null)
                initializer = textDocument.GetText(exp.Range);
            return initializer;
        }
        #endregion
        #region IsArrayInitializer
        bool GetIsArrayInitializer()
        {
            Expression exp = GetInitializerExpression();
            return (exp is ArrayInitializerExpression);
        }
        #endregion
        #region GetInitializerExpression
        /// <summary>
        /// Only InitializedVariable elements carry an initializer; parameters and plain variables
        /// give null.
        /// </summary>
        Expression GetInitializerExpression()
        {
            InitializedVariable var = _Element as InitializedVariable;
            if (var != null)
                return var.Expression;
            return null;
        }
        #endregion
        #region IsForEachVariable
        /// <summary>
        /// A foreach iteration variable sits in the foreach's details rather than its body, and
        /// IsInitialized counts it as initialized.
        /// </summary>
        bool IsForEachVariable(LanguageElement element)
        {
            return element.Parent is ForEach && element.IsDetailNode;
        }
        #endregion
        #region FirstIsAssignment
        public bool FirstIsAssignment(CodeRange range)
        {
            return GetFirstAssignmentReference(range) != null;
        }
        #endregion
        #region GetFirstAssignmentReference
        public LocalReference GetFirstAssignmentReference(CodeRange range)
        {
            return GetFirstAssignmentReference(range.Range);
        }
        #endregion
        #region GetFirstAssignmentReference
        /// <summary>
        /// Only the first reference inside the range, in collection order, is examined. It is
        /// returned when it is the left side of an assignment whose right side doesn't mention the
        /// name. For example, x = 5; qualifies but x = x + 1; does not, and any other kind of first
        /// reference gives null.
        /// </summary>
        public LocalReference GetFirstAssignmentReference(SourceRange range)
        {
            for (int i = 0; i < LocalReferences.Count; i++)
            {
                LocalReference localReference = LocalReferences[i] as LocalReference;
                if (localReference != null && range.Contains(localReference.Range))
                {
                    Assignment assignment = localReference.Element.Parent as Assignment;
                    if (assignment != null &&
                        assignment.LeftSide == localReference.Element &&
                        assignment.Expression.FindChildByName(localReference.Name) == null)
                        return localReference;
                    else
                        return null;
                }
            }
            return null;
        }
        #endregion
        #region GetFirstAssignmentReferenceAfter
        /// <summary>
        /// Examines the first reference that starts after the range ends. That reference must be
        /// the left side of an assignment whose parent is a method or property, not another
        /// statement, and whose right side doesn't mention the name. Otherwise the result is null,
        /// even if a later reference would qualify.
        /// </summary>
        public LocalReference GetFirstAssignmentReferenceAfter(SourceRange range)
        {
            for (int i = 0; i < LocalReferences.Count; i++)
            {
                LocalReference localReference = LocalReferences[i] as LocalReference;
                if (localReference != null && range.End < localReference.Range.Start)
                {
                    Assignment assignment = localReference.Element.Parent as Assignment;
                    if (assignment != null && assignment.LeftSide == localReference.Element)
                    {
                        if (((Assignment)assignment).Parent is Method || ((Assignment)assignment).Parent is Property)
                        {
                            if (assignment.Expression.FindChildByName(localReference.Name) == null)
                            {
                                return localReference;
                            }
                        }
                        
                    }
                    return null;
                }
            }
            return null;
        }
        #endregion
        #region IsUsedBefore
        /// <summary>
        /// True when any reference lies before r according to LocalReference.IsBefore.
        /// </summary>
        public bool IsUsedBefore(CodeRange r)
        {
            for (int i = 0; i < LocalReferences.Count; i++)
            {
                LocalReference localReference = LocalReferences[i] as LocalReference;
                if (localReference != null && localReference.IsBefore(r))
                    return true;
            }
            return false;
        }
        #endregion
        #region IsUsedIn
        /// <summary>
        /// True when any of this local's references also appears in the method range's own
        /// reference collection.
        /// </summary>
        public bool IsUsedIn(MethodRange m)
        {
            for (int i = 0; i < LocalReferences.Count; i++)
            {
                LocalReference localReference = LocalReferences[i] as LocalReference;
                if (localReference != null && m.LocalReferences.Contains(localReference))
                    return true;
            }
            return false;
        }
        #endregion
        #region IsUsedAfter
        public bool IsUsedAfter(CodeRange r)
        {
            for (int i = 0; i < LocalReferences.Count; i++)
            {
                LocalReference localReference = LocalReferences[i] as LocalReference;
                if (localReference != null && localReference.IsAfter(r))
                    return true;
            }
            return false;
        }
        #endregion
        #region IsModifiedBefore
        /// <summary>
        /// Needs a reference that is both before r and flagged as modified; reads alone don't
        /// count.
        /// </summary>
        public bool IsModifiedBefore(CodeRange r)
        {
            for (int i = 0; i < LocalReferences.Count; i++)
            {
                LocalReference localReference = LocalReferences[i] as LocalReference;
                if (localReference != null && localReference.IsBefore(r) && localReference.IsModified)
                    return true;
            }
            return false;
        }
        #endregion
        #region IsModifiedIn
        /// <summary>
        /// Uses range containment, while the Before and After variants use IsBefore and IsAfter.
        /// </summary>
        public bool IsModifiedIn(CodeRange r)
        {
            for (int i = 0; i < LocalReferences.Count; i++)
            {
                LocalReference localReference = LocalReferences[i] as LocalReference;
                if (localReference != null && r.Contains(localReference.Range) && localReference.IsModified)
                    return true;
            }
            return false;
        }
        #endregion
        #region IsModifiedAfter
        public bool IsModifiedAfter(CodeRange r)
        {
            for (int i = 0; i < LocalReferences.Count; i++)
            {
                LocalReference localReference = LocalReferences[i] as LocalReference;
                if (localReference != null && localReference.IsAfter(r) && localReference.IsModified)
                    return true;
            }
            return false;
        }
        #endregion
        #region IsReassignedAfter
        /// <summary>
        /// True exactly when GetFirstAssignmentReferenceAfter finds a qualifying plain assignment
        /// after the range.
        /// </summary>
        public bool IsReassignedAfter(CodeRange range)
        {
            if (GetFirstAssignmentReferenceAfter(range.Range) == null)
                return false;
            

            return true;
        }
        #endregion
        #region ToLink
        /// <summary>
        /// Replaces the name's text with the result of GetLink; NameReference must already be set.
        /// </summary>
        public override void ToLink()
        {
            NameReference.Text = GetLink();
        }
        #endregion
        #endregion // Methods
        #region Properties
        #region Type
        /// <summary>
        /// Reads the member type text of a parameter or a variable; any other element gives an
        /// empty string.
        /// </summary>
        public string Type
        {
            get
            {
                if (_Element is Param)
                    return SourceUtils.GetMemberType(((Param)_Element).MemberTypeReference);
                if (_Element is Variable)
                    return SourceUtils.GetMemberType(((Variable)(_Element as Variable)).MemberTypeReference);
                return string.Empty;
            }
        }
        #endregion
        #region TypeReference
        public TypeReferenceExpression TypeReference
        {
            get
            {
                if (_Element is Param)
                    return (((Param)_Element).MemberTypeReference);
                if (_Element is Variable)
                    return ((Variable)(_Element as Variable)).MemberTypeReference;
                return null;
            }
        }
        #endregion
        #region NameRange
        public SourceRange NameRange
        {
            get
            {
                BaseVariable var = AsBaseVariable;
                if (var == null)
                    return SourceRange.Empty;
                return var.NameRange;
            }
        }
        #endregion
        #region IsImplicit
        public bool IsImplicit
        {
            get { return _IsImplicit; }
            set { _IsImplicit = value; }
        }
        #endregion
        #region IsInitialized
        /// <summary>
        /// For example, in foreach (var item in list) the variable item counts as initialized
        /// although it isn't an InitializedVariable.
        /// </summary>
        public bool IsInitialized
        {
            get { return _Element is InitializedVariable || IsForEachVariable(_Element); }
        }
        #endregion
        #region Initializer
        public string Initializer
        {
            get { return GetInitializer(); }
        }
        #endregion
        #region InitializerExpression
        public Expression InitializerExpression
        {
            get { return GetInitializerExpression(); }
        }
        #endregion
        #region IsArrayInitializer
        public bool IsArrayInitializer
        {
            get { return GetIsArrayInitializer(); }
        }
        #endregion
        #region AsBaseVariable
        public BaseVariable AsBaseVariable
        {
            get { return Element as BaseVariable; }
        }
        #endregion
        #region AsVariable
        public Variable AsVariable
        {
            get { return Element as Variable; }
        }
        #endregion
        #region IsStart
        /// <summary>
        /// Reads straight through AsVariable, so the element must be a Variable; the same holds for
        /// IsMiddle and IsEnd.
        /// </summary>
        public bool IsStart
        {
            get { return (bool)AsVariable.IsStart; }
        }
        #endregion
        #region IsMiddle
        public bool IsMiddle
        {
            get { return (bool)AsVariable.IsMiddle; }
        }
        #endregion
        #region IsEnd
        public bool IsEnd
        {
            get { return (bool)AsVariable.IsEnd; }
        }
        #endregion
        #region IsInDeclarationList
        /// <summary>
        /// Unlike IsStart, returns false instead of reading when the element isn't a Variable.
        /// </summary>
        public bool IsInDeclarationList
        {
            get
            {
                Variable var = AsVariable;
                if (var == null)
                    return false;
                return (bool)var.IsInDeclarationList;
            }
        }
        #endregion
        #region Element
        public LanguageElement Element
        {
            get { return _Element; }
        }
        #endregion
        #region NameReference
        /// <summary>
        /// The setter skips the assignment when the value is the same reference; InitReference does
        /// the same.
        /// </summary>
        public TextReference NameReference
        {
            get { return _NameReference; }
            set
            {
                if (_NameReference == value)
                    return;

                _NameReference = value;
            }
        }
        #endregion
        #region InitReference
        public TextReference InitReference
        {
            get { return _InitReference; }
            set
            {
                if (_InitReference == value)
                    return;

                _InitReference = value;
            }
        }
        #endregion
        #region LocalReferences
        public CodeRangeCollection LocalReferences
        {
            get { return _LocalReferences; }
        }
        #endregion
        #region TextDocument
        /// <summary>
        /// Null when the element's document isn't a TextDocument.
        /// </summary>
        public TextDocument TextDocument
        {
            get
            {
                return _Element.Document as TextDocument;
            }
        }
        #endregion
        #region TypeRange
        /// <summary>
        /// Gives an empty range for elements that aren't BaseVariable, like NameRange does.
        /// </summary>
        public SourceRange TypeRange
        {
            get
            {
                BaseVariable var = _Element as BaseVariable;
                if (var == null)
                    return SourceRange.Empty;
                return var.TypeRange;
            }
        }
        #endregion
        #endregion // Properties
    }
}
