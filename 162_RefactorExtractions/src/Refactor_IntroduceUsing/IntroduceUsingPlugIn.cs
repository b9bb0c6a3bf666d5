/*
 * Offers a refactoring that wraps a disposable object in a using block. It handles three shapes: a
 * local variable declaration, a `new` expression at the head of a method-call chain, and a `new`
 * expression used through one member access. The availability handler tries these detectors in
 * order and rejects cases such as reassignment, escaping references, shown forms, Task types or
 * overlap with regions. Preview and apply both gather parts through GetUsingStatementParts.
 * Preview generates the using from the syntax tree. Apply rewrites the text, reparses, and then
 * strips the duplicated original, Dispose calls and leftover try/finally wrappers. The
 * _IsWindowsForm flag carries state from the type test to the Show tests.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;
using DevExpress.CodeRush.Extensions;
using System.IO;
using System.Windows.Forms;

using DevExpress.CodeRush.Core.Replacement;

namespace Refactor_IntroduceUsing {
    public partial class IntroduceUsingPlugIn : StandardPlugIn {
        #region Constants
		/// <summary>
		/// Full type name handed to ITypeElement.Is in IsDisposableType; a resolved type that
		/// passes this test is what makes a variable or creation expression eligible.
		/// </summary>
		private const string STR_SystemIDisposable = "System.IDisposable";
        #endregion
        /// <summary>
        /// InitializeComponent must run first because it creates cpIntroduceUsing.
        /// LoadUserInterfaceText then overwrites the designer's placeholder texts, and the issue
        /// message replaces the null the designer assigned.
        /// </summary>
        public IntroduceUsingPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
            cpIntroduceUsing.CodeIssueMessage = "Undisposed local";
        }
        /// <summary>
        /// Called when [load user interface text].
        /// </summary>
        public void LoadUserInterfaceText() {
            // The display name and the action hint both come from the same Name resource, so the
            // menu entry and the hint read alike.
            cpIntroduceUsing.DisplayName = DevExpress.Refactor.Core.UI.IntroduceUsing.Name;
            cpIntroduceUsing.Description = DevExpress.Refactor.Core.UI.IntroduceUsing.Description;
            cpIntroduceUsing.ActionHintText = DevExpress.Refactor.Core.UI.IntroduceUsing.Name;
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        private IContainer components = null;

        private CodeProvider cpIntroduceUsing;

        /// <summary>
        /// Set as a side effect by IsDisposableType whenever a type is tested, cleared at the start
        /// of each availability check, and read by IsWindowsFormShowMethodCalled. It therefore
        /// describes the most recently tested type, so disposability must be checked before any
        /// form Show test.
        /// </summary>
        private bool _IsWindowsForm;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            cpIntroduceUsing = new CodeProvider(components);
            ((ISupportInitialize)(cpIntroduceUsing)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            cpIntroduceUsing.ActionHintText = "$Introduce Using";
            cpIntroduceUsing.AutoActivate = true;
            cpIntroduceUsing.AutoUndo = true;
            cpIntroduceUsing.CodeIssueMessage = null;
            cpIntroduceUsing.Description = "$Create a new using statement for IDisposable object.";
            cpIntroduceUsing.Image = null;
            cpIntroduceUsing.NeedsSelection = false;
            cpIntroduceUsing.ProviderName = "Introduce Using Statement";
            cpIntroduceUsing.Register = true;
            cpIntroduceUsing.RequiresSubMenuChoice = false;
            cpIntroduceUsing.SupportsAsyncMode = false;
            cpIntroduceUsing.CheckAvailability += new CheckAvailabilityEventHandler(cpIntroduceUsing_CheckAvailability);
            cpIntroduceUsing.Apply += new ApplyRefactoringEventHandler(cpIntroduceUsing_Apply);
            cpIntroduceUsing.PreparePreview += new PrepareRefactoringPreviewEventHandler(cpIntroduceUsing_PreparePreview);
            ((ISupportInitialize)(cpIntroduceUsing)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion
		// Helper functions
        private InitializedVariable GetInitializedVariable(LanguageElement active, SourceRange selectionRange, LanguageElementCollection selectedNodes, out LanguageElement initializer) {
            // A real selection (not empty and not a point) with at least one node takes the first
            // selected node as the variable, which yields null if that node is another kind of
            // statement. Otherwise the variable under the active element is used.
            InitializedVariable result = null;
            if ((!selectionRange.IsEmpty) && (!selectionRange.IsPoint) && (selectedNodes != null) && (selectedNodes.Count > 0)) {
                result = selectedNodes[0] as InitializedVariable;
            }
            else {
                result = GetActiveVariable(active);
            }
            // The initializer defaults to the collection's first node. When GetUsingStatementParts
            // passes the embedding nodes in caret mode, their first entry is the variable itself,
            // so the initializer is normally the declaration being wrapped.
            initializer = ((selectedNodes != null) && (selectedNodes.Count > 0)) ? selectedNodes[0] : null;
            // With the implicit-variable code style, the declaration is rebuilt as an implicit
            // variable with the same name, a cloned initializer expression, the same parent,
            // cloned neighbouring declarators, range and name range, so it generates like the
            // original in place. The returned variable stays the explicitly typed one. Elements
            // already of using type are left alone.
            if (CodeRush.CodeStyle.UseImplicitVariable && (result != null) && (result.ElementType != LanguageElementType.Using)) {
                ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();
                Expression expression = null;
                if (result.Expression != null) {
                    expression = result.Expression.Clone() as Expression;
                }
                // new implicit variable
                ImplicitVariable implicitVariable = elementBuilder.BuildImplicitVariable(result.Name, expression);
                implicitVariable.SetParent(result.Parent);
                if (result.PreviousVariable != null) {
                    implicitVariable.SetPreviousVariable(result.PreviousVariable.Clone() as Variable);
                }
                if (result.NextVariable != null) {
                    implicitVariable.SetNextVariable(result.NextVariable.Clone() as Variable);
                }
                implicitVariable.SetRange(result.Range);
                implicitVariable.NameRange = result.NameRange;
                initializer = implicitVariable;
            }
            return result;
        }

        /// <summary>
        /// Null means the type did not resolve, and it counts as not disposable. The form flag is
        /// written before the disposability result, so even a non-disposable type leaves its form
        /// status in _IsWindowsForm.
        /// </summary>
        private bool IsDisposableType(ITypeElement type) {
            if (type == null) {
                return false;
            }
            _IsWindowsForm = type.Is("System.Windows.Forms.Form");
            return type.Is(STR_SystemIDisposable);
        }

        /// <summary>
        /// Implicit variables have no written type, so the type comes from resolving the
        /// initializer expression. Explicit ones resolve their declared type reference. A missing
        /// or unresolvable type ends up false through IsDisposableType.
        /// </summary>
        private bool IsDisposableVariable(InitializedVariable variable) {
            if (variable == null) {
                return false;
            }
            ITypeElement variableType = null;
            if (variable is ImplicitVariable) {
                Expression initializerExpression = (variable as ImplicitVariable).Expression;
                if (initializerExpression != null) {
                    variableType = initializerExpression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                }
            }
            else {
                if (variable.MemberTypeReference == null) {
                    return false;
                }
                variableType = variable.MemberTypeReference.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            }
            bool result = IsDisposableType(variableType);
            return result;
        }

        /// <summary>
        /// Used only when a selection exists. The selected span runs from the first to the last
        /// selected node, and any reference to the variable outside it blocks the refactoring,
        /// because that use would end up outside the using block. Null or empty inputs give false.
        /// </summary>
        private bool ReferencesExistOutsideOfSelection(InitializedVariable variable, LanguageElementCollection selectedNodes) {
            if ((variable == null) || (selectedNodes == null) || (selectedNodes.Count == 0)) {
                return false;
            }
            LanguageElementCollection references = GetVariableReferences(variable);
            if (references == null) {
                return false;
            }
            SourceRange selectionRange = GetSelectedNodesRange(selectedNodes);
            foreach (LanguageElement reference in references) {
                if (!selectionRange.Contains(reference.Range)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the reference sits directly in an assignment as its left side, matched by name
        /// and by start range, e.g. `stream = other;` for the variable stream. A reference on the
        /// right side fails the range comparison.
        /// </summary>
        private bool VariableIsReassigned(InitializedVariable variable, IElement reference) {
            if ((variable == null) || (reference == null)) {
                return false;
            }
            IAssignmentStatement assignment = reference.Parent as IAssignmentStatement;
            if (assignment == null) {
                return false;
            }
            IExpression leftExpression = assignment.LeftSide;
            bool result = (leftExpression != null) && (leftExpression.Name == variable.Name) && (leftExpression.FirstRange == reference.FirstRange);
            return result;
        }

        /// <summary>
        /// Detects the variable being copied into another unqualified local, e.g. `outer = reader;`
        /// inside an if block where outer is also used outside that block; the caller rejects such
        /// aliasing. Variables whose nearest parenting statement is the member or accessor itself
        /// are not checked.
        /// </summary>
        private bool HasAssignmentsOutsideParentingStatement(InitializedVariable variable, IElement reference) {
            if ((variable == null) || (reference == null)) {
                return false;
            }
            LanguageElement parentingStatement = variable.GetParentParentingStatement();
            if ((parentingStatement == null) || (parentingStatement is Member) || (parentingStatement is Accessor)) {
                return false;
            }
            LanguageElement memberScope = variable.GetParentMethodOrAccessor();
            IAssignmentStatement referenceAssignment = reference.GetParent(LanguageElementType.AssignmentStatement) as IAssignmentStatement;
            if (referenceAssignment == null) {
                return false;
            }
            Assignment assignment = referenceAssignment.ToLanguageElement() as Assignment;
            if (assignment == null) {
                return false;
            }
            // The reference must lie in the assigned expression (the right side); the left-side
            // case is covered by VariableIsReassigned.
            if (!assignment.Expression.Range.Contains(reference.FirstNameRange)) {
                return false;
            }
            Expression leftExpression = assignment.LeftSide;
            // Qualified targets such as `this.cache` or `holder.Value` are not followed to a
            // declaration here and yield false.
            if ((leftExpression is IHasQualifier) && ((leftExpression as IHasQualifier).Qualifier != null)) {
                return false;
            }
            // Declaration of the assignment target; without one, there is nothing whose references
            // can be compared.
            LanguageElement leftExpressionDeclaration = leftExpression.GetDeclaration(true) as LanguageElement;
            if (leftExpressionDeclaration == null) {
                return false;
            }
            bool result = HasReferencesOutsideParentingStatement(memberScope, parentingStatement, leftExpressionDeclaration);
            return result;
        }

        /// <summary>
        /// Searches every reference to the declaration inside memberScope and returns true as soon
        /// as one name range falls outside parentingStatement's range. Missing inputs or no
        /// references give false.
        /// </summary>
        private bool HasReferencesOutsideParentingStatement(LanguageElement memberScope, LanguageElement parentingStatement, LanguageElement declaration) {
            if ((memberScope == null) || (parentingStatement == null) || (declaration == null)) {
                return false;
            }
            IElementCollection references = declaration.FindAllReferences(memberScope);
            if ((references == null) || (references.Count == 0)) {
                return false;
            }
            foreach (IElement reference in references) {
                if (!parentingStatement.Range.Contains(reference.FirstNameRange)) {
                    return true;
                }
            }
            return false;
        }

        private bool IsStoredInAFieldOrProperty(IElement reference) {
            if (reference == null) {
                return false;
            }
            IAssignmentStatement assignment = reference.Parent as IAssignmentStatement;
            if (assignment == null) {
                return false;
            }
            IExpression leftExpression = assignment.LeftSide;
            if (leftExpression == null) {
                return false;
            }
            IElement declaration = leftExpression.GetDeclaration();
            bool result = (declaration is IFieldElement) || (declaration is IPropertyElement);
            return result;
        }

        /// <summary>
        /// Only meaningful right after IsDisposableType has flagged a form type. True when the
        /// reference's parent is a method call or method reference named exactly Show, e.g.
        /// `dialog.Show();`. A modeless form shown this way returns at once, so a using block would
        /// dispose it while it is still open.
        /// </summary>
        private bool IsWindowsFormShowMethodCalled(IElement reference) {
            if (!_IsWindowsForm) {
                return false;
            }
            if (reference == null) {
                return false;
            }
            IElement referenceParent = reference.Parent;
            bool result = ((referenceParent is IMethodReferenceExpression) || (referenceParent is IMethodCallStatement) || (referenceParent is IMethodCallExpression)) && (referenceParent.Name == "Show");
            return result;
        }

        /// <summary>
        /// Applies to any type. The parent must be a method call or method reference whose name
        /// begins with Show but is not ShowDialog, which is compared ignoring case when the active
        /// language is case insensitive. So `x.Show()` and `x.ShowPopup()` return true, while
        /// `x.ShowDialog()` returns false.
        /// </summary>
        private bool ShowMethodIsCalledOnTheReference(IElement reference) {
            if (reference == null) {
                return false;
            }
            IElement referenceParent = reference.Parent;
            if ((!(referenceParent is IMethodCallExpression)) && (!(referenceParent is IMethodCallStatement)) && (!(referenceParent is IMethodReferenceExpression))) {
                return false;
            }
            string referenceParentName = referenceParent.Name;
            bool result = referenceParentName.StartsWith("Show") && (string.Compare(referenceParentName, "ShowDialog", !(CodeRush.Language.IsCaseSensitive)) != 0);
            return result;
        }

        /// <summary>
        /// Only the collection's final entry is examined, e.g. `menu.Init(); menu.ShowAt(p);` is
        /// rejected through ShowAt. A null or empty collection gives false.
        /// </summary>
        private bool ShowMethodIsCalledOnTheLastReference(IElementCollection references) {
            if ((references == null) || (references.Count == 0)) {
                return false;
            }
            int maxIndex = references.Count - 1;
            IElement lastReference = references[maxIndex];
            return ShowMethodIsCalledOnTheReference(lastReference);
        }

        /// <summary>
        /// Only direct children of the file's region root are compared, so a nested region counts
        /// through its outer region. Any overlap with a non-empty embed range returns true, which
        /// makes the refactoring unavailable.
        /// </summary>
        private bool IntersectsWithRegions(SourceFile sourceFile, SourceRange nodesToEmbedRange) {
            if (sourceFile == null) {
                return false;
            }
            if (nodesToEmbedRange.IsEmpty) {
                return false;
            }
            RegionDirective rootRegion = sourceFile.RegionRootNode;
            if (rootRegion == null) {
                return false;
            }
            foreach (RegionDirective region in rootRegion.Nodes) {
                if (nodesToEmbedRange.Intersects(region.Range)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With a selection, the method call statement must be selected exactly. With only a caret,
        /// the caret must fall inside the `new` expression, so a caret on `Run` in `new
        /// Foo().Run();` does not qualify.
        /// </summary>
        private bool IsValidMethodCallSelection(bool selectionExists, SourceRange methodCallRange, SourceRange objectCreationRange, SourceRange selectionRange, SourcePoint caret) {
            if (selectionExists) {
                return methodCallRange == selectionRange;
            }
            // The caret inside the "new" expression.
            return objectCreationRange.Contains(caret);
        }

        /// <summary>
        /// Caret-free overload used when gathering parts for preview and apply; it passes no
        /// selection and an empty caret.
        /// </summary>
        private bool IsValidUndisposedObjectCreation(LanguageElement active) {
            return IsValidUndisposedObjectCreation(active, false, SourceRange.Empty, SourcePoint.Empty);
        }

        private bool IsValidUndisposedObjectCreation(LanguageElement active, bool selectionExists, SourceRange selectionRange, SourcePoint caret) {
            // Accepts the creation expression itself or any element inside it, such as its type
            // name or an argument.
            ObjectCreationExpression objectCreation = active as ObjectCreationExpression;
            if (objectCreation == null) {
                objectCreation = active.GetParent(LanguageElementType.ObjectCreation) as ObjectCreationExpression;
                if (objectCreation == null) {
                    return false;
                }
                // When the creation is reached from inside, one that starts where an enclosing
                // method call expression starts is that call's leading qualifier, e.g. `new
                // Foo().Run()`. Those cases are left to IsUndisposedMethodCall.
                LanguageElement objectCreationParent = active.GetParent(LanguageElementType.MethodCallExpression);
                if ((objectCreationParent != null) && (objectCreation.Range.Start == objectCreationParent.Range.Start)) {
                    return false;
                }
            }
            // A creation that initializes a declaration belongs to the variable case. What remains
            // must be the Source of a reference expression, as in `new Foo().Name`, where the
            // object is used once and then dropped.
            IElement objectCreationParent2 = objectCreation.Parent;
            if (objectCreationParent2 is IVariableDeclarationStatement) {
                return false;
            }
            IReferenceExpression referenceExpressionParent = objectCreationParent2 as IReferenceExpression;
            if ((referenceExpressionParent == null) || (referenceExpressionParent.Source != objectCreation)) {
                return false;
            }
            // Non-disposable and Task types end the check; IsDisposableObjectCreation also
            // refreshes _IsWindowsForm for the created type.
            if (!IsDisposableObjectCreation(objectCreation)) {
                return false;
            }
            if (IsTaskType(objectCreation.ObjectType)) {
                return false;
            }
            return true;
        }

        private bool IsDisposableObjectCreation(ObjectCreationExpression objectCreation) {
            if (objectCreation == null) {
                return false;
            }
            // Resolves the creation expression to the created type. Failed resolution gives null,
            // which IsDisposableType treats as not disposable.
            ITypeElement objectCreationType = objectCreation.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            bool result = IsDisposableType(objectCreationType);
            return result;
        }

        private Expression GetLastQualifier(IWithSource withSource) {
            // Follows Source links down the chain and returns the Source of the deepest element
            // that still exposes one. For `new Foo().Open().Read()` starting at Read, the walk
            // passes Open and ends on `new Foo()`, provided the creation itself does not continue
            // the chain.
            Expression result = null;
			while (withSource != null) {
                result = withSource.Source as Expression;
				withSource = withSource.Source as IWithSource;
			}
			return result;
        }

        private bool IsUndisposedMethodCall(LanguageElement active, bool selectionExists, SourceRange selectionRange, SourcePoint caret) {
            if (active == null) {
                return false;
            }
            // Handles a statement whose call chain starts with a `new` expression, e.g. `new
            // Foo().Run();`. The statement or variable enclosing the active element must be a
            // MethodCall.
            MethodCall methodCall = active.GetParentStatementOrVariable() as MethodCall;
            if (methodCall == null) {
                return false;
            }
            ObjectCreationExpression objectCreation = GetLastQualifier(methodCall) as ObjectCreationExpression;
            if (objectCreation == null) {
                return false;
            }
            if (!IsValidMethodCallSelection(selectionExists, methodCall.Range, objectCreation.Range, selectionRange, caret)) {
                return false;
            }
            // The disposability test must come before IsWindowsFormShowMethodCalled, because it is
            // what sets _IsWindowsForm for the created type.
            if (!IsDisposableObjectCreation(objectCreation)) {
                return false;
            }
            // Both Show tests look at the creation's parent, i.e. the first call applied to the
            // new object, so `new Form1().Show();` is rejected.
            if (IsWindowsFormShowMethodCalled(objectCreation)) {
                return false;
            }
            if (ShowMethodIsCalledOnTheReference(objectCreation)) {
                return false;
            }
            if (IsTaskType(objectCreation.ObjectType)) {
                return false;
            }
            return true;
        }

        private bool IsValidInitializedVariableSelection(bool selectionExists, SourceRange range, SourceRange nameRange, SourceRange selectionRange, SourcePoint caret, LanguageElementCollection selectedNodes) {
            if (selectionExists) {
                // With a selection, either the variable name alone is selected or the selection
                // holds whole nodes.
                return ((nameRange == selectionRange) || ((selectedNodes != null) && (selectedNodes.Count != 0)));
            }
            // Without a selection, the caret must be inside the name or exactly at the
            // declaration's start. For example, a caret in the middle of the type name of `Foo f =
            // new Foo();` fails, but one before its first character passes.
            return ((nameRange.Contains(caret)) || (caret == range.Start));
        }

        private bool IsEventSubscription(IElement reference) {
            if (reference == null) {
                return false;
            }
            // Takes the nearest enclosing assignment, not only the direct parent, and resolves its
            // left side. A delegate element there, as with an event subscription, means the object
            // stays referenced beyond the block, so the caller rejects it.
            IAssignmentStatement assignment = reference.GetParent(LanguageElementType.AssignmentStatement) as IAssignmentStatement;
            if (assignment == null) {
                return false;
            }
            bool result = (ParserServices.SourceTreeResolver.ResolveExpression(assignment.LeftSide) is IDelegateElement);
            return result;
        }

        private bool IsUsedInsideInitializerExpression(IElement reference) {
            IElement referenceParent = reference.Parent;
            // True when the reference is a direct element of an array initializer such as `{
            // reader, writer }`, where the object escapes into the array.
            if ((referenceParent != null) && (referenceParent.ElementType == LanguageElementType.ArrayInitializerExpression)) {
                return true;
            }
            return false;
        }

        private bool IsUndisposedInitializedVariable(LanguageElement active, SourceRange selectionRange, SourcePoint caret, bool selectionExists) {
            // Selected nodes are recomputed here. They are empty for a caret and null when the
            // selection cuts through a statement.
            LanguageElementCollection selectedNodes = GetSelectedNodes(active, selectionRange);
            LanguageElement initializer;
            InitializedVariable variable = GetInitializedVariable(active, selectionRange, selectedNodes, out initializer);
            if (variable == null) {
                return false;
            }
            // Only locals qualify, and declarations that are part of a declaration list are
            // rejected as well.
            if (!variable.IsLocal) {
                return false;
            }
            if (variable.IsInDeclarationList) {
                return false;
            }
            if (IsTaskType(variable.MemberTypeReference)) {
                return false;
            }
            // Basic code is rejected when the host environment version is below the 2008 level.
            if (CodeRush.Language.IsBasic && CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2008)) {
                return false;
            }
            // A variable declared in the header of an existing using statement is already disposed
            // by that statement.
            LanguageElement variableParent = variable.Parent;
            if (variableParent is UsingStatement) {
                if (variableParent.HasInDetails(variable)) {
                    return false;
                }
            }
            if (!IsValidInitializedVariableSelection(selectionExists, variable.Range, variable.NameRange, selectionRange, caret, selectedNodes)) {
                return false;
            }
            // Disposability is checked here, before the reference loop, so _IsWindowsForm reflects
            // this variable's type when IsWindowsFormShowMethodCalled runs.
            if (!IsDisposableVariable(variable)) {
                return false;
            }
            if (selectionExists && ReferencesExistOutsideOfSelection(variable, selectedNodes)) {
                return false;
            }
            // All references in the enclosing method, property or event are scanned. A single one
            // that is shown as a form, reassigned, aliased outside its block, placed in an array
            // initializer, used in a delegate assignment or returned rules the refactoring out.
            LanguageElement memberScope = variable.GetParentMethodOrPropertyOrEvent();
            IElementCollection variableReferences = variable.FindAllReferences(memberScope);
            foreach (IElement referece in variableReferences) {
                if (IsWindowsFormShowMethodCalled(referece)) {
                    return false;
                }
                if (VariableIsReassigned(variable, referece)) {
                    return false;
                }
                if (HasAssignmentsOutsideParentingStatement(variable, referece)) {
                    return false;
                }
                if (IsUsedInsideInitializerExpression(referece)) {
                    return false;
                }
                if (IsEventSubscription(referece)) {
                    return false;
                }
                if (IsUsedInReturn(referece)) {
                    return false;
                }
            }
            // Separately, a Show-prefixed call other than ShowDialog on the final reference
            // rejects the variable, whatever its type.
            if (ShowMethodIsCalledOnTheLastReference(variableReferences)) {
                return false;
            }
            // Computes the same nodes that apply would wrap, and refuses when their span overlaps
            // a region.
            LanguageElementCollection nodesToEmbed = GetEmbeddingNodes(active, selectionRange);
            SourceRange nodesToEmbedRange = GetSelectedNodesRange(nodesToEmbed);
            if (IntersectsWithRegions(active.FileNode, nodesToEmbedRange)) {
                return false;
            }
            return true;
        }

        private bool IsTaskType(TypeReferenceExpression type) {
            if (type == null) {
                return false;
            }
            // Resolves the type reference to its declaration and tests it against
            // System.Threading.Tasks.Task; null or unresolved types give false.
            ITypeElement typeDeclaration = type.GetDeclaration() as ITypeElement;
            bool result = (typeDeclaration != null) && (typeDeclaration.Is("System.Threading.Tasks.Task"));
            return result;
        }

        private bool IsValidExpression(Expression expression) {
            if (expression is IMethodCallExpression) {
                return false;
            }
            ITypeCastExpression typeCastExpression = expression as ITypeCastExpression;
            if ((typeCastExpression != null) && (typeCastExpression.Target != null) && (typeCastExpression.Target is IMethodCallExpression)) {
                return false;
            }
            IConditionalTypeCast conditionalTypeCast = expression as IConditionalTypeCast;
            if ((conditionalTypeCast != null) && (conditionalTypeCast.LeftSide != null) && (conditionalTypeCast.LeftSide is IMethodCallExpression)) {
                return false;
            }
            return true;
        }

        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            LanguageElement element = ea.Element;
            if (element == null) {
                return RefactoringAvailability.NotAvailable;
            }
            bool selectionExists = ea.SelectionExists;
            SourceRange selectionRange = ea.SelectionRange;
            SourcePoint caret = ea.Caret;
            // The detectors run in a fixed order and the first success wins: declared variable,
            // then a method-call chain starting with `new`, then a standalone `new` used through a
            // member.
            if (IsUndisposedInitializedVariable(element, selectionRange, caret, selectionExists)) {
                return RefactoringAvailability.Available;
            }
            if (IsUndisposedMethodCall(element, selectionExists, selectionRange, caret)) {
                return RefactoringAvailability.Available;
            }
            if (IsValidUndisposedObjectCreation(element, selectionExists, selectionRange, caret)) {
                return RefactoringAvailability.Available;
            }
            return RefactoringAvailability.NotAvailable;
        }

		private void AddNodesFromSelectedVariables(LanguageElementCollection result, LanguageElement scope, SourcePoint variableRangeEnd) {
			if ((result == null) || (scope == null)) {
				return;
			}
			// For each variable declaration already in result, and each assignment whose
			// unqualified target is declared as a Variable, pulls in the following scope
			// statements up to that variable's last reference. So if the wrapped code declares
			// `int n = r.Count;` and n is used three statements later, those statements are
			// embedded too and n stays in scope.
			foreach (LanguageElement element in result) {
				Variable variable = null;
				if (element is Variable) {
					variable = element as Variable;
				}
				else if (element is Assignment) {
					Expression leftSide = (element as Assignment).LeftSide;
					if ((leftSide is IHasQualifier) && ((leftSide as IHasQualifier).Qualifier == null)) {
						variable = leftSide.GetDeclaration(true) as Variable;
					}
				}
				if (variable != null) {
					AddNodesFromVariableReferences(result, scope, variable, variableRangeEnd);
				}
			}
		}

		private void AddNodesFromVariableReferences(LanguageElementCollection result, LanguageElement scope, Variable variable, SourcePoint sourceVariableEnd) {
			if ((result == null) || (scope == null) || (variable == null)) {
				return;
			}
            LanguageElementCollection variableReferences = GetVariableReferences(scope, variable);
			if ((variableReferences == null) || (variableReferences.Count == 0)) {
				return;
			}
			// Only the last reference matters: everything between the declaration and it is
			// embedded, and nodes already in result are skipped.
			SourceRange variableReferencesRange = variableReferences[variableReferences.Count - 1].Range;
			for (int i = 0; i < scope.NodeCount; i++) {
				LanguageElement element = scope.Nodes[i] as LanguageElement;
                SourceRange elementRange = element.Range;
				if ((elementRange.Start > sourceVariableEnd) && (!result.Contains(element))) {
					if ((elementRange.End <= variableReferencesRange.End) || (elementRange.Contains(variableReferencesRange.End))) {
						result.Add(element);
					}
					else if (element.CompletesPrevious) {
						result.Add(element);
					}
					else {
						break;
					}
				}
			}
		}

        private void AddUsingStatementNodes(UsingStatement usingStatement, LanguageElementCollection nodes, string initializerName, bool skipFirstNode) {
            if ((usingStatement == null) || (nodes == null)) {
                return;
            }
            // Copies nodes into the using body as clones that keep their regions. skipFirstNode
            // drops the first entry, which is the declaration that became the using's initializer.
            ElementCloneOptions cloneOptions = new ElementCloneOptions();
            cloneOptions.CloneRegions = true;
            for (int i = (skipFirstNode ? 1 : 0); i < nodes.Count; i++) {
                LanguageElement node = nodes[i].Clone(cloneOptions) as LanguageElement;
                if (node is UsingStatement) {
                    UsingStatement includedUsing = (UsingStatement)node;
                    LanguageElementCollection includedUsingInitializers = includedUsing.Initializers;
                    // A nested using whose only initializer is a plain reference to
                    // initializerName is flattened, and its body is inlined recursively. For
                    // example, an inner `using (reader) { Read(); }` becomes just `Read();`,
                    // because the outer using already disposes reader.
                    if ((includedUsingInitializers != null) && (includedUsingInitializers.Count == 1) && (includedUsingInitializers[0] is ElementReferenceExpression) && (((ElementReferenceExpression)includedUsingInitializers[0]).Name == initializerName)) {
                        LanguageElementCollection nodesToEmbed = new LanguageElementCollection();
                        foreach (LanguageElement k in includedUsing.Nodes) {
                            nodesToEmbed.Add(k);
                        }
                        AddUsingStatementNodes(usingStatement, nodesToEmbed, initializerName, false);
                    }
                    else {
                        usingStatement.AddNode(node);
                    }
                }
                else if (ElementContainsCompilerDirectives(nodes[i])) {
                    // Statements that contain compiler directives are inserted as raw source text
                    // taken from the original node, so the directive lines are carried over word
                    // for word.
                    SnippetCodeElement snippetElement = new SnippetCodeElement(GetNodeCode(nodes[i]));
                    usingStatement.AddNode(snippetElement);
                }
                else {
                    usingStatement.AddNode(node);
                }
            }
        }

        private string GetNodeCode(LanguageElement element) {
            if (element == null) {
                return string.Empty;
            }
            // Returns the document text for elements with a source range and generates code for
            // elements whose range is empty. With no active document the result is empty, even for
            // generated elements.
            TextDocument document = TextDocument.Active;
            if (document == null) {
                return string.Empty;
            }
            if (element.Range.IsEmpty) {
                return CodeRush.Language.GenerateElement(element);
            }
            else {
                return document.GetText(element.Range);
            }
        }

        private bool ElementContainsCompilerDirectives(LanguageElement element) {
            if (element == null) {
                return false;
            }

            // True when any compiler directive of the element's file lies inside the element;
            // elements without a file give false.
            SourceFile fileNode = element.FileNode;
            if (fileNode == null) {
                return false;
            }

            foreach (CompilerDirective compilerDirective in fileNode.CompilerDirectives) {
                if (element.Contains(compilerDirective.Range)) {
                    return true;
                }
            }
            return false;
        }

        private LanguageElementCollection GetEmbeddingNodes(LanguageElement active, SourceRange selectionRange) {
            if (active == null) {
                return LanguageElementCollection.Empty;
            }
            // A real selection that is not exactly the element's name embeds the selected nodes,
            // which may be null if the selection splits a statement. A caret, or a selection of
            // just the name, embeds the variable plus the statements that depend on it.
            if (!selectionRange.IsEmpty && !selectionRange.IsPoint && (active.NameRange != selectionRange)) {
                return GetSelectedNodes(active, selectionRange);
            }
            else {
                return GetVariableWithReferencesNodes(active);
            }
        }

        private LanguageElement GetParentingStatementParent(LanguageElement active, SourceRange selectionRange) {
            if (active == null) {
                return null;
            }
            // Finds the container whose children the selection is measured against. That is the
            // active element itself if it is a parenting statement, method, property or accessor
            // and the selection holds nothing else but whitespace; otherwise it is the nearest
            // such ancestor. Reaching the file or the top returns null.
            LanguageElement parent = active;
            if (((parent is ParentingStatement) || (parent is Method) || (parent is Property) || (parent is PropertyAccessor)) && (!SelectionContainsOtherElements(active, selectionRange))) {
                return parent;
            }
            do {
                parent = parent.Parent;
                if ((parent == null) || (parent is SourceFile)) {
                    return null;
                }
            }
            while ((!(parent is ParentingStatement)) && (!(parent is Method)) && (!(parent is Property)) && (!(parent is PropertyAccessor)));
            return parent;
        }

        private LanguageElementCollection GetSelectedNodes(LanguageElement active, SourceRange selectionRange) {
            LanguageElementCollection selectedNodes = new LanguageElementCollection();
            if (active == null) {
                return selectedNodes;
            }
            if ((selectionRange.IsEmpty) || (selectionRange.IsPoint)) {
                return selectedNodes;
            }
            // Collects the container's children that lie entirely within the selection; children
            // fully outside it are ignored. A missing container gives null. So does a child that
            // starts inside and ends outside, or the reverse, e.g. a selection ending midway
            // through a multi-line if statement.
            LanguageElement parent = GetParentingStatementParent(active, selectionRange);
            if (parent == null) {
                return null;
            }
            for (int i = 0; i < parent.NodeCount; i++) {
                LanguageElement node = parent.Nodes[i] as LanguageElement;
                if (node == null) {
                    continue;
                }
                SourcePoint nodeStart = node.Range.Start;
                SourcePoint nodeEnd = node.Range.End;
                if (selectionRange.Contains(nodeStart) && selectionRange.Contains(nodeEnd)) {
                    selectedNodes.Add(node);
                }
                if ((selectionRange.Contains(nodeStart) && (!selectionRange.Contains(nodeEnd))) || ((!selectionRange.Contains(nodeStart)) && (selectionRange.Contains(nodeEnd)))) {
                    return null;
                }
            }
            return selectedNodes;
        }

        private SourceRange GetSelectedNodesRange(LanguageElementCollection selectedNodes) {
            if ((selectedNodes == null) || (selectedNodes.Count == 0)) {
                return SourceRange.Empty;
            }
            // Span from the first node's start to the last node's end, relying on the collection
            // being in source order. Null, empty or null-edged collections give SourceRange.Empty.
            LanguageElement selectedNodeStart = selectedNodes[0];
            LanguageElement selectedNodeEnd = selectedNodes[selectedNodes.Count - 1];
            if ((selectedNodeStart == null) || (selectedNodeEnd == null)) {
                return SourceRange.Empty;
            }
            SourceRange result = new SourceRange(selectedNodeStart.Range.Start, selectedNodeEnd.Range.End);
            return result;
        }

        private string GetUsingStatementCode(InitializedVariable variable, LanguageElementCollection embedNodes, LanguageElement initializer, bool isPreview) {
            // Builds the preview text from the syntax tree alone; the document is not changed.
            // Returns empty when any input is null.
            if ((variable == null) || (embedNodes == null) || (initializer == null)) {
                return string.Empty;
            }
			if (variable != null) {
				// Clones get their original parents back, so code generation still sees the
				// surrounding context while the live tree stays unaltered. When the initializer is
				// the variable itself, one clone serves both roles.
				if (variable == initializer) {
					LanguageElement parent = variable.Parent;
					variable = variable.Clone() as InitializedVariable;
					variable.SetParent(parent);
					initializer = variable;
				}
				else {
					LanguageElement variableParent = variable.Parent;
					variable = variable.Clone() as InitializedVariable;
					variable.SetParent(variableParent);
					if (initializer != null) {
						LanguageElement parent = initializer.Parent;
						initializer = initializer.Clone() as LanguageElement;
						initializer.SetParent(parent);
					}
                }
			}
            // The initializer goes into both Initializers and the detail nodes. The remaining
            // embedded nodes follow as the body, with the first one (the original declaration)
            // skipped.
            UsingStatement usingStatement = new UsingStatement();
            usingStatement.HasBlock = true;
            usingStatement.Initializers.Add(initializer);
            usingStatement.AddDetailNode(initializer);
            AddUsingStatementNodes(usingStatement, embedNodes, initializer.Name, true);
            // The cleanup order matters. Removing Dispose calls on the variable can empty a
            // finally block, RemoveEmptyFinallyBlock then unwraps a try/finally pair, and
            // RemoveTryBlockIfNeeded unwraps any try left as the last child.
            RemoveIDisposableCall(usingStatement.Nodes, variable.Name);
            RemoveEmptyFinallyBlock(usingStatement);
            RemoveTryBlockIfNeeded(usingStatement);
            // Previews of bodies with more than three nodes show a placeholder comment instead of
            // the full code.
            if (isPreview && usingStatement.NodeCount > 3) {
                usingStatement.RemoveAllNodes();
                Comment placeholder = new Comment();
                placeholder.Name = "Code goes here...";
                usingStatement.AddNode(placeholder);
            }
            string generatedCode = CodeRush.Language.GenerateElement(usingStatement);
            // Joins a closing parenthesis that generation placed on its own line to the one above
            // it: `)` newline `)` newline becomes `))` newline.
            generatedCode = generatedCode.Replace(")\r\n)\r\n", "))\r\n");
            // The caret marker leads the text so the caret lands at the start; the preview handler
            // strips it again with RemoveTagsForPreview.
            string result = TextCommands.Caret + CodeRush.StrUtil.RemoveLastLineTerminator(generatedCode);
            return result;
        }

        private void RemoveTryBlockIfNeeded(UsingStatement usingStatement) {
            if (usingStatement == null) {
                return;
            }
            // When the using body ends with a try statement, the try is removed and clones of its
            // children are appended to the body. They go through AddUsingStatementNodes with a
            // null name, so no nested using is flattened.
            Try tryElement = usingStatement.LastChild as Try;
            if (tryElement == null) {
                return;
            }
            LanguageElementCollection nodesToRestore = new LanguageElementCollection();
            ElementCloneOptions cloneOptions = new ElementCloneOptions();
            cloneOptions.CloneRegions = true;
            for (int i = 0; i < tryElement.Nodes.Count; i++) {
                LanguageElement currentElement = tryElement.Nodes[i] as LanguageElement;
                if (currentElement != null) {
                    nodesToRestore.Add(currentElement.Clone(cloneOptions));
                }
            }
            usingStatement.RemoveNode(tryElement);
            if ((nodesToRestore != null) && (nodesToRestore.Count > 0)) {
                AddUsingStatementNodes(usingStatement, nodesToRestore, null, false);
            }
        }

        private LanguageElementCollection GetVariableReferences(Variable variable) {
            if (variable == null) {
                return LanguageElementCollection.Empty;
            }
            // Searches references in the variable's enclosing method, property or event.
            LanguageElement scope = variable.GetParentMethodOrPropertyOrEvent();
            return GetVariableReferences(scope, variable);
        }

        private LanguageElementCollection GetVariableReferences(LanguageElement scope, Variable variable) {
            if ((scope == null) || (variable == null)) {
                return LanguageElementCollection.Empty;
            }
            // A lambda is too narrow a scope, so the search widens to the member that contains it.
            if (scope is LambdaExpression) {
                scope = scope.GetParentMethodOrPropertyOrEvent();
            }
            ReferenceSearcher referenceSearcher = new ReferenceSearcher();
            LanguageElementCollection scopeReferences = referenceSearcher.FindReferences(scope, variable);
            return scopeReferences;
        }

        private LanguageElementCollection GetVariableWithReferencesNodes(LanguageElement active) {
            // Builds the default embedding set: the variable first, then the statements in its
            // scope up to its last reference, then further statements needed by variables declared
            // among them. The scope is the nearest of the enclosing parenting statement, anonymous
            // expression, parent block or member.
            LanguageElementCollection nodesToEmbed = new LanguageElementCollection();
            if (active == null) {
                return nodesToEmbed;
            }
            InitializedVariable nodeVariable = GetActiveVariable(active);
            if (nodeVariable == null) {
                return nodesToEmbed;
            }
            nodesToEmbed.Add(nodeVariable);
            LanguageElement scope = nodeVariable.GetParentParentingStatement();
            if (scope == null) {
                scope = nodeVariable.GetParentAnonymousExpression();
            }
            if (scope == null) {
                scope = nodeVariable.Parent as Block;
            }
            if (scope == null) {
                scope = nodeVariable.GetParentMethodOrPropertyOrEvent();
            }
            // Both calls consider only statements that start after the declaration ends.
            SourcePoint variableRangeEnd = nodeVariable.Range.End;
            AddNodesFromVariableReferences(nodesToEmbed, scope, nodeVariable, variableRangeEnd);
            AddNodesFromSelectedVariables(nodesToEmbed, scope, variableRangeEnd);
            return nodesToEmbed;
        }

        private bool IsDisposeCallExistsInNodes(NodeList nodes, string varName, out LanguageElement statement) {
            statement = null;
            if ((nodes == null) || (nodes.Count == 0)) {
                return false;
            }
            NodeList innerNodes = nodes;
            foreach (LanguageElement element in innerNodes) {
                // Depth-first search for a Dispose method reference whose qualifier mentions
                // varName; statement receives the enclosing statement. If that statement is the
                // only child of a parenting statement, the parent is taken instead, so `if (r !=
                // null) r.Dispose();` is removed whole. The first match ends the search.
                if ((element is MethodReferenceExpression) && (element.Name == "Dispose") && (IsValidQualifier(((IHasQualifier)(element)).Qualifier, varName))) {
                    statement = element.GetParentStatementOrVariable();
                    if ((statement.Parent is ParentingStatement) && ((statement.Parent as ParentingStatement).NodeCount == 1)) {
                        statement = statement.Parent;
                    }
                    return true;
                }
                else if (IsElementContainDisposeCall(element, varName, out statement)) {
                    return true;
                }
            }
            return false;
        }

        private bool IsElementContainDisposeCall(LanguageElement element, string varName, out LanguageElement statement) {
            statement = null;
            if (element == null) {
                return false;
            }
            // Searches both the child nodes and the detail nodes.
            if (!IsDisposeCallExistsInNodes(element.Nodes, varName, out statement) && !IsDisposeCallExistsInNodes(element.DetailNodes, varName, out statement)) {
                return false;
            }
            return true;
        }

        private bool IsValidQualifier(LanguageElement element, string varName) {
            // Accepts the qualifier if it or any nested node or detail node carries varName, so a
            // cast such as `((IDisposable)r).Dispose()` also matches. An empty name never matches.
            if ((element == null) || (CodeRush.StrUtil.IsNullOrEmpty(varName))) {
                return false;
            }
            if (element.Name == varName) {
                return true;
            }
            if (IsValidQualifierExist(element.Nodes, varName)) {
                return true;
            }
            if (IsValidQualifierExist(element.DetailNodes, varName)) {
                return true;
            }
            return false;
        }

        private bool IsValidQualifierExist(NodeList nodes, string varName) {
            if (nodes == null) {
                return false;
            }
            for (int i = 0; i < nodes.Count; i++) {
                LanguageElement currElement = (LanguageElement)(nodes[i]);
                if (currElement.Name == varName) {
                    return true;
                }
                if (IsValidQualifierExist(currElement.Nodes, varName)) {
                    return true;
                }
                if (IsValidQualifierExist(currElement.DetailNodes, varName)) {
                    return true;
                }
            }
            return false;
        }

        private void RemoveEmptyFinallyBlock(UsingStatement usingStatement) {
            if (usingStatement == null) {
                return;
            }
            int resultNodeesCount = usingStatement.NodeCount;
            // Handles two shapes that can remain after Dispose removal. A try plus an empty
            // finally is replaced by the try's statements, e.g. `try { Use(r); } finally {
            // r.Dispose(); }` becomes `Use(r);`. For try, catch and an empty finally, the
            // try/catch is kept and only the finally is dropped; other shapes are untouched.
            if ((resultNodeesCount == 2) && (usingStatement.Nodes[0] is Try) && (usingStatement.Nodes[1] is Finally)) {
                if ((usingStatement.Nodes[1] as Finally).NodeCount == 0) {
                    NodeList tryNodes = ((Try)(usingStatement.Nodes[0])).Nodes;
                    LanguageElementCollection elemsToRestore = new LanguageElementCollection();
                    elemsToRestore.AddRange(tryNodes);
                    usingStatement.RemoveAllNodes();
                    usingStatement.AddNodes(elemsToRestore);
                    return;
                }
            }
            else if ((resultNodeesCount == 3) && (usingStatement.Nodes[0] is Try) && (usingStatement.Nodes[1] is Catch) && (usingStatement.Nodes[2] is Finally)) {
                if ((usingStatement.Nodes[2] as Finally).NodeCount == 0) {
                    usingStatement.RemoveNode((LanguageElement)usingStatement.Nodes[2]);
                }
            }
        }

        private void RemoveIDisposableCall(NodeList nodes, string varName) {
            if (nodes == null) {
                return;
            }
            // For each top-level node, the first Dispose statement on varName found inside it is
            // detached from its parent.
            for (int i = 0; i < nodes.Count; i++) {
                LanguageElement element = (LanguageElement)(nodes[i]);
                LanguageElement statement;
                if (IsElementContainDisposeCall(element, varName, out statement)) {
                    if (statement != null) {
                        LanguageElement parent = statement.Parent;
                        if (parent != null) {
                            parent.RemoveNode(statement);
                        }
                    }
                }
            }
        }

        private void ReplaceSelectionWithUsing(TextDocument document, SourceRange nodesRange, string usingCode) {
            if ((document == null) || (usingCode == null) || (nodesRange.IsEmpty)) {
                return;
            }
            document.DeleteText(nodesRange);
            CodeRush.TextExpansions.Insert(document, nodesRange.Start, usingCode, false, true);
        }

        private bool SelectionContainsOtherElements(LanguageElement active, SourceRange selectionRange) {
            if ((active == null) || (selectionRange.IsEmpty)) {
                return false;
            }
            TextDocument text = active.Document as TextDocument;
            if (text == null) {
                return false;
            }
            // Compares the text between the selection start and the element start, and between the
            // element end and the selection end; any non-whitespace means the selection covers
            // more than this element. A selection strictly inside the element returns false early.
            SourceRange docRange = active.Range;
            SourceRange startFragment = new SourceRange(selectionRange.Start, docRange.Start);
            SourceRange endFragment = new SourceRange(docRange.End, selectionRange.End);
            if ((docRange.Start < selectionRange.Start) && (docRange.End > selectionRange.End)) {
                return false;
            }
            string start = text.GetText(startFragment);
            string end = text.GetText(endFragment);
            if ((start.Trim() != string.Empty) || (end.Trim() != string.Empty)) {
                return true;
            }
            return false;
        }

        #region IntroduceUsing
        private void IntroduceUsing(TextDocument document, InitializedVariable variable, LanguageElementCollection nodesToEmbed, SourceRange nodesRange, LanguageElement methodCall, LanguageElement initializer) {
            // Applies the refactoring in two text phases. First, the original range is replaced by
            // a using with a generated initializer and the original source text as its body,
            // placed after the rewritten call if there is one. The document is reparsed so that
            // body becomes real nodes. Then deletions of the duplicated original statement,
            // Dispose calls, an empty finally and a trailing try are applied as one batch. After
            // another reparse, nested usings of the same variable are flattened and the block is
            // formatted.
            if ((document == null) || (variable == null) || (initializer == null)) {
                return;
            }
            string usingCode = GetUsingCode(document, initializer, methodCall, nodesRange);
            ReplaceCode(document, nodesRange, usingCode);
            CodeRush.Source.ParseIfTextChanged(document);
            UsingStatement usingStatement = GetUsingStatement(document, nodesRange);
            if (usingStatement == null) {
                return;
            }
            // Saved because the queued edits lie inside the block and leave its start in place,
            // while the node objects go stale after the reparse.
            SourcePoint usingStatementStart = usingStatement.Range.Start;
			FileChangeCollection changes = new FileChangeCollection();
            DeleteOriginalNode(changes, document, usingStatement, methodCall);
            DeleteIDisposableCall(changes, document, usingStatement, variable.Name);
            DeleteEmptyFinallyBlock(changes, document, usingStatement);
            DeleteTryBlockIfNeeded(changes, document, usingStatement);
            CodeRush.File.ApplyChanges(changes, false, false);
            CodeRush.Source.ParseIfTextChanged(document);
            usingStatement = GetUsingStatement(document, usingStatementStart);
            if (usingStatement == null) {
                return;
            }
            // The change collection is cleared and reused for the flattening pass.
            changes.Clear();
            GetUsingChanges(changes, document, usingStatement.Nodes, variable.Name);
            CodeRush.File.ApplyChanges(changes, false, false);
            document.Format(usingStatement.Range);
        }

        private void GetUsingChanges(FileChangeCollection changes, TextDocument document, NodeList nodesToEmbed, string initializerName) {
            // Recurses through statement children. A nested using whose only initializer is a
            // reference named initializerName is replaced, from its start through its deletion
            // extent, by the text of its block contents.
            for (int i = 0; i < nodesToEmbed.Count; i++) {
                Statement node = nodesToEmbed[i] as Statement;
                if (node != null) {
                    UsingStatement includedUsing = node as UsingStatement;
                    if (includedUsing != null) {
                        LanguageElementCollection includedUsingInitializers = includedUsing.Initializers;
                        if ((includedUsingInitializers != null) && (includedUsingInitializers.Count == 1) && (includedUsingInitializers[0] is ElementReferenceExpression) && (((ElementReferenceExpression)includedUsingInitializers[0]).Name == initializerName)) {
                            string includedUsingCode = document.GetText(includedUsing.BlockCodeRange);
                            changes.Add(new FileChange(document.FullName, GetReplaceRange(includedUsing), includedUsingCode));
                        }
                    }
                    else {
                        GetUsingChanges(changes, document, node.Nodes, initializerName);
                    }
                }
            }
        }

        private SourceRange GetReplaceRange(LanguageElement element) {
            if (element == null) {
                return SourceRange.Empty;
            }
            // Takes the library's deletion range for the element but pins its start to the
            // element's own start, so any text before the element that the deletion range would
            // cover is kept.
            SourceRange elementRange = ElementDeletion.GetDeletionRange(element);
            elementRange.Start = element.Range.Start;
            return elementRange;
        }

        private void ReplaceCode(TextDocument document, SourceRange range, string code) {
            if ((document == null) || (code == null) || (range.IsEmpty)) {
                return;
            }
            // The generated text, including its leading caret marker, is inserted through text
            // expansion rather than plain text insertion.
            document.DeleteText(range);
            CodeRush.TextExpansions.Insert(document, range.Start, code, false, true);
        }

        private void DeleteOriginalNode(FileChangeCollection changes, TextDocument document, UsingStatement usingStatement, LanguageElement node) {
            LanguageElement originalNode = null;
            // The body's first node is the reparsed copy of the original declaration, which
            // duplicates the new initializer. When a rewritten method call was placed first, the
            // original statement holding the `new` expression is the second node instead; that one
            // is deleted.
            if ((usingStatement.Nodes != null) && (usingStatement.Nodes.Count > 0)) {
                originalNode = usingStatement.Nodes[0] as LanguageElement;
            }
            if ((node != null) && (usingStatement.Nodes.Count > 1)) {
                originalNode = usingStatement.Nodes[1] as LanguageElement;
            }
            if (originalNode != null) {
                DeleteNodeAndText(changes, document, originalNode, GetReplaceRange(originalNode));
            }
        }

        private void DeleteNodeAndText(FileChangeCollection changes, TextDocument document, LanguageElement node) {
            if ((document == null) || (node == null) || (node.Parent == null)) {
                return;
            }
            // Overload that deletes the node over the range from GetReplaceRange.
            DeleteNodeAndText(changes, document, node, GetReplaceRange(node));
        }

        private void DeleteNodeAndText(FileChangeCollection changes, TextDocument document, LanguageElement node, SourceRange deletionRange) {
            if ((document == null) || (node == null) || (node.Parent == null)) {
                return;
            }
            // Queues a change that blanks the range and detaches the node from the tree right
            // away. Later steps that count the using's children, such as DeleteEmptyFinallyBlock
            // and DeleteTryBlockIfNeeded, therefore see the shape after this deletion.
            changes.Add(new FileChange(document.FullName, deletionRange, string.Empty));
            if (node.Parent != null) {
                node.Parent.RemoveNode(node);
            }
        }

        private UsingStatement GetUsingStatement(TextDocument document, SourceRange range) {
            // Skips leading whitespace in the replaced range's text and looks up the node at the
            // first real character. For a range starting at offset 0 with eight spaces before
            // `using`, the lookup point is offset 8. Empty or all-whitespace text returns null.
            string code = document.GetText(range);
            int i = 0;
            while (i < code.Length) {
                if (!char.IsWhiteSpace(code[i])) {
                    break;
                }
                i++;
            }
            if (i >= code.Length) {
                return null;
            }
            return GetUsingStatement(document, new SourcePoint(range.Start.Line, range.Start.Offset + i));
        }

        private UsingStatement GetUsingStatement(TextDocument document, SourcePoint point) {
            // The node at the point may be the using itself or something inside it; in the second
            // case the nearest using ancestor is returned.
            LanguageElement element = document.GetNodeAt(point);
            UsingStatement result = element as UsingStatement;
            if (result == null) {
                result = element.GetParent(LanguageElementType.UsingStatement) as UsingStatement;
            }
            return result;
        }

        private string GetUsingCode(TextDocument document, LanguageElement initializer, LanguageElement node, SourceRange nodesRange) {
            // Generates the phase-one text. The initializer clone heads the using, an optional
            // rewritten call comes first in the body, and the original range's text follows
            // unchanged as a snippet block. Returns null when the document or initializer is
            // missing, and ReplaceCode then does nothing.
            if ((document == null) || (initializer == null)) {
                return null;
            }
            LanguageElement initializerClone = initializer.Clone() as LanguageElement;
            UsingStatement usingStatement = new UsingStatement();
            usingStatement.HasBlock = true;
            usingStatement.Initializers.Add(initializerClone);
            usingStatement.AddDetailNode(initializerClone);
            if (node != null) {
                usingStatement.AddNode(node.Clone() as LanguageElement);
            }
            string nodesCode = document.GetText(nodesRange);
            if (!string.IsNullOrEmpty(nodesCode)) {
                usingStatement.AddNode(new SnippetCodeStatementBlock(nodesCode, false));
            }
            string generatedCode = CodeRush.Language.GenerateElement(usingStatement);
            generatedCode = generatedCode.Replace(")\r\n)\r\n", "))\r\n");
            string result = TextCommands.Caret + CodeRush.StrUtil.RemoveLastLineTerminator(generatedCode);
            return result;
        }

        private void DeleteInitializer(FileChangeCollection changes, TextDocument document, UsingStatement usingStatement) {
            if ((document == null) || (usingStatement == null) || (usingStatement.Nodes.Count == 0)) {
                return;
            }
            LanguageElement initializerVariable = usingStatement.Nodes[0] as LanguageElement;
            LanguageElement fakeVariable = initializerVariable.Clone() as LanguageElement;
            fakeVariable.SetRange(initializerVariable.Range);
            fakeVariable.SetParent(initializerVariable.Parent);
            SourceRange deletionRange = GetReplaceRange(fakeVariable);
            DeleteNodeAndText(changes, document, initializerVariable, deletionRange);
        }

        private void DeleteTryBlockIfNeeded(FileChangeCollection changes, TextDocument document, UsingStatement usingStatement) {
            if ((usingStatement == null) || (usingStatement.Nodes.Count == 0)) {
                return;
            }
            // If the using body ends in a try statement, the try is replaced by its own
            // statements, both in the text and in the tree.
            Try tryElement = usingStatement.Nodes[usingStatement.Nodes.Count - 1] as Try;
            if (tryElement == null) {
                return;
            }
            DeleteStatementWithoutNodes(changes, document, usingStatement, tryElement);
        }

        private void DeleteStatementWithoutNodes(FileChangeCollection changes, TextDocument document, UsingStatement usingStatement, Statement statement) {
            if ((document == null) || (usingStatement == null) || (statement == null)) {
                return;
            }
            // Replaces the statement's text with the text spanning its first to last child, and
            // resets the using's tree children to those statements so later steps see the
            // unwrapped shape.
            SourceRange deletionRange = GetReplaceRange(statement);
            LanguageElementCollection elemsToStore = new LanguageElementCollection();
            elemsToStore.AddRange(statement.Nodes);
            usingStatement.RemoveAllNodes();
            usingStatement.AddNodes(elemsToStore);
            SourceRange elemsToStoreRange = GetSelectedNodesRange(elemsToStore);
            string elemsCode = document.GetText(elemsToStoreRange);
            changes.Add(new FileChange(document.FullName, deletionRange, elemsCode));
        }

        private void DeleteEmptyFinallyBlock(FileChangeCollection changes, TextDocument document, UsingStatement usingStatement) {
            if (usingStatement == null) {
                return;
            }
            // Text-change counterpart of RemoveEmptyFinallyBlock for the same two shapes. In the
            // try/finally case the finally is deleted first, which detaches it, and then the try
            // is unwrapped by DeleteStatementWithoutNodes.
            int resultNodeesCount = usingStatement.NodeCount;
            if ((resultNodeesCount == 2) && (usingStatement.Nodes[0] is Try) && (usingStatement.Nodes[1] is Finally)) {
                Finally finallyElement = usingStatement.Nodes[1] as Finally;
                if (finallyElement.NodeCount == 0) {
                    DeleteNodeAndText(changes, document, finallyElement);
                    DeleteStatementWithoutNodes(changes, document, usingStatement, usingStatement.Nodes[0] as Try);
                    return;
                }
            }
            else if ((resultNodeesCount == 3) && (usingStatement.Nodes[0] is Try) && (usingStatement.Nodes[1] is Catch) && (usingStatement.Nodes[2] is Finally)) {
                Finally finallyElement = usingStatement.Nodes[2] as Finally;
                if (finallyElement.NodeCount == 0) {
                    DeleteNodeAndText(changes, document, finallyElement);
                }
            }
        }

        private void DeleteIDisposableCall(FileChangeCollection changes, TextDocument document, UsingStatement usingStatement, string varName) {
            if (usingStatement == null) {
                return;
            }
            // Queues deletion of the first Dispose statement on varName found within each
            // top-level node of the using body.
            for (int i = 0; i < usingStatement.NodeCount; i++) {
                LanguageElement element = (LanguageElement)(usingStatement.Nodes[i]);
                LanguageElement statement;
                if (IsElementContainDisposeCall(element, varName, out statement)) {
                    DeleteNodeAndText(changes, document, statement);
                }
            }
        }

        private InitializedVariable GetInitializedVariableFromMethodCall(MethodCall methodCall, out LanguageElement initializer) {
            initializer = null;
            // Builds a variable for a `new` expression at the head of a call chain. The name comes
            // from the FormatLocalName string pattern applied to the type name and is made unique
            // within the enclosing method or accessor. The initializer is an implicit variable
            // when that code style is on, otherwise the typed variable itself. Any missing piece
            // returns null.
            ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();
            if (elementBuilder == null) {
                return null;
            }
            ObjectCreationExpression objectCreation = GetLastQualifier(methodCall) as ObjectCreationExpression;
            if ((objectCreation == null) || (objectCreation.ObjectType == null)) {
                return null;
            }
            Expression expression = objectCreation.Clone() as Expression;
            if (expression == null) {
                return null;
            }
            TypeReferenceExpression type = objectCreation.ObjectType.Clone() as TypeReferenceExpression;
            if (type == null) {
                return null;
            }
            string varName = CodeRush.Strings.Get("FormatLocalName", type.Name);
            varName = NamingHeuristics.MakeUniqueName(methodCall.GetParentMethodOrAccessor(), varName);
            InitializedVariable variable = elementBuilder.BuildInitializedVariable(type, varName, expression);
            initializer = CodeRush.CodeStyle.UseImplicitVariable ? elementBuilder.BuildImplicitVariable(varName, expression) : variable;
            return variable;
        }

        private MethodCall ReplaceObjectCreationOnReference(MethodCall methodCall, string variableName) {
            if (methodCall == null) {
                return null;
            }
            // Clones the call and walks its Source links to the deepest element that still has a
            // source. It then swaps that source, the `new` expression, for a reference to the new
            // variable, so `new Foo().Run()` becomes `name.Run()`. Returns null if the chain has
            // no source.
            MethodCall result = methodCall.Clone() as MethodCall;
			LanguageElement withSource = null;
			LanguageElement source = null;
			for (IWithSource w = result; w != null; w = w.Source as IWithSource) {
				withSource = w as LanguageElement;
				source = w.Source as LanguageElement;
			}
            if ((withSource == null) || (source == null)) {
               return null;
            }
            withSource.ReplaceNode(source, new ElementReferenceExpression(variableName));
            return result;
        }
        #endregion	// IntroduceUsing

        #region CreateUsingParts
        private InitializedVariable CreateUsingInitiallizer(ObjectCreationExpression objectCreation, out LanguageElement initializer) {
            // Uses the same naming pattern as GetInitializedVariableFromMethodCall, but uniqueness
            // comes from NameCollision and the variable is built from the type name text. The
            // typed variable and the implicit initializer each get their own clone of the creation
            // expression.
            string typeName = objectCreation.ObjectType.Name;
            string varName = CodeRush.Strings.Get("FormatLocalName", typeName);
            varName = NameCollision.GetUniqueNameInsideScope(objectCreation.GetParentMethodOrAccessor(), varName);
            ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
            InitializedVariable variable = eb.BuildInitializedVariable(typeName, varName, objectCreation.Clone());
            initializer = CodeRush.CodeStyle.UseImplicitVariable ? eb.BuildImplicitVariable(varName, objectCreation.Clone()) : variable;
            return variable;
        }

        private bool GetUsingStatementParts(ObjectCreationExpression objectCreation, SourceRange selectionRange, out LanguageElementCollection nodesToEmbed, out InitializedVariable variable, out SourceRange nodesRange, out LanguageElement methodCall, out LanguageElement initializer) {
            nodesToEmbed = LanguageElementCollection.Empty;
            variable = null;
            nodesRange = SourceRange.Empty;
            methodCall = null;
            initializer = null;
            if (objectCreation == null) {
                return false;
            }
            variable = CreateUsingInitiallizer(objectCreation, out initializer);
            // The enclosing statement is cloned, and the clone's creation expression is found at
            // the original start point and replaced by a reference to the new variable. For `x =
            // new Foo().Name;` the clone becomes `x = name.Name;`.
            LanguageElement methodCallStatementClone = objectCreation.GetParentStatementOrVariable().Clone() as LanguageElement;
            LanguageElement objectCreationClone = methodCallStatementClone.GetNodeAt(objectCreation.Range.Start) as ObjectCreationExpression;
            if (objectCreationClone == null) {
                return false;
            }
            objectCreationClone.Parent.ReplaceNode(objectCreationClone, new ElementReferenceExpression(variable.Name));
            // Clearing the range separates the rewritten clone from the original statement's
            // source position.
            methodCallStatementClone.SetRange(SourceRange.Empty);
            nodesToEmbed = new LanguageElementCollection();
            nodesToEmbed.Add(variable);
            nodesToEmbed.Add(methodCallStatementClone);
            methodCall = methodCallStatementClone;
            // The replaced range starts as the original statement and grows to the union of every
            // embedded node's range. That takes in the later statements from GetEmbeddingNodes,
            // minus the original statement itself.
            nodesRange = objectCreation.GetParentStatementOrVariable().Range;
            LanguageElementCollection elements = GetEmbeddingNodes(objectCreation, selectionRange);
            elements.Remove(objectCreation.GetParentStatementOrVariable());
            nodesToEmbed.AddRange(elements);
            foreach (LanguageElement nodeToEmbed in nodesToEmbed) {
                nodesRange = SourceRange.Union(nodesRange, nodeToEmbed.Range);
            }
            return true;
        }

        private void GetUsingStatementParts(LanguageElement active, SourceRange selectionRange, out LanguageElementCollection nodesToEmbed, out InitializedVariable variable, out SourceRange nodesRange, out LanguageElement methodCall, out LanguageElement initializer) {
            methodCall = null;
            initializer = null;
            // Tries the standalone `new` shape first, then a declared variable, then a call chain
            // whose head is `new`. If none applies, variable stays null and IntroduceUsing returns
            // without changes.
            if (IsValidUndisposedObjectCreation(active)) {
                ObjectCreationExpression objectCreation = active as ObjectCreationExpression;
                if (objectCreation == null) {
                    objectCreation = active.GetParent(LanguageElementType.ObjectCreation) as ObjectCreationExpression;
                }
                if (GetUsingStatementParts(objectCreation, selectionRange, out nodesToEmbed, out variable, out nodesRange, out methodCall, out initializer)) {
                    return;
                }
            }
            nodesToEmbed = GetEmbeddingNodes(active, selectionRange);
            variable = GetInitializedVariable(active, selectionRange, nodesToEmbed, out initializer);
            nodesRange = GetSelectedNodesRange(nodesToEmbed);
            if (variable == null) {
                // With no declared variable, falls back to a statement whose call chain starts
                // with `new`. That statement's range is replaced with the new variable plus the
                // rewritten call.
                MethodCall methodCallFromGetValues = active.GetParentStatementOrVariable() as MethodCall;
                if (methodCallFromGetValues == null) {
                    return;
                }
                variable = GetInitializedVariableFromMethodCall(methodCallFromGetValues, out initializer);
                if (variable == null) {
                    return;
                }
                MethodCall methodCallClone = ReplaceObjectCreationOnReference(methodCallFromGetValues, variable.Name);
                nodesRange = methodCallFromGetValues.Range;
                nodesToEmbed = new LanguageElementCollection();
                nodesToEmbed.Add(variable);
                nodesToEmbed.Add(methodCallClone);
                methodCall = methodCallClone;
            }
        }
        #endregion	// CreateUsingParts

        private void ApplyRefactoring(LanguageElement active, TextDocument document, SourceRange selectionRange) {
            if (active == null) {
                // A null element or document is logged with a stack trace and the apply is
                // abandoned.
                Log.SendErrorWithStackTrace("Active element is null.");
                return;
            }
            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            InitializedVariable variable;
            LanguageElementCollection nodesToEmbed;
            SourceRange nodesRange;
            LanguageElement methodCall;
            LanguageElement initializer;
            GetUsingStatementParts(active, selectionRange, out nodesToEmbed, out variable, out nodesRange, out methodCall, out initializer);
            IntroduceUsing(document, variable, nodesToEmbed, nodesRange, methodCall, initializer);
        }

        #region cpIntroduceUsing
        private void cpIntroduceUsing_Apply(object sender, ApplyContentEventArgs ea) {
            // The parts are gathered again from the current element and selection; nothing from
            // the availability check is reused apart from the form flag.
            ApplyRefactoring(ea.Element, ea.TextDocument, ea.SelectionRange);
        }

        private void cpIntroduceUsing_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            // Cleared before every check, so a form detected during an earlier check cannot affect
            // this one.
            _IsWindowsForm = false;
            ea.Availability = GetAvailability(ea);
        }

        private void cpIntroduceUsing_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            LanguageElementCollection nodesToEmbed;
            InitializedVariable variable;
            SourceRange nodesRange;
            LanguageElement methodCall;
            LanguageElement initializer;
            // Marks each embedded node with a strikethrough and shows the tree-generated using at
            // the start of the replaced range. The text is built with isPreview set, so large
            // bodies appear as a placeholder.
            GetUsingStatementParts(ea.Element, ea.SelectionRange, out nodesToEmbed, out variable, out nodesRange, out methodCall, out initializer);
            foreach (LanguageElement nodeToEmbed in nodesToEmbed) {
                ea.AddStrikethrough(nodeToEmbed.Range);
            }
            string usingCode = GetUsingStatementCode(variable, nodesToEmbed, initializer, true);
            CodeRush.StrUtil.RemoveTagsForPreview(ref usingCode);
            ea.AddCodePreview(nodesRange.Start, usingCode);
        }
        #endregion
    }
}
