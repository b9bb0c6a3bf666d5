/*
 * Promotes a local variable to a private field of its containing type. A CheckAvailability request
 * filters the variable under the caret through a chain of validity checks. Apply stores that
 * variable and its document and starts a target picker, so the user chooses where the field goes.
 * TargetSelected then runs the edit: it finds the local's references, replaces the declaration,
 * relinks the references and inserts the field, and it may add default initializations to
 * constructors. The shared fields carry state from Apply through TargetSelected, and they are
 * cleared on cancel or on the next availability check while no picker is active.
 */
namespace Refactor_WidenScope
{
    using System;
    using System.Collections.Generic;
    using DevExpress.CodeRush.Core;
    using DevExpress.Refactor.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.PlugInCore;
    using System.Collections;
    using DevExpress.ZenmeRix;
    using DevExpress.CodeRush.Common;
    using TextCommands = DevExpress.ZenmeRix.Constants.TextCommands;

    public partial class PromoteToFieldPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
    {
        /// <summary>
        /// Builds the designer components first, because LoadUserInterfaceText writes into the
        /// refactoring provider that InitializeComponent creates.
        /// </summary>
        public PromoteToFieldPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        #region Fields
        /// <summary>
        /// Builder cached by the ElementBuilder property and cleared by InitializeFields.
        /// </summary>
        DevExpress.CodeRush.StructuralParser.ElementBuilder _ElementBuilder;
        /// <summary>
        /// Location chosen in the target picker, set in TargetSelected; the insertion point of the
        /// new field and the start for constructor initialization.
        /// </summary>
        DevExpress.CodeRush.PlugInCore.TargetPickerLocation _PickerLocation;
        /// <summary>
        /// Document captured in Apply and used later when the picker reports a target.
        /// </summary>
        DevExpress.CodeRush.Core.TextDocument _TextDocument;
        /// <summary>
        /// Local variable captured in Apply; StartPicker and TargetSelected depend on it being set
        /// first.
        /// </summary>
        DevExpress.CodeRush.StructuralParser.BaseVariable _ActiveVariable;
        /// <summary>
        /// Reference ranges bound to the document, so they keep tracking their text while the
        /// declaration above them is edited.
        /// </summary>
        DevExpress.CodeRush.Core.SourceRangeCollection _ReferenceRanges;
        /// <summary>
        /// Loaded on first use through the Options property and reloaded when the WidenScope
        /// options page changes.
        /// </summary>
        private WidenScopeOptions _Options;
        #endregion

        /// <summary>
        /// Replaces the display name, description and hint text set in the designer with the
        /// strings from the refactoring UI resources.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpPromoteToField.DisplayName = DevExpress.Refactor.Core.UI.WidenScopePromoteToField.Name;
            rpPromoteToField.Description = DevExpress.Refactor.Core.UI.WidenScopePromoteToField.Description;
            rpPromoteToField.ActionHintText = DevExpress.Refactor.Core.UI.WidenScopePromoteToField.ActionHintText;
        }

        private void LoadOptions()
        {
            _Options = OptWidenScope.LoadOptions();
        }

