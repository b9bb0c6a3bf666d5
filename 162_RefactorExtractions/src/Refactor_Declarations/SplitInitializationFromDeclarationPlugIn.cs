/*
 * Implements a refactoring that rewrites an initialized variable or field declaration as a bare
 * declaration plus a separate assignment of the same value. When the provider asks about
 * availability, CheckAvailability runs a chain of checks on the variable found at the caret.
 * Applying resets the per-run fields, then SplitDeclaration records the original ranges and builds
 * the new declaration and assignment text. DoSplitDeclaration picks the insertion point, rewrites
 * the declaration and inserts the assignment, either next to the local or into the matching
 * constructors for a field. The private fields carry ranges, the chosen point and the placement
 * decision between these steps, so the calls must run in that order within one apply.
 */
using System;

using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;
using System.Drawing;
using System.Collections;

namespace Refactor_Declarations {
    public partial class SplitInitializationFromDeclarationPlugIn : StandardPlugIn {
        /// <summary>
        /// The designer sets up the provider and action hint first; LoadUserInterfaceText then
        /// overwrites the text properties that InitializeComponent filled in.
        /// </summary>
        public SplitInitializationFromDeclarationPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Copies display strings from the UI and SharedText resources onto the provider and the
        /// action hint, replacing the literal strings assigned in InitializeComponent.
        /// </summary>
        public void LoadUserInterfaceText() {
            rpSplitInitialization.Description = UI.SplitInitializationFromDeclaration.Description;
            rpSplitInitialization.DisplayName = UI.SplitInitializationFromDeclaration.Name;
            rpSplitInitialization.ActionHintText = UI.SplitInitializationFromDeclaration.ActionHintText;

            actSplitInitialization.Feature = SharedText.Refactoring;
            actSplitInitialization.Text = UI.SplitInitializationFromDeclaration.ActionHintText;
        }

        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion
        #region InitializeComponent
        /// <summary>
        /// Creates the refactoring provider and action hint, and wires the availability, apply,
        /// preview and language-support handlers that drive the rest of this class. AutoUndo is set
        /// on the provider, so the several text edits made during one apply are grouped by the
        /// host.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplitInitializationFromDeclarationPlugIn));
            rpSplitInitialization = new DevExpress.Refactor.Core.RefactoringProvider(components);
            actSplitInitialization = new DevExpress.CodeRush.PlugInCore.ActionHint(components);
            ((System.ComponentModel.ISupportInitialize)(rpSplitInitialization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actSplitInitialization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            //
            // rpSplitInitialization
            //
            rpSplitInitialization.ActionHintText = "";
            rpSplitInitialization.AutoActivate = true;
            rpSplitInitialization.AutoUndo = true;
            rpSplitInitialization.CodeIssueMessage = null;
            rpSplitInitialization.Description = "$Breaks an initialized declaration for a local variable into a declaration and a separate initialization statement.";
            rpSplitInitialization.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpSplitInitialization.Image")));
            rpSplitInitialization.NeedsSelection = false;
            rpSplitInitialization.ProviderName = "Split Initialization from Declaration";
            rpSplitInitialization.Register = true;
            rpSplitInitialization.RequiresSubMenuChoice = false;
            rpSplitInitialization.SupportsAsyncMode = false;
            rpSplitInitialization.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpSplitInitializationFromDeclaration_CheckAvailability);
            rpSplitInitialization.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(rpSplitInitialization_LanguageSupported);
            rpSplitInitialization.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpSplitInitializationFromDeclaration_Execute);
            rpSplitInitialization.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpSplitInitializationFromDeclaration_ShowPreview);
            //
            // actSplitInitialization
            //
            actSplitInitialization.Color = System.Drawing.Color.Red;
            actSplitInitialization.Feature = null;
            actSplitInitialization.OptionsPath = null;
            actSplitInitialization.ResetDisplayCountOnStartup = false;
            actSplitInitialization.Text = "$Split Initialization";
            //
            // SplitInitializationFromDeclarationPlugIn
            //
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(SplitInitializationFromDeclaration_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(rpSplitInitialization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(actSplitInitialization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region IsConstVariable
        /// <summary>
        /// Const declarations are excluded from the refactoring: a constant cannot be declared
        /// first and assigned later, so both the Const node and an InitializedVariable flagged
        /// IsConst return true here.
        /// </summary>
        private bool IsConstVariable(LanguageElement variable) {
            if (variable == null)
                return false;
            if (variable is Const)
                return true;
            if (variable is InitializedVariable && ((InitializedVariable)variable).IsConst)
                return true;
            return false;
        }
        #endregion
        #region IsValidExpression
        /// <summary>
        /// Requires an initializer expression, since there is nothing to split without one. It also
        /// rejects an array initializer list in C++ and a stackalloc array creation, so those
        /// declarations never reach the split.
        /// </summary>
        private bool IsValidExpression(LanguageElement active) {
            if (active == null)
                return false;
            InitializedVariable variable = active as InitializedVariable;
            if (variable == null)
                return false;
            Expression expression = variable.Expression;
            if (expression == null)
                return false;
            if (CodeRush.Language.IsCPlusPlus && (expression is ArrayInitializerExpression))
                return false;
            if ((expression is ArrayCreateExpression) && ((ArrayCreateExpression)expression).IsStackAlloc)
                return false;
            return true;
        }
        #endregion
        #region HasConstructorInitializer
        /// <summary>
        /// Scans only the constructor's direct child nodes for an initializer chaining to
        /// this(...). Such a constructor hands off to another constructor of the same class, so it
        /// is skipped as a target for field initialization.
        /// </summary>
        private bool HasConstructorInitializer(Method method) {
            if (method == null)
                return false;
            for (int i = 0; i < method.NodeCount; i++) {
                ConstructorInitializer chExpression = method.Nodes[i] as ConstructorInitializer;
                if (chExpression != null && chExpression.IsThis)
                    return true;
            }
            return false;
        }
        #endregion
        #region CheckForConstructors
        /// <summary>
        /// Returns true at once for anything that is not a field, or that ScriptScopeModel accepts,
        /// because locals need no constructor. For a field it counts the enclosing type's
        /// constructors whose static-ness matches the field and that do not chain to this(...).
        /// Example: a static field in a class with one instance constructor and one static
        /// constructor counts 1, so the check passes; with only instance constructors it counts 0
        /// and the refactoring is unavailable.
        /// </summary>
        private bool CheckForConstructors(LanguageElement active) {
            if (active == null)
                return false;
            if (!(active is InitializedVariable) || !((InitializedVariable)active).IsField || ScriptScopeModel.IsSuitableUsage(active))
                return true;
            LanguageElement enclosingType = active.GetParentClassInterfaceStructOrModule();
            if (enclosingType == null)
                return false;
            bool kindOfConstructor = false;
            // A static field can only be initialized in a static constructor, and an instance
            // field only in an instance constructor.
            if (((InitializedVariable)active).IsStatic)
                kindOfConstructor = true;
            int constructorsCount = 0;
            for (int i = 0; i < enclosingType.NodeCount; i++) {
                Method method = enclosingType.Nodes[i] as Method;
                if (method != null) {
                    bool isStatic = method.IsStatic;
                    if (method.IsConstructor && !HasConstructorInitializer(method))
                        if (kindOfConstructor && isStatic || !kindOfConstructor && !isStatic)
                            constructorsCount++;
                }
            }
            // At least one matching constructor is needed, because InsertFieldInitialization has
            // nowhere else to put the assignment.
            return (constructorsCount > 0);
        }
        #endregion
        #region CheckCaretPosition
        /// <summary>
        /// The caret must lie inside the variable's name or sit exactly at the start of its
        /// declaration range; anywhere else on the line gives no availability.
        /// </summary>
        private bool CheckCaretPosition(RefactoringContext context, LanguageElement active) {
            if (context == null || active == null)
                return false;
            SourceRange nameRange = active.NameRange;
            SourcePoint caretPosition = context.Caret.SourcePoint;
            if (nameRange.Contains(caretPosition) || active.Range.Start == caretPosition)
                return true;
            return false;
        }
        #endregion
        #region CheckSelection
        /// <summary>
        /// An absent or empty selection is accepted. A real selection must lie wholly within the
        /// variable's range, so a selection spanning other code disables the refactoring.
        /// </summary>
        private bool CheckSelection(RefactoringContext context, LanguageElement active) {
            if (context == null || active == null)
                return false;
            TextViewSelection selection = context.Selection;
            if (selection == null || !selection.Exists || active.Range.Contains(selection.Range))
                return true;
            return false;
        }
        #endregion
        #region CheckParentElement
        /// <summary>
        /// Declarations that are detail nodes of for, foreach, using or fixed headers are refused,
        /// since those headers allow only the declaration form. In Basic, a variable on the same
        /// line as its parent If is also refused.
        /// </summary>
        private bool CheckParentElement(LanguageElement active) {
            if (active == null)
                return false;
            LanguageElement parentElement = active.Parent;
            if ((parentElement is For || parentElement is ForEach || parentElement is UsingStatement || parentElement is Fixed)
                    && active.IsDetailNode) 
                return false;
            if (CodeRush.Language.IsBasic && (parentElement is If) && ((If)parentElement).StartLine == active.StartLine)
                return false;
            return true;
        }
        #endregion
        #region CheckDimensionOfArray
        /// <summary>
        /// Works on the MemberType text, not the parsed type. A type of four characters or fewer is
        /// accepted at once. A longer type ending in "()()" or "[][]" is refused. Example:
        /// "int[][]" has 7 characters and ends with "[][]", so it returns false; "int[]" ends with
        /// neither and returns true.
        /// </summary>
        private bool CheckDimensionOfArray(LanguageElement active) {
            if (active == null)
                return false;
            if (active is InitializedVariable) {
                string lastName = ((InitializedVariable)active).MemberType;

                if (string.IsNullOrEmpty(lastName) || lastName.Length <= 4)
                    return true;

                if (lastName.EndsWith("()()") || lastName.EndsWith("[][]"))
                    return false;
            }
            return true;
        }
        #endregion
        #region IsValidTypeReference
        /// <summary>
        /// Pointer-typed variables are refused; a missing type reference counts as valid.
        /// </summary>
        private bool IsValidTypeReference(Variable active) {
            if (active == null)
                return false;
            TypeReferenceExpression typeReference = active.MemberTypeReference;
            if (typeReference != null && typeReference.TypeReferenceType == TypeReferenceType.Pointer)
                return false;
            return true;
        }
        #endregion
        #region CanWorkWithImplicit
        /// <summary>
        /// Implicitly typed variables are allowed only when the language extension for the
        /// element's language exists and reports that it does not support types. Where types are
        /// supported, the implicit form is refused in CheckAvailability.
        /// </summary>
        private bool CanWorkWithImplicit(LanguageElement lActive) {
            string lang = CodeRush.Language.GetLanguageID(lActive);
            LanguageExtensionBase langext = CodeRush.Language.GetLanguageExtension(lang);
            return (langext != null && (!langext.SupportsTypes));
        }
        #endregion
        #region CheckAvailability
        /// <summary>
        /// Each check returns None as soon as it fails, so availability needs every check to pass.
        /// The cheap type tests come before the checks that walk the parse tree or the enclosing
        /// type.
        /// </summary>
        private RefactoringAvailability CheckAvailability(RefactoringContext context) {
            if (context == null)
                return RefactoringAvailability.None;

            // GetActiveVariable is the shared entry used by availability, apply and preview to
            // find the variable at the code element.
            LanguageElement active = GetActiveVariable(context.CodeActive);
            if (!(active is InitializedVariable))
                return RefactoringAvailability.None;
            if (active is ImplicitVariable && !CanWorkWithImplicit(active))
                return RefactoringAvailability.None;
            if (IsConstVariable(active))
                return RefactoringAvailability.None;
            // Declarations flagged IsShortInitialize are rejected here before any range or caret
            // work.
            if (((InitializedVariable)active).IsShortInitialize)
                return RefactoringAvailability.None;
            if (!IsValidTypeReference((Variable)active))
                return RefactoringAvailability.None;
            if (!CheckCaretPosition(context, active))
                return RefactoringAvailability.None;
            if (!CheckSelection(context, active))
                return RefactoringAvailability.None;
            if (!CheckParentElement(active))
                return RefactoringAvailability.None;
            if (!CheckDimensionOfArray(active))
                return RefactoringAvailability.None;
            if (!IsValidExpression(active))
                return RefactoringAvailability.None;
            if (!CheckForConstructors(active))
                return RefactoringAvailability.None;
            return RefactoringAvailability.Available;
        }
        #endregion

        #region GetDeclarationExpression
        /// <summary>
        /// Returns the parsed initializer, or null for anything that is not an InitializedVariable;
        /// CreateNewInitialization uses it to decide whether the array path applies.
        /// </summary>
        private Expression GetDeclarationExpression(LanguageElement active) {
            if (active == null)
                return null;
            if (active is InitializedVariable)
                return ((InitializedVariable)active).Expression;
            return null;
        }
        #endregion
        #region GetDeclarationRange
        private SourceRange GetDeclarationRange(InitializedVariable active) {
            if (active == null)
                return SourceRange.Empty;
            return active.Range;
        }
        #endregion
        #region GetDeclarationExpr
        /// <summary>
        /// Takes the initializer as raw source text from the active document rather than
        /// regenerating it, so the expression's original wording is kept in the new assignment.
        /// </summary>
        private string GetDeclarationExpr(InitializedVariable active) {
            if (active == null)
                return string.Empty;
            Expression expression = active.Expression;
            if (expression == null)
                return string.Empty;
            return CodeRush.Documents.ActiveTextDocument.GetText(expression.Range);
        }
        #endregion
        #region GetDeclarationType
        /// <summary>
        /// Falls back to building a type reference from the MemberType string when no parsed type
        /// reference exists.
        /// </summary>
        private TypeReferenceExpression GetDeclarationType(InitializedVariable active) {
            if (active == null)
                return null;
            if (active.MemberTypeReference == null)
                return new TypeReferenceExpression(active.MemberType);
            return active.MemberTypeReference;
        }
        #endregion
        #region GetParentRange
        private SourceRange GetParentRange(LanguageElement parent) {
            if (parent == null)
                return SourceRange.Empty;
            return parent.Range;
        }
        #endregion
        #region GenerateInitialization
        /// <summary>
        /// Generates source for the assignment and removes the trailing line terminator, so the
        /// Convert methods decide line breaks themselves.
        /// </summary>
        private string GenerateInitialization(Assignment assignment) {
            if (assignment == null)
                return string.Empty;
            string initialization = CodeRush.Language.GenerateElement(assignment);
            return CodeRush.StrUtil.RemoveLastLineTerminator(initialization);
        }
        #endregion
        #region GenerateNewArrayCreation
        /// <summary>
        /// A bare array initializer list is valid only as part of a declaration, so the assignment
        /// is built as a new array creation wrapping the same initializer expressions. Example:
        /// int[] a = {1, 2}; yields an assignment of a to an array creation holding 1 and 2.
        /// </summary>
        private string GenerateNewArrayCreation(LanguageElement active, ArrayInitializerExpression expression, string name) {
            if (active == null || expression == null || name == string.Empty)
                return string.Empty;

            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();

            ExpressionCollection initializers = new ExpressionCollection();
            initializers.AddRange(expression.Initializers);

            // With a parsed type reference, its GetElementType result is converted back to a
            // TypeReferenceExpression and cloned, giving the array creation its own node rather
            // than one from the parsed declaration; with only a type string, that string is used
            // as is.
            TypeReferenceExpression type = ((InitializedVariable)active).MemberTypeReference;
            if(type == null)
                type = new TypeReferenceExpression(((InitializedVariable)active).MemberType);
            else{
                type = (((DevExpress.CodeRush.StructuralParser.IElement)type.GetElementType()).ToLanguageElement()) as TypeReferenceExpression;
                type = (TypeReferenceExpression)type.Clone();
            }
            
            ArrayCreateExpression acreation = new ArrayCreateExpression(type);
            acreation.Initializer = new ArrayInitializerExpression(initializers);
            Assignment assignment = builder.BuildAssignment(name, acreation);
            return GenerateInitialization(assignment);
        }
        #endregion
        #region CreateNewInitialization
        /// <summary>
        /// Returns empty when the name, the expression text or the parsed initializer is missing,
        /// which later makes DoSplitDeclaration stop before editing anything.
        /// </summary>
        private string CreateNewInitialization(LanguageElement active, string name, string expression) {
            string newInit = string.Empty;
            if (active == null || name == string.Empty || expression == string.Empty)
                return newInit;

            Expression initialExpression = GetDeclarationExpression(active);
            if (initialExpression == null)
                return newInit;

            if (initialExpression is ArrayInitializerExpression)
                newInit = GenerateNewArrayCreation(active, (ArrayInitializerExpression)initialExpression, name);
            else {

                // The general path builds the assignment from the expression's source text, so the
                // right-hand side matches what the user wrote.
                Assignment assignment = CodeRush.Language.GetActiveElementBuilder().BuildAssignment(name, expression);
                newInit = CodeRush.StrUtil.RemoveLastLineTerminator(CodeRush.Language.GenerateElement(assignment));
            }
            return newInit;
        }
        #endregion
        #region IsPossibleToPutNearReference
        /// <summary>
        /// Decides whether the initialization may move down to the element found by
        /// NearestElementDetection. It reads _OldDeclarationRange, so SplitDeclaration must set
        /// that field before this runs.
        /// </summary>
        private bool IsPossibleToPutNearReference(LanguageElement active) {
            if (active == null || !(active is InitializedVariable))
                return false;

            Expression expressionOfActiveVar = ((InitializedVariable)active).Expression;
            if (expressionOfActiveVar == null)
                return false;

            LanguageElement parentStatement = active.GetParentingStatementParent();
            LanguageElement targetElement = NearestElementDetection.GetTargetElement(active);
            if (parentStatement == null || targetElement == null)
                return false;

            ArrayList expressionReferenceList =
                NearestElementDetection.GetExpressionReferences(expressionOfActiveVar);
            // An initializer that references nothing can be moved anywhere, so this returns true
            // without looking at the code in between.
            if (expressionReferenceList == null || expressionReferenceList.Count == 0)
                return true;

            // Collects the nodes between the declaration and the target. An empty list gives
            // false, and so does a true result from AnalyzeElementReferencesAssign over those
            // nodes and the initializer's references.
            ArrayList nodes = NearestElementDetection.GetNodesBetweenTarget(parentStatement,
                _OldDeclarationRange, targetElement.Range);

            if (nodes == null || nodes.Count == 0)
                return false;

            if (NearestElementDetection.AnalyzeElementReferencesAssign(nodes, expressionReferenceList))
                return false;

            return true;
        }
        #endregion
        #region GetInitPointBelowDeclaration
        /// <summary>
        /// Sets _InsertBelow as a side effect; later steps read that flag to choose
        /// below-declaration formatting and caret placement.
        /// </summary>
        private SourcePoint GetInitPointBelowDeclaration() {
            if (_OldDeclarationRange == SourceRange.Empty)
                return SourcePoint.Empty;

            _InsertBelow = true;
            // Returns the end of the original declaration, or of the last variable in a list (see
            // GetActiveRange).
            return new SourcePoint(_OldDeclarationRange.End);
        }
        #endregion
        #region GetInitPointNearReference
        /// <summary>
        /// Records the target in _TargetElement for InsertInitialization. If no target or range is
        /// found, it falls back to the below-declaration point, which also sets _InsertBelow.
        /// </summary>
        private SourcePoint GetInitPointNearReference(LanguageElement active) {
            if (active == null)
                return SourcePoint.Empty;

            LanguageElement target = NearestElementDetection.GetTargetElement(active);
            _TargetElement = target;
            SourceRange targetRange = GetParentRange(target);

            if (target == null || targetRange == SourceRange.Empty) {
                _InsertBelow = true;
                return GetInitPointBelowDeclaration();
            }

            return new SourcePoint(targetRange.Start.Line, targetRange.Start.Offset);
        }
        #endregion
        #region GetLocalInitializationPoint
        /// <summary>
        /// BelowDeclaration takes priority over NearReference. With neither option set the point is
        /// Empty, and InsertInitialization then inserts no assignment.
        /// </summary>
        private SourcePoint GetLocalInitializationPoint(LanguageElement active) {
            if (active == null)
                return SourcePoint.Empty;

            if (Options.BelowDeclaration)
                return GetInitPointBelowDeclaration();

            if (Options.NearReference)
                if (IsPossibleToPutNearReference(active))
                    return GetInitPointNearReference(active);
                else
                    return GetInitPointBelowDeclaration();

            return SourcePoint.Empty;
        }
        #endregion
        #region GetNewCallInsideConstructor
        /// <summary>
        /// Looks only at the constructor's first node and tests its text, case-insensitively, for
        /// "new()". In Visual Basic a call to another constructor must be the first statement, so
        /// the field assignment has to go after it.
        /// </summary>
        private LanguageElement GetNewCallInsideConstructor(Method method) {
            if (method == null)
                return null;

            LanguageElement expression = null;
            if (method.NodeCount > 0)
                expression = method.Nodes[0] as LanguageElement;


            if (expression != null && CodeRush.Documents.ActiveTextDocument.GetText(expression.Range).ToLower().
                IndexOf(("New()").ToLower()) != -1)
                    return expression;
               
            return null;
        }
        #endregion
        #region GetFieldInitializationPoint
        /// <summary>
        /// In Basic the point is either column 1 of the line after the block start or the end of
        /// the New() call. Other languages use the block start line at one past the body's start
        /// offset, which is just after the opening brace.
        /// </summary>
        private SourcePoint GetFieldInitializationPoint(Method method) {
            if (CodeRush.Language.Active == "Basic") {
                LanguageElement expression = GetNewCallInsideConstructor(method);
                if (expression == null)
                    return new SourcePoint(method.BlockStart.Start.Line + 1, 1);
                return new SourcePoint(expression.Range.End);
            }
            return new SourcePoint(method.BlockStart.Start.Line, method.BlockRange.Start.Offset + 1);
        }
        #endregion
        #region ConvertLocalInitialization
        /// <summary>
        /// Shapes the assignment text for a local. In the below case it also works out where the
        /// caret should land: the line after the declaration, or two lines after it for a
        /// declaration list because the split declaration adds a line.
        /// </summary>
        private string ConvertLocalInitialization(string initialization) {
            if (initialization == string.Empty)
                return string.Empty;
            if (Options.BelowDeclaration || _InsertBelow) {
                int itemOffset = _IsMultivariable ? _FirstDeclarationRange.Start.Offset
                                                  : _OldDeclarationRange.Start.Offset;
                _InitializationPoint = new SourcePoint(_OldDeclarationRange.Start.Line +
                                                       (_IsMultivariable ? 2 : 1), itemOffset);
                string newInitialization = "\r\n" + initialization;
                // itemStart is the text of the declaration line from column 1 up to the offset,
                // the leading indentation of the statement.
                string itemStart = CodeRush.Documents.ActiveTextDocument.GetText(_OldDeclarationRange.Start.Line, 1,
                                      _OldDeclarationRange.Start.Line, itemOffset);
                // InsertLine puts one extra line break plus the indentation text before the
                // assignment, which leaves a blank line between declaration and assignment.
                if (Options.InsertLine)
                    return "\r\n" + itemStart + newInitialization;

                return newInitialization;
            }

            // For the near-reference case the text goes in front of the target statement, so a
            // trailing line break pushes the target onto the next line.
            return initialization + "\r\n";
        }
        #endregion
        #region ConvertFieldInitialization
        /// <summary>
        /// In Basic, an assignment placed at column 1 of the next line needs a trailing break, and
        /// one placed after a New() call needs a leading break. In other languages the text starts
        /// on a new line after the brace, and a body whose braces share one line gets an extra
        /// trailing break so the closing brace ends up on its own line.
        /// </summary>
        private string ConvertFieldInitialization(LanguageElement element, string initialization) {
            Method method = element as Method;
            string fieldInit = initialization;
            if (method == null || initialization == string.Empty)
                return fieldInit;
            if (CodeRush.Language.Active == "Basic") {
                if (GetNewCallInsideConstructor(method) == null)
                    return fieldInit + "\r\n";
                return "\r\n" + fieldInit;
            } else {
                fieldInit = "\r\n" + initialization;
                if (method.BlockRange.Start.Line == method.BlockRange.End.Line)
                    fieldInit += "\r\n";
            }

            return fieldInit;
        }
        #endregion
        #region Insert InitializationWithCurlyBraces
        /// <summary>
        /// Used when the target is the only statement of a block that may lack delimiters, as in an
        /// if with a single statement. Adding the assignment makes two statements, so the block's
        /// start tag goes in with the assignment and the end tag after the existing statement. The
        /// enclosing method is reformatted afterwards.
        /// </summary>
        private void InsertInitializationWithCurlyBraces(TextDocument document, DelimiterCapableBlock delimiterBlock, string initialization,
            SourcePoint initializationPoint) {
            if (document == null || delimiterBlock == null || initialization == string.Empty || initializationPoint == SourcePoint.Empty)
                return;

            LanguageElement element = delimiterBlock.Nodes[0] as LanguageElement;
            if (element == null)
                return;
            BlockInformationArgs info = CodeRush.Language.GetBlockNecessityInformation((ParentingStatement)
                                                                            delimiterBlock);
            if (info == null)
                return;
            SourceRange elementRange = element.Range;
            // The end point is bound to the code so that it shifts with the text inserted at
            // initializationPoint before the end tag is written; the binding is removed when both
            // inserts are done.
            SourcePoint elementEndPoint = element.Range.End;
            elementEndPoint.BindToCode(document);
            string startTag = info.BlockStartTag;
            string endTag = info.BlockEndTag;
            // When the language reports an empty start tag, no line breaks are added around the
            // tags.
            string beginText = string.Format("{0}{1}{2}", startTag, startTag == string.Empty ? string.Empty : "\r\n", initialization);
            document.InsertText(initializationPoint, beginText);
            string endText = string.Format("{0}{1}", startTag == string.Empty ? string.Empty : "\r\n", endTag);
            document.InsertText(elementEndPoint, endText);
            elementEndPoint.RemoveBinding();

            document.Format(delimiterBlock.GetParentMethodOrAccessor().Range);
        }
        #endregion
        #region InsertInitialization
        /// <summary>
        /// Does nothing for an empty point or text. This is how an unresolved placement or a failed
        /// generation ends without partial edits to the assignment.
        /// </summary>
        private void InsertInitialization(SourcePoint initializationPoint, string initialization) {
            if (initializationPoint == SourcePoint.Empty || initialization == string.Empty)
                return;

            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return;

            // Only the near-reference path records the insertion point here; the below path
            // already set _InitializationPoint in ConvertLocalInitialization.
            if (Options.NearReference && !_InsertBelow && _TargetElement != null) {
                _InitializationPoint = initializationPoint.Clone();

                DelimiterCapableBlock blockParent = _TargetElement.Parent as DelimiterCapableBlock;
                if (blockParent != null && blockParent.NodeCount == 1) {
                    InsertInitializationWithCurlyBraces(document, blockParent, initialization,
                        initializationPoint);
                    return;
                }
            }

            // The plain path inserts the text and formats only the inserted range.
            SourceRange initializationRange = document.InsertText(initializationPoint, initialization);
            document.Format(initializationRange);
        }
        #endregion
        #region InsertLocalInitialization
        private void InsertLocalInitialization(LanguageElement active, SourcePoint initPoint, string initialization) {
            if (active == null || (initialization == string.Empty))
                return;

            string localInitialization = ConvertLocalInitialization(initialization);
            InsertInitialization(initPoint, localInitialization);
        }
        #endregion
        #region InsertFieldInitialization
        /// <summary>
        /// Finds the enclosing type from the code element at the caret. It inserts the assignment
        /// into each constructor of that type that matches the field's static-ness and does not
        /// chain to this(...), the same filter CheckForConstructors used to count them.
        /// </summary>
        private void InsertFieldInitialization(LanguageElement active, string initialization) {
            LanguageElement element = CodeRush.Source.CodeActive;
            if (element == null)
                return;
            LanguageElement enclosingType = null;
            if (element is ITypeElement)
                enclosingType = element;
            else
                enclosingType = element.GetParentClassInterfaceStructOrModule();
            if (active == null || enclosingType == null || (initialization == string.Empty))
                return;

            bool isAvatarStatic = ((InitializedVariable)active).IsStatic;

            for (int i = 0; i < enclosingType.NodeCount; i++) {
                Method method = enclosingType.Nodes[i] as Method;
                if (method != null) {
                    bool isMemberStatic = method.IsStatic;
                    if (method.IsConstructor && !HasConstructorInitializer(method))
                        if (isAvatarStatic && isMemberStatic || !isAvatarStatic && !isMemberStatic) {
                            SourcePoint fieldInitPoint = GetFieldInitializationPoint(method);
                            string fieldInitialization = ConvertFieldInitialization(method, initialization);
                            InsertInitialization(fieldInitPoint, fieldInitialization);
                        }
                }
            }
        }
        #endregion
        #region Create And Convert Declaration
        #region CreateNewDeclaration
        /// <summary>
        /// Builds a declaration node with no initializer. Implicit variables stay implicit, and the
        /// rest keep a clone of their type reference, or one built from the type string. Returns
        /// null rather than empty on bad input.
        /// </summary>
        private string CreateNewDeclaration(LanguageElement active, string name) {
            if (active == null || name == string.Empty)
                return null;
            InitializedVariable initializedVariable = (InitializedVariable)active;
            Variable variable;
            if (active is ImplicitVariable)
                variable = new ImplicitVariable(name);
            else {
                variable = new Variable(name);
                TypeReferenceExpression type = null;
                if (initializedVariable.MemberTypeReference == null)
                    type = GetDeclarationType(initializedVariable);
                else
                    type = (TypeReferenceExpression)initializedVariable.MemberTypeReference.Clone();

                // In Basic, a declaration of the form As New T takes its type from the object
                // creation, so the split declaration names T even when no separate type was
                // written.
                ObjectCreationExpression objectCreationExpression = initializedVariable.Expression as ObjectCreationExpression;
                if (objectCreationExpression != null && CodeRush.Language.IsBasic)
                    type = objectCreationExpression.ObjectType;
                variable.MemberTypeReference = type;
            }
            variable.AccessSpecifiers = initializedVariable.AccessSpecifiers;
            // Fields keep their visibility, including whether it was the default. Locals are given
            // the enclosing method or accessor as parent before generation.
            if (initializedVariable.IsField) {
                variable.Visibility = initializedVariable.Visibility;
                variable.IsDefaultVisibility = initializedVariable.IsDefaultVisibility;
            } else
                variable.SetParent(initializedVariable.GetParentMethodOrPropertyAccessor());

            string newDeclaration = CodeRush.Language.GenerateElement(variable);

            return CodeRush.StrUtil.RemoveLastLineTerminator(newDeclaration);
        }
        #endregion
        #region ConvertDeclaration
        /// <summary>
        /// Inside a using header the declaration must not end with a statement terminator, so one
        /// trailing character is cut when the text ends with it.
        /// </summary>
        private string ConvertDeclaration(LanguageElement active, string declaration) {
            if (active == null || declaration == string.Empty)
                return declaration;
            if (active.Parent is UsingStatement && declaration.EndsWith(CodeRush.Language.StatementTerminator))
                declaration = declaration.Substring(0, declaration.Length - 1);
            return declaration;
        }
        #endregion
        #region GetPreElementString
        /// <summary>
        /// Returns the text of the range's first line from column 1 up to the range start, or empty
        /// when the range or document is missing.
        /// </summary>
        private string GetPreElementString(SourceRange range) {
            if (range == SourceRange.Empty)
                return string.Empty;
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return string.Empty;
            return document.GetText(range.Start.Line, 1, range.Start.Line, range.Start.Offset);
        }
        #endregion
        #region InsertSplittedDeclarationAfterMultivarDeclaration
        /// <summary>
        /// Handles one variable of a declaration list such as int a = 1, b = 2;. The variable is
        /// removed from the list and its new declaration goes on the next line after the list's
        /// last variable. The end point is bound before the removal so it still marks the end of
        /// the list afterwards.
        /// </summary>
        private SourceRange InsertSplittedDeclarationAfterMultivarDeclaration(TextDocument document,
            LanguageElement active, ref SourcePoint initializationPoint, string declaration) {
            if (document == null || active == null || declaration == null || declaration.Length == 0)
                return SourceRange.Empty;

            SourceRange lastVariableRange = ((Variable)active).LastVariable.Range;
            SourcePoint lastVariableEndPoint = lastVariableRange.End.Clone();

            declaration = "\r\n" + declaration;

            lastVariableEndPoint.BindToCode(document);
            ElementDeletion.RemoveVariableFromMultipleDeclaration(active);

            SourceRange textRange = document.InsertText(lastVariableEndPoint, declaration);
            SourceRange splittedSourceRange = document.Format(textRange);

            // Below placement moves the point to the end of the inserted declaration. Otherwise
            // the point moves down one line, because a line was added above it.
            if (_InsertBelow) 
                initializationPoint = splittedSourceRange.End.Clone();
            else
                initializationPoint = new SourcePoint(initializationPoint.Line + 1, initializationPoint.Offset);

            if (lastVariableEndPoint.IsBoundToCode)
                lastVariableEndPoint.RemoveBinding();

            return splittedSourceRange;
        }
        #endregion
        #region InsertSplittedDeclarationAfterSimpleDeclaration
        /// <summary>
        /// Replaces the whole original declaration with the new text and formats it. If formatting
        /// returns an empty range, the raw inserted range is used.
        /// </summary>
        private SourceRange InsertSplittedDeclarationAfterSimpleDeclaration(TextDocument document,
            LanguageElement active, string declaration, ref SourcePoint initializationPoint) {
            if (document == null || active == null || declaration == null || declaration.Length == 0)
                return SourceRange.Empty;

            SourceRange declarationRange = active.Range;

            SourceRange textRange = document.SetText(declarationRange, declaration);
            SourceRange splittedSourceRange = document.Format(textRange);
            if (splittedSourceRange.IsEmpty)
                splittedSourceRange = textRange;
            // Only the below placement follows the rewritten declaration; a near-reference point
            // lies further down and is left as it is.
            if (_InsertBelow)
                initializationPoint = splittedSourceRange.End.Clone();
            
            return splittedSourceRange;
        }
        #endregion
        #region InsertSplittedDeclaration
        /// <summary>
        /// Chooses the list or single-declaration path from IsInDeclarationList. Either path may
        /// move initializationPoint through the ref parameter, which DoSplitDeclaration then passes
        /// on.
        /// </summary>
        private SourceRange InsertSplittedDeclaration(LanguageElement active, string declaration,
                                                      ref SourcePoint initializationPoint) {
            if (active == null || declaration == string.Empty)
                return SourceRange.Empty;

            string convertedDeclaration = ConvertDeclaration(active, declaration);

            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return SourceRange.Empty;

            SourceRange splittedRange = SourceRange.Empty;
            if (((Variable)active).IsInDeclarationList) {
                splittedRange = InsertSplittedDeclarationAfterMultivarDeclaration(document, active, ref initializationPoint,
                    convertedDeclaration);

            } else {
                splittedRange = InsertSplittedDeclarationAfterSimpleDeclaration(document, active, declaration, ref initializationPoint);
            }

            return splittedRange;
        }
        #endregion
        #endregion
        #region GetActiveRange
        /// <summary>
        /// For a variable in a declaration list this returns the last variable's range, so
        /// placement below the declaration lands after the whole list rather than in the middle of
        /// it.
        /// </summary>
        private SourceRange GetActiveRange(LanguageElement active) {
            if (active == null)
                return SourceRange.Empty;
            if (((Variable)active).IsInDeclarationList) {
                LanguageElement lastVariable = DeclarationsHelper.GetLastVariableFromList(active);
                if (lastVariable != null)
                    return lastVariable.Range;
            }
            return active.Range;
        }
        #endregion
        #region SplitDeclaration
        /// <summary>
        /// Resets per-apply state so nothing leaks from a previous run. Clearing _Options makes the
        /// next Options access reload the settings.
        /// </summary>
        private void InitializeFields() {
            _Options = null;
            _InsertBelow = false;
            _TargetElement = null;
            _OldDeclarationRange = SourceRange.Empty;
            _InitializationPoint = SourcePoint.Empty;
        }
        /// <summary>
        /// The insertion point is computed before any text changes, because it reads the original
        /// ranges and tree. The declaration is rewritten next and may shift the point by ref, and
        /// the assignment goes in last.
        /// </summary>
        private void DoSplitDeclaration(LanguageElement active, string declaration, string initialization){
            if (active == null || declaration == string.Empty || initialization == string.Empty)
                return;

            // Anything inside a method, property, event or a scope accepted by ScriptScopeModel
            // counts as local; other declarations are treated as fields and initialized in
            // constructors.
            bool isInsideMethod = active.InsideMethod || active.InsideProperty || active.InsideEvent ||
                ScriptScopeModel.IsSuitableUsage(active);
            
            SourcePoint initPoint = GetLocalInitializationPoint(active);
            
            InsertSplittedDeclaration(active, declaration, ref initPoint);

            if (isInsideMethod)
                InsertLocalInitialization(active, initPoint, initialization);
            else
                InsertFieldInitialization(active, initialization);
        }
        /// <summary>
        /// Captures ranges, list membership, name and expression text before any edits, since the
        /// later edits invalidate the parsed positions.
        /// </summary>
        private void SplitDeclaration(RefactoringContext context) {
            InitializedVariable active = GetActiveVariable(context.CodeActive);
            if (active == null)
                return;
            if (CodeRush.Documents.ActiveTextDocument == null)
                return;
            // _OldDeclarationRange must be set here, before DoSplitDeclaration, because
            // IsPossibleToPutNearReference and the below-placement code both read it.
            _OldDeclarationRange = GetActiveRange(active);
            LanguageElement activeFirstVariable = DeclarationsHelper.GetFirstVariableFromList(active);
            if (activeFirstVariable != null)
                _FirstDeclarationRange = activeFirstVariable.Range;
            _IsMultivariable = ((Variable)active).IsInDeclarationList;
            string name = active.Name;
            string expression = GetDeclarationExpr(active);

            string newDeclaration = CreateNewDeclaration(active, name);
            string newInitialization = CreateNewInitialization(active, name, expression);

            DoSplitDeclaration(active, newDeclaration, newInitialization);
        }
        #endregion
        #region ShowActionHint
        /// <summary>
        /// Moves the caret to the recorded assignment location; if no point was recorded, the caret
        /// stays where it is.
        /// </summary>
        private void ShowActionHint() {
            if (_InitializationPoint == SourcePoint.Empty)
                return;

            CodeRush.Caret.MoveTo(_InitializationPoint);
        }
        #endregion
        #region ApplyRefactoring
        /// <summary>
        /// Applying always runs reset, split and caret move in that order on the same instance
        /// fields.
        /// </summary>
        private void ApplyRefactoring(RefactoringContext context) {
            if (context == null)
                return;
            InitializeFields();

            SplitDeclaration(context);
            ShowActionHint();
        }
        #endregion

        #region Non-ZenmeRix-Generated Code
        #region Fields
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Set when the assignment goes directly below the declaration, including the fallback from
        /// near-reference placement.
        /// </summary>
        private bool _InsertBelow;
        private bool _IsMultivariable;
        /// <summary>
        /// Where the caret goes after applying; Empty means leave the caret alone.
        /// </summary>
        private SourcePoint _InitializationPoint;
        /// <summary>
        /// Range of the original declaration, or of the last variable when it is part of a list.
        /// </summary>
        private SourceRange _OldDeclarationRange;
        private SourceRange _FirstDeclarationRange;
        private DevExpress.Refactor.Core.RefactoringProvider rpSplitInitialization;
        private DevExpress.CodeRush.PlugInCore.ActionHint actSplitInitialization;
        /// <summary>
        /// Lazily loaded settings; null means load on next access through Options.
        /// </summary>
        private SplitInitializationFromDeclarationOptions _Options;
        /// <summary>
        /// Statement chosen for near-reference placement; InsertInitialization checks its parent to
        /// decide whether braces are needed.
        /// </summary>
        private LanguageElement _TargetElement;
        #endregion

        #region Options Property
        #region LoadOptions
        private void LoadOptions() {
            _Options = OptSplitInitializationFromDeclaration.LoadOptions();

        }
        #endregion

        /// <summary>
        /// Loads the settings on first access after a reset or options change, so each apply sees
        /// current values.
        /// </summary>
        private SplitInitializationFromDeclarationOptions Options {
            get {
                if (_Options == null)
                    LoadOptions();
                return _Options;
            }
        }
        #endregion

        #region ZenmeRix-generated event handlers
        #region rpSplitInitializationFromDeclaration_CheckAvailability(object, CheckAvailabilityEventArgs)
        /// <summary>
        /// Macro calls never get this refactoring offered.
        /// </summary>
        private void rpSplitInitializationFromDeclaration_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
            if (ea.InMacroCall) {
                ea.Availability = RefactoringAvailability.None;
                return;
            }

            RefactoringContext context = new RefactoringContext(ea);
            ea.Availability = CheckAvailability(context);
        }
        #endregion
        #region rpSplitInitializationFromDeclaration_Execute(object, ApplyRefactoringEventArgs)
        private void rpSplitInitializationFromDeclaration_Execute(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea) {
            ApplyRefactoring(new RefactoringContext(ea));
        }
        #endregion
        #endregion

        #region SplitInitializationFromDeclaration_OptionsChanged(object, OptionsChangedEventArgs)
        /// <summary>
        /// Reloads the settings only when this refactoring's own options page is among those
        /// changed.
        /// </summary>
        private void SplitInitializationFromDeclaration_OptionsChanged(OptionsChangedEventArgs ea) {
            if (ea.OptionsPages.Contains(typeof(OptSplitInitializationFromDeclaration)))
                LoadOptions();
        }
        #endregion

        #region rpSplitInitializationFromDeclaration_ShowPreview
        /// <summary>
        /// Previews the split by marking the part that moves and the name that is copied, then
        /// draws an arrow at the end of the element.
        /// </summary>
        private void rpSplitInitializationFromDeclaration_ShowPreview(object sender,
              PrepareContentPreviewEventArgs ea) {
            LanguageElement element = ea.Element;
            if (element == null)
                return;

            InitializedVariable active = GetActiveVariable(element);

            if (active == null || active.Expression == null)
                return;

            SourceRange initializedRange = active.Expression.Range;
            SourcePoint startPoint;
            // The moved region starts at whichever ends later, the type or the name. Example: for
            // int count = 5; the name ends after the type, so the highlight runs from just after
            // count to the end of 5.
            if (active.TypeRange.End > active.NameRange.End)
                startPoint = active.TypeRange.End;
            else
                startPoint = active.NameRange.End;

            // The start is widened only when that point lies before the expression and is not
            // Empty.
            if (startPoint < initializedRange.Start && startPoint != SourcePoint.Empty)
                initializedRange.Start = startPoint;
            ea.AddBrushStrokeHighlighter(initializedRange, RefactorColors.MoveCode);
            ea.AddBrushStrokeHighlighter(active.NameRange, RefactorColors.CopyCode);
            ea.AddArrow180(element.Range.End, RefactorColors.ArrowOutline, RefactorColors.ArrowFill);
        }
        #endregion

        /// <summary>
        /// Leaves the language decision to ProductManager, keyed by this provider's name.
        /// </summary>
        private void rpSplitInitialization_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = ProductManager.IsLanguageSupported(rpSplitInitialization.ProviderName, ea.LanguageID);
        }
        #endregion
    }
}
