/*
 * Offers a refactoring that replaces a selected literal with the name of an existing constant
 * whose initializer text matches it exactly, or with String.Empty when the literal is an empty
 * string. The availability check finds the active literal and searches for a match in three
 * places: the enclosing member, then the enclosing type, then public constant fields of every type
 * in the project. It stores what it found in instance fields, and the preview handler draws the
 * change from those fields. The apply handler repeats the lookup, deletes the literal and inserts
 * the constant name, so it relies on the flags that the last availability check set.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using CR = DevExpress.CodeRush.Core.CodeRush;
namespace Refactor_Replacement {
    public class ReplaceWithConstantPlugIn : StandardPlugIn {
        private DevExpress.Refactor.Core.RefactoringProvider rpReplaceWithConstant;
        private System.ComponentModel.IContainer components;

        public ReplaceWithConstantPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        public void LoadUserInterfaceText() {
            rpReplaceWithConstant.ActionHintText = UI.ReplaceWithConstant.Name;
            rpReplaceWithConstant.Description = UI.ReplaceWithConstant.Description;
            rpReplaceWithConstant.DisplayName = UI.ReplaceWithConstant.Name;
        }
        #region Tools | Options registration logic...   
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// Logical range of the literal found by the last availability check. The preview draws
        /// nothing while it is empty.
        /// </summary>
        SourceRange _ActiveElementRange = SourceRange.Empty;
        /// <summary>
        /// Text shown in the preview: either the String.Empty form or the matched constant's name
        /// as returned by GetConstantName.
        /// </summary>
        string _ConstName = string.Empty;
        /// <summary>
        /// Set when the literal is exactly "", so that apply inserts String.Empty instead of
        /// searching for a constant.
        /// </summary>
        bool _ReplaceWithStringEmpty = false;
        /// <summary>
        /// Set only by the project-wide search. It makes GetConstantName return the element's
        /// Location rather than its Name.
        /// </summary>
        bool _IsPublicGlobalConstant = false;

        /// <summary>
        /// A null variable or a null type reference gives false, so callers can pass the result of
        /// an "as" cast directly.
        /// </summary>
        private bool IsConstInitializedVariable(DevExpress.CodeRush.StructuralParser.InitializedVariable variable) {
            if (variable==null)
                return false;
            DevExpress.CodeRush.StructuralParser.TypeReferenceExpression type = variable.MemberTypeReference;
            if (type == null)
                return false;
            return type.IsConst;
        }
        /// <summary>
        /// A node matches when it is a Const or a const-typed initialized variable, is public if
        /// required, and its initializer text equals activeText character for character. For
        /// example, const int Max = 10 matches a selected 10 but not 0x0A.
        /// </summary>
        private bool IsValidConstant(DevExpress.CodeRush.StructuralParser.LanguageElement node, string activeText, bool checkVisibility) {
            if (node == null || activeText == string.Empty)
                return false;
            TextDocument doc = (TextDocument)node.Document;
            if (doc == null)
                return false;
            if (node is Const || IsConstInitializedVariable(node as InitializedVariable)) {
                if (checkVisibility) {
                    // Both accepted node kinds are treated as BaseVariable here to read their
                    // visibility.
                    if (((BaseVariable)(node)).Visibility != MemberVisibility.Public)
                        return false;
                }
                Expression initExpression = GetConstantExpression(node);
                if (initExpression == null)
                    return false;

                if (doc.GetText(initExpression.Range) == activeText)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Overload for fields taken from the project source model. The initializer text is read
        /// from a text buffer opened on the field's first file, because that file need not be the
        /// active document.
        /// </summary>
        private bool IsValidConstant(DevExpress.CodeRush.StructuralParser.IFieldElement field, string activeText, bool checkVisibility) {
            if (field == null || activeText == string.Empty)
                return false;
            SourceFile sf = (SourceFile)field.FirstFile;
            if (sf == null)
                return false;
            if(!field.IsConst)
                return false;
            if (checkVisibility && field.Visibility != MemberVisibility.Public)
                return false;
            DevExpress.CodeRush.StructuralParser.IExpression expression = field.Expression;
            if (expression == null)
                return false;
            ITextBuffer buffer = CR.TextBuffers.Open(sf.Name);
            if (buffer == null)
                return false;
            // When the expression has no first range, its first name range is compared instead.
            SourceRange range = (DevExpress.CodeRush.StructuralParser.SourceRange)(expression.FirstRange);
            if (range.IsEmpty)
                range = (DevExpress.CodeRush.StructuralParser.SourceRange)(expression.FirstNameRange);
            if (buffer.GetText(range) == activeText)
                return true;
            return false;
        }

        /// <summary>
        /// Builds the caption "Name: constName" for both menu and hint. Unlike the string overload,
        /// this one throws on null.
        /// </summary>
        private void SetupDisplayName(DevExpress.CodeRush.StructuralParser.LanguageElement constant, CheckAvailabilityEventArgs ea) {
            if (constant == null)
                throw new ArgumentNullException("constant");
            string constName = GetConstantName(constant);

            string menuCaption = string.Format("{0}: {1}", UI.ReplaceWithConstant.Name, constName);
            ea.MenuCaption = menuCaption;
            ea.HintCaption = menuCaption;
        }

        /// <summary>
        /// Returns on a null or empty caption and leaves the captions unchanged.
        /// </summary>
        private void SetupDisplayName(string caption, CheckAvailabilityEventArgs ea) {
            if (caption == null || caption == string.Empty)
                return;

            string menuCaption = string.Format("{0}: {1}", UI.ReplaceWithConstant.Name, caption);
            ea.MenuCaption = menuCaption;
            ea.HintCaption = menuCaption;
        }

        /// <summary>
        /// Each gate returns None on failure: no document, no usable literal, an invalid selection,
        /// an invalid parent, or a literal inside an attribute. Only after all of them pass does
        /// the constant search run.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            if (ea == null || ea.TextDocument == null)
                return RefactoringAvailability.None;
            LanguageElement activeElement = GetActiveElement(ea.Element);
            if (activeElement == null)
                return RefactoringAvailability.None;
            if (!ConstantsHelper.IsValidSelection(new RefactoringContext(ea)))
                return RefactoringAvailability.None;

            if (!ConstantsHelper.IsValidParentElement(activeElement))
                return RefactoringAvailability.None;
            if (activeElement.GetParent(LanguageElementType.AttributeExpression) != null)
                return RefactoringAvailability.None;

            // Stored before the empty-string branch so that the preview works for both kinds of
            // replacement.
            this._ActiveElementRange = activeElement.Range.LogicalRange;
            // Only the exact two-character text "" takes this branch. Any other string literal
            // goes through the constant search.
            if (ea.TextDocument.GetText(activeElement.Range) == "\"\"") {
                if (CR.Language.IsCPlusPlus) {
                    ProjectElement project = CR.Source.ActiveProject;
                    // For C++ projects, the String.Empty replacement is offered only when the
                    // project has no native compile options.
                    if (project != null && project.HasNativeCompileOptions) //No support for native code.
                        return RefactoringAvailability.None;
                }
                _ConstName = GetStringEmpty();
                _ReplaceWithStringEmpty = true;
                SetupDisplayName(this._ConstName, ea);
                return RefactoringAvailability.FullyAvailable;
            }

            LanguageElement constDeclaration = GetConstantDeclaration(ea.TextDocument, activeElement);
            if (constDeclaration == null)
                return RefactoringAvailability.None;
            _ConstName = GetConstantName(constDeclaration);
            SetupDisplayName(constDeclaration, ea);
            return RefactoringAvailability.FullyAvailable;
        }

        /// <summary>
        /// Accepts either a unary operator expression other than logical inversion, so that a
        /// literal such as -1 is taken whole, or a primitive literal. An element without a parent,
        /// or of any other kind, gives null, which makes the refactoring unavailable.
        /// </summary>
        private LanguageElement GetActiveElement(LanguageElement element) {
            if (element == null)
                return null;
            LanguageElement parent = element.Parent;
            if (parent == null)
                return null;
            if (element is UnaryOperatorExpression && !(element is LogicalInversion)) {
                return element;
            }

            //this option is necessary to handle regular cases
            if (element is PrimitiveExpression)
                return element;
            return null;
        }

        /// <summary>
        /// Uses the current language's type access operator, so "." yields String.Empty and "::"
        /// yields String::Empty.
        /// </summary>
        private string GetStringEmpty() {
            return string.Format("String{0}Empty", CR.Language.TypeAccessOperator);
        }

        /// <summary>
        /// The result depends on _IsPublicGlobalConstant, so it is only correct after the lookup
        /// that found the constant has set that flag.
        /// </summary>
        private string GetConstantName(LanguageElement constant) {
            if (constant == null)
                return string.Empty;
            if (_IsPublicGlobalConstant)
                return constant.Location;
            else
                return constant.Name;
        }

        /// <summary>
        /// Only Const and InitializedVariable have a name range here. Any other element gives
        /// Empty.
        /// </summary>
        private SourceRange GetConstantNameRange(LanguageElement constant) {
            if (constant == null)
                return SourceRange.Empty;

            SourceRange range = SourceRange.Empty;

            if (constant is Const)
                range = ((Const)constant).NameRange;
            else if (constant is InitializedVariable)
                range = ((InitializedVariable)constant).NameRange;
            return range;
        }


        /// <summary>
        /// Const exposes its initializer as Value and InitializedVariable as Expression. Any other
        /// element gives null, which IsValidConstant treats as no match.
        /// </summary>
        private Expression GetConstantExpression(LanguageElement constant) {
            if (constant == null)
                return null;
            if (constant is Const)
                return ((Const)constant).Value;
            if (constant is InitializedVariable)
                return ((InitializedVariable)constant).Expression;
            return null;

        }

        /// <summary>
        /// Scans only the direct child nodes of the scope, and the first match in node order wins.
        /// Visibility is not checked, so private constants qualify.
        /// </summary>
        private LanguageElement GetConstantDeclarationInScope(LanguageElement scope, string activeElementText) {
            if (scope == null || CR.StrUtil.IsNullOrEmpty(activeElementText))
                return null;

            for (int i = 0; i < scope.NodeCount; i++) {
                LanguageElement curNode = scope.Nodes[i] as LanguageElement;
                if (curNode != null && IsValidConstant(curNode, activeElementText, false)) {
                    return curNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks every member of every type in the active element's project, and the first public
        /// constant whose initializer text matches wins. A match sets _IsPublicGlobalConstant,
        /// which is cleared only by InitializeFields.
        /// </summary>
        private LanguageElement FindPublicConstantInProject(LanguageElement active, string activeElementText) {
            if (active == null || CR.StrUtil.IsNullOrEmpty(activeElementText))
                return null;
            ProjectElement ps = (active.Project as ProjectElement);
            if (ps == null)
                return null;
            IElementCollection types = ps.SourceModel.GetAllTypes();
            if (types == null)
                return null;
            foreach (object typeElement in (NodeList)types) {
                foreach (IMemberElement member in (System.Collections.IEnumerable)((ITypeElement)typeElement).Members) {
                    if (IsValidConstant(member as IFieldElement, activeElementText, true))
                    {
                        _IsPublicGlobalConstant = true;
                        return ((DevExpress.CodeRush.StructuralParser.IElement)member).ToLanguageElement();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the nearest scope first. For example, a literal 5 inside a method that declares
        /// const int A = 5, in a class that also has const int B = 5, resolves to A.
        /// </summary>
        private LanguageElement GetConstantDeclaration(TextDocument document, LanguageElement active) {
            if (document == null || active == null)
                return null;
            string activeElementText = document.GetText(active.Range);

            LanguageElement methodScope = active.GetParentMethodOrPropertyOrEvent();
            LanguageElement methodConst = GetConstantDeclarationInScope(methodScope, activeElementText);
            if (methodConst != null)
                return methodConst;

            LanguageElement typeScope = active.GetParentClassInterfaceStructOrModule();
            LanguageElement typeConst = GetConstantDeclarationInScope(typeScope, activeElementText);
            if (typeConst != null)
                return typeConst;

            return FindPublicConstantInProject(active, activeElementText);
        }

        private SourceRange ReplaceWithConstant(LanguageElement constant, LanguageElement active, TextDocument document) {
            if (constant == null || active == null || document == null)
                return SourceRange.Empty;
            // Works on a copy of the literal's range. Inserting at its start after the deletion
            // returns the range of the inserted name.
            SourceRange sr = active.Range.Clone();
            string cost = GetConstantName(constant);
            document.DeleteText(sr);
            return document.InsertText(sr.Start, cost);
        }

        private SourceRange ReplaceWithConstant(string constant, LanguageElement active, TextDocument document) {
            if (constant == null || active == null || document == null)
                return SourceRange.Empty;
            // Same delete-then-insert sequence as the overload above, but it uses the element's
            // range directly and inserts the given text unchanged.
            SourceRange sr = active.Range;
            document.DeleteText(sr);
            return document.InsertText(sr.Start, constant);
        }

        /// <summary>
        /// Only the list owning the first linked identifier found at the name range is cleared.
        /// When none is found, nothing changes.
        /// </summary>
        private void ClearExistingLinkedIdentifierList(SourceRange nameRange, TextDocument document) {
            if (nameRange == SourceRange.Empty || document == null)
                return;
            ILinkedIdentifier[] identifiers;
            identifiers = CR.LinkedIdentifiers.Find(document, nameRange);
            if (identifiers.Length < 1) {
                return;
            }
            ILinkedIdentifierList list = identifiers[0].List;
            if (list != null)
                list.Clear();
        }

        /// <summary>
        /// The list starts with the declaration name, followed by the references in collection
        /// order. The replaced range goes before the first reference that starts after it, or is
        /// appended at the end. For example, references at 50 and 120 with a replaced range ending
        /// at 80 give the order: name, 50, replaced, 120.
        /// </summary>
        private void FillLinkedIdentifierList(LanguageElementCollection references, SourceRange nameRange, SourceRange replacedRange) {
            if (references == null || nameRange == SourceRange.Empty || replacedRange == SourceRange.Empty)
                return;
            ILinkedIdentifierList list = CR.LinkedIdentifiers.ActiveStorage.NewList();
            list.Add(nameRange);
            bool replacedRangeAdded = false;
            for (int i = 0; i < references.Count; i++) {
                LanguageElement curRef = references[i];
                if (curRef != null) {
                    SourceRange refRange = curRef.Range;
                    if (refRange.Start > replacedRange.End && !replacedRangeAdded) {
                        replacedRangeAdded = true;
                        list.Add(replacedRange);
                    }
                    list.Add(refRange);
                }
            }
            if (!replacedRangeAdded)
                list.Add(replacedRange);
            list.Invalidate();
        }

        /// <summary>
        /// References are searched only within the type that encloses the constant.
        /// </summary>
        private void CreateNewLinkedIdentifierList(LanguageElement constant, SourceRange nameRange, SourceRange replacedRange) {
            if (constant == null || nameRange == SourceRange.Empty || replacedRange == SourceRange.Empty)
                return;
            LanguageElement typeScope = constant.GetParentClassInterfaceStructOrModule();
            LanguageElementCollection references = new ReferenceSearcher().FindReferences(typeScope, constant);
            FillLinkedIdentifierList(references, nameRange, replacedRange);
        }

        /// <summary>
        /// Any existing list at the constant's name is cleared before a new one is built, so the
        /// name belongs to a single list.
        /// </summary>
        private void LinkReplacedConstant(LanguageElement constant, TextDocument document, SourceRange replacedRange) {
            if (constant == null || document == null || replacedRange == SourceRange.Empty)
                return;
            SourceRange constNameRange = GetConstantNameRange(constant);
            if (constNameRange == SourceRange.Empty)
                return;
            ClearExistingLinkedIdentifierList(constNameRange, document);
            CreateNewLinkedIdentifierList(constant, constNameRange, replacedRange);
        }

        /// <summary>
        /// Resets only the two flags. The range and name fields are overwritten only when a check
        /// reaches them.
        /// </summary>
        private void InitializeFields() {
            _ReplaceWithStringEmpty = false;
            _IsPublicGlobalConstant = false;
        }
        #region Component Designer generated code
        void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpReplaceWithConstant = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithConstant)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpReplaceWithConstant
            // 
            this.rpReplaceWithConstant.ActionHintText = "$Replace with Constant";
            this.rpReplaceWithConstant.AutoActivate = true;
            this.rpReplaceWithConstant.AutoUndo = true;
            this.rpReplaceWithConstant.Description = "$Replaces this expression with a constant.";
            this.rpReplaceWithConstant.ProviderName = "Replace with Constant";
            this.rpReplaceWithConstant.Register = true;
            this.rpReplaceWithConstant.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpReplaceWithConstant_CheckAvailability);
            this.rpReplaceWithConstant.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpReplaceWithConstant_ShowPreview);
            this.rpReplaceWithConstant.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpReplaceWithConstant_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithConstant)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
        /// <summary>
        /// The reset must come first, or a global-constant or empty-string flag from an earlier
        /// check would change the caption and the apply branch.
        /// </summary>
        void rpReplaceWithConstant_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
             this.InitializeFields();
             ea.Availability = GetAvailability(ea);
        }
        /// <summary>
        /// The active element and the constant are looked up again here, but the String.Empty
        /// branch is chosen from the flag saved by the last availability check.
        /// </summary>
        void rpReplaceWithConstant_Apply(object sender, ApplyRefactoringEventArgs ea) {
            LanguageElement active = GetActiveElement(ea.Element);
            if (active == null)
                return;
            SourceRange replacedRange = SourceRange.Empty;
            if (_ReplaceWithStringEmpty) {
                string stringEmpty = GetStringEmpty();
                replacedRange = ReplaceWithConstant(stringEmpty, active, ea.TextDocument);
            } else {
                LanguageElement constant = GetConstantDeclaration(ea.TextDocument, active);
                if (constant == null)
                    return;
                replacedRange = ReplaceWithConstant(constant, active, ea.TextDocument);
            }
            // Selects the inserted text, anchored at its end with the caret at its start.
            ea.TextView.Selection.Set(replacedRange.End, replacedRange.Start);
            // A reference to the System namespace is declared after either kind of replacement.
            CR.Source.DeclareNamespaceReference("System");
        }
        /// <summary>
        /// Shows the constant name on the literal's top line, marks the insertion point at its
        /// start and strikes through the literal.
        /// </summary>
        void rpReplaceWithConstant_ShowPreview(object sender, PrepareContentPreviewEventArgs ea) {
            if (_ActiveElementRange == SourceRange.Empty)
                return;
            ea.AddCodePreview(_ActiveElementRange.Top, _ConstName);
            ea.AddInsertSymbol(_ActiveElementRange.Start);
            ea.AddStrikethrough(_ActiveElementRange);
        }
    }
}