        #region InitializePlugIn
        /// <summary>
        /// Loads the options lazily, so the first read after construction or after a null reset
        /// triggers LoadOptions.
        /// </summary>
        private WidenScopeOptions Options
        {
            get
            {
                if (_Options == null)
                    LoadOptions();
                return _Options;
            }
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Fix for 23552 - "Promote to field" should not refactor if there are invalid references present
        /// <summary>
        /// Returns true as soon as any reference resolves to a non-static property or method. Such
        /// references cannot stand in a field initializer, because C# field initializers may not
        /// use instance members. References whose parent is an AddressOfExpression are skipped, and
        /// a null collection counts as no calls.
        /// </summary>
        bool CallsToInstanceMembersExist(LanguageElementCollection references)
        {
            if (references == null)
                return false;
            foreach (LanguageElement reference in references)
            {
                if (reference.Parent is AddressOfExpression)
                    continue;
                IElement declaration = reference.GetDeclaration();
                if (declaration is IPropertyElement)
                {
                    if (!((IPropertyElement)declaration).IsStatic)
                        return true;
                    continue;
                }
                if (declaration is IMethodElement)
                {
                    if (!((IMethodElement)declaration).IsStatic)
                        return true;
                    continue;
                }
            }
            return false;
        }

        /// <summary>
        /// Only matters when the initializer would be moved into the field declaration. If
        /// ShouldMoveInitialization is false, the expression stays in the method as an assignment,
        /// so nothing in it is invalid here.
        /// </summary>
        bool InvalidReferencesExist(BaseVariable variable)
        {
            if (variable == null)
                return false;
            if (!ShouldMoveInitialization(variable))
                return false;
            // Method references and plain element references are checked separately, and the
            // element references are also passed on for the dynamic-local check.
            LanguageElementCollection localReferences = CodeRush.Refactoring.FindAllLanguageElements(variable, LanguageElementType.MethodReferenceExpression);
            if (CallsToInstanceMembersExist(localReferences))
                return true;
            LanguageElementCollection memberReferences = CodeRush.Refactoring.FindAllLanguageElements(variable, LanguageElementType.ElementReferenceExpression);
            if (CallsToInstanceMembersExist(memberReferences))
                return true;
            if (InvalidLocalReferencesExist(variable, memberReferences))
                return true;
            return false;
        }

        /// <summary>
        /// Applies only to variables typed dynamic. ShouldMoveInitialization moves their
        /// initializer without checking its references, so this catches an initializer that reads
        /// another local, which would be out of scope in a field initializer.
        /// </summary>
        bool InvalidLocalReferencesExist(BaseVariable variable, LanguageElementCollection references)
        {
            if (variable == null)
                return false;
            if (references == null)
                return false;
            TypeReferenceExpression variableType = variable.MemberTypeReference;
            if (variableType == null)
                return false;
            if (variableType.TypeReferenceType != TypeReferenceType.Dynamic)
                return false;
            foreach (object result in references)
            {
                IElement declaration = ((LanguageElement)result).GetDeclaration();
                IVariableDeclarationStatement variableDeclaration = declaration as IVariableDeclarationStatement;
                if (variableDeclaration == null)
                    continue;
                if (variableDeclaration.IsLocal)
                    return true;
            }
            return false;
        }
        #endregion // Fix for 23552 - "Promote to field" should not refactor if there are invalid references present

        /// <summary>
        /// A variable without an initializer is always valid; an initialized variable with a null
        /// expression is rejected.
        /// </summary>
        bool IsValidExpression(BaseVariable variable)
        {
            InitializedVariable initializedVariable = variable as InitializedVariable;
            if (initializedVariable == null)
                return true;
            Expression initExpression = initializedVariable.Expression;
            if (initExpression == null)
                return false;
            // Query expressions and stackalloc arrays are rejected outright, because they are tied
            // to the method body.
            if (initExpression is QueryExpressionBase)
                return false;
            if (initExpression is ArrayCreateExpression && ((ArrayCreateExpression)initExpression).IsStackAlloc)
                return false;
            // An object creation is rejected if it has an object initializer, or if the variable
            // sits in a static type other than a VB Module.
            if (initExpression is ObjectCreationExpression)
            {
                if (initExpression != null)
                {
                    if (((ObjectCreationExpression)initExpression).ObjectInitializer != null)
                        return false;
                    TypeDeclaration parentTypeDeclaration = variable.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
                    if (parentTypeDeclaration != null)
                    {
                        if (parentTypeDeclaration.IsStatic)
                        {
                            if (!(parentTypeDeclaration is DevExpress.CodeRush.StructuralParser.Module))
                                return false;
                        }
                    }
                }
            }
            // The reference checks run last, after the cheaper checks on the shape of the
            // expression.
            if (InvalidReferencesExist(variable))
                return false;
            return true;
        }
        /// <summary>
        /// With a real selection, it must match the variable's name range exactly. Without one, the
        /// caret must lie inside the name or at the very start of the declaration.
        /// </summary>
        bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, BaseVariable variable)
        {
            if (selection == null)
                return false;
            if (variable == null)
                return false;
            SourceRange varRange = variable.NameRange;
            if (selection.Exists)
                return varRange == selection.LogicalRange;
            return varRange.Contains(caretPos) || variable.Range.Start == caretPos;
        }
        /// <summary>
        /// Each check returns None on failure, in order: no variable, not a local, a parameter, a
        /// constant, a short-initialized variable inside a type, a bad caret or selection, a bad
        /// parent, or an invalid initializer.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;
            BaseVariable activeVariable = GetActiveVariable(ea.Element);
            if (activeVariable == null)
                return RefactoringAvailability.None;
            if (!activeVariable.IsLocal)
                return RefactoringAvailability.None;
            if (activeVariable is Param)
                return RefactoringAvailability.None;
            if (activeVariable is Const)
                return RefactoringAvailability.None;
            InitializedVariable initVariable = activeVariable as InitializedVariable;
            if (initVariable != null && initVariable.IsShortInitialize && activeVariable.GetParentTypeDeclaration() != null)
                return RefactoringAvailability.None;
            if (!IsValidSelection(ea.TextView.Selection, ea.Caret, activeVariable))
                return RefactoringAvailability.None;
            if (!IsValidParent(activeVariable))
                return RefactoringAvailability.None;
            if (!IsValidExpression(activeVariable))
                return RefactoringAvailability.None;
            return RefactoringAvailability.Available;
        }
        /// <summary>
        /// Inserts through TextExpansions so the caret, link and anchor text commands in the
        /// generated member are processed. GetInsertionPoint may first add a leading line break.
        /// </summary>
        private void CreateFieldFromLocal(TextDocument document, string fieldMember)
        {
            if (document == null)
                return;
            if (fieldMember == null)
                return;
            string insertText = fieldMember;
            SourcePoint markerPos = GetInsertionPoint(ref insertText);
            CodeRush.TextExpansions.Insert(document, markerPos, insertText, false, true);
        }
        /// <summary>
        /// Searches only inside the enclosing method, property or event; without one it returns the
        /// empty collection.
        /// </summary>
        private LanguageElementCollection FindLocalReferences(BaseVariable active)
        {
            LanguageElementCollection result = LanguageElementCollection.Empty;
            if (active == null)
                return result;
            LanguageElement method = active.GetParentMethodOrPropertyOrEvent();
            if (method == null)
                return result;
            ReferenceSearcher search = new ReferenceSearcher();
            return search.FindReferences(method, active);
        }
        /// <summary>
        /// Counts every descendant node and detail node below the element, not the element itself.
        /// For example, an element with two leaf children and one leaf detail node returns 3.
        /// </summary>
        private int GetDetailsCount(LanguageElement element)
        {
            int result = 0;
            if (element == null)
                return result;
            for (int i = 0; i < element.NodeCount; i++)
            {
                ++result;
                result += GetDetailsCount((LanguageElement)element.Nodes[i]);
            }
            for (int i = 0; i < element.DetailNodeCount; i++)
            {
                ++result;
                result += GetDetailsCount((LanguageElement)element.DetailNodes[i]);
            }
            return result;
        }
        /// <summary>
        /// Formats the name with the FormatFieldName string setting, then makes it unique within
        /// the containing type.
        /// </summary>
        private string GetFieldName(BaseVariable active)
        {
            if (active == null)
                return string.Empty;
            string result = CodeRush.Strings.Get("FormatFieldName", active.Name);
            LanguageElement context = active.GetParentClassInterfaceStructOrModule();
            return CodeRush.Refactoring.GetUniqueNameInsideScope(context, result);
        }
        /// <summary>
        /// Generates the text of the field declaration from a clone of the local, leaving the
        /// original node untouched until ReplaceLocalDeclaration removes it.
        /// </summary>
        private string GetFieldMember(BaseVariable active, string fieldName, bool moveInitialization)
        {
            if (active == null)
                return string.Empty;
            if (fieldName == null)
                return string.Empty;
            BaseVariable clone = active.Clone() as BaseVariable;
            // Detaches the clone from its declaration list, so generating it does not emit the
            // other variables declared in the same statement.
            if (clone is Variable)
            {
                ((Variable)clone).SetNextVariable(null);
                ((Variable)clone).SetPreviousVariable(null);
            }
            if (clone == null)
                return string.Empty;
            clone.SetParent(active.GetParentClassInterfaceStructOrModule());
            BaseVariable field = clone;
            // An implicitly typed local becomes an explicit initialized variable with the same
            // expression, since a field cannot use an inferred type.
            if (clone is ImplicitVariable)
            {
                field = new InitializedVariable();
                field.SetParent(clone.Parent);
                ((InitializedVariable)field).Expression = ((ImplicitVariable)clone).Expression;
            }
            if (clone is InitializedVariable)
                ((InitializedVariable)field).IsShortInitialize = ((InitializedVariable)clone).IsShortInitialize;

            // When the initializer stays in the method, the field is a bare declaration without an
            // initializer.
            if (!moveInitialization)
            {
                field = new Variable();
                field.SetParent(clone.Parent);
            }
            // The caret, multi-link and block-anchor commands place the caret on the new name and
            // link it with every reference inserted by ReplaceReferences.
            field.Name = TextCommands.Caret + TextCommands.MultiLink(fieldName) + TextCommands.BlockAnchor;
            field.MemberTypeReference = GetFieldMemberType(clone);
            field.Visibility = MemberVisibility.Private;
            // The extracted field is static/unsafe like the method that declares the local.
            Member method = active.GetParentMethodOrPropertyOrEvent() as Member;
            if (method != null)
                field.IsStatic = method.IsStatic;
            if (clone.IsUnsafe || active.GetParent(LanguageElementType.UnsafeStatement) != null)
                field.IsUnsafe = true;

            // Array name modifiers are copied only when a new field object replaced the clone;
            // otherwise the clone already carries them.
            if (clone != field)
                if (clone.HasArrayNameModifiers && !(clone is ImplicitVariable))
                    field.ArrayNameModifiers.AddRange(clone.ArrayNameModifiers);
            // [37088] To keep the same functionality works
            if (field is InitializedVariable && method != null && method.GetParentClassInterfaceStructOrModule() is Struct)
                field.IsStatic = true;
            // [37088] End
            // The field stands on a line of its own before the member below it (the C# generator ends it without a line break).
            return CodeRush.StrUtil.AddLineTerminatorIfNecessery(CodeRush.Language.GenerateElement(field));
        }
        /// <summary>
        /// Returns the declared type, except for implicit variables, whose type is resolved from
        /// their expression.
        /// </summary>
        private TypeReferenceExpression GetFieldMemberType(BaseVariable active)
        {
            TypeReferenceExpression result = CodeRush.Language.GetObjectTypeReferenceExpression();
            if (active == null)
                return result;
            if (active is ImplicitVariable)
                return GetImplicitVariableType((ImplicitVariable)active);
            return active.MemberTypeReference;
        }
        /// <summary>
        /// Turns the expression's type name into its simple form; without an expression the
        /// language's object type is used.
        /// </summary>
        private TypeReferenceExpression GetImplicitVariableType(ImplicitVariable variable)
        {
            TypeReferenceExpression result = CodeRush.Language.GetObjectTypeReferenceExpression();
            if (variable == null)
                return result;
            Expression expression = variable.Expression;
            if (expression == null)
                return result;
            string typeName = CodeRush.Refactoring.GetExpressionTypeName(expression);
            typeName = CodeRush.Language.GetSimpleName(typeName);
            return new TypeReferenceExpression(typeName);
        }
        /// <summary>
        /// Produces the assignment that replaces the local declaration when the initializer stays
        /// in the method. It returns empty when the initializer moves into the field or there is
        /// nothing to assign.
        /// </summary>
        private string GetInitializationCode(BaseVariable variable, string fieldName, bool moveInitialization)
        {
            if (variable == null)
                return string.Empty;
            if (fieldName == null)
                return string.Empty;
            if (moveInitialization)
                return string.Empty;
            InitializedVariable initVariable = variable as InitializedVariable;
            if (initVariable == null)
                return string.Empty;
            if (initVariable.Expression == null)
                return string.Empty;
            Expression initExpression = (Expression)initVariable.Expression.Clone();
            string reference = TextCommands.MultiLink(fieldName);
            // The field name is a multi-link, so this assignment's target is linked with the field
            // and its other references.
            Assignment assign = CodeRush.Language.GetActiveElementBuilder().BuildAssignment(reference, initExpression);
            string result = CodeRush.Language.GenerateElement(assign);
            // The trailing line terminator is removed because the assignment takes the exact place
            // of the old declaration text.
            return CodeRush.StrUtil.RemoveLastLineTerminator(result);
        }
        /// <summary>
        /// When the picked location has no element below it, the member is written as a line break
        /// followed by its text without the final terminator, so it starts on a line of its own.
        /// Without a picker location the point is empty.
        /// </summary>
        private SourcePoint GetInsertionPoint(ref string fieldMember)
        {
            if (_PickerLocation == null)
                return SourcePoint.Empty;
            if (_PickerLocation.BottomElement == null)
                fieldMember = "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(fieldMember);
            return _PickerLocation.SourcePoint;
        }
        private SourcePoint GetMarkerLocation(TextDocument document, BaseVariable variable, SourceRange varRange)
        {
            SourcePoint pos = SourcePoint.Empty;
            if (document == null)
                return pos;
            if (variable == null)
                return pos;
            LanguageElement next = variable.NextCodeSibling;
            if (next != null)
            {
                int blankLines = next.StartLine - variable.EndLine;
                if (blankLines == 1 || blankLines == 2)
                    pos = next.Range.Start;
            }
            if (pos.IsEmpty)
            {
                SourceRange range = variable.Range;
                pos = range.Start.Clone();
            }
            // Binding keeps the marker position valid while the text before it changes.
            pos.BindToCode(document);
            return pos;
        }
        /// <summary>
        /// Chooses where the picker starts, aiming to keep fields in alphabetical order.
        /// </summary>
        private LanguageElement GetPickerStartElement(BaseVariable variable)
        {
            if (variable == null)
                return null;
            TypeDeclaration typeDeclaration = variable.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            // Outside any type, the picker starts on the enclosing method, or else on the
            // outermost element below the source file. The upward walk stops after 100 steps and
            // then returns null.
            if (typeDeclaration == null)
            {
                LanguageElement method = variable.GetParentMethodOrPropertyOrEvent();
                if (method != null)
                    return method;
                LanguageElement parent = variable.Parent;
                if (parent != null)
                {
                    LanguageElement ancestor = parent.Parent;
                    int tries = 0;
                    while ((++tries) <= 100)
                    {
                        if (ancestor == null)
                            return parent;
                        if (ancestor is SourceFile)
                            return parent;
                        parent = ancestor;
                        ancestor = parent.Parent;
                    }
                }
                return null;
            }
            // The third String.Compare argument means ignore case, so names are compared without
            // case when the language is not case sensitive.
            bool caseSensitive = !CodeRush.Language.IsCaseSensitive;
            string name = GetFieldName(variable);
            IEnumerable containerMembers = variable is Const ? typeDeclaration.AllConstants : typeDeclaration.AllFields;
            LanguageElement lastField = null;
            // Returns the first field whose name sorts after the new name. For example, existing
            // fields _a and _c with a new field _b start the picker at _c.
            foreach (LanguageElement field in containerMembers)
            {
                lastField = field;
                if (String.Compare(field.Name, name, caseSensitive) > 0)
                    return field;
            }
            // If no field sorts after the new name, the picker starts at the last field; a type
            // without fields falls back to its first node that is not a comment or XML node.
            if (lastField != null)
                return lastField;
            LanguageElement firstNode = (LanguageElement)typeDeclaration.Nodes[0];
            while (firstNode is Comment || firstNode is XmlNode)
                firstNode = firstNode.NextNode;
            if (firstNode == null)
                return variable.GetParentMethodOrPropertyOrEvent();
            return firstNode;
        }
        /// <summary>
        /// An expression with more than 8 descendant nodes counts as complex, while array
        /// initializers never do. For example, a count of 9 from GetDetailsCount is complex and 8
        /// is not.
        /// </summary>
        private bool IsComplexExpression(Expression exp)
        {
            if (exp == null)
                return false;
            if (exp is ArrayInitializerExpression)
                return false;
            int COMPLEX_EXPRESSION_MIN_DETAIL_COUNT = 8;
            return GetDetailsCount(exp) > COMPLEX_EXPRESSION_MIN_DETAIL_COUNT;
        }
        /// <summary>
        /// Replaces each bound reference with a linked field name. The ranges were collected from
        /// the end backwards, so earlier edits do not move the ranges still to be processed.
        /// </summary>
        private void ReplaceReferences(TextDocument document, string fieldName)
        {
            if (document == null)
                return;
            if (CodeRush.StrUtil.IsNullOrEmpty(fieldName))
                return;
            if (_ReferenceRanges == null || _ReferenceRanges.Count == 0)
                return;
            foreach (SourceRange range in _ReferenceRanges)
            {
                document.DeleteText(range);
                CodeRush.TextExpansions.Insert(document, range.Start, TextCommands.MultiLink(fieldName), false, false);
                // Bindings are dropped once a range is used, so it no longer tracks later edits.
                range.RemoveAllBindings();
            }
        }
        /// <summary>
        /// With initialization code, the declaration becomes the assignment and the marker moves to
        /// its start. Otherwise the declaration is deleted, either from a multi-variable list or by
        /// cutting its deletion range.
        /// </summary>
        private void ReplaceLocalDeclaration(TextDocument document, BaseVariable variable, string initialization,
            SourceRange varCutRange, SourceRange varRange, SourcePoint markerPos)
        {
            if (variable == null)
                return;
            if (document == null)
                return;
            if (!(CodeRush.StrUtil.IsNullOrEmpty(initialization)))
            {
                document.DeleteText(varRange);
                markerPos = varRange.Start;
                CodeRush.TextExpansions.Insert(document, varRange.Start, initialization, false, true);
            }
            else
            {
                if (variable is Variable && ((Variable)variable).IsInDeclarationList)
                    ElementDeletion.RemoveVariableFromMultipleDeclaration(variable);
                else
                    document.DeleteText(varCutRange);
            }
            // A bookmark marker is dropped at the final position, then the variable is taken out
            // of the parse tree so later lookups do not see it.
            CodeRush.Markers.Drop(document, markerPos, MarkerStyle.Bookmark1, 0, false, true);
            markerPos.RemoveAllBindings();
            if (variable.Parent != null)
                variable.Parent.RemoveNode(variable);
        }
        /// <summary>
        /// Collects and binds the ranges of all references except those inside the variable's own
        /// initializer, which are deleted with the declaration.
        /// </summary>
        private void SetupReferenceRanges(TextDocument document, BaseVariable variable, LanguageElementCollection references, string fieldName)
        {
            if (document == null)
                return;
            if (references == null || references.Count == 0)
                return;
            if (fieldName == null)
                return;
            _ReferenceRanges = new SourceRangeCollection();
            SourceRange initRange = SourceRange.Empty;
            InitializedValue initValue = variable as InitializedValue;
            if (initValue != null && initValue.Expression != null)
                initRange = initValue.Expression.Range;
            for (int i = references.Count - 1; i >= 0; i--) //Iterate backwards, so we avoid move errors.
            {
                SourceRange occurrencePosition = references[i].Range;
                if (!(initRange.Contains(occurrencePosition)))
                {
                    occurrencePosition.BindToCode(document);
                    _ReferenceRanges.Add(occurrencePosition);
                }
            }
        }
        /// <summary>
        /// True if any reference resolves to a local declaration or a non-static field, either of
        /// which would be out of reach from a static or field-level initializer.
        /// </summary>
        bool HasLocalOrInstanceFieldDeclarations(IList references)
        {
            if (references == null || references.Count == 0) return false;

            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement reference = references[i] as LanguageElement;
                if (reference != null)
                {
                    IElement declaration = reference.GetDeclaration();
                    IVariableDeclarationStatement localStatement = declaration as IVariableDeclarationStatement;
                    if (localStatement != null && localStatement.IsLocal)
                        return true;
                    IFieldElement field = declaration as IFieldElement;
                    if (field != null)
                        if (!field.IsStatic) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Decides whether the initializer moves into the field declaration (true) or stays as an
        /// assignment in the method (false). Variables without an initializer always move, and
        /// dynamic variables always move.
        /// </summary>
        private bool ShouldMoveInitialization(BaseVariable variable)
        {
            if (variable == null)
                return false;
            if (!(variable is InitializedVariable))
                return true;
            TypeReferenceExpression memberType = variable.MemberTypeReference;
            if (memberType != null)
                if (memberType.TypeReferenceType == TypeReferenceType.Dynamic)
                    return true;
            Expression initExpression = (variable as InitializedVariable).Expression;

            // An await can only run inside an async method, so it stays where it is.
            if (initExpression is AwaitExpression)
                return false;

            // For C++, a primitive initializer moves when the project has native compile options,
            // and an object creation stays in the method.
            if (CodeRush.Language.IsCPlusPlus)
            {
                ProjectElement ActiveProject = CodeRush.Source.ActiveProject;
                if (ActiveProject != null)
                    if (ActiveProject.HasNativeCompileOptions && (initExpression is DevExpress.CodeRush.StructuralParser.PrimitiveExpression))
                        return true;

                if (initExpression is DevExpress.CodeRush.StructuralParser.ObjectCreationExpression)
                    return false;

            }
            var parent = variable.GetParentMethod();

            bool isConstructor = parent is DevExpress.CodeRush.StructuralParser.Method &&
                (parent as DevExpress.CodeRush.StructuralParser.Method).IsConstructor;

            // Outside constructors, a local that already has references keeps its initializer in
            // place.
            if (variable.References.Count > 0 && (isConstructor == false))
                return false;
            if (IsComplexExpression(initExpression))
                return false;

            // Initializers that read locals or instance fields, whether qualified or plain
            // identifiers, stay in the method.
            LanguageElementCollection fields = CodeRush.Refactoring.FindAllLanguageElements(initExpression,
                LanguageElementType.QualifiedElementReference);
            if (HasLocalOrInstanceFieldDeclarations(fields)) return false;

            ArrayList identifiers = NearestElementDetection.GetExpressionReferences(initExpression);
            if (HasLocalOrInstanceFieldDeclarations(identifiers)) return false;

            return true;
        }
        /// <summary>
        /// Starts the picker from the element chosen by GetPickerStartElement; a picker exception
        /// is swallowed and reported as false.
        /// </summary>
        private bool StartPicker(TextView textView)
        {
            if (textView == null)
                return false;
            if (_ActiveVariable == null)
                return false;
            LanguageElement pickerStartElement = GetPickerStartElement(_ActiveVariable);
            if (pickerStartElement == null)
                return false;
            try
            {
                tpPromoteToField.Start(textView, pickerStartElement);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Ranges, the marker and the reference bindings are all computed before any text changes.
        /// The declaration is replaced before references are rewritten and the field is inserted
        /// last. AddFieldInitialization requires _PickerLocation to be set, which happens in
        /// TargetSelected.
        /// </summary>
        private void PromoteToField(TextDocument document, BaseVariable variable, LanguageElementCollection references)
        {
            if (document == null)
                return;
            if (variable == null)
                return;

            bool moveInitialization = ShouldMoveInitialization(variable);
            string fieldName = GetFieldName(variable);
            string fieldMember = GetFieldMember(variable, fieldName, moveInitialization);
            string initialization = GetInitializationCode(variable, fieldName, moveInitialization);

            // The range is cloned so the edits that follow do not move it.
            SourceRange varRange = variable.Range.Clone();
            SourceRange varCutRange = ElementDeletion.GetDeletionRange(variable);
            SourcePoint markerPos = GetMarkerLocation(document, variable, varRange);
            SetupReferenceRanges(document, variable, references, fieldName);
            ReplaceLocalDeclaration(document, variable, initialization, varCutRange, varRange, markerPos);
            ReplaceReferences(document, fieldName);
            CreateFieldFromLocal(document, fieldMember);
            AddFieldInitialization(document, _PickerLocation.SourcePoint, moveInitialization, fieldName);
        }
        /// <summary>
        /// Reports a null document or variable to the diagnostic log and stops.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, BaseVariable variable)
        {
            if (document == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (variable == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active BaseVariable is null.");
                return;
            }
            LanguageElementCollection references = FindLocalReferences(variable);
            // All edits are grouped in one compound action named after the refactoring, and one
            // linked-identifier group ties the multi-linked names together. Both are closed in
            // finally, even when the edit throws.
            DevExpress.ZenmeRix.TextBuffers.ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(this.rpPromoteToField.DisplayName, true);
            IMultiLidContainerGroup multiLidContainerGroup = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try
            {
                PromoteToField(document, variable, references);
            }
            finally
            {
                multiLidContainerGroup.Close();
                compoundAction.Close();
            }
        }
        /// <summary>
        /// Clears all per-run state, including the cached element builder.
        /// </summary>
        void InitializeFields() //RefactorEvent(Move Assignment):  Reinitialized these fields to avoid conflicts with other PlugIns after switching away from this PlugIn.
        {
            _TextDocument = null;
            _ActiveVariable = null;
            _ElementBuilder = null;
            _PickerLocation = null;
            _ReferenceRanges = null;
        }

        /// <summary>
        /// Caches the active language's element builder until InitializeFields clears it.
        /// </summary>
        private ElementBuilder ElementBuilder
        {
            get
            {
                if (_ElementBuilder == null)
                    _ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
                return _ElementBuilder;
            }
        }

        void PromoteToFieldPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptWidenScope)))
                LoadOptions();
        }
        #region Event Handlers
        /// <summary>
        /// State is cleared only when no picker is active, so the variable and document stored by
        /// Apply survive while the user is still picking.
        /// </summary>
        private void rpPromoteToField_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            if (!CodeRush.Refactoring.PickerIsActive)
                InitializeFields();  // RefactorEvent(Move Assignment):  Reinitialized these fields to avoid conflicts with other PlugIns after switching away from this PlugIn.
            ea.Availability = GetAvailability(ea);
        }
        /// <summary>
        /// Only stores state and starts the picker; the edit itself waits for TargetSelected.
        /// </summary>
        private void rpPromoteToField_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            _ActiveVariable = GetActiveVariable(ea.Element);
            _TextDocument = ea.TextDocument;
            StartPicker(ea.TextView);
        }
        private void tpPromoteToField_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
            _PickerLocation = ea.Location;
            ApplyRefactoring(_TextDocument, _ActiveVariable);
        }

        private void tpPromoteToField_Canceled(object sender, System.EventArgs e)
        {
            InitializeFields(); // RefactorEvent(Move Assignment):  Reinitialized these fields to avoid conflicts with other PlugIns after switching away from this PlugIn.
        }

        /// <summary>
        /// Highlights the whole declaration when the initializer will move, otherwise only the part
        /// from its start to the end of the name, since the initializer stays in the method.
        /// </summary>
        private void rpPromoteToField_ShowPreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            BaseVariable activeVariable = GetActiveVariable(ea.Element);
            if (activeVariable == null)
            {
                return;
            }
            SourceRange varRange;
            if (ShouldMoveInitialization(activeVariable))
                varRange = activeVariable.Range;
            else
                varRange = new SourceRange(activeVariable.Range.Start, activeVariable.NameRange.End);
            ea.AddBrushStrokeHighlighter(varRange);
        }

        /// <summary>
        /// Enables the refactoring for every language except JavaScript.
        /// </summary>
        private void rpPromoteToField_LanguageSupported(LanguageSupportedEventArgs ea) //Enables/disables the refactor according to language.
        {
            ea.Handled = !CodeRush.Language.IsJavaScriptLanguage(ea.LanguageID);
        }
        #endregion

        /// <summary>
        /// Reparses first, so the node at the picked point is the newly inserted field.
        /// </summary>
        private void AddFieldInitialization(TextDocument document, SourcePoint point, bool moveInitialization, string fieldName)
        {
            CodeRush.Source.ParseIfTextChanged(document);

            LanguageElement node = document.GetNodeAt(point);

            if (node == null)
                return;

            BaseVariable parentField = GetActiveVariable(node);
            if (parentField == null)
                return;

            LanguageElementCollection constructors = null;
            string intializationCode = null;
            // Adds constructor assignments only when the InitializePromotedField option is on and
            // the field declaration received no initializer.
            bool add = Options.InitializePromotedField && (!(parentField is InitializedVariable) || !moveInitialization);
            if (add)
            {
                // Constructors are chosen to match the field's static state.
                constructors =
                      SourceModelUtils.GetConstructorsForInitialization(parentField, parentField.IsStatic, false);
                intializationCode = GetInitializationCodeForConstructor(parentField, fieldName);
            }

            if (!add || constructors == null || constructors.Count == 0)
                return;

            List<SourcePoint> points = GetInitializationPoints(constructors);
            AddInitialization(document, points, intializationCode);
        }

        /// <summary>
        /// For each constructor, takes the start of its first statement, skipping a constructor
        /// initializer such as a base call. An empty body, or one holding only the initializer,
        /// uses the start of its code block.
        /// </summary>
        private List<SourcePoint> GetInitializationPoints(LanguageElementCollection constructors)
        {
            List<SourcePoint> result = new List<SourcePoint>();
            if (constructors == null) return result;

            foreach (Method ctor in constructors)
            {
                if (ctor.NodeCount > 0)
                {
                    LanguageElement element = ctor.Nodes[0] as LanguageElement;
                    SourcePoint point = SourcePoint.Empty;
                    if (element is ConstructorInitializer)
                    {
                        if (ctor.NodeCount > 1)
                        {
                            element = ctor.Nodes[1] as LanguageElement;
                            point = element.Range.Start;
                        }
                        else
                            CodeRush.Language.GetCodeBlockStart(ctor, ref point);
                    }
                    else
                        point = element.Range.Start;
                    result.Add(point);
                }
                else
                {
                    SourcePoint point = SourcePoint.Empty;
                    CodeRush.Language.GetCodeBlockStart(ctor, ref point);
                    result.Add(point);
                }
            }
            return result;
        }

        /// <summary>
        /// Inserts the same code at every point as one batch of file changes. It returns null when
        /// an input is missing or the code is empty.
        /// </summary>
        private FileSourceRangeCollection AddInitialization(TextDocument document, List<SourcePoint> points, string initializationCode)
        {
            if (document == null || points == null || string.IsNullOrEmpty(initializationCode))
                return null;
            int pCount = points.Count;
            DevExpress.CodeRush.Core.Replacement.FileChangeCollection changes = new DevExpress.CodeRush.Core.Replacement.FileChangeCollection();
            for (int i = 0; i < pCount; i++)
                changes.Add(new DevExpress.CodeRush.Core.Replacement.FileChange(document.FullName, points[i], initializationCode));

            return CodeRush.File.ApplyChanges(changes, true, true);
        }

        /// <summary>
        /// Builds an assignment of the type's default value to the linked field name; preview tags
        /// are stripped from the default value before use.
        /// </summary>
        private string GetInitializationCodeForConstructor(Member declaration, string fieldName)
        {
            if (declaration == null)
                return String.Empty;

            ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
            string initValue = CodeRush.TypeInitializers.GetDefaultValue(declaration.MemberTypeReference);
            CodeRush.StrUtil.RemoveTagsForPreview(ref initValue);
            Assignment initMember = eb.BuildAssignment(TextCommands.MultiLink(fieldName), initValue);
            return CodeRush.CodeMod.GenerateCode(initMember, false);
        }
    }
}
