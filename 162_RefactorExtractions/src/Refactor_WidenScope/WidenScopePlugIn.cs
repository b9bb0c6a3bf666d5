/*
 * Moves a local variable's declaration out to an enclosing scope and leaves either an assignment
 * or nothing in its old place. GetAvailability runs a series of structural tests on the variable
 * under the caret and rejects cases it does not handle. On Apply, the VariableScope option picks
 * the target statement: one level up, the first statement of the method, or a spot the user
 * chooses with the block target picker, whose TargetSelected handler then calls ApplyRefactoring.
 * ApplyRefactoring settles every decision and generates all text first, then deletes the old
 * declaration, writes the leftover code and the new declaration, renames references on a name
 * clash and drops a marker. State shared between these events lives in fields: the active
 * variable, the picker location, the marker point and a bound block end point.
 */
using System;
using System.Collections;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;

namespace Refactor_WidenScope {
    using System.Drawing;
    using System.Linq;
    using DevExpress.Refactor;
    using DocumentElement = DevExpress.CodeRush.StructuralParser.LanguageElement;

    public partial class WidenScopePlugIn : StandardPlugIn {
        #region Constructors
        public WidenScopePlugIn() {
            InitializeComponent();
            // Runs after InitializeComponent because it writes into rpWidenScope, which
            // InitializeComponent creates; the localized strings replace the designer's
            // placeholder texts, and the display name doubles as the action hint.
            LoadUserInterfaceText();
        }
        #endregion

        #region Initialization (overriden)
        public void LoadUserInterfaceText() {
            rpWidenScope.Description = DevExpress.Refactor.Core.UI.WidenScope.Description;
            rpWidenScope.DisplayName = DevExpress.Refactor.Core.UI.WidenScope.Name;
            rpWidenScope.ActionHintText = DevExpress.Refactor.Core.UI.WidenScope.Name;
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        #region Check Conditions
        bool LoopContainReferenceDeclaration(LanguageElement reference, SourcePoint loopStart, SourcePoint variableStart) {
            if (reference == null || loopStart == SourcePoint.Empty || variableStart == SourcePoint.Empty) {
                return false;
            }
            LanguageElement declaration = CodeRush.Refactoring.FindLocalDeclaration(reference);
            if (declaration == null) {
                return false;
            }
            SourcePoint declStart = declaration.Range.Start;
            if (declStart > loopStart && declStart < variableStart) {
                return true;
            }
            return false;
        }
        bool AreValidReferencesDeclarations(Variable variable, System.Collections.ArrayList references) {
            if (variable == null || references == null || references.Count == 0) {
                return false;
            }
            SourcePoint variableStart = variable.Range.Start;
            SourcePoint loopStart = variable.ParentLoop.Range.Start;
            for (int i = 0; i < references.Count; i++) {
                LanguageElement reference = references[i] as LanguageElement;
                if (reference != null && LoopContainReferenceDeclaration(reference, loopStart, variableStart)) {
                    return false;
                }
            }
            return true;
        }
        bool AreValidExpressionReferences(Variable variable, Expression expression) {
            if (variable == null || expression == null) {
                return false;
            }
            System.Collections.ArrayList references = NearestElementDetection.GetExpressionReferences(expression);
            if (references == null || references.Count == 0) {
                return true;
            }
            return AreValidReferencesDeclarations(variable, references);
        }
        bool IsValidVariableExpression(Variable variable) {
            if (variable == null) {
                return false;
            }
            if (!(variable is InitializedVariable)) {
                return true;
            }
            Expression expression = ((InitializedVariable)variable).Expression;
            if (expression == null) {
                return false;
            }
            return AreValidExpressionReferences(variable, expression);
        }
        /// <summary>
        /// The refactoring is offered only when no text is selected and the caret is either inside
        /// the variable's name or exactly at the start of its declaration; for example, in "int
        /// count = 0;" a caret after "co" qualifies, and a caret after "=" does not.
        /// </summary>
        bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, Variable variable) {
            if (selection == null || caretPos == SourcePoint.Empty || variable == null) {
                return false;
            }
            if (selection.Exists) {
                return false;
            }
            var variableNameRange = variable.NameRange;
            if (variableNameRange.Contains(caretPos)) {
                return true;
            }
            if (caretPos == variable.Range.Start) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns None at the first test that fails and Available only when every test passes, so
        /// cheap structural checks come first and a new exclusion can go anywhere before the final
        /// return.
        /// </summary>
        RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            // First test the things we can test before using heavyweight texteditor commands
            if (CodeRush.Language.IsRazorView)
                return RefactoringAvailability.None;

            // Every later test needs the variable found from the element under the caret; without
            // one there is nothing to move.
            Variable variable = GetActiveVariable(ea.Element);
            if (variable == null)
                return RefactoringAvailability.None;

            // The declaration needs something to be moved out of: an enclosing parenting
            // statement, or failing that a lambda or anonymous method that directly contains the
            // variable.
            LanguageElement parentParenting = variable.GetParentParentingStatement();
            if (parentParenting == null)
                parentParenting = variable.Parent as LambdaExpression;
            if (parentParenting == null)
                parentParenting = variable.Parent as AnonymousMethodExpression;
            if (parentParenting == null)
                return RefactoringAvailability.None;

            // Variables whose enclosing parenting element is a fixed statement or an accessor are
            // never moved.
            if (parentParenting is Fixed)
                return RefactoringAvailability.None;

            if (parentParenting is Accessor)
                return RefactoringAvailability.None;

            // Inside an unsafe block the refactoring is blocked only when the enclosing member is
            // missing or not unsafe and an enclosing type exists that is not unsafe either; if no
            // enclosing type is found, it stays available.
            if (parentParenting is UnsafeStatement) {
                AccessSpecifiedElement parentMember = ea.Element.GetParentMethodOrPropertyOrEvent() as Member;
                if (parentMember == null || !parentMember.IsUnsafe) {
                    AccessSpecifiedElement parentType = ea.Element.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
                    if (parentType != null && !parentType.IsUnsafe)
                        return RefactoringAvailability.None;
                }
            }

            if (parentParenting is For) {
                if (variable.AncestorVariable != null || variable.NextVariable != null) {
                    //avoid refactoring of For(int a, int b){}
                    return RefactoringAvailability.None;
                }
            }
            if (!IsValidSelection(ea.TextView.Selection, ea.Caret, variable)) {
                return RefactoringAvailability.None;
            }
            LanguageElement parent = variable.ParentLoop;
            // A foreach iteration variable (a detail node of the loop) can be moved only in
            // languages that allow the loop to use a variable declared outside it.
            if (parent != null && parent is ForEach && variable.IsDetailNode && !CodeRush.Language.SupportsDecoupledForeachDeclaration()) {
                return RefactoringAvailability.None;
            }
            // Exception variables in a catch clause and resources declared in a using header are
            // detail nodes of those statements, and they stay where they are.
            if (variable.Parent is Catch && variable.IsDetailNode) {
                return RefactoringAvailability.None;
            }
            if (variable.Parent is UsingStatement && variable.IsDetailNode) {
                return RefactoringAvailability.None;
            }
            // Also unavailable while the refactoring is invoked from a macro call.
            if (ea.InMacroCall)
                return RefactoringAvailability.None;
            return RefactoringAvailability.Available;
        }
        #endregion

