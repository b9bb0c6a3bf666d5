using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.Refactor.Core;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Constants;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core.Content;
using DevExpress.ZenmeRix.TextBuffers;
using System.Collections;
using System.Linq;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.Core.VSFeatures;
using T = DevExpress.ZenmeRix.Constants.TextCommands;

namespace Code_Declare {
    /// <summary>
    /// Hosts all five providers; InitializeComponent wires each provider's events to the handlers
    /// below, and the only mutable state they share is the statement flag and the static options
    /// cache.
    /// </summary>
    public class DeclareLocalPlugIn : StandardPlugIn {
        #region Infrastructure...
        /// <summary>
        /// InitializeComponent must run first because it creates the providers that
        /// LoadUserInterfaceText and the following assignments write to.
        /// </summary>
        public DeclareLocalPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
            // These three assignments run after LoadUserInterfaceText, so these are the issue
            // messages the three providers keep.
            rpDeclareLocal.CodeIssueMessage = "Undeclared element";
            rpDeclareLocalImplicit.CodeIssueMessage = "Undeclared element";
            rpDeclareField.CodeIssueMessage = "Undeclared element";

        }
        /// <summary>
        /// Overwrites the designer's fixed texts with localized strings for every provider except
        /// the read-only field provider, which keeps the texts set in InitializeComponent.
        /// </summary>
        private void LoadUserInterfaceText() {
            this.rpDeclareLocal.ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(557, "Declare Local");
            this.rpDeclareLocal.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(558, "Generates a local variable for the element reference with appropriate type.");
            this.rpDeclareLocal.DisplayName = DevExpress.ZenmeRix.Localization.Loc.GetString(557, "Declare Local");
            this.rpDeclareField.ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(559, "Declare Field");
            this.rpDeclareField.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(560, "Generates a field variable for the element reference with appropriate type.");
            this.rpDeclareField.DisplayName = DevExpress.ZenmeRix.Localization.Loc.GetString(559, "Declare Field");
            this.rpDeclareLocalImplicit.ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(557, "Declare Local");
            this.rpDeclareLocalImplicit.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(561, "Generates an implicit local variable for the element reference.");
            this.rpDeclareLocalImplicit.DisplayName = DevExpress.ZenmeRix.Localization.Loc.GetString(562, "Declare Local (implicit)");
            // The Visual Studio provider's description is built from the field provider's
            // description, so it must come after that description is set.
            this.cpVSGenerateField.Image = CodeRush.Resources.VisualStudioIcon;
            this.cpVSGenerateField.Description = this.rpDeclareField.Description + " This feature is part of Visual Studio.";
            this.rpDeclareLocal.CodeIssueMessage = "Assignment to Global Variable";
            this.rpDeclareLocal.SolvedIssues.Add("Assignment to Global Variable");
        }
        /// <summary>
        /// The subscription made here is removed in FinalizePlugIn with the same handler, so the
        /// two must stay paired or the handler outlives the plug-in.
        /// </summary>
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            EventNexus.OptionsChanged += new OptionsChangedEventHandler(EventNexus_OptionsChanged);
        }
        private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea) {
            // Any options change that does not include the declare-field page leaves the cached
            // options untouched.
            if (!ea.OptionsPages.Contains(typeof(OptDeclareField))) return;

            UpdateOptions();
        }
        public override void FinalizePlugIn() {
            EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeclareLocalPlugIn));
            this.rpDeclareLocal = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.rpDeclareField = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.rpDeclareLocalImplicit = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpVSGenerateField = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareFieldReadonly = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpDeclareLocal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpDeclareField)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpDeclareLocalImplicit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVSGenerateField)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareFieldReadonly)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpDeclareLocal
            // 
            this.rpDeclareLocal.ActionHintText = "Declare Local";
            this.rpDeclareLocal.AutoActivate = true;
            this.rpDeclareLocal.AutoUndo = true;
            this.rpDeclareLocal.CodeIssueMessage = null;
            this.rpDeclareLocal.Description = "Generates a local variable for the element reference with appropriate type.";
            this.rpDeclareLocal.NeedsSelection = false;
            this.rpDeclareLocal.ProviderName = "Declare Local";
            this.rpDeclareLocal.Register = true;
            this.rpDeclareLocal.SupportsAsyncMode = false;
            this.rpDeclareLocal.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpDeclareLocal_LanguageSupported);
            this.rpDeclareLocal.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpDeclareLocal_Apply);
            this.rpDeclareLocal.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpDeclareLocal_CheckAvailability);
            this.rpDeclareLocal.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpDeclareLocal_PreparePreview);
            // 
            // rpDeclareField
            // 
            this.rpDeclareField.ActionHintText = "Declare Field";
            this.rpDeclareField.AutoActivate = true;
            this.rpDeclareField.AutoUndo = true;
            this.rpDeclareField.CodeIssueMessage = null;
            this.rpDeclareField.Description = "Generates a field variable for the element reference with appropriate type.";
            this.rpDeclareField.NeedsSelection = false;
            this.rpDeclareField.ProviderName = "Declare Field";
            this.rpDeclareField.Register = true;
            this.rpDeclareField.SupportsAsyncMode = false;
            this.rpDeclareField.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpDeclareLocal_LanguageSupported);
            this.rpDeclareField.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpDeclareField_Apply);
            this.rpDeclareField.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpDeclareField_CheckAvailability);
            this.rpDeclareField.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpDeclareField_PreparePreview);
            // 
            // rpDeclareLocalImplicit
            // 
            this.rpDeclareLocalImplicit.ActionHintText = "Declare Local";
            this.rpDeclareLocalImplicit.AutoActivate = true;
            this.rpDeclareLocalImplicit.AutoUndo = true;
            this.rpDeclareLocalImplicit.CodeIssueMessage = null;
            this.rpDeclareLocalImplicit.Description = "Generates an implicit local variable for the element reference.";
            this.rpDeclareLocalImplicit.NeedsSelection = false;
            this.rpDeclareLocalImplicit.ProviderName = "Declare Local (implicit)";
            this.rpDeclareLocalImplicit.Register = true;
            this.rpDeclareLocalImplicit.SupportsAsyncMode = false;
            this.rpDeclareLocalImplicit.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpDeclareLocal_LanguageSupported);
            this.rpDeclareLocalImplicit.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpDeclareLocalImplicit_Apply);
            this.rpDeclareLocalImplicit.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpDeclareLocalImplicit_CheckAvailability);
            this.rpDeclareLocalImplicit.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpDeclareLocalImplicit_PreparePreview);
            // 
            // cpVSGenerateField
            // 
            this.cpVSGenerateField.ActionHintText = "Declare Field";
            this.cpVSGenerateField.AutoActivate = true;
            this.cpVSGenerateField.AutoUndo = true;
            this.cpVSGenerateField.CodeIssueMessage = null;
            this.cpVSGenerateField.Description = "Generates a field variable for the element reference with appropriate type.";
            this.cpVSGenerateField.DisplayName = "Declare Field";
            this.cpVSGenerateField.NeedsSelection = false;
            this.cpVSGenerateField.ProviderName = "Declare Field (VS)";
            this.cpVSGenerateField.Register = false;
            this.cpVSGenerateField.SupportsAsyncMode = false;
            this.cpVSGenerateField.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpVSGenerateField_LanguageSupported);
            this.cpVSGenerateField.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpVSGenerateField_Apply);
            this.cpVSGenerateField.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpVSGenerateField_CheckAvailability);
            // 
            // cpDeclareFieldReadonly
            // 
            this.cpDeclareFieldReadonly.ActionHintText = "Declare Field";
            this.cpDeclareFieldReadonly.AutoActivate = true;
            this.cpDeclareFieldReadonly.AutoUndo = true;
            this.cpDeclareFieldReadonly.CodeIssueMessage = null;
            this.cpDeclareFieldReadonly.Description = "Generates a read-only field variable for the element reference with appropriate t" +
    "ype.";
            this.cpDeclareFieldReadonly.NeedsSelection = false;
            this.cpDeclareFieldReadonly.ProviderName = "Declare Field (read-only)";
            this.cpDeclareFieldReadonly.Register = true;
            this.cpDeclareFieldReadonly.SupportsAsyncMode = false;
            this.cpDeclareFieldReadonly.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareFieldReadonly_LanguageSupported);
            this.cpDeclareFieldReadonly.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareFieldReadonly_Apply);
            this.cpDeclareFieldReadonly.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareFieldReadonly_CheckAvailability);
            this.cpDeclareFieldReadonly.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpDeclareFieldReadonly_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpDeclareLocal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpDeclareField)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpDeclareLocalImplicit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVSGenerateField)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareFieldReadonly)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #endregion Infrastructure

        /// <summary>
        /// Decides whether the expression has no qualifier that would place it on another object;
        /// for locals only an unqualified name passes, for fields a this-qualified name also
        /// passes, and every other case falls back to the expression's level being one.
        /// </summary>
        private bool IsSingleLevelReference(LanguageElement element, DeclareObject declareObject) {
            Expression exp = element as Expression;
            if (exp == null) return false;

            IHasQualifier hasQualifier = exp as IHasQualifier;
            // For local kinds this branch always returns, so the level check at the end is reached
            // only for field kinds with a qualifier other than this, or for DeclareObject.Any.
            if (declareObject == DeclareObject.Local || declareObject == DeclareObject.LocalImplicit) {
                //Only a single-level reference can be declared as a local variable
                //Qualified reference expressions will already have a variable
                return hasQualifier == null || hasQualifier.Qualifier == null;
            } else if (declareObject == DeclareObject.Field || declareObject == DeclareObject.FieldReadOnly) {
                //The selected element must be an element reference
                if (hasQualifier == null || hasQualifier.Qualifier == null)
                    return true; // It is single level then.
                // For fields we need to support the 'this.fieldName' pattern.
                if (hasQualifier != null && hasQualifier.Qualifier is IThisReferenceExpression)
                    return true;
            }

            // Example: a field request for a reference qualified by some other object passes only
            // when the parser reports its Level as 1.
            return exp.Level == 1;
        }
        /// <summary>
        /// Checks a caret with no selection against a call or creation statement: it passes when
        /// the caret is inside the statement but outside the argument parentheses, or exactly on
        /// the start or end of the parentheses. Example: for Foo(a, b) the caret on Foo passes, the
        /// caret between a and b fails, and the caret right after the closing parenthesis passes.
        /// </summary>
        private bool IsValidHasParensSelection(SourceRange statementRange, SourceRange parensRange, SourcePoint caret) {
            //Expanded selection includes opening and closing paren
            if (statementRange.Contains(caret)) {
                //Check if the caret just after the ending parens
                if (!parensRange.Contains(caret))
                    return true;

                // Inside the parentheses only the two boundary points count, so a caret among the
                // arguments is left to other providers.
                if (parensRange.Start == caret || parensRange.End == caret)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Rejects names that cannot become a variable: the global alias, compared in lower case so
        /// any casing matches, and any keyword of the active language.
        /// </summary>
        private bool IsValidName(ElementReferenceExpression active, DeclareObject declareObject) {
            if (active == null) return false;
            string name = active.Name;
            if (active is QualifiedAliasExpression && name.ToLower() == "global")
                return false;

            if (CodeRush.Language.IsKeyword(name)) return false;
            return true;
        }
        /// <summary>
        /// Checks that the reference sits where the requested declaration can go; JavaScript is
        /// judged by its script scope, other languages by the enclosing member and, for read-only
        /// fields, the enclosing constructor.
        /// </summary>
        private bool IsValidParent(LanguageElement active, DeclareObject declareObject, bool declareStatement) {
            if (active == null) return false;

            // In JavaScript a whole statement is accepted as is, while a single reference needs a
            // scope that is not the global one.
            if (IsJavaScript(active)) {
                if (declareStatement) return true;
                IElement scopeElement = ScriptScopeModel.Instance.GetScope(active);
                return (scopeElement != null && !ScriptScopeModel.IsGlobalScopeElement(scopeElement));
            }
            // Locals need an enclosing method, property or event; field kinds skip this so a
            // reference at type level, such as in a field initializer, can still get a field.
            if (declareObject != DeclareObject.Field && declareObject != DeclareObject.FieldReadOnly) {
                if (!active.InsideMethod && !active.InsideProperty && !active.InsideEvent)
                    return false;
            }
            // References inside an attribute never qualify, for any kind.
            if (active.GetParent(LanguageElementType.Attribute) != null) return false;
            // In C# a read-only field can be assigned only in a constructor or initializer, so the
            // read-only action is offered only inside a constructor.
            if (declareObject == DeclareObject.FieldReadOnly) {
                Method method = active.GetParent(LanguageElementType.Method) as Method;
                if (method == null || method.MethodType != MethodTypeEnum.Constructor) return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the left side only when the element is itself an assignment expression or
        /// statement; for an assignment expression the left side must be an element reference,
        /// otherwise null comes back.
        /// </summary>
        private IExpression GetAssignmentLeftSide(IElement element) {
            if (element == null) return null;
            if (!(element is IAssignmentExpression) && !(element is IAssignmentStatement))
                return null;
            var aExp = element as IAssignmentExpression;
            // The two branches differ: the expression form filters to element references, the
            // statement form returns whatever left side it has.
            return aExp != null ? aExp.LeftSide as IElementReferenceExpression : ((IAssignmentStatement)element).LeftSide;
        }
        /// <summary>
        /// Filters the statement found by GetParentStatement before the selection is examined.
        /// </summary>
        private bool IsValidParentStatement(LanguageElement parentStatement) {
            if (parentStatement == null) return false;
            // An expression statement must wrap exactly one expression; IsValidStatementSelection
            // relies on this when it reads DetailNodes[0].
            if (parentStatement.ElementType == LanguageElementType.ExpressionStatement)
                if (!(parentStatement.DetailNodeCount == 1 && parentStatement.DetailNodes[0] is Expression)) return false;
            // In Basic, a statement whose leftmost element is a base reference is not declared.
            if (QualifiedExpressionHelper.GetStartElement(parentStatement) is BaseReferenceExpression && CodeRush.Language.IsBasic) return false;
            return true;
        }
        private bool IsValidReferenceSelection(TextViewSelection selection, ElementReferenceExpression active) {
            if (selection == null || active == null) return false;
            // With no selection any caret position on the reference passes; with a selection it
            // must cover exactly the reference's range.
            return !selection.Exists || selection.LogicalRange == active.Range;
        }
        /// <summary>
        /// Decides whether the selection or caret targets the statement as a whole; only expression
        /// statements, method calls and call statements can pass, anything else returns false.
        /// </summary>
        private bool IsValidStatementSelection(LanguageElement statement, TextViewSelection selection, SourcePoint caret) {
            if (statement == null || selection == null) return false;
            SourceRange range = statement.Range;
            if (selection.Exists) {
                //You selected the statement, from the caret to the start
                SourceRange selectionRange = selection.LogicalRange;
                // A selection passes if it equals the statement's range exactly.
                if (selectionRange == range) return true;
                //You selected the statement and terminator, from the caret to the start
                SourceRange tRange = range;
                // Also accepts the selection without the trailing terminator by moving the end
                // back by the terminator's length on the same line. Example: for Foo(); with
                // terminator ; of length 1, selecting Foo() passes.
                tRange = new SourceRange(range.Start, range.End.OffsetPoint(0, -CodeRush.Language.StatementTerminator.Length));
                if (selectionRange == tRange) return true;
                return false;
            } else {
                // Without a selection an expression statement that creates an object uses the
                // parentheses rule, and any other expression statement passes wherever the caret
                // is inside it.
                if (statement.ElementType == LanguageElementType.ExpressionStatement) {
                    //You selected an object creation statement
                    ObjectCreationExpression expression = statement.DetailNodes[0] as ObjectCreationExpression;
                    if (expression != null)
                        return IsValidHasParensSelection(range, expression.ParensRange, caret);
                    return range.Contains(caret);
                }
                // A method call statement uses the parentheses rule on its own argument
                // parentheses.
                if (statement.ElementType == LanguageElementType.MethodCall) {
                    //You selected a function call
                    SourceRange parensRange = (statement as MethodCall).ParensRange;
                    return IsValidHasParensSelection(range, parensRange, caret);
                }
                // A call statement counts only when what it calls is a method call expression,
                // whose parentheses then decide.
                if (statement.ElementType == LanguageElementType.CallStatement) {
                    MethodCallExpression methodCall = (statement as CallStatement).CalledExpression as MethodCallExpression;
                    if (methodCall == null) return false;
                    SourceRange parensRange = methodCall.ParensRange;
                    return IsValidHasParensSelection(range, parensRange, caret);
                }
            }
            return false;
        }
        /// <summary>
        /// Returns true when the reference resolves to a declaration, which means no new
        /// declaration is offered; the special case handles a name that resolves to a class or
        /// struct declared in source.
        /// </summary>
        private bool HasDeclaration(ElementReferenceExpression active) {
            if (active == null) return false;
            IElement element = active.GetDeclaration(false);
            if (element == null) return false;
            // For a class or struct declared in source, the reference counts as declared only when
            // its parent carries a qualifier and that qualifier is either absent or is this very
            // reference, as with a type name used to qualify a member.
            if (element is IClassElement || element is IStructElement) { // Don't propose to declare class/struct instances in another assemblies
                if (!element.InReferencedAssembly) {
                    var hasQualifier = active.Parent as IHasQualifier;
                    if (hasQualifier == null) return false;
                    var qualifier = hasQualifier.Qualifier;
                    // A qualifier with another range means the reference is not the qualifier, so
                    // the type match is ignored and a variable may be declared.
                    if (qualifier != null && qualifier.Range != active.Range)
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Adds one submenu entry per candidate type when the reference is an argument of a call or
        /// overload form and can take more than one type; Apply later reads the chosen entry
        /// through GetSelectedType.
        /// </summary>
        private void SetupDisplayName(CheckAvailabilityEventArgs ea, ElementReferenceExpression active) {
            if (active == null) return;
            LanguageElement parentLanguageElement = active.Parent;
            if (parentLanguageElement == null) return;
            LanguageElementType parentType = parentLanguageElement.ElementType;
            if (parentLanguageElement is IHasArguments) {
                // Only these four parent kinds get type choices; other parents with arguments get
                // none.
                if (parentType == LanguageElementType.MethodCall || parentType == LanguageElementType.OverloadedArgument ||
                    parentType == LanguageElementType.AggregateOverloadedArgument || parentType == LanguageElementType.DirectedOverloadedArgument) {
                    string[] types = CodeRush.CodeMod.GetElementTypes(active);
                    // With zero or one candidate no submenu is added and the type is inferred at
                    // apply time.
                    if (types != null && types.Length > 1) {
                        foreach (string sType in types) {
                            ea.AddSubMenuItem(sType);
                        }
                    }
                }
            }
        }
        private bool IsJavaScript(LanguageElement element) {
            return CodeRush.Language.IsJavaScriptLanguage(CodeRush.Language.GetLanguageID(element));
        }
        /// <summary>
        /// In JavaScript only the local action passes, so the implicit, field and read-only actions
        /// are never offered there.
        /// </summary>
        private bool IsValidLanguage(LanguageElement active, DeclareObject declareObject) {
            return !IsJavaScript(active) || declareObject == DeclareObject.Local;
        }
        /// <summary>
        /// Returns the first reference that is the left side of an assignment, as its assignment,
        /// and hands back the sorted collection because callers use its first entry as the anchor
        /// for insertion; empty or null input gives null for both.
        /// </summary>
        private LanguageElement JSGetFirstAssignment(IElementCollection elements, out LanguageElementCollection collection) {
            collection = null;
            if (elements == null || elements.Count == 0) return null;
            collection = elements.ToLanguageElementCollection();
            // The collection is sorted before the search, so both the assignment chosen and
            // collection[0] follow the collection's sort order.
            collection.Sort();
            IElement assignment = JSGetValuableAssignment(collection);
            if (assignment != null) return assignment.ToLanguageElement();
            return null;
        }
        /// <summary>
        /// Scans the references and returns the enclosing assignment of the first one that is that
        /// assignment's left side.
        /// </summary>
        private IElement JSGetValuableAssignment(IEnumerable elements) {
            if (elements == null) return null;
            foreach (IElement element in elements) {
                if (element == null) continue;
                IElement parentAssignment = GetParentAssignment(element);
                IExpression leftSide = GetAssignmentLeftSide(parentAssignment);
                // The comparison is by reference identity, so a reference that only appears on the
                // right side, as in y = x, is skipped.
                if (leftSide != null && leftSide == element) {
                    return parentAssignment;
                }
            }
            return null;
        }
        /// <summary>
        /// Collects every reference to the same named element within the active reference's scope;
        /// null when the scope or the element cannot be found.
        /// </summary>
        private IElementCollection JSGetReferencesInSameScope(IElement active) {
            IElement currentScopeElement = ScriptScopeModel.Instance.GetScope(active);
            IElement valuableElement = ScriptScopeModel.GetValuableElement(active);
            if (currentScopeElement == null || valuableElement == null) return null;
            var searcher = new ReferenceSearcher();
            var elements = searcher.FindLiteReferences(currentScopeElement, valuableElement, 0);
            // The element itself is added when the search does not return it, so its own
            // occurrence is counted among the candidates for the first assignment.
            if (elements != null && !elements.Contains(valuableElement))
                elements.Add(valuableElement);
            return elements;
        }
        /// <summary>
        /// Decides whether a declaration is still missing; non-JavaScript code needs one when
        /// HasDeclaration finds none.
        /// </summary>
        private bool DeclarationNeeded(ElementReferenceExpression active) {
            if (!IsJavaScript(active)) {
                return !HasDeclaration(active);
            }
            IElement parent;
            IElement valuable = ScriptScopeModel.Instance.GetNearestLocalDeclaration(active, out parent);
            // In JavaScript a nearest local declaration means the name is already declared.
            if (valuable != null) return false;
            IElement currentScopeElement = ScriptScopeModel.Instance.GetScope(active);
            valuable = ScriptScopeModel.GetValuableElement(active);
            if (currentScopeElement == null || valuable == null) return false;
            IElementCollection elements = JSGetReferencesInSameScope(active);
            LanguageElementCollection assignments;
            // A JavaScript name needs a declaration only when some reference in its scope is
            // assigned, because the JavaScript path builds the declaration from that assignment.
            return JSGetFirstAssignment(elements, out assignments) != null;
        }
        /// <summary>
        /// Runs the single-reference checks in order, cheap syntax checks first and resolution in
        /// DeclarationNeeded last; SetupDisplayName changes ea, so it runs only after every check
        /// has passed.
        /// </summary>
        private bool IsAvailableSingleReference(CheckAvailabilityEventArgs ea, DeclareObject declareObject) {
            ElementReferenceExpression expression = ea.Element as ElementReferenceExpression;
            if (expression == null) return false;
            if (!IsValidReferenceSelection(ea.TextView.Selection, expression)) return false;
            if (!IsValidName(expression, declareObject)) return false;
            if (!IsSingleLevelReference(expression, declareObject)) return false;
            if (!IsValidLanguage(expression, declareObject)) return false;
            if (!IsValidParent(expression, declareObject, false)) return false;
            // A qualified reference is accepted only when its qualifier is this.
            if (expression is QualifiedElementReference) {
                IHasQualifier qElement = (IHasQualifier)expression;
                if (qElement == null || !(qElement.Qualifier is IThisReferenceExpression)) return false;
            }
            if (expression is IQualifiedAliasExpression)
                return false;
            // Named-argument names and arguments following a named argument are not declarable
            // references.
            if (CodeHelper.IsNamedParameterReference(expression) ||
                CodeHelper.IsArgumentAfterNamedArgument(expression))
                return false;

            if (!DeclarationNeeded(expression)) return false;
            // Applies only to implicit locals that are the left side of a plain assignment,
            // because there the assignment's value becomes the initializer.
            if (declareObject == DeclareObject.LocalImplicit && IsLeftSideAssignmentReference(expression)) {
                Assignment assignment = expression.GetParent(LanguageElementType.Assignment) as Assignment;
                if (assignment != null) {
                    PrimitiveExpression pExp = assignment.Expression as PrimitiveExpression;
                    if (pExp != null && pExp.PrimitiveType == PrimitiveType.Null)
                        return false; // We shouldn't generate "var unknownVariable = null;"
                }
            }
            // Implicit locals write no type, so they get no type submenu.
            if (declareObject != DeclareObject.LocalImplicit)
                SetupDisplayName(ea, expression);
            return true;
        }
        /// <summary>
        /// Checks the statement case, where the declaration captures the value the whole statement
        /// produces.
        /// </summary>
        private bool IsAvailableStatement(CheckAvailabilityEventArgs ea, DeclareObject declareObject) {
            LanguageElement active = ea.Element;
            if (active == null) return false;
            LanguageElement parentStatement = GetParentStatement(active);
            if (parentStatement == null) return false;
            if (!IsValidParentStatement(parentStatement)) return false;
            if (!IsValidStatementSelection(parentStatement, ea.TextView.Selection, ea.Caret)) return false;
            if (!IsValidLanguage(active, declareObject)) return false;
            if (!IsValidParent(active, DeclareObject.Any, true)) return false;

            // Outside JavaScript a statement with no resolvable type, such as a call returning
            // void, cannot be declared.
            if (!IsJavaScript(active) && string.IsNullOrEmpty(GetStatementType(parentStatement))) return false;
            return true;
        }
        /// <summary>
        /// Applies a declaration: the JavaScript path is tried first, and otherwise the code is
        /// either put in place of the whole statement or inserted at an insertion point, possibly
        /// merged with an assignment.
        /// </summary>
        private void DeclareVariable(TextDocument document, LanguageElement element, string selectedType, DeclareObject declareObject) {
            if (document == null || element == null) return;

            // JSDeclareVariable returns false when it cannot build or place the code, and then the
            // general path below runs.
            if (IsJavaScript(element))
                if (JSDeclareVariable(document, element)) return;

            // otherInstancesExist decides whether the declaration may be merged into an
            // assignment; a merge happens only when the reference appears nowhere else.
            bool otherInstancesExist = CodeHelper.OtherInstancesExist(element);
            bool declareLocalStatement = DeclareLocalStatement(declareObject);
            if (otherInstancesExist && CodeHelper.HasDeclaration(element))
                declareLocalStatement = DeclareLocalStatement(declareObject);
            string sCode = GetDeclarationCode(element, declareObject, selectedType, declareLocalStatement);

            // In statement mode the original statement is deleted and the declaration text takes
            // its place, so the statement's code survives only as the initializer.
            if (declareLocalStatement) {
                //Replace the original statement
                LanguageElement sourceStatement = GetParentStatement(element);
                SourceRange range = sourceStatement.Range;
                DelimiterCapableBlock parentDelimited = sourceStatement.Parent as DelimiterCapableBlock;
                // When the statement is the body of a block without delimiters, other than a case,
                // the whole block is rebuilt as a clone holding only the declaration, so the new
                // local is written inside a delimited block.
                if (parentDelimited != null && !parentDelimited.HasDelimitedBlock &&
                    !(parentDelimited is Case)) {
                    // We should remove current statement to insert it into a delimited block
                    range = parentDelimited.Range;
                    var clone = parentDelimited.Clone() as DelimiterCapableBlock;
                    clone.RemoveAllNodes();
                    // Add with text fields
                    clone.AddNode(new SnippetCodeElement(sCode));
                    sCode = CodeHelper.GenerateCode(clone);
                }
                document.DeleteText(range);
                CodeRush.TextExpansions.Insert(document, range.Start, sCode, /*undoable*/ false, /*addCaretCommand*/ true);
            } else {
                // GetInsertionPoint takes the code by ref, so the inserted text is whatever it
                // leaves in sCode.
                SourcePoint insertionPoint = CodeHelper.GetInsertionPoint(element, declareObject, ref sCode);
                if (insertionPoint == SourcePoint.Empty) {
                    Log.SendErrorWithStackTrace("Can't define insertion point.");
                    return;
                }

                // Merging needs both no other occurrences and the
                // ShouldCombineDeclarationAndInitialization conditions; otherwise the assignment
                // stays and only a declaration is inserted.
                if (!otherInstancesExist && ShouldCombineDeclarationAndInitialization(element, declareObject)) {
                    // Let's replace the initalization expression with snippet code
                    Assignment assignment = element.GetParent(LanguageElementType.Assignment) as Assignment;
                    if (assignment != null) {
                        document.DeleteText(assignment.Range);
                        sCode = CodeRush.StrUtil.RemoveLastLineTerminator(sCode); // We already have terminator
                        // The implicit variable's code has no type to carry the caret, so the
                        // caret command is put in front of the whole code.
                        if (declareObject == DeclareObject.LocalImplicit)
                            sCode = T.Caret + sCode;
                    }
                } else {
                    // When the code carries a caret command, a selection marker is dropped at the
                    // reference's start, marking the place the user started from.
                    if (sCode.IndexOf(T.Caret) >= 0)
                        CodeRush.Markers.Drop(document, element.Range.Start, MarkerStyle.Selection, 0, false, true);
                }
                CodeRush.TextExpansions.Insert(document, insertionPoint, sCode, /*undoable*/ false, /*addCaretCommand*/ true);
                // FlagCriteria is called only on this insertion path, not when a statement is
                // replaced.
                CodeHelper.FlagCriteria(declareObject);
            }
        }
        /// <summary>
        /// Builds a local from a ready initializer expression; an empty name or null expression
        /// gives an empty string.
        /// </summary>
        private string GetLocalVarCode(DeclareObject declareObject, string varType, string varName, Expression varExp) {
            if (String.IsNullOrEmpty(varName) || varExp == null) return String.Empty;
            Variable localVariable;
            if (declareObject == DeclareObject.LocalImplicit)
                localVariable = new ImplicitVariable(varName, varExp);
            else
                localVariable = new InitializedVariable(varType, varName, varExp);

            return CodeHelper.GenerateCode(localVariable);
        }
        /// <summary>
        /// Derives a unique local name from the statement's expression, then returns it wrapped in
        /// a selected text field so the user can retype it; with no enclosing method, accessor or
        /// JavaScript scope it returns empty.
        /// </summary>
        private string GetLocalVarName(LanguageElement statement) {
            if (statement == null) return String.Empty;
            IElement parent = statement.GetParentMethodOrAccessor();
            if (parent == null && IsJavaScript(statement))
                parent = ScriptScopeModel.Instance.GetScope(statement);
            if (parent == null) return String.Empty;
            string name = statement.Name;
            Statement stm = statement as Statement;
            if (stm != null) {
                Expression expression = stm.SourceExpression;
                if (expression != null) {
                    // Expressions with no useful name of their own get a fixed base name; this
                    // uses the name of the enclosing type.
                    if (expression is SizeOfExpression) name = "size";
                    else if (expression is TypeOfExpression) name = "type";
                    else if (expression is DefaultValueExpression) name = "defaultValue";
                    else if (expression is ThisReferenceExpression)
                        name = expression.GetParentTypeDeclaration().Name;
                    else {
                        // A cast is named after its target type, and a conditional cast after its
                        // right side.
                        var cExp = expression as TypeCastExpression;
                        if (cExp != null && cExp.TypeReference != null)
                            name = cExp.TypeReference.Name;
                        else {
                            var conditionalExp = expression as ConditionalTypeCast;
                            if (conditionalExp != null && conditionalExp.RightSide != null) {
                                name = conditionalExp.RightSide.Name;
                            }
                            else
                                name = expression.Name;
                        }
                    }
                }
            }
            if (!String.IsNullOrEmpty(name) && name.Length > 2 && (char.IsUpper(name[1])) && name[0] == 'I')
                name = name.Substring(1);
            // A name in field style is converted to the matching property-style name first.
            if (CodeRush.CodeStyle.HasFieldStyle(name)) name = CodeRush.Strings.Get("PropertyNameFromField", name);
            // Strips a Get prefix only when an upper-case letter follows. Example: GetCustomer
            // becomes Customer, while Getter and Get are kept.
            if (name.StartsWith("Get") && name.Length > 3 && char.IsUpper(name[3]))
                name = name.Substring(3);

            // The base name is then formatted by the RootFormatLocalName string.
            name = CodeRush.Strings.Get("RootFormatLocalName", name);
            // A result that is null, empty or a keyword is replaced by newVariable passed through
            // FormatLocalName.
            if (name == null || name == String.Empty || CodeRush.Language.IsKeyword(name))
                name = CodeRush.Strings.Get("FormatLocalName", "newVariable");
            string uniqueName = NameCollision.GetUniqueNameInsideScope(parent, name);
            // If the unique name still matches the statement's own name, using the language's case
            // sensitivity, 1 is appended so the new local does not take that name.
            if (SourceModelUtils.NamesMatch(uniqueName, statement.Name, CodeRush.Language.IsCaseSensitive))
                uniqueName += "1";
            return T.FieldStart() + T.Selected(uniqueName) + T.FieldEnd();
        }
        /// <summary>
        /// Builds declaration text for one reference in four shapes: merged with its assignment,
        /// with a default initializer, implicit with no initializer, or a plain declaration.
        /// </summary>
        private string GetDeclarationCodeForReference(ElementReferenceExpression active, DeclareObject declareObject, string selectedType,
            bool combineDeclarationAndInitialization) {
            if (active == null) return string.Empty;
            string name = active.Name;
            string realType = null;
            string type = GetVariableType(active, selectedType, declareObject, out realType);

            bool bIsField = (declareObject == DeclareObject.Field || declareObject == DeclareObject.FieldReadOnly);

            Variable variable = null;
            ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
            // In the merged shape the initializer is the assignment's right side, cloned and
            // regenerated as code; without an assignment it falls back to the default value for
            // the type.
            if (combineDeclarationAndInitialization) {
                Assignment assignment = active.GetParent(LanguageElementType.Assignment) as Assignment;
                string colorStrCode;
                if (assignment != null) {
                    Expression expression = assignment.Expression.Clone() as Expression;
                    colorStrCode = CodeRush.Language.GenerateExpressionCode(expression);
                    // An inferred object type is selected so it is easy to replace, and any other
                    // type only gets the caret before it.
                    if (type.ToLower() == "object")
                        type = T.Selected(type);
                    else
                        type = T.Caret + type;
                } else {
                    colorStrCode = GetDefaultInitialization(active, realType);
                }
                if (declareObject == DeclareObject.LocalImplicit)
                    variable = eb.AddImplicitVariable(null, name, colorStrCode);
                else
                    variable = eb.AddInitializedVariable(null, type, name, colorStrCode);
            } else if (ShouldHaveInitialization(active, declareObject)) {
                // Non-merged references that are read before they are written need an initial
                // value; for fields the value carries its own caret field.
                if (declareObject == DeclareObject.Local || bIsField) {
                    string colorStrCode = GetDefaultInitialization(active, realType, bIsField);

                    // In this branch bIsField is true, so no caret is added to the type; the
                    // initializer from GetDefaultInitialization already holds the caret.
                    if (bIsField)
                        WratTypeIntoTextFieldIfRequired(ref type, !bIsField);
                    variable = eb.AddInitializedVariable(null, type, name, colorStrCode);
                } else {
                    if (declareObject == DeclareObject.LocalImplicit) {
                        string strCode = GetDefaultInitialization(active, realType);
                        variable = eb.AddImplicitVariable(null, name, strCode);
                    }
                }
            } else if (declareObject == DeclareObject.LocalImplicit) {
                // An implicit local without initialization is created with a null initializer.
                variable = eb.AddImplicitVariable(null, name, null);
            } else {
                // A plain field declaration puts the caret on the type field, since no initializer
                // holds it.
                if (bIsField)
                    WratTypeIntoTextFieldIfRequired(ref type, true);
                variable = eb.AddVariable(null, type, name);
            }
            SetFieldProperties(active, variable, declareObject);

            // Code style settings such as visibility and static are applied by SetFieldProperties
            // before this call, so they appear in the generated text.
            string code = eb.GenerateCode();
            // The output must end with a line break (the C++ and C# generators write none), or the
            // following code would join the declaration's line.
            if (!CodeRush.StrUtil.EndsWithLineTerminator(code))
                code += "\r\n";
            return code;
        }
        /// <summary>
        /// Wraps the type in a text field only for the simple name of System.Int32, optionally with
        /// the caret and block anchor inside; any other type is left unchanged.
        /// </summary>
        private void WratTypeIntoTextFieldIfRequired(ref string type, bool addCaretCommand) {
            if (CodeRush.Language.IsBuiltInType(type)) {
                string fullName = CodeRush.Language.GetFullTypeName(type);
                // The type must be a built-in type that resolves to System.Int32 and be written
                // exactly as the language's simple name for it.
                if (CodeRush.Language.GetSimpleTypeName(fullName) == type && fullName == "System.Int32") {
                    if (addCaretCommand)
                        type = T.FieldStart() + T.Caret + type + T.BlockAnchor + T.FieldEnd();
                    else
                        type = T.FieldStart() + type + T.FieldEnd();
                }
            }
        }
        /// <summary>
        /// Builds the local for a whole statement: its name from GetLocalVarName, its type from
        /// GetStatementType, and the statement's current source text as the initializer. Example:
        /// Compute(x); becomes a local of Compute's return type initialized with Compute(x).
        /// </summary>
        private string GetDeclarationCodeForStatement(LanguageElement active, DeclareObject declareObject) {
            if (active == null) return string.Empty;
            LanguageElement parentStatement = GetParentStatement(active);
            if (parentStatement == null) return string.Empty;
            string sName = GetLocalVarName(parentStatement);
            string sType = GetStatementType(parentStatement);
            // The initializer is a snippet of the statement's text without its terminator, so the
            // original code is copied exactly rather than regenerated.
            Expression varExp = new SnippetExpression(GetStatementCode(parentStatement));
            return GetLocalVarCode(declareObject, sType, sName, varExp);
        }
        /// <summary>
        /// Routes to the statement or reference builder; for references the merge decision is made
        /// here, so preview and apply make the same choice.
        /// </summary>
        private string GetDeclarationCode(LanguageElement active, DeclareObject declareObject, string selectedType, bool isStatement) {
            if (active == null) return string.Empty;
            if (isStatement) return GetDeclarationCodeForStatement(active, declareObject);
            var refExpression = active as ElementReferenceExpression;
            return GetDeclarationCodeForReference(refExpression, declareObject, selectedType,
                ShouldCombineDeclarationAndInitialization(active, declareObject));
        }
        private string GetDefaultInitialization(LanguageElement start, string type) {
            return GetDefaultInitialization(start, type, false);
        }
        private string GetDefaultInitialization(LanguageElement start, string type, bool addTextFields) {
            // Resolves the type by its full name in the context of start so a type initializer can
            // supply a default value for it.
            string realType = DefaultValueGenerator.GetFullTypeName(type);
            string strCode = null;
            ITypeElement te = ParserServices.SourceTreeResolver.ResolveType(start, realType) as ITypeElement;
            if (te != null) {
                var newRef = SourceModelUtils.CreateTypeReference(te);
                newRef.SetParent(start);
                strCode = CodeRush.TypeInitializers.GetDefaultValue(newRef);
            }
            // When the resolved type gives no default or does not resolve, DefaultValueGenerator
            // produces one from the name alone.
            if (String.IsNullOrEmpty(strCode))
                strCode = DefaultValueGenerator.GenerateDefaultValueForType(start, realType);
            // With text fields the value is wrapped so the caret lands on it; an empty value is
            // returned unwrapped.
            if (addTextFields && !String.IsNullOrEmpty(strCode))
                return T.FieldStart() + T.Caret + strCode + T.BlockAnchor + T.FieldEnd();
            return strCode;
        }
        /// <summary>
        /// Produces the language's object type, simplified for the active file; used when the
        /// result type is anonymous and cannot be written.
        /// </summary>
        private string GetObjectType() {
            TypeReferenceExpression resultTypeRef = CodeRush.Language.GetObjectTypeReferenceExpression();
            if (resultTypeRef == null) return String.Empty;
            resultTypeRef = SourceModelUtils.SimplifyTypeReference(CodeRush.Source.ActiveSourceFile, resultTypeRef);
            return (CodeRush.Language.GenerateExpressionCode(resultTypeRef));
        }
        /// <summary>
        /// Returns the element itself when it is an assignment, otherwise its nearest enclosing
        /// assignment or variable initializer.
        /// </summary>
        private IElement GetParentAssignment(IElement active) {
            if (active == null) return null;
            if ((active is IAssignmentExpression) || active is IAssignmentStatement)
                return active;
            return active.GetParent(LanguageElementType.Assignment, LanguageElementType.VariableInitializer);
        }
        /// <summary>
        /// Returns the element or its nearest ancestor of the three statement kinds that
        /// IsValidStatementSelection knows how to judge.
        /// </summary>
        private LanguageElement GetParentStatement(LanguageElement active) {
            if (active == null) return null;
            LanguageElementType expStmt = LanguageElementType.ExpressionStatement;
            LanguageElementType mCall = LanguageElementType.MethodCall;
            LanguageElementType callStmt = LanguageElementType.CallStatement;
            if (active.ElementType == expStmt || active.ElementType == mCall || active.ElementType == callStmt)
                return active;
            return active.GetParent(expStmt, mCall, callStmt);
        }
        /// <summary>
        /// Returns the type picked in the submenu, or empty when nothing was picked or the entry
        /// has the element's own name; empty means the type is inferred.
        /// </summary>
        private string GetSelectedType(LanguageElement active, SubMenuItem subMenuItem) {
            if (subMenuItem == null) return string.Empty;
            if (active != null && active.Name == subMenuItem.Name) return string.Empty;
            return subMenuItem.Name;
        }
        /// <summary>
        /// Returns the statement's source text from the active document without a trailing
        /// terminator. Example: Foo(1); gives Foo(1).
        /// </summary>
        private string GetStatementCode(LanguageElement statement) {
            if (statement == null) return string.Empty;
            TextDocument doc = CodeRush.Documents.ActiveTextDocument;
            if (doc == null) return string.Empty;
            string termString = CodeRush.Language.StatementTerminator;
            SourceRange statementRange = SourceRange.Empty;
            // For a call statement only the called expression's text is taken, so text outside it
            // is left out.
            if (statement.ElementType == LanguageElementType.CallStatement) {
                statementRange = (statement as CallStatement).CalledExpression.Range;
            } else
                statementRange = statement.Range;
            string stCode = doc.GetText(statementRange);
            // The terminator is removed only when the text ends with the exact terminator string.
            if (stCode.EndsWith(termString)) {
                stCode = stCode.Substring(0, stCode.Length - termString.Length);
            }
            return stCode;
        }
        /// <summary>
        /// Returns the created type's code for x = new T(...), where T is written as the type; null
        /// when the reference is not the assignment's left side or the right side is not an object
        /// creation.
        /// </summary>
        private string GetTypeFromObjectCreation(ElementReferenceExpression elementReference) {
            if (elementReference == null) return null;
            Assignment assignment = elementReference.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignment == null) return null;
            if (assignment.LeftSide != elementReference) return null; // We can get type from object creation only for assignment's right side
            ObjectCreationExpression expression = assignment.Expression as ObjectCreationExpression;
            if (expression == null || expression.ObjectType == null) return null;
            return CodeRush.Language.GenerateElement(expression.ObjectType);
        }
        private string GetVariableType(ElementReferenceExpression active, string selectedType, DeclareObject declareObject, out string realType) {
            string type = string.Empty;
            // A type chosen from the submenu is used as is, for both the written and the real
            // type.
            if (!string.IsNullOrEmpty(selectedType))
                type = realType = selectedType;
            else {
                // realType keeps the plain type text for default value lookup, while type may
                // later gain text commands.
                type = realType = CodeRush.CodeMod.GetElementType(active, true);
                // For a local whose inferred type is object, in any casing, the object creation
                // type is tried, and the result is selected for easy editing. Example: x = new
                // Widget() with x inferred as object gives Widget.
                if (declareObject == DeclareObject.Local && type.ToLower() == "object") {
                    String objectType = GetTypeFromObjectCreation(active);
                    if (!String.IsNullOrEmpty(objectType))
                        type = realType = objectType;
                    type = T.Selected(type);
                }
            }
            return type;
        }
        private bool IsLeftSideAssignmentReference(ElementReferenceExpression active) {
            if (active == null) return false;
            Assignment assignment = active.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignment == null) return false;
            // Only plain = counts; compound operators such as += read the variable before writing
            // it.
            if (assignment.AssignmentOperator != AssignmentOperatorType.Assign) return false;
            Expression leftSide = assignment.LeftSide;
            // The left side is matched by range, not identity, so a parser clone at the same
            // position still matches.
            return leftSide != null && leftSide.Range == active.Range;
        }
        /// <summary>
        /// True only in Basic, for an assignment inside an If that starts on the If's line; such
        /// assignments are not merged with a declaration.
        /// </summary>
        private bool IsSingleLineIfStatement(ElementReferenceExpression active) {
            if (active == null) return false;
            Assignment assignment = active.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignment == null) return false;
            If ifStatement = assignment.Parent as If;
            // The language check comes last, so in other languages this always returns false.
            return (ifStatement != null && ifStatement.StartLine == assignment.StartLine) && CodeRush.Language.IsBasic;
        }
        /// <summary>
        /// Same block test as in DeclareVariable's statement branch: the assignment is the body of
        /// a block without delimiters that is not a case.
        /// </summary>
        private bool ParentHasNoDelimitedBlock(ElementReferenceExpression active) {
            if (active == null) return false;
            Assignment assignment = active.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignment == null) return false;
            DelimiterCapableBlock parentDelimited = assignment.Parent as DelimiterCapableBlock;
            return parentDelimited != null && !parentDelimited.HasDelimitedBlock &&
                   !(parentDelimited is Case);
        }
        /// <summary>
        /// Replaces each generic type argument with its simplified, namespace-free name. Example:
        /// List&lt;System.String&gt; gets the argument String.
        /// </summary>
        private static void SimplifyResultTypeArguments(LanguageElement statement, TypeReferenceExpression resultType) {
            if (resultType.IsGeneric && resultType.TypeArguments.Count > 0) {
                var cleanedArguments = new TypeReferenceExpressionCollection();
                foreach (TypeReferenceExpression trExpression in resultType.TypeArguments) {
                    TypeReferenceExpression clonedTR = (TypeReferenceExpression)trExpression.Clone();
                    clonedTR.SetParent(statement.Parent);
                    TypeReferenceExpression simplifiedTR = SourceModelUtils.SimplifyTypeReference(statement.FileNode, trExpression);
                    if (simplifiedTR != null) {
                        string name = CodeRush.Language.GenerateExpressionCode(simplifiedTR);
                        name = CodeRush.Source.StripNamespace(name);
                        cleanedArguments.Add(new TypeReferenceExpression(name));
                    }
                }
                // The argument list is replaced only when at least one argument was rebuilt;
                // otherwise the arguments stay as they were.
                if (cleanedArguments.Count > 0) {
                    resultType.TypeArguments.Clear();
                    resultType.TypeArguments.AddRange(cleanedArguments);
                }
            }
        }
        /// <summary>
        /// The type of the value the statement gives, as a local's type: the type of an expression statement's
        /// expression, or the return type of the called method; empty where none resolves (a void call).
        /// </summary>
        private string GetStatementType(LanguageElement statement) {
            if (statement == null) return string.Empty;
            LanguageElement typed = statement;
            SingleExpressionStatement expressionStatement = statement as SingleExpressionStatement;
            if (expressionStatement != null && expressionStatement.Expression != null)
                typed = expressionStatement.Expression;
            // CodeRush.Refactoring.GetElementType may return a type reference or a type element,
            // and ResolveStatementType handles both.
            return ResolveStatementType(statement, CodeRush.Refactoring.GetElementType(typed));
        }
        /// <summary>
        /// First try to evaluate the result type then resolve type.
        /// </summary>
        private string ResolveStatementType(LanguageElement statement, IElement element) {
            var typeRef = element as ITypeReferenceExpression;
            if (typeRef != null) {
                // Anonymous types cannot be named in a declaration, so the object type is used
                // instead.
                if (CodeRush.Source.ContainsAnonymousType(typeRef))
                    return GetObjectType();
                return ResolveStatementType(statement, typeRef);
            }
            ITypeElement te = element as ITypeElement;
            if (te != null) {
                if (CodeRush.Source.ContainsAnonymousType(te))
                    return GetObjectType();
                return ResolveStatementType(statement, te, 0);
            }
            return string.Empty;
        }
        private string ResolveStatementType(LanguageElement statement, ITypeElement type, int arraySourcesCount) {
            if (type == null) return string.Empty; ;
            // For a delegate the resolution recurses on the delegate's Type.
            if (type is IDelegateElement)
                return ResolveStatementType(statement, ((IHasType)type).Type);
            // System.Void gives an empty result, which makes IsAvailableStatement reject the
            // statement.
            if (type.FullName == "System.Void") return string.Empty;
            TypeReferenceExpression resultType = SourceModelUtils.CreateTypeReferenceExpression(type, true);
            // When the statement's declaration uses a global-qualified type, the result keeps the
            // global qualifier on the full name and returns it without simplification.
            if (HasGlobalQualifier(statement)) {
                AddGlobalQualifier(resultType);
                return CodeRush.Language.GenerateExpressionCode(resultType);
            }
            // The parent is set only for the duration of simplification, so the reference is
            // resolved in the statement's context and then detached again.
            resultType.SetParent(statement.Parent);
            resultType = SourceModelUtils.SimplifyTypeReference(statement.FileNode, resultType);
            resultType.SetParent(null);
            SimplifyResultTypeArguments(statement, resultType);
            // Reapplies the array levels removed before resolution. Example: with a count of 1 the
            // type itself is marked as an array, giving int[]; with 2 it is wrapped and marked
            // twice, giving int[][].
            for (int i = 0; i < arraySourcesCount; i++) {
                if (arraySourcesCount > 1)
                    resultType = new TypeReferenceExpression(resultType);
                if (resultType != null)
                    resultType.TypeReferenceType = TypeReferenceType.Array;
            }
            // For a statement that awaits, IAsyncAction-like types give no value, and Task,
            // IAsyncOperation and IAsyncOperationWithProgress are replaced by their first type
            // argument. Example: await of Task<int> gives int.
            if (IsAwaitExpressionStatement(statement)) {
                if (IsVoidAwaitableType(resultType))
                    return string.Empty;
                if (IsAwaitableType(resultType))
                    resultType = GetAwaitableInnerType(resultType) as TypeReferenceExpression;
            }
            if (resultType == null) return string.Empty;
            string expressionCode = CodeRush.Language.GenerateExpressionCode(resultType);
            expressionCode = CodeRush.Source.StripNamespace(expressionCode);
            return expressionCode;
        }

        private bool IsAwaitExpressionStatement(LanguageElement element)
        {
            if (element == null)
                return false;

            var statement = element as Statement;
            if (statement == null)
                return false;

            return statement.SourceExpression is AwaitExpression;
        }

        private bool IsVoidAwaitableType(ITypeReferenceExpression typeRef)
        {
            if (typeRef == null)
                return false;

            // Without type arguments only IAsyncAction counts as awaiting to no value.
            if (typeRef.TypeArguments.Count == 0)
                return typeRef.Name == "IAsyncAction";

            // IAsyncActionWithProgress counts only with exactly one type argument.
            return typeRef.TypeArguments.Count == 1 && typeRef.Name == "IAsyncActionWithProgress";
        }

        private bool IsAwaitableType(ITypeReferenceExpression typeRef)
        {
            if (typeRef == null)
                return false;

            // Requires at least one type argument, so the inner type can be read from it.
            return typeRef.TypeArguments.Count >= 1 && (typeRef.Name == "Task" || typeRef.Name == "IAsyncOperation" || typeRef.Name == "IAsyncOperationWithProgress");
        }

        private bool HasAwaitableInnerType(ITypeReferenceExpression typeRef)
        {
            if (typeRef == null)
                return false;

            if (typeRef.TypeArguments.Count <= 0)
                return false;

            return true;
        }

        private ITypeReferenceExpression GetAwaitableInnerType(ITypeReferenceExpression typeRef)
        {
            if (typeRef == null)
                return null;

            // The inner type is the first type argument. Example: IAsyncOperationWithProgress<int,
            // double> gives int.
            if (HasAwaitableInnerType(typeRef))
                return typeRef.TypeArguments[0];

            return null;
        }

        /// <summary>
        /// Prefixes the type with the global alias by setting it as the qualifier of the type's
        /// leftmost part, so the alias precedes the whole dotted name.
        /// </summary>
        private void AddGlobalQualifier(TypeReferenceExpression resultType) {
            if (resultType == null) return;
            QualifiedAliasExpression qExp = new QualifiedAliasExpression(string.Empty);
            qExp.IsGlobal = true;
            IHasQualifier resultTypeStart = QualifiedExpressionHelper.GetStartElement(resultType) as IHasQualifier;
            if (resultTypeStart != null) {
                resultTypeStart.Qualifier = qExp;
                return;
            }
            // If the leftmost part cannot take a qualifier, the alias is set on the type reference
            // itself.
            resultType.Qualifier = qExp;
        }
        /// <summary>
        /// Checks whether the type in the statement's declaration is written with the global alias.
        /// </summary>
        private bool HasGlobalQualifier(LanguageElement statement) {
            if (statement == null) return false;
            var element = statement.GetDeclaration();
            if (element == null) return false;
            var hastType = element as IHasType;
            if (hastType == null) return false;
            var tr = hastType.Type;
            if (tr == null) return false;
            IExpression qualifier = null;
            IWithSource withSource = tr;
            // Walks the type's Source chain from the rightmost part to the leftmost; an alias with
            // IsGlobal anywhere on the chain gives true. Example:
            // global::System.Text.StringBuilder finds the alias after walking past Text and
            // System.
            while (withSource != null) {
                qualifier = withSource.Source;
                if (qualifier == null) break;
                var qAliasExp = qualifier as IQualifiedAliasExpression;
                if (qAliasExp != null && qAliasExp.IsGlobal)
                    return true;
                withSource = qualifier as IWithSource;
            }
            return false;
        }
        /// <summary>
        /// First try to evaluate the result type then resolve type.
        /// </summary>
        private string ResolveStatementType(LanguageElement statement, ITypeReferenceExpression typeRef) {
            if (typeRef == null) return string.Empty;
            // The array depth is counted before GetElementType strips the array levels, and is
            // then passed on so the resolved element type can be turned back into an array.
            int arraySourcesCount = GetArraySourcesCount(typeRef);
            typeRef = typeRef.GetElementType();
            ITypeElement rsltType = typeRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            return ResolveStatementType(statement, rsltType, arraySourcesCount);
        }

        /// <summary>
        /// Counts nested array levels by following Source while each level is an array. Example:
        /// int[][] gives 2 and int gives 0.
        /// </summary>
        private int GetArraySourcesCount(ITypeReferenceExpression typeRef) {
            int res = 0;
            while (typeRef != null) {
                if (!typeRef.IsArrayType)
                    return res;
                res++;
                typeRef = typeRef.Source as ITypeReferenceExpression;
            }
            return res;
        }
        private void SetFieldProperties(ElementReferenceExpression active, Variable variable, DeclareObject declareObject) {
            if (active == null) return;
            if (declareObject == DeclareObject.Field || declareObject == DeclareObject.FieldReadOnly) {
                if (variable != null) {
                    // Field visibility comes from the code style setting.
                    variable.Visibility = CodeRush.CodeStyle.ScopeField;
                    var parent = active.GetParentMethodOrPropertyOrEvent() as Member;
                    // A field used in a static member or in a field initializer is made static,
                    // since C# lets neither refer to an instance field.
                    if ((parent != null && parent.IsStatic) || CodeHelper.InFieldInitializer(active))
                        variable.IsStatic = true;
                }
            }
            // Read-only marking applies only to the read-only action.
            if (declareObject == DeclareObject.FieldReadOnly)
                variable.IsReadOnly = true;
        }
        /// <summary>
        /// Decides whether the declaration replaces its assignment, so x = 5; becomes a typed
        /// declaration of x initialized with 5 instead of a separate declaration plus the old
        /// assignment.
        /// </summary>
        private bool ShouldCombineDeclarationAndInitialization(LanguageElement element, DeclareObject declareObject) {
            ElementReferenceExpression expression = element as ElementReferenceExpression;
            if (expression == null) return false;
            // Only local kinds merge; fields are always declared separately from the assignment.
            if (declareObject == DeclareObject.Local || declareObject == DeclareObject.LocalImplicit) {
                if (IsLeftSideAssignmentReference(expression)) {
                    // Single-line Basic If assignments and bodies of undelimited blocks are not
                    // merged, and neither is a reference that also appears elsewhere.
                    if (!IsSingleLineIfStatement(expression) && !ParentHasNoDelimitedBlock(expression))
                        return !CodeHelper.OtherInstancesExist(expression);
                }
            }
            return false;
        }
        private bool ShouldHaveInitialization(ElementReferenceExpression active, DeclareObject declareObject) {
            if (active == null) return false;
            // An implicit local always needs an initializer, since its type comes from the
            // initializer.
            if (declareObject == DeclareObject.LocalImplicit)
                return true;
            LanguageElement parent = active.Parent;
            if (parent == null) return false;
            // An out argument is assigned by the call, so its declaration gets no initializer.
            if (parent is ArgumentDirectionExpression && ((ArgumentDirectionExpression)parent).Direction == DevExpress.CodeRush.StructuralParser.ArgumentDirection.Out) {
                return false;
            }
            // A reference that is not the left side of a plain assignment is read, so it needs an
            // initial value.
            if (!IsLeftSideAssignmentReference(active))
                return true;
            // For a left-side reference this branch decides; without other occurrences the
            // declaration gets no initializer because the assignment supplies the value.
            if (declareObject == DeclareObject.Local && CodeHelper.OtherInstancesExist(active)) {
                //We haven't already created a symbol, we need to init with value
                return true;
            }
            return false;
        }
        #region Local variable declaration

        private void rpDeclareLocal_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Available = false;
            // ea.Available is cleared first, so every early exit leaves the action unavailable.
            if (ea.CodeActiveDiffersFromActiveElement) return;
            // A single reference wins over the statement case; the flag records which one passed
            // so preview and apply build the same kind of code.
            if (IsAvailableSingleReference(ea, DeclareObject.Local)) {
                _DeclareLocalStatement = false;
                ea.Available = true;
            } else if (IsAvailableStatement(ea, DeclareObject.Local)) {
                _DeclareLocalStatement = true;
                ea.Available = true;
            }
        }
        private void rpDeclareLocal_Apply(object sender, ApplyRefactoringEventArgs ea) {
            string selectedType = GetSelectedType(ea.Element, ea.SelectedSubMenuItem);
            DeclareVariable(ea.TextDocument, ea.Element, selectedType, DeclareObject.Local);
        }

        #endregion

        #region Local implicit variable declaration
        private void rpDeclareLocalImplicit_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            // Implicit locals are offered only from Visual Studio 2010 on and never in C++.
            if (CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2010))
                return;
            if (CodeRush.Language.IsCPlusPlus) return;

            ea.Available = false;
            if (ea.CodeActiveDiffersFromActiveElement) return;
            // The flag is set the same way as in the explicit local handler.
            if (IsAvailableSingleReference(ea, DeclareObject.LocalImplicit)) {
                _DeclareLocalStatement = false; //reset for rpDeclareLocalImplicit_PreparePreview
                ea.Available = true;
            } else if (IsAvailableStatement(ea, DeclareObject.LocalImplicit)) {
                _DeclareLocalStatement = true; //reset for rpDeclareLocalImplicit_PreparePreview
                ea.Available = true;
            }
        }
        private void rpDeclareLocalImplicit_Apply(object sender, ApplyContentEventArgs ea) {
            // No selected type is passed, because an implicit local writes no type.
            DeclareVariable(ea.TextDocument, ea.Element, null, DeclareObject.LocalImplicit);
        }

        #endregion

        #region Member variable declaration
        private void rpDeclareField_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            // Fields have no statement mode, so this handler leaves the shared flag as it is;
            // DeclareLocalStatement ignores it for field kinds.
            ea.Available = !ea.CodeActiveDiffersFromActiveElement && IsAvailableSingleReference(ea, DeclareObject.Field);
        }
        private void rpDeclareField_Apply(object sender, ApplyRefactoringEventArgs ea) {
            string selectedType = GetSelectedType(ea.Element, ea.SelectedSubMenuItem);
            DeclareVariable(ea.TextDocument, ea.Element, selectedType, DeclareObject.Field);
        }

        #endregion

        #region Shared
        private bool DeclareLocalStatement(DeclareObject declareObject) {
            // The flag applies only to the two local kinds, whatever value a local handler last
            // left in it.
            return _DeclareLocalStatement && (declareObject == DeclareObject.Local || declareObject == DeclareObject.LocalImplicit);
        }
        /// <summary>
        /// Shows the same code that apply would insert: tags are removed for display, the replaced
        /// statement or merged assignment is struck through, and JavaScript uses its own preview.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea, DeclareObject declareObject) {
            LanguageElement active = ea.Element;
            if (active == null) return;
            if (IsJavaScript(active)) {
                JSPreparePreview(ea, active);
                return;
            }
            string selectedType = GetSelectedType(active, ea.SelectedSubMenuItem);
            string strCode = CodeRush.StrUtil.RemoveLastLineTerminator(
                GetDeclarationCode(active, declareObject, selectedType, DeclareLocalStatement(declareObject)));
            SourcePoint start;
            // In statement mode the preview starts at the statement's top and the whole statement
            // is struck through.
            if (DeclareLocalStatement(declareObject)) {
                SourceRange range = GetParentStatement(active).Range;
                start = range.Top;
                ea.AddStrikethrough(range);
            } else {
                // Otherwise the preview goes at the same insertion point apply uses, with the code
                // passed by ref the same way.
                start = CodeHelper.GetInsertionPoint(active, declareObject, ref strCode);
            }
            // Text commands such as field and caret markers are removed only for display; apply
            // still inserts them.
            CodeRush.StrUtil.RemoveTagsForPreview(ref strCode);
            ea.AddCodePreview(start, strCode, true);
            // For local kinds a left-side assignment is struck through when it starts on or above
            // the preview line, showing it as part of the merged declaration.
            if (declareObject == DeclareObject.Local || declareObject == DeclareObject.LocalImplicit) {
                if (IsLeftSideAssignmentReference(active as ElementReferenceExpression)) {
                    Assignment assignment = active.GetParent(LanguageElementType.Assignment) as Assignment;
                    if (assignment != null) {
                        SourceRange range = assignment.Range;
                        if (range.Start.Line <= start.Line)
                            ea.AddStrikethrough(assignment.Range);
                    }
                }
            }
        }

        /// <summary>
        /// Finds where a JavaScript declaration goes: the start of the outermost ancestor that is
        /// still inside the scope, which is the statement sitting directly in the scope. Example:
        /// for x inside an if in a function body, the point is the start of that if.
        /// </summary>
        private SourcePoint JSGetInsertionPoint(LanguageElement element) {
            if (element == null) return SourcePoint.Empty;
            SourcePoint startPoint = element.Range.Start;
            IElement scope = ScriptScopeModel.Instance.GetScope(element);
            if (scope == null) return startPoint;
            // Scope and ancestors are compared through their snapshot structure elements, so the
            // scope is matched across the two models.
            IElement metalForScope = LiteModelUtils.FindElementInSnapshotStructure(scope);
            if (metalForScope == null) return startPoint;
            // The walk stops at the scope itself, so startPoint holds the last ancestor visited
            // below it.
            for (LanguageElement parent = element.Parent; parent != null; parent = parent.Parent) {
                if (LiteModelUtils.FindElementInSnapshotStructure(parent) == metalForScope) break;
                startPoint = parent.Range.Start;
            }
            return startPoint;
        }
        private void JSPreparePreview(PrepareContentPreviewEventArgs ea, LanguageElement active) {
            // var variableName = assignment.RightSide;
            IElementCollection foundIdentifiers = JSGetReferencesInSameScope(active);
            if (foundIdentifiers == null) return;
            LanguageElementCollection collection;
            LanguageElement assignment = JSGetFirstAssignment(foundIdentifiers, out collection);
            if (assignment == null || collection == null || collection.Count == 0) return;
            IExpression leftSide = GetAssignmentLeftSide(assignment);
            if (leftSide == null) return;
            LanguageElement leftSideLe = leftSide.ToLanguageElement();
            // The merge happens only when the first reference in the collection lies inside the
            // assignment, meaning the assignment is where the name first appears.
            bool combineDeclarationAndInitialization = assignment.Range.Contains(collection[0].Range);
            string strCode = GetDeclarationCodeForReference(leftSideLe as ElementReferenceExpression,
                DeclareObject.Local, "", combineDeclarationAndInitialization);

            strCode = CodeRush.StrUtil.RemoveLastLineTerminator(strCode);
            CodeRush.StrUtil.RemoveTagsForPreview(ref strCode);
            // The anchor is the first reference in the collection, so the declaration appears
            // before the name's first use.
            SourcePoint start = JSGetInsertionPoint(collection[0]);
            ea.AddCodePreview(start, strCode, true);
            if (combineDeclarationAndInitialization) {
                ea.AddStrikethrough(assignment.Range);
            }
        }
        /// <summary>
        /// Declares a JavaScript variable from the first assignment in scope; returns false without
        /// editing when that assignment, its left side, the code or the insertion point is missing.
        /// </summary>
        private bool JSDeclareVariable(TextDocument document, LanguageElement active) {
            if (document == null || active == null) return false;
            // var variableName = assignment.RightSide;
            IElementCollection foundIndentifiers = JSGetReferencesInSameScope(active);
            if (foundIndentifiers == null) return false;
            LanguageElementCollection collection;
            LanguageElement assignment = JSGetFirstAssignment(foundIndentifiers, out collection);
            if (assignment == null || collection == null || collection.Count == 0) return false;
            IExpression leftSide = GetAssignmentLeftSide(assignment);
            if (leftSide == null) return false;
            LanguageElement leftSideLe = leftSide.ToLanguageElement();
            // The same merge rule as in JSPreparePreview, so preview and apply agree.
            bool combineDeclarationAndInitialization = assignment.Range.Contains(collection[0].Range);
            string sCode = GetDeclarationCodeForReference(leftSideLe as ElementReferenceExpression,
                DeclareObject.Local, "", combineDeclarationAndInitialization);

            // An empty declaration is logged and then returns false, leaving DeclareVariable to
            // continue on its general path.
            if (String.IsNullOrEmpty(sCode))
                Log.SendErrorWithStackTrace("Declaration code is empty.");

            if (String.IsNullOrEmpty(sCode)) return false;

            sCode = CodeRush.StrUtil.RemoveLastLineTerminator(sCode);
            SourcePoint insertionPoint = JSGetInsertionPoint(collection[0]);
            if (insertionPoint == SourcePoint.Empty) {
                Log.SendErrorWithStackTrace("Can't define insertion point.");
                return false;
            }

            // In the merge case the assignment text is deleted and the declaration text, holding
            // its value, is inserted at the insertion point.
            if (combineDeclarationAndInitialization) {
                document.DeleteText(assignment.Range);
                sCode = CodeRush.StrUtil.RemoveLastLineTerminator(sCode); // We already have terminator
            } else {
                // Otherwise a line terminator is added when the text at the insertion point needs
                // one, so the declaration does not join the following code.
                ITextBuffer buffer = CodeRush.TextBuffers.Open(document.FullName);
                if (CodeRush.StrUtil.IsEndLineTerminatorNeeded(buffer, insertionPoint))
                    sCode = CodeRush.StrUtil.AddLineTerminatorIfNecessery(sCode); // We need to add terminator
                if (sCode.IndexOf(T.Caret) >= 0)
                    CodeRush.Markers.Drop(document, leftSideLe.Range.Start, MarkerStyle.Selection, 0, false, true);
            }
            CodeRush.TextExpansions.Insert(document, insertionPoint, sCode, /*undoable*/ false, /*addCaretCommand*/ true);
            return true;
        }

        private void rpDeclareLocal_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, DeclareObject.Local);
        }
        private void rpDeclareLocalImplicit_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, DeclareObject.LocalImplicit);
        }
        private void rpDeclareField_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, DeclareObject.Field);
        }
        private void rpDeclareLocal_LanguageSupported(LanguageSupportedEventArgs ea) {
            // if we can determine the language is Asp, do not provide these options
            ea.Handled = true;
            // Every language is handled except those CodeHelper identifies as ASP.
            if (CodeHelper.IsAspLanguage(ea.LanguageID))
                ea.Handled = false;
        }

        #endregion Local variable declaration
        #region Field Code Providers...
        private void cpVSGenerateField_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            // Our own single-reference checks run first, and then Visual Studio's generate-field
            // feature decides availability; if the checks fail, ea.Available is not set here.
            if (IsAvailableSingleReference(ea, DeclareObject.Field))
                ea.Available = CodeRush.Content.VSFeatures.GenerateField.IsAvailable();
        }

        private void cpVSGenerateField_Apply(object sender, ApplyContentEventArgs ea) {
            // The edit itself is done entirely by Visual Studio's generate-field command.
            CodeRush.Content.VSFeatures.GenerateField.Execute();
        }

        private void cpVSGenerateField_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Handled only for the CSharp and Basic language IDs.
            ea.Handled = (ea.LanguageID == "CSharp" || ea.LanguageID == "Basic");
        }
        private void cpDeclareFieldReadonly_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = !ea.CodeActiveDiffersFromActiveElement && IsAvailableSingleReference(ea, DeclareObject.FieldReadOnly);
        }
        private void cpDeclareFieldReadonly_Apply(object sender, ApplyContentEventArgs ea) {
            string selectedType = GetSelectedType(ea.Element, ea.SelectedSubMenuItem);
            DeclareVariable(ea.TextDocument, ea.Element, selectedType, DeclareObject.FieldReadOnly);
        }
        private void cpDeclareFieldReadonly_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, DeclareObject.FieldReadOnly);
        }
        private void cpDeclareFieldReadonly_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Handled for every language ID except C/C++.
            ea.Handled = ea.LanguageID != "C/C++";
        }
        #endregion Field Code Providers

        #region Code Providers...
        /// <summary>
        /// The five providers are created and wired in InitializeComponent and added to components,
        /// the container created there.
        /// </summary>
        private DevExpress.CodeRush.Core.CodeProvider rpDeclareLocal;
        private DevExpress.CodeRush.Core.CodeProvider rpDeclareField;
        private System.ComponentModel.IContainer components;
        private CodeProvider rpDeclareLocalImplicit;
        private DevExpress.CodeRush.Core.CodeProvider cpVSGenerateField;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareFieldReadonly;
        #endregion Code Providers...

        #region Options...
        /// <summary>
        /// Static cache shared by all plug-in instances; null until first read through Options or
        /// reload by UpdateOptions.
        /// </summary>
        static DeclareFieldOptions _Options;
        static DeclareFieldOptions LoadOptions() {
            // The options are read from the Declare Field page under Editor\Code Modification, the
            // page EventNexus_OptionsChanged watches.
            DecoupledStorage storage = CodeRush.Options.GetStorage("Editor\\Code Modification", "Declare Field");
            DeclareFieldOptions options = new DeclareFieldOptions();
            options.Load(storage);
            return options;
        }

        static void UpdateOptions() { _Options = LoadOptions(); }
        /// <summary>
        /// Loads the options on first read, so callers never see null.
        /// </summary>
        internal static DeclareFieldOptions Options {
            get {
                if (_Options == null)
                    _Options = LoadOptions();
                return _Options;
            }
        }
        #endregion Options

        /// <summary>
        /// True when the last local or implicit-local availability check chose the whole statement,
        /// false when it chose a single reference; preview and apply read it through
        /// DeclareLocalStatement.
        /// </summary>
        bool _DeclareLocalStatement;
    }
}