        #region Business logic
        /// <summary>
        /// True only for a direct parent that is a for, foreach, do or while; callers pair this
        /// with IsDetailNode to single out variables declared in the loop header.
        /// </summary>
        bool ParentIsLoop(Variable variable) {
            if (variable == null) {
                return false;
            }
            LanguageElement parent = variable.Parent;
            if (parent == null) {
                return false;
            }
            if (parent is For || parent is ForEach || parent is Do || parent is While) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Prefers the parsed type reference, then one built from the MemberType string, and
        /// returns null when neither exists; GetNewVariableCode takes null as "no explicit type"
        /// and may build an implicitly typed declaration. A null variable maps to object.
        /// </summary>
        TypeReferenceExpression GetVariableTypeReference(Variable variable) {
            if (variable == null) {
                return new TypeReferenceExpression("object");
            }
            if (variable.MemberTypeReference != null) {
                return variable.MemberTypeReference;
            }
            if (!CodeRush.StrUtil.IsNullOrEmpty(variable.MemberType)) {
                return new TypeReferenceExpression(variable.MemberType);
            }
            return null;
        }
        /// <summary>
        /// Builds a constant with the given name and its type rendered as source text. When
        /// leaveInitialization is true, the constant gets no value; otherwise it copies the
        /// original constant's expression, which requires the variable to be a Const for the cast
        /// to succeed.
        /// </summary>
        LanguageElement GetConstVariable(Variable variable, TypeReferenceExpression varType, string newVariableName, bool leaveInitialization) {
            if (variable == null || varType == null || newVariableName == null) {
                return null;
            }
            // The generated type text has its last line terminator stripped, if present, so that
            // it can be used as a bare type name.
            string newVarType = CodeRush.StrUtil.RemoveLastLineTerminator(CodeRush.Language.GenerateElement(varType));
            LanguageElement newVariable;
            if (leaveInitialization) {
                newVariable = new Const(newVarType, newVariableName);
            } else {
                newVariable = new Const(newVarType, newVariableName, ((Const)variable).Expression);
            }
            return newVariable;
        }
        /// <summary>
        /// Starts from the variable's current name and asks NameCollision for a name that is unique
        /// within the enclosing method or accessor; returns an empty string when there is no such
        /// parent.
        /// </summary>
        string GetNewVariableName(Variable variable) {
            if (variable == null) {
                return string.Empty;
            }
            LanguageElement parentMethodOrAccessor = variable.GetParentMethodOrAccessor();
            if (parentMethodOrAccessor == null) {
                return string.Empty;
            }
            string newVarName = variable.Name;
            return NameCollision.GetUniqueNameInsideScope(parentMethodOrAccessor, newVarName);
        }
        /// <summary>
        /// Infers an explicit type for an implicitly typed variable from the type name of its
        /// initializer, and falls back to the language's simplified object type when there is no
        /// initializer; built-in type names are reduced to their simple form.
        /// </summary>
        TypeReferenceExpression GetImplicitVariableType(ImplicitVariable variable) {
            TypeReferenceExpression objType = CodeRush.Language.GetObjectTypeReferenceExpression();
            if (variable == null) {
                return SourceModelUtils.SimplifyTypeReference(variable.FileNode, objType);
            }
            Expression expression = variable.Expression;
            if (expression == null) {
                return SourceModelUtils.SimplifyTypeReference(variable.FileNode, objType);
            }
            string expressionType = CodeRush.Refactoring.GetExpressionTypeName(expression);
            if (CodeRush.Language.IsBuiltInType(expressionType)) {
                expressionType = CodeRush.Language.GetSimpleName(expressionType);
            }
            return new TypeReferenceExpression(expressionType);
        }
        /// <summary>
        /// Produces the source text of the declaration to insert at the target and reports, through
        /// newVarName, the name it uses: the old name, or a unique one on a clash. If the
        /// initialization moves along with the declaration, the whole initialized declaration is
        /// emitted. Otherwise the kind of variable decides: a const keeps or drops its value, an
        /// implicit variable may get an inferred type, and other initialized variables receive the
        /// type's default initializer.
        /// </summary>
        string GetNewVariableCode(Variable variable, bool leaveInitialization, bool needToRenameNewVariable, out string newVarName) {
            newVarName = string.Empty;
            LanguageElement newVariable = null;
            string newVarName1 = variable.Name;
            if (needToRenameNewVariable) {
                newVarName1 = GetNewVariableName(variable);
            }
            newVarName = newVarName1;
            TypeReferenceExpression varType = GetVariableTypeReference(variable);
            if (variable is InitializedVariable) {
                // For basic initialization as "For i As Integer = 0 To 5" doesn't need the initialization
                if (!ParentIsLoop(variable) || !variable.IsDetailNode || !CodeRush.Language.IsBasic) {
                    if (leaveInitialization == false) {
                        // A null type means no explicit type is known, so an implicitly typed
                        // declaration carrying the original initializer is built when the Visual
                        // Studio version check passes; otherwise an explicitly typed one is built.
                        if (varType == null && CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010)) {
                            newVariable = ElementBuilder.BuildImplicitVariable(newVarName1, ((InitializedVariable)variable).Expression);
                        }
                        else {
                            newVariable = ElementBuilder.BuildInitializedVariable(varType, newVarName1, ((InitializedVariable)variable).Expression);
                        }
                        return CodeRush.Language.GenerateElement(newVariable);
                    }
                }
            }
            if (variable is Const) {
                newVariable = GetConstVariable(variable, varType, newVarName1, leaveInitialization);
            } else if (variable is ImplicitVariable) {
                // An implicit variable gets an explicit inferred type when its initializer stays
                // behind in a non-Basic language, because a bare implicit declaration would have
                // no initializer to infer from, or when Basic Option Strict is on; otherwise it
                // stays an implicit declaration with no initializer.
                if ((leaveInitialization && !CodeRush.Language.IsBasic) || IsOptionStrictOn(variable)) {
                    TypeReferenceExpression objType = GetImplicitVariableType(variable as ImplicitVariable);
                    newVariable = ElementBuilder.BuildVariable(objType, newVarName1);
                } else {
                    newVariable = new ImplicitVariable(newVarName1);
                }
            } else if (variable is InitializedVariable) {
                // Reached when the initializer stays at the old spot or the variable sits in a
                // Basic loop header, so the moved declaration gets the type's default value
                // instead.
                newVariable = ElementBuilder.BuildInitializedVariable(varType, newVarName1, DefaultValueGenerator.GetDefaultInitializerForType(varType));
            }
            else {
                newVariable = ElementBuilder.BuildVariable(varType, newVarName1);
            }
            return CodeRush.Language.GenerateElement(newVariable);
        }
        /// <summary>
        /// Deletes the old declaration and records in _MarkerLocation where it stood, for
        /// DropMarker to use. A variable that shares a declaration list is taken out of the list on
        /// its own. Otherwise, when leftover code will be written in its place, only the variable's
        /// own range is deleted instead of the range computed by ElementDeletion.
        /// </summary>
        void RemoveOldVariable(TextDocument document, Variable variable, string leaveCode) {
            if (document == null || variable == null) {
                return;
            }
            if (variable.IsInDeclarationList) {
                _MarkerLocation = ElementDeletion.RemoveVariableFromMultipleDeclaration(variable).Start;
            }
            else {
                SourceRange deletionRange = ElementDeletion.GetDeletionRange(variable);
                if (!CodeRush.StrUtil.IsNullOrEmpty(leaveCode)) {
                    deletionRange = variable.Range;
                }
                // The start is cloned before the deletion and then bound to the document, so it
                // follows the later insertions (leftover code and the new declaration) that shift
                // the text.
                _MarkerLocation = (SourcePoint)deletionRange.Start.Clone();
                document.DeleteText(deletionRange);
                _MarkerLocation.BindToCode(document);
            }
        }
        /// <summary>
        /// Inserts the new declaration at targetPoint through a text expansion, with the caret
        /// marker placed before it. With a start tag S and an end tag E from blockInfo, the text S,
        /// a line break, the caret and the declaration go in at the target, and a line break plus E
        /// is written at the bound _BlockEnd. Without blockInfo both tags are empty, so only the
        /// caret and the declaration are inserted and nothing is written at the block end.
        /// </summary>
        void InsertNewVariable(TextDocument document, DelimiterCapableBlock delimiterBlock, SourcePoint targetPoint, string newVariable, BlockInformationArgs blockInfo) {
            if (document == null || targetPoint == SourcePoint.Empty || newVariable == null) {
                return;
            }
            SourceRange insertionRange = SourceRange.Empty;
            string startTag = (blockInfo == null) ? string.Empty : blockInfo.BlockStartTag;
            string endTag = (blockInfo == null) ? string.Empty : blockInfo.BlockEndTag;
            string insertionText = string.Format("{0}{1}{2}", startTag,
                (startTag == string.Empty ? string.Empty : Environment.NewLine), TextCommands.Caret + newVariable);
            string closeText = string.Format("{0}{1}",
                (startTag == string.Empty ? string.Empty : Environment.NewLine), endTag);
            insertionRange = CodeRush.TextExpansions.Insert(document, targetPoint, insertionText, false, true);
            SourcePoint delEnd = insertionRange.End;
            if (!_BlockEnd.IsEmpty && closeText != "") {
                delEnd = document.InsertText(_BlockEnd, closeText).End;
            }
            // Formatting runs from the start of the delimiter block, when one is given, to the end
            // of the last insertion, so the added tags and the declaration are laid out together.
            if (delimiterBlock != null) {
                insertionRange = delimiterBlock.Range;
            }
            insertionRange.End = delEnd;
            document.Format(insertionRange);
            _BlockEnd.RemoveBinding();
        }
        /// <summary>
        /// Only Basic code can report Option Strict: the file-level setting is checked first, then
        /// the project's, and either one being On gives true.
        /// </summary>
        bool IsOptionStrictOn(LanguageElement variable) {
            if (variable == null) {
                return false;
            }
            if (CodeRush.Language.IsBasic) {
                SourceFile sourceFile = variable.FileNode;
                if (sourceFile != null && sourceFile.OptionStrict == OptionStrict.On) {
                    return true;
                }
                ProjectElement projectElement = variable.Project as ProjectElement;
                if (projectElement != null && projectElement.OptionStrict == OptionStrict.On) {
                    return true;
                }
            }
            return false;
        }
        bool ReferenceAssignmentsExist(System.Collections.ArrayList nodes, System.Collections.ArrayList references) {
            if (nodes == null || nodes.Count == 0 || references == null) {
                return false;
            }
            for (int j = 0; j < references.Count; j++) {
                LanguageElement reference = (LanguageElement)references[j];
                for (int i = 0; i < nodes.Count; i++) {
                    LanguageElement element = (LanguageElement)nodes[i];
                    if (element is Assignment) {
                        Expression leftSide = ((Assignment)element).LeftSide;
                        if (leftSide != null && leftSide.Name == reference.Name) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Asks the language for block information about the parenting statement around the target.
        /// If it returns any, its end point is stored in _BlockEnd and bound to the document, so it
        /// tracks the deletion and insertions that happen before InsertNewVariable writes the
        /// closing text. Null input or a block that is not a parenting statement returns null and
        /// leaves _BlockEnd as it was.
        /// </summary>
        BlockInformationArgs GetBlockInformationArgs(TextDocument document, DelimiterCapableBlock delimiterBlock) {
            BlockInformationArgs blockInfo = null;
            if (document == null || delimiterBlock == null) {
                return blockInfo;
            }
            if (delimiterBlock is ParentingStatement) {
                blockInfo = CodeRush.Language.GetBlockNecessityInformation((ParentingStatement)delimiterBlock);
            }
            if (blockInfo != null) {
                _BlockEnd = blockInfo.BlockEndPoint;
                _BlockEnd.BindToCode(document);
            }
            return blockInfo;
        }
        /// <summary>
        /// Tests each node itself and then recurses into it through MethodCallsExist, so the two
        /// methods together walk the whole subtree depth first and stop at the first call.
        /// </summary>
        bool MethodCallsExistInNodes(NodeList nodes) {
            if (nodes == null) {
                return false;
            }
            for (int i = 0; i < nodes.Count; i++) {
                LanguageElement element = (LanguageElement)nodes[i];
                if (element is MethodCall || element is MethodCallExpression) {
                    return true;
                }
                if (MethodCallsExist(element)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches Nodes first and then DetailNodes; an element with no MethodCall or
        /// MethodCallExpression anywhere below it returns false.
        /// </summary>
        bool MethodCallsExist(LanguageElement element) {
            if (element == null) {
                return false;
            }
            if (MethodCallsExistInNodes(element.Nodes)) {
                return true;
            }
            if (MethodCallsExistInNodes(element.DetailNodes)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decides whether the initialization has to stay at the old place as an assignment while
        /// only the declaration moves (true), or can move together with the declaration (false).
        /// Foreach iteration variables and variables under a lock or lambda always keep it there.
        /// So do initializers that contain method calls inside a try, initializers under an if
        /// whose condition null-checks a name they use, and variables in a case. In every other
        /// case AreReferencesUsesInLoop decides.
        /// </summary>
        bool LeaveVariableInitialization(Variable variable) {
            if (variable == null) {
                return false;
            }
            LanguageElement parent = variable.Parent;
            // if the Variable is embedded in a Foreach then we can't move out of its declaration
            if (parent is ForEach && variable.IsDetailNode)
                return true;

            // if the variable is embedded in a lock then we can't move out of its declaration
            if (parent is Lock) {
                return true;
            }

            if (parent is LambdaExpression) {
                return true;
            }

            InitializedVariable iVariable = variable as InitializedVariable;
            if (iVariable == null) {
                return false;
            }
            Expression expression = iVariable.Expression;
            if (expression == null) {
                return false;
            }
            // Moving an initializer that contains calls out of the try would run those calls
            // outside the try.
            if (parent is Try && MethodCallsExist(expression)) {
                return true;
            }
            // For example, in "if (item != null) { object copy = item; }" the initializer
            // references item and the condition is item != null, so the assignment stays inside
            // the if.
            If performNullChecking = parent as If;
            if (performNullChecking != null) {
                if (HasNullCheckForReferences(performNullChecking.Expression, iVariable)) {
                    return true;
                }
            }
            // Covers a variable directly in a case as well as one in a block that forms the case's
            // body.
            if (parent is Case || (parent is Block && parent.Parent is Case)) {
                return true;
            }

            return AreReferencesUsesInLoop(variable, expression);
        }
        /// <summary>
        /// For a foreach iteration variable, returns just the new name, which then stands in the
        /// loop header where the declaration was. For other initialized variables it generates an
        /// assignment of the original initializer to the new name, with its trailing line break
        /// removed if asked, and for uninitialized variables it returns an empty string.
        /// </summary>
        string GetVariableInitialization(Variable variable, string newVariableName, bool removeLineFeed) {
            if (variable == null) {
                return string.Empty;
            }
            if (variable.Parent is ForEach && variable.IsDetailNode) {
                return newVariableName;
            }

            if (!(variable is InitializedVariable)) {
                return string.Empty;
            }
            Assignment newAssignment = ElementBuilder.BuildAssignment(newVariableName, ((InitializedVariable)variable).Expression);
            string assignmentCode = CodeRush.Language.GenerateElement(newAssignment);
            if (removeLineFeed) {
                return CodeRush.StrUtil.RemoveLastLineTerminator(assignmentCode);
            }
            return assignmentCode;
        }
        /// <summary>
        /// Computes the text written where the old declaration stood. For a declaration in a loop
        /// header, Basic gets an assignment such as i = 0 and other languages get just the
        /// statement terminator. Outside loop headers the result is empty unless the initialization
        /// stays behind, in which case it is that assignment.
        /// </summary>
        string GetLeaveCodeValue(Variable variable, bool shouldLeaveInitialization, string newVariableName) {
            if (variable == null) {
                return string.Empty;
            }
            if (ParentIsLoop(variable) && variable.IsDetailNode) {
                if (CodeRush.Language.IsBasic) {
                    return GetVariableInitialization(variable, newVariableName, true);
                }
                return CodeRush.Language.StatementTerminator;
            }
            if (!shouldLeaveInitialization) {
                return string.Empty;
            }
            return GetVariableInitialization(variable, newVariableName, true);
        }
        /// <summary>
        /// Writes the leftover code at the old declaration's start and formats only the inserted
        /// range; an empty string still passes through, and only null is skipped.
        /// </summary>
        void InsertLeaveCode(TextDocument document, SourcePoint varStart, string leaveCode) {
            if (document == null || varStart == SourcePoint.Empty || leaveCode == null) {
                return;
            }
            SourceRange insertedRange = document.InsertText(varStart, leaveCode);
            document.Format(insertedRange);
        }

        /// <summary>
        /// True when the if condition is a single not-equals comparison between null and a name
        /// referenced by the variable's initializer, in either order (x != null or null != x).
        /// Equality tests, other operators and conditions combined by logical operators are not
        /// recognized.
        /// </summary>
        bool HasNullCheckForReferences(Expression expression, InitializedVariable variable) {
            if (expression == null || variable == null) {
                return false;
            }
            RelationalOperation relationalOp = expression as RelationalOperation;
            if (relationalOp == null) {
                return false;
            }
            if (relationalOp.RelationalOperator != RelationalOperator.NotEquals) {
                return false;
            }
            ArrayList references = NearestElementDetection.GetExpressionReferences(((InitializedValue)variable).Expression);
            if (references == null || references.Count == 0) {
                return false;
            }
            Expression leftSide = relationalOp.LeftSide;
            Expression rightSide = relationalOp.RightSide;
            for (int i = 0; i < references.Count; i++) {
                ElementReferenceExpression reference = references[i] as ElementReferenceExpression;
                if (reference != null) {
                    string refName = reference.Name;
                    if (leftSide.Name == refName && IsNullPrimitive(rightSide)) {
                        return true;
                    }
                    if (rightSide.Name == refName && IsNullPrimitive(leftSide)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Matches only the null literal itself, not expressions that merely evaluate to null.
        /// </summary>
        bool IsNullPrimitive(Expression expression) {
            PrimitiveExpression primitive = expression as PrimitiveExpression;
            return primitive != null && primitive.IsNullLiteral;
        }
        /// <summary>
        /// Finds the statement one level out from the variable, before which the declaration will
        /// go. For a variable directly inside a lambda or anonymous method, the statement or
        /// variable that contains that expression is used, and a case maps to its parent. Then,
        /// while the statement completes a previous one or sits directly in an else without a
        /// delimited block, the search steps back to the previous sibling or climbs to the else, so
        /// an else-if chain resolves to its first if.
        /// </summary>
        LanguageElement GetNextParentStatement(LanguageElement variable) {
            if (variable == null) {
                return null;
            }
            LanguageElement parenting = variable.GetParentParentingStatement();
            if (parenting == null) {
                parenting = variable.Parent as LambdaExpression;
                if (parenting == null) {
                    parenting = variable.Parent as AnonymousMethodExpression;
                }
                if (parenting != null) {
                    parenting = parenting.GetParentStatementOrVariable();
                }
            }
            if (parenting == null) {
                return null;
            }
            if (parenting is Case) {
                return parenting.Parent;
            }
            // The walk is capped at 20 steps, so a longer chain stops at whatever statement it has
            // reached by then.
            int count = 20;
            while ((parenting.CompletesPrevious || (parenting.Parent is Else && !((Else)parenting.Parent).HasDelimitedBlock)) && count > 0) {
                if (parenting.Parent is Else) {
                    parenting = parenting.Parent;
                }
                else {
                    parenting = parenting.PreviousCodeSibling;
                }
                count--;
            }
            return parenting;
        }
        /// <summary>
        /// Maximum visibility: the first statement of the enclosing method or accessor, or null
        /// when the body has no statements.
        /// </summary>
        LanguageElement GetTopParentStatement(LanguageElement variable) {
            if (variable == null) {
                return null;
            }
            LanguageElement parent = variable.GetParentMethodOrAccessor(true);
            if (parent == null) {
                return null;
            }
            if (parent.NodeCount < 1) {
                return null;
            }
            return parent.Nodes[0] as LanguageElement;
        }
        /// <summary>
        /// Uses the location chosen in the target picker, preferring its ActiveElement, then
        /// TopElement, then BottomElement; the result is null until a target has been selected.
        /// </summary>
        LanguageElement GetPickerParentStatement(LanguageElement variable) {
            if (variable == null) {
                return null;
            }
            if (_PickerLocation == null) {
                return null;
            }
            if (_PickerLocation.ActiveElement != null) {
                return _PickerLocation.ActiveElement;
            }
            if (_PickerLocation.TopElement != null) {
                return _PickerLocation.TopElement;
            }
            if (_PickerLocation.BottomElement != null) {
                return _PickerLocation.BottomElement;
            }
            return null;
        }
        /// <summary>
        /// Dispatches on the VariableScope option: one level up, maximum visibility, or otherwise
        /// the picker location. If the result is itself a variable, its FirstVariable is returned,
        /// so the insertion lands before the whole declaration list and not inside it.
        /// </summary>
        LanguageElement GetParentStatement(LanguageElement variable) {
            LanguageElement result = null;
            if (variable == null) {
                return null;
            }
            if (Options.VariableScope == VariableScope.IncreaseByOneLevel) {
                result = GetNextParentStatement(variable);
            } else if (Options.VariableScope == VariableScope.MaximumVisibility) {
                result = GetTopParentStatement(variable);
            } else {
                result = GetPickerParentStatement(variable);
            }
            Variable var = result as Variable;
            if (var == null) {
                return result;
            }
            return var.FirstVariable;
        }
        /// <summary>
        /// Starts the picker at the statement one level out and limits it to the range from the
        /// start of the member's body to the variable's start, so only earlier positions in the
        /// same member can be picked. The refactoring then goes on in btpWidenScope_TargetSelected;
        /// the cast requires the enclosing method, property or event to be a Member.
        /// </summary>
        void StartTargetPicker(TextView textView) {
            if (textView == null || _ActiveVariable == null) {
                return;
            }
            LanguageElement startStatement = GetNextParentStatement(_ActiveVariable);
            if (startStatement == null) {
                return;
            }
            LanguageElement parent = _ActiveVariable.GetParentMethodOrPropertyOrEvent();
            if (parent == null) {
                return;
            }
            btpWidenScope.ConstraintRange = new SourceRange(((Member)parent).BlockCodeRange.Start, _ActiveVariable.Range.Start);
            btpWidenScope.Start(textView, startStatement);
        }

        /// <summary>
        /// Collects the local declarations under the target statement's parent, or under the target
        /// itself when it is a member or has no parent, and counts those with the variable's name.
        /// The variable counts itself, so a count of 2 means another declaration with that name is
        /// in the widened area; for example, two sibling blocks that each declare i give 2, and the
        /// moved i is then renamed to a unique name.
        /// </summary>
        bool NeedToRenameNewVariable(Variable variable) {
            if (variable == null) {
                return false;
            }
            LanguageElement parentStatement = GetParentStatement(variable);
            if (parentStatement == null) {
                return false;
            }
            LanguageElement parent = parentStatement as Member;
            if (parent == null) {
                parent = parentStatement.Parent;
            }
            LanguageElement statement = null;
            if (parent != null) {
                statement = parent;
            }
            else {
                statement = parentStatement;
            }
            if (statement == null) {
                return false;
            }
            string variableName = variable.Name;
            ArrayList localDeclarations = CodeRush.Refactoring.CollectLocalDeclarations(statement);
            if (localDeclarations == null) {
                return false;
            }
            int foundCount = 0;
            foreach (LanguageElement localDeclaration in localDeclarations) {
                if (localDeclaration.Name == variableName) {
                    foundCount++;
                }
            }
            return foundCount > 1;
        }

        /// <summary>
        /// Each reference's range is bound to the document before any edit, so the ranges still
        /// cover the references after the old declaration is removed and new text is inserted above
        /// them. Missing input returns an empty collection.
        /// </summary>
        SourceRangeCollection CollectReferencesRanges(TextDocument document, Variable variable) {
            SourceRangeCollection referenceRanges = new SourceRangeCollection();
            if (document == null || variable == null) {
                return referenceRanges;
            }
            ArrayList references = variable.References;
            if (references == null) {
                return referenceRanges;
            }
            foreach (LanguageElement element in references) {
                SourceRange range = element.Range;
                range.BindToCode(document);
                referenceRanges.Add(range);
            }
            return referenceRanges;
        }
        /// <summary>
        /// Runs only when a rename is needed. Each range is unbound and its text replaced with the
        /// new name, while the ranges not yet processed stay bound and follow the length changes of
        /// earlier replacements.
        /// </summary>
        void ReplaceReferences(TextDocument document, SourceRangeCollection references, string newVariableName, bool needToRenameNewVariable) {
            if (document == null || references == null || references.Count == 0 || CodeRush.StrUtil.IsNullOrEmpty(newVariableName)) {
                return;
            }
            if (!needToRenameNewVariable) {
                return;
            }
            foreach (SourceRange elementRange in references) {
                elementRange.RemoveBinding();
                document.DeleteText(elementRange);
                document.InsertText(elementRange.Start, newVariableName);
            }
        }
        /// <summary>
        /// Releases the binding on the location recorded by RemoveOldVariable and drops a marker
        /// there, at the old declaration's position.
        /// </summary>
        void DropMarker(TextDocument document) {
            _MarkerLocation.RemoveBinding();
            if (document == null || _MarkerLocation == SourcePoint.Empty) {
                return;
            }
            CodeRush.Markers.Drop(document, _MarkerLocation, MarkerStyle.T1, 0, false, true);
        }
        /// <summary>
        /// Order matters here. Every decision and every piece of generated text (initialization,
        /// rename, new code, leftover code and target) is computed from the unmodified tree before
        /// the first edit, and each position needed later (target start, block end, reference
        /// ranges and marker) is cloned or bound so that it survives the edits.
        /// </summary>
        void ApplyRefactoring(TextDocument document, Variable variable) {
            if (document == null || variable == null) {
                return;
            }
            bool leaveInitialization = LeaveVariableInitialization(variable);
            SourceRangeCollection referenceRanges = null;
            bool needToRenameNewVariable = NeedToRenameNewVariable(variable);
            if (needToRenameNewVariable) {
                referenceRanges = CollectReferencesRanges(document, variable);
            }
            string newVarName;
            string newVarCode = GetNewVariableCode(variable, leaveInitialization, needToRenameNewVariable, out newVarName);
            string leaveCode = GetLeaveCodeValue(variable, leaveInitialization, newVarName);
            LanguageElement parentStatement = GetParentStatement(variable);
            if (parentStatement == null) {
                return;
            }
            SourcePoint parentStart = parentStatement.Range.Start;
            // A copy of the variable's start, taken before the old declaration is removed, is
            // where InsertLeaveCode writes the leftover code.
            SourcePoint varStart = variable.Range.Start.Clone();
            // Bound so that the insertion point follows the deletion and the leftover insertion
            // that come before InsertNewVariable.
            parentStart.BindToCode(document);
            DelimiterCapableBlock delimeterBlock = parentStatement.Parent as DelimiterCapableBlock;
            BlockInformationArgs blockInfo = GetBlockInformationArgs(document, delimeterBlock);
            // InsertNewVariable uses the clone's Range only as the start of the area to format.
            if (delimeterBlock != null) {
                delimeterBlock = (DelimiterCapableBlock)delimeterBlock.Clone();
            }
            // Deletion comes first, the leftover code goes in at the old start, and the new
            // declaration is inserted last, on its own line, at the bound target start.
            RemoveOldVariable(document, variable, leaveCode);
            InsertLeaveCode(document, varStart, leaveCode);
            // The declaration goes on a line of its own before the statement (the C# generator ends it without a line break).
            InsertNewVariable(document, delimeterBlock, parentStart, CodeRush.StrUtil.AddLineTerminatorIfNecessery(newVarCode), blockInfo);
            ReplaceReferences(document, referenceRanges, newVarName, needToRenameNewVariable);
            DropMarker(document);
            // Releases the binding taken on parentStart once all edits are done.
            parentStart.RemoveAllBindings();
        }

        #endregion

        #region Fields and auxiliaries
        ElementBuilder _ElementBuilder;
        /// <summary>
        /// Where the old declaration stood; set by RemoveOldVariable and consumed by DropMarker.
        /// </summary>
        SourcePoint _MarkerLocation;
        /// <summary>
        /// End of the block that needs closing text; set by GetBlockInformationArgs only when block
        /// information exists and released in InsertNewVariable.
        /// </summary>
        SourcePoint _BlockEnd;
        /// <summary>
        /// Cached options, loaded on first use and reloaded when the options page changes.
        /// </summary>
        WidenScopeOptions _Options;
        /// <summary>
        /// Set on Apply and read again in TargetSelected, because the picker runs between those two
        /// events and the variable has to survive until the target is chosen.
        /// </summary>
        Variable _ActiveVariable;
        /// <summary>
        /// Set only by TargetSelected and read by GetPickerParentStatement.
        /// </summary>
        TargetPickerLocation _PickerLocation;

        /// <summary>
        /// Reset at each availability check, so the element builder is fetched again for the
        /// current language and an earlier picker location is forgotten; _MarkerLocation and
        /// _BlockEnd are not reset here.
        /// </summary>
        void InitializeFields() {
            _ElementBuilder = null;
            _ActiveVariable = null;
            _PickerLocation = null;
        }
        /// <summary>
        /// Fetched lazily from the active language and cleared by InitializeFields.
        /// </summary>
        ElementBuilder ElementBuilder {
            get {
                if (_ElementBuilder == null) {
                    _ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
                }
                return _ElementBuilder;
            }
        }
        void LoadOptions() {
            _Options = OptWidenScope.LoadOptions();
        }
        WidenScopeOptions Options {
            get {
                if (_Options == null) {
                    LoadOptions();
                }
                return _Options;
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Skipped while the picker is active, which keeps InitializeFields from clearing the
        /// variable and location that the pending TargetSelected still needs.
        /// </summary>
        void rpWidenScope_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            if (btpWidenScope.IsActive) {
                return;
            }
            InitializeFields();
            ea.Availability = GetAvailability(ea);
        }
        /// <summary>
        /// With the picker option the edit is deferred until a target is chosen; otherwise it is
        /// applied at once to the stored variable.
        /// </summary>
        void rpWidenScope_Apply(object sender, ApplyRefactoringEventArgs ea) {
            _ActiveVariable = GetActiveVariable(ea.Element);
            if (Options.VariableScope == VariableScope.UsePicker) {
                StartTargetPicker(ea.TextView);
            }
            else {
                ApplyRefactoring(ea.TextDocument, _ActiveVariable);
            }
        }

        /// <summary>
        /// Reloads the options only when the changed pages include this refactoring's page.
        /// </summary>
        void WidenScopePlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            if (ea.OptionsPages.Contains(typeof(OptWidenScope))) {
                LoadOptions();
            }
        }
        /// <summary>
        /// Stores the chosen location, which GetParentStatement reads through
        /// GetPickerParentStatement, and then applies the refactoring to the variable kept since
        /// Apply.
        /// </summary>
        void btpWidenScope_TargetSelected(object sender, TargetSelectedEventArgs ea) {
            _PickerLocation = ea.Location;
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            ApplyRefactoring(document, _ActiveVariable);
        }
        /// <summary>
        /// Every element the picker iterates over is accepted as a possible target.
        /// </summary>
        void btpWidenScope_IterateElement(object sender, IterateElementEventArgs ea) {
            ea.CanIterate = true;
        }

        /// <summary>
        /// Builds the preview without changing any code: a brush highlight over what moves and a
        /// curved arrow between the target statement's start and the variable's start.
        /// </summary>
        void rpWidenScope_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            TextView textView = ea.TextView;
            if (ea.Element == null || textView == null) {
                return;
            }
            Variable variable = GetActiveVariable(ea.Element);
            if (variable == null) {
                return;
            }
            LanguageElement parentStatement = GetParentStatement(variable);
            if (parentStatement == null) {
                return;
            }
            SourceRange range = parentStatement.Range;
            if (range == SourceRange.Empty) {
                return;
            }
            // When the initialization stays behind, only the part from the declaration start to
            // the end of the name is highlighted; otherwise the whole declaration is.
            SourceRange nameRange =
                variable is InitializedVariable && LeaveVariableInitialization(variable) ?
                new SourceRange(variable.Range.Start, ((DocumentElement)variable).NameRange.End) :
                variable.Range;
            ea.AddBrushStrokeHighlighter(nameRange);
            SourcePoint insertionStart = DeclarationsHelper.GetFirstVariableFromList(variable).Range.Start;
            if (parentStatement.StartLine == variable.StartLine) {
                insertionStart = parentStatement.Range.Start;
            }
            Point piontStart = textView.GetPoint(insertionStart);
            piontStart.Y += textView.LineHeight;
            SourceRange arrowRange = new SourceRange(range.Start.Line, range.Start.Offset, variable.Range.Start.Line, variable.Range.Start.Offset);
            ea.AddCurvedCodeArrow(arrowRange, CurvedCodeArrowDirection.Down);
        }
        /// <summary>
        /// Support for each language is left to ProductManager and looked up by the provider name.
        /// </summary>
        void rpWidenScope_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = ProductManager.IsLanguageSupported(rpWidenScope.ProviderName, ea.LanguageID);
        }
        #endregion
    }
}
