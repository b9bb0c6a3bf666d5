/*
 * Registers a refactoring that merges two or more consecutive single-variable or constant
 * declarations inside a selection into one multi-variable declaration. The availability check, the
 * apply step and the preview all start from GetSelectedVariables, which walks the nodes of the
 * enclosing method, accessor or type and collects the selected declarations and the comments
 * between them. Availability also requires that the selection has only whitespace around those
 * declarations and that every declaration shares the first one's type text, visibility, static,
 * read-only and const state. Apply builds the new declaration text, deletes the old declarations
 * and inserts and formats the new text in their place. The preview caches highlight and
 * strikethrough ranges in two fields, which the availability check and teardown reset to null so
 * the next preview recomputes them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;

namespace Refactor_CreateMultivariableDeclaration
{
    /// <summary>
    /// A plug-in component that owns one refactoring provider and handles its availability, apply,
    /// preview, teardown and language-support events.
    /// </summary>
    public class CreateMultivariableDeclarationPlugIn : StandardPlugIn
    {
        public CreateMultivariableDeclarationPlugIn()
        {
            // This call is required by the Component Designer.
            InitializeComponent();
            // Runs after InitializeComponent because it needs the provider that method creates,
            // and it replaces the designer's placeholder strings with the shared UI resource text.
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Copies the description, display name and action hint from the UI resource class onto the
        /// provider.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpCreateDeclaration.Description = DevExpress.Refactor.Core.UI.CreateMultivariableDeclaration.Description;
            rpCreateDeclaration.DisplayName = DevExpress.Refactor.Core.UI.CreateMultivariableDeclaration.Name;
            rpCreateDeclaration.ActionHintText = DevExpress.Refactor.Core.UI.CreateMultivariableDeclaration.ActionHintText;
        }

        #region ZenmeRix-generated code...
        #region InitializePlugIn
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container ();
            rpCreateDeclaration = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateDeclaration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpCreateDeclaration
            // 
            this.rpCreateDeclaration.ActionHintText = "$Create declaration";
            this.rpCreateDeclaration.AutoActivate = true;
            this.rpCreateDeclaration.AutoUndo = true;
            this.rpCreateDeclaration.Description = "$Converts the declarations into a single-line, multi-variable declaration.";
            this.rpCreateDeclaration.ProviderName = "Create Multi-variable Declaration";
            this.rpCreateDeclaration.Register = true;
            this.rpCreateDeclaration.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateDeclaration_CheckAvailability);
            this.rpCreateDeclaration.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateDeclaration_LanguageSupported);
            this.rpCreateDeclaration.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpCreateDeclaration_TearDown);
            this.rpCreateDeclaration.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateDeclaration_Apply);
            this.rpCreateDeclaration.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCreateDeclaration_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateDeclaration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        #endregion

        #region Private fields
        /// <summary>
        /// The refactoring provider whose events are wired to the handlers below in
        /// InitializeComponent.
        /// </summary>
        RefactoringProvider rpCreateDeclaration;
        private IContainer components = null;

        /// <summary>
        /// Preview ranges to highlight: for each merged declaration, its name, plus any array
        /// modifier or initializer. Built by GetPreviewRanges and cleared by InitializeFields.
        /// </summary>
        ArrayList _UseCodeRanges;
        /// <summary>
        /// Preview ranges to strike through: for each declaration after the first, the text from
        /// the declaration start up to its name, which the merge removes.
        /// </summary>
        ArrayList _RemoveCodeRanges;
        #endregion

        #region Private methods

        #region IsValidVariable
        /// <summary>
        /// Checks one declaration against the first one's type text, visibility string and const
        /// state, and returns false on any null input or mismatch.
        /// </summary>
        private bool IsValidVariable (BaseVariable variable, TextDocument document, string type, string visibility, bool isConst)
        {
            if (variable == null || document == null || type == null || visibility == null)
                return false;

            if (GetFirstVariableTypeName(document, variable) != type)
                return false;

            if (variable.Visibility.ToString () != visibility)
                return false;

            // A Const must match a const group. In a const group, a declaration that is neither a
            // Const nor an InitializedVariable is rejected.
            if (((variable as Const) != null && isConst == false) ||
                ((variable as Const) == null && (variable as InitializedVariable) == null && isConst == true))
                return false;

            // An initialized declaration can also carry a const flag, which must match the group's
            // flag as well.
            if (variable as InitializedVariable != null)
            {
                if ((((InitializedVariable)variable).IsConst == true && isConst == false) ||
                    (((InitializedVariable)variable).IsConst == false && isConst == true))
                    return false;
            }

            return true;
        }
        #endregion
        #region IsCommentSibling
        /// <summary>
        /// Counts as a comment sibling only if it is an ordinary comment. XML doc comments are
        /// excluded, so they stay with whatever they document. A null sibling also returns false,
        /// which ends the walks below.
        /// </summary>
        private bool IsCommentSibling(LanguageElement sibling)
        {
            return (sibling as Comment != null && sibling as XmlDocComment == null);
        }
        #endregion
        #region AreVariablesOfSameType
        /// <summary>
        /// Returns true only when there are at least two variables and every later one matches the
        /// first in static state, read-only state, type text, visibility and constness. Entries
        /// that are not BaseVariable are skipped rather than rejected.
        /// </summary>
        private bool AreVariablesOfSameType (TextDocument document, ArrayList variables)
        {
            if (document == null || variables == null || variables.Count < 2)
                return false;

            BaseVariable baseVar = (BaseVariable) variables[0];

            // In C++ a first variable with an array type makes the merge unavailable.
            if (CodeRush.Language.IsCPlusPlus) 
            {
                if (baseVar.MemberTypeReference != null &&
                    baseVar.MemberTypeReference.IsArrayType)
                    return false;
            }

            string firstVarTypeName = GetFirstVariableTypeName (document, baseVar);
            string firstVarVisibility = GetFirstVariableVisibility (document, baseVar);

            // An empty type name or visibility from the first variable rules out the merge.
            if (baseVar == null || firstVarTypeName == string.Empty || firstVarVisibility == string.Empty)
                return false;

            bool isReadOnly = baseVar.IsReadOnly;
            bool isStatic = baseVar.IsStatic;

            // The group counts as const if the first entry is a Const or an initialized variable
            // flagged const. IsValidVariable then requires the same of every other entry.
            bool isConst = baseVar as Const != null ||
                          (baseVar as InitializedVariable != null && ((InitializedVariable)baseVar).IsConst == true);

            for (int i=1; i<variables.Count; i++)
            {
                BaseVariable var = variables[i] as BaseVariable;
                
                if (var != null)
                {
                    if (var.IsStatic != isStatic)
                        return false;

                    if (var.IsReadOnly != isReadOnly)
                        return false;

                    if (IsValidVariable(var, document, firstVarTypeName, firstVarVisibility, isConst) == false)
                        return false;
                }
            }

            return true;
        }
        #endregion
        #region GetFirstCommentSibling
        /// <summary>
        /// Walks backwards over adjacent non-XML comments and returns the earliest one. With no
        /// such comments it returns the element itself.
        /// </summary>
        private LanguageElement GetFirstCommentSibling(LanguageElement var)
        {
            if (var == null)
                return null;

            bool hasSiblings = false;
            LanguageElement previousElement = var;
            while (IsCommentSibling(previousElement.PreviousSibling))
            {
                hasSiblings = true;
                previousElement = previousElement.PreviousSibling;
            }

            if (hasSiblings == false)
                return var;
            
            return previousElement;
        }
        #endregion
        #region GetLastCommentSibling
        /// <summary>
        /// Mirror of GetFirstCommentSibling. Walks forward over adjacent non-XML comments and
        /// returns the last one, or the element itself.
        /// </summary>
        private LanguageElement GetLastCommentSibling(LanguageElement var)
        {
            if (var == null)
                return null;

            bool hasSiblings = false;
            LanguageElement nextElement = var;
            while (IsCommentSibling(nextElement.NextSibling))
            {
                hasSiblings = true;
                nextElement = nextElement.NextSibling;
            }

            if (hasSiblings == false)
                return var;
            
            return nextElement;
        }
        #endregion
        #region IsValidSelection
        /// <summary>
        /// Rejects a selection that reaches past the collected declarations, and their adjacent
        /// comments, into text other than whitespace.
        /// </summary>
        private bool IsValidSelection (TextDocument document, TextViewSelection selection, ArrayList variables)
        {
            if (document == null || selection == null || variables == null || (variables.Count == 0))
                return false;

            LanguageElement firstVar = (LanguageElement) variables[0];
            LanguageElement lastVar = (LanguageElement) variables[variables.Count-1];

            // The bounds are widened to leading and trailing comments, so a selection that starts
            // on a comment above the first declaration still counts as valid.
            firstVar = GetFirstCommentSibling(firstVar);
            lastVar = GetLastCommentSibling(lastVar);

            SourceRange range = selection.LogicalRange;

            SourceRange firstVarRange = firstVar.Range;
            SourceRange lastVarRange = lastVar.Range;
            // When the selection starts before the widened first element, the gap text must trim
            // to empty. Otherwise, when it ends after the widened last element, the trailing gap
            // is tested the same way.
            if (range.Start < firstVarRange.Start)
            {
                SourceRange newRange = new SourceRange (range.Start, firstVarRange.Start);
                string textRange = document.GetText (newRange);
                textRange = textRange.Trim ();

                if (textRange != string.Empty)
                    return false;
            }
            else if (range.End > lastVarRange.End)
            {
                SourceRange newRange = new SourceRange (lastVarRange.End, range.End); 
                string textRange = document.GetText (newRange);
                textRange = textRange.Trim ();

                if (textRange != string.Empty)
                    return false;
            }
            
            return true;
        }
        #endregion
        #region GetAvailability
        /// <summary>
        /// Offers the refactoring only when a selection exists, it holds at least two whole
        /// declarations with no partial or foreign nodes, its margins are blank, and
        /// AreVariablesOfSameType accepts the group.
        /// </summary>
        private RefactoringAvailability GetAvailability (CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;

            TextViewSelection selection = ea.TextView.Selection;
            if (selection == null || (selection.Exists == false))
                return RefactoringAvailability.None;

            bool invalidSelection;
            ArrayList comments;
            ArrayList variables = GetSelectedVariables (ea.Element, selection, out invalidSelection, out comments);
            
            if ((variables == null || variables.Count < 2) || invalidSelection)
                return RefactoringAvailability.None;

            if (IsValidSelection (ea.TextDocument, selection, variables) == false)
                return RefactoringAvailability.None;

            if (AreVariablesOfSameType (ea.TextDocument, variables))
                return RefactoringAvailability.Available;

            return RefactoringAvailability.None;
        }
        #endregion
        #region GetActiveScope
        /// <summary>
        /// Picks the node whose children are scanned for declarations. A method, accessor or type
        /// is used directly. Otherwise the nearest parent method or accessor is used, then the
        /// nearest parent type, and finally the active file node.
        /// </summary>
        private LanguageElement GetActiveScope (LanguageElement active)
        {
            LanguageElement scope = null;

            if (active == null)
                return scope;

            if (active as Method != null || active as PropertyAccessor != null ||
                active as EventAccessor != null || active as Class != null ||
                active as Interface != null || active as Struct != null ||
                active as Module != null)
                return active;

            scope = active.GetParentMethodOrAccessor();
            
            if (scope == null)
                scope = active.GetParentClassInterfaceStructOrModule();

            if (scope == null)
                return CodeRush.Source.ActiveFileNode;

            return scope;
        }
        #endregion
        #region GetElementCode
        /// <summary>
        /// Generates source text for an element in the active language and strips the final line
        /// terminator, so the text can be inserted inline.
        /// </summary>
        private string GetElementCode (LanguageElement element)
        {
            string code = CodeRush.Language.GenerateElement(element);
            return CodeRush.StrUtil.RemoveLastLineTerminator(code);
        }
        #endregion
        #region GetSelectedVariables
        /// <summary>
        /// Scans the children of the active scope in order and returns the declarations selected.
        /// invalidSelection is set when the selection cuts a node or covers a node that is neither
        /// a declaration nor a comment, and comments receives the comments that sit between
        /// declarations.
        /// </summary>
        private ArrayList GetSelectedVariables (LanguageElement active, TextViewSelection selection, out bool invalidSelection, out ArrayList comments)
        {
            invalidSelection = false;
            comments = new ArrayList ();

            ArrayList variables = new ArrayList ();

            if (active == null || selection == null)
                return variables;

            LanguageElement scope = GetActiveScope (active);

            if (scope == null)
                return variables;

            bool commentFound = false;
            bool varFound = false;

            SourceRange range = selection.LogicalRange;

            SourcePoint rangeStart = range.Start;
            SourcePoint rangeEnd = range.End;

            for (int i=0; i<scope.NodeCount; i++)
            {
                LanguageElement node = scope.Nodes[i] as LanguageElement;

                if (node != null)
                {
                    SourcePoint nodeStart = node.Range.Start;
                    SourcePoint nodeEnd = node.Range.End;

                    // Children are in source order, so once a node starts after the selection
                    // there is nothing more to collect.
                    if (nodeStart > rangeEnd)
                        break;
                    
                    // A node with exactly one endpoint inside the selection is only partly
                    // selected, and that makes the whole selection invalid.
                    if ((range.Contains(nodeStart) && range.Contains (nodeEnd) == false) ||
                        (range.Contains(nodeEnd) && range.Contains(nodeStart) == false))
                    {
                        invalidSelection = true;
                        break;
                    }

                    // Nodes that begin before the selection start are ignored, unless the check
                    // above already flagged them as partly selected.
                    if (rangeStart <= nodeStart)
                    {
                        // Only standalone declarations qualify. A variable that is already part of
                        // a declaration list is treated like any other node and triggers the
                        // checks in the final else branch.
                        if (node as Variable != null && ((Variable)node).IsInDeclarationList == false ||
                            node as Const != null)
                        {
                            // Each new declaration resets the comment pairing, so comment counting
                            // restarts after every declaration.
                            commentFound = false;
                            varFound = false;

                            // In Basic, an initialized declaration stops the scan, leaving only
                            // the declarations before it. Without multi-line comments, a
                            // declaration carrying a comment detail node aborts with an empty
                            // list.
                            if (CodeRush.Language.Active == "Basic")
                            {
                                if (node as InitializedVariable != null)
                                    break;
                                if (CodeRush.Language.SupportsMultiLineComments() == false)
                                {
                                    for (int j = 0; j < node.DetailNodeCount; j++)
                                    {
                                        if (node.DetailNodes[j] as Comment != null)
                                        {
                                            return new ArrayList();
                                        }
                                    }
                                }
                            }
                            variables.Add (node);
                        }
                        else if (node as Comment != null)
                        {
                            // Comments before the first declaration are ignored. After that,
                            // comments alternate: the first one only sets commentFound, the second
                            // is collected and clears it. Example: a declaration followed by
                            // comments c1 and c2 collects c2 only.
                            if (variables.Count != 0)
                            {
                                if (commentFound)
                                {
                                    comments.Add (node);
                                    commentFound = false;
                                }
                                else
                                    commentFound = true;

                                varFound = true;
                            }
                        }
                        else
                        {
                            // A foreign node that starts at or after the selection end just ends
                            // the scan. One that starts inside the selection invalidates it.
                            if (rangeEnd <= nodeStart)
                                break;

                            invalidSelection = true;
                            break;
                        }
                    }
                }
            }

            // When the scan ends on comments after the last declaration with the pairing closed,
            // the last collected comment is dropped. Example: a declaration, then c1, then c2
            // collects c2 and then removes it, so no comment is carried into the new text.
            if (varFound && !commentFound)
                comments.RemoveAt (comments.Count-1);

            return variables;
        }
        #endregion
        #region GetFirstVariableTypeName
        /// <summary>
        /// Returns the declared type as text, using the plain MemberType string when there is no
        /// type reference. The text compared across declarations is therefore exactly what this
        /// produces for each one.
        /// </summary>
        private string GetFirstVariableTypeName (TextDocument document, BaseVariable variable)
        {
            if (document == null || variable == null)
                return string.Empty;

            if (variable.MemberTypeReference == null)
                return variable.MemberType;

            return CodeRush.Language.GenerateExpressionCode (variable.MemberTypeReference);
        }
        #endregion
        #region GetFirstVariableType
        /// <summary>
        /// Returns a clone of the type reference, so later changes never touch the source
        /// declaration's tree.
        /// </summary>
        private TypeReferenceExpression GetFirstVariableType (BaseVariable variable)
        {
            if (variable == null || variable.MemberTypeReference == null)
                return null;

            TypeReferenceExpression typeRef = (TypeReferenceExpression) variable.MemberTypeReference.Clone ();

            // In Basic, an array type is reduced to its element type. Array parts written on a
            // name survive through GetVariableNameWithModifiers.
            if (CodeRush.Language.IsBasic)
            {
                if (typeRef.IsArrayType)
                    typeRef = typeRef.BaseType;
            }

            return typeRef;
        }
        #endregion
        #region GetFirstVariableVisibility
        /// <summary>
        /// Visibility as a string, which is the form IsValidVariable compares against.
        /// </summary>
        private string GetFirstVariableVisibility (TextDocument document, BaseVariable variable)
        {
            if (document == null || variable == null)
                return string.Empty;

            return variable.Visibility.ToString ();
        }
        #endregion
        #region GetVariableComment
        /// <summary>
        /// Returns the comment that trails a declaration on its last line, as multi-line comment
        /// text. It returns empty when the language has no multi-line comments, when the next
        /// sibling is not such a comment, or when the comment is on another line.
        /// </summary>
        private string GetVariableComment (TextDocument document, BaseVariable variable)
        {
            if (variable == null)
                return string.Empty;

            if (CodeRush.Language.SupportsMultiLineComments() == false)
                return string.Empty;

            LanguageElement commentNode = variable.NextSibling;

            if (commentNode == null)
                return string.Empty;

            if ((commentNode as Comment) == null)
                return string.Empty;

            if (commentNode as XmlDocComment != null)
                return string.Empty;

            if (variable.EndLine != commentNode.StartLine)
                return string.Empty;

            Comment comment = (Comment) commentNode;

            // A multi-line comment is copied verbatim. A single-line comment is regenerated as a
            // multi-line one with the same text, so it can sit in the middle of the merged
            // one-line declaration without commenting out what follows it.
            if (comment.CommentType == CommentType.MultiLine)
                return document.GetText (comment.Range);
            else
            {
                Comment fullComment = new Comment ();
                fullComment.Name = comment.Name;
                fullComment.CommentType = CommentType.MultiLine;

                return CodeRush.StrUtil.RemoveLastLineTerminator(CodeRush.Language.GenerateElement (fullComment));
            }
        }
        #endregion
        #region GetVariableNameWithModifiers
        /// <summary>
        /// Returns the name followed by the source text of its first array name modifier, if there
        /// is one, so array bounds stay attached to that name in the merged list.
        /// </summary>
        private string GetVariableNameWithModifiers (TextDocument document, BaseVariable variable)
        {
            string varName = string.Empty;
            
            if (document == null || variable == null)
                return varName;

            varName = variable.Name;

            for (int i=0; i<variable.DetailNodeCount; i++)
            {
                LanguageElement element = (LanguageElement) variable.DetailNodes[i];

                if (element != null && element is ArrayNameModifier)
                {
                    string modifier = document.GetText(element.Range);
                    varName = varName + modifier;

                    break;
                }
            }

            return varName;
        }
        #endregion
        #region GetExpressionText
        /// <summary>
        /// Returns the initializer text of an InitializedVariable or the value text of a Const,
        /// read straight from the document so it keeps its original form. Any other kind gives an
        /// empty string.
        /// </summary>
        private string GetExpressionText (TextDocument document, BaseVariable variable)
        {
            if (document == null || variable == null)
                return string.Empty;

            Expression expression = null;

            if (variable is InitializedVariable)
                expression = ((InitializedVariable)variable).Expression;
            else if (variable is Const)
                expression = ((Const) variable).Value;

            if (expression == null)
                return string.Empty;

            return document.GetText (expression.Range);
        }
        #endregion
        #region GetVariableName
        /// <summary>
        /// Builds one entry of the merged name list: name, array modifier, initializer, then any
        /// trailing comment.
        /// </summary>
        private string GetVariableName (TextDocument document, BaseVariable variable, bool isVarLast)
        {
            string varName = string.Empty;
            
            if (document == null || variable == null)
                return varName;

            varName = GetVariableNameWithModifiers (document, variable);
            
            // Every const except the last gets " = value" here. The last const's value goes onto
            // the generated Const itself in GenerateNewConstDeclaration. Example: consts A = 1 and
            // B = 2 yield the name text "A = 1, B" plus the value 2.
            if (variable is InitializedVariable || (variable is Const && !isVarLast))
            {
                bool isShortInit = false;
                InitializedVariable initializedVariable = variable as InitializedVariable;

                if (initializedVariable != null)
                    isShortInit = initializedVariable.IsShortInitialize;

                // Short-form initializers already carry their own syntax, so no " = " is inserted
                // before their expression text.
                if (!isShortInit)
                    varName = varName + " = ";

                varName = varName + GetExpressionText (document, variable);
            }

            string varComment = GetVariableComment (document, variable);
            varName = varName + ((varComment != string.Empty) ? (" " + varComment) : string.Empty);

            return varName;
        }
        #endregion
        #region GetVariablesRange
        /// <summary>
        /// Spans the first declaration's start to the last declaration's end, extended over a
        /// trailing comment on the same line when multi-line comments exist. That comment is folded
        /// into the new text by GetVariableComment, so it is deleted along with the declarations.
        /// </summary>
        private SourceRange GetVariablesRange (ArrayList variables)
        {
            if (variables == null || (variables.Count == 0))
                return SourceRange.Empty;

            LanguageElement firstVariable = variables[0] as LanguageElement;
            LanguageElement lastVariable = variables[variables.Count-1] as LanguageElement;

            if (firstVariable == null || lastVariable == null)
                return SourceRange.Empty;

            SourcePoint endPoint = lastVariable.Range.End;

            if (lastVariable.NextSibling != null && lastVariable.NextSibling as Comment != null
                && CodeRush.Language.SupportsMultiLineComments() == true)
            {
                if (lastVariable.EndLine == lastVariable.NextSibling.StartLine)
                {
                    endPoint = lastVariable.NextSibling.Range.End;
                }
            }

            SourceRange range = new SourceRange (firstVariable.Range.Start, endPoint);

            return range;
        }
        #endregion
        #region AddBetweenComments
        /// <summary>
        /// Puts each collected between-declaration comment, taken from the document text, on its
        /// own CRLF-terminated line above the new declaration, so those comments survive the merge.
        /// </summary>
        private string AddBetweenComments (TextDocument document, ArrayList comments, string declaration)
        {
            if (document == null || comments == null || declaration == null)
                return declaration;

            string allComments = string.Empty;
            for (int i=0; i<comments.Count; i++)
            {
                Comment comment = comments[i] as Comment;

                if (comment != null)
                {
                    string commentText = document.GetText (comment.Range);
                    allComments = allComments + commentText + "\r\n";
                }
            }

            return allComments + declaration;
        }
        #endregion
        #region GenerateNewDeclaration
        /// <summary>
        /// Builds a const whose name is the whole joined name list and whose value is the last
        /// const's value, copying static state from the first const.
        /// </summary>
        private string GenerateNewConstDeclaration (TextDocument document, LanguageElement scope, BaseVariable firstVar, BaseVariable lastVar,
            TypeReferenceExpression typeRef, string name)
        {
            if (document == null || firstVar == null || lastVar == null || typeRef == null || (CodeRush.StrUtil.IsNullOrEmpty (name)))
                return string.Empty;

            Const declaration = new Const (name);
            declaration.MemberTypeReference = typeRef;

            // Scope is null when the declarations are not inside a method or accessor, so they are
            // members and keep the first one's visibility. C++ is excluded.
            if (scope == null && !CodeRush.Language.IsCPlusPlus)
                declaration.Visibility = firstVar.Visibility;

            declaration.Value = ((Const)lastVar).Value;
            declaration.IsStatic = firstVar.IsStatic;

            return GetElementCode (declaration);
        }

        /// <summary>
        /// Builds one variable whose name is the comma-joined list, through the active language's
        /// element builder, copying the first variable's access specifiers.
        /// </summary>
        private string GenerateMultivarDeclaration (TextDocument document, LanguageElement scope, BaseVariable firstVar,
                                                    TypeReferenceExpression typeRef, string name)
        {
            if (document == null || firstVar == null || typeRef == null || (CodeRush.StrUtil.IsNullOrEmpty (name)))
                return string.Empty;

            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder ();
            
            Variable declaration = builder.BuildVariable (typeRef.ToString(), name);

            if (scope == null && !CodeRush.Language.IsCPlusPlus)
                declaration.Visibility = firstVar.Visibility;

            declaration.AccessSpecifiers = firstVar.AccessSpecifiers;

            return GetElementCode (declaration);
        }

        /// <summary>
        /// Picks the const or the variable builder based on the first declaration.
        /// AreVariablesOfSameType has already checked that the const state matches across the
        /// group.
        /// </summary>
        private string GenerateNewDeclaration (TextDocument document, LanguageElement scope, ArrayList variables, 
            TypeReferenceExpression type, string typeName, string name)
        {
            if (document == null || variables == null || variables.Count == 0 || type == null || name == null)
                return string.Empty;

            BaseVariable firstVar = (BaseVariable) variables[0];
            BaseVariable lastVar = (BaseVariable) variables[variables.Count-1];

            if (firstVar == null || lastVar == null)
                return string.Empty;

            if (firstVar is Const)
                return GenerateNewConstDeclaration (document, scope, firstVar, lastVar, type, name);
            else
                return GenerateMultivarDeclaration (document, scope, firstVar, type, name);
        }
        #endregion
        #region GetDeclarationClone
        /// <summary>
        /// Clones a declaration for the C++ element list and appends its trailing comment after the
        /// initializer expression, or after the name when there is no initializer.
        /// </summary>
        private Variable GetDeclarationClone (TextDocument document, BaseVariable sourceVar)
        {
            Variable varClone = (Variable) sourceVar.Clone ();

            string varComment = GetVariableComment (document, sourceVar);
            if (CodeRush.StrUtil.IsNullOrEmpty (varComment) == false)
            {
                if (varClone is InitializedValue)
                {
                    string  expressionCode = CodeRush.Language.GenerateExpressionCode (((InitializedValue)varClone).Expression);
                    ((InitializedValue)varClone).Expression = new SnippetExpression (expressionCode + " " + varComment);
                }
                else
                    varClone.Name = varClone.Name + " " + varComment;
            }

            return varClone;
        }
        #endregion
        #region GetNewDeclaration
        /// <summary>
        /// Produces the full replacement text: the merged declaration with the between-declaration
        /// comments above it. Assumes at least one variable.
        /// </summary>
        private string GetNewDeclaration (TextDocument document, LanguageElement scope, ArrayList variables, ArrayList comments)
        {
            if (variables == null)
                return string.Empty;

            BaseVariable firstVar = (BaseVariable) variables[0];
            TypeReferenceExpression firstVarType = GetFirstVariableType (firstVar);
            string firstVarTypeName = GetFirstVariableTypeName (document, firstVar);

            string allVarNames = string.Empty;

            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder ();

            ElementList elementList = new ElementList();
            // Each pass feeds both outputs: the joined name text for the single-declaration path
            // and a clone for the C++ path. The last index is flagged for the const value rule.
            for (int i=0; i<variables.Count; i++)
            {
                BaseVariable var = variables[i] as BaseVariable;
                if (var != null)
                {
                    string varName = GetVariableName (document, var, ((i == variables.Count-1) ? true : false));
                    allVarNames = allVarNames + varName + ((i != variables.Count-1) ? ", " : string.Empty);

                    Variable varClone = GetDeclarationClone (document, var);
                    elementList.AddNode(varClone);
                }
            }
            
            string declaration;
            // For C++ the clones are chained through next and previous links, then the whole list
            // is generated, which lets the language generator emit them as one declaration.
            if (CodeRush.Language.IsCPlusPlus)
            {
                for (int i=0; i<elementList.NodeCount; i++)
                {
                    if (i < elementList.NodeCount-1)
                        ((Variable)elementList.Nodes[i]).SetNextVariable ((Variable)elementList.Nodes[i+1]);
                    
                    if (i > 0)
                        ((Variable)elementList.Nodes[i]).SetPreviousVariable ((Variable)elementList.Nodes[i-1]);
                }

                declaration = GetElementCode (elementList);
            }
            else
                declaration = GenerateNewDeclaration (document, scope, variables, firstVarType,
                    firstVarTypeName, allVarNames);

            return AddBetweenComments (document, comments, declaration);
        }
        #endregion
        #region CreateDeclaration
        /// <summary>
        /// Replaces the old declarations with the new text, formats only the inserted range and
        /// puts the caret at its start.
        /// </summary>
        private void CreateDeclaration(TextDocument document, ArrayList variables, string declaration)
        {
            if (document == null || variables == null || (variables.Count == 0) || declaration == null)
                return;

            SourceRange firstVarRange = ((LanguageElement)variables[0]).Range;
            // The insert point is the first declaration's start, taken before deletion. The
            // deleted range begins at that same point, so the point is still valid afterwards.
            SourcePoint insertPos = firstVarRange.Start.Clone ();

            SourceRange varsRange = GetVariablesRange (variables);
            document.DeleteText (varsRange);

            SourceRange textRange = document.InsertText (insertPos, declaration);
            document.Format (textRange);

            CodeRush.Caret.MoveTo (insertPos);
        }
        #endregion

        #region GetMultivariableDeclaration
        /// <summary>
        /// Shared by apply and preview. Recollects the selected declarations, returns them through
        /// variables, and returns empty text when fewer than two are found or the selection is
        /// invalid.
        /// </summary>
        private string GetMultivariableDeclaration (TextDocument document, TextViewSelection selection, LanguageElement element,
            LanguageElement scope, out ArrayList variables)
        {
            variables = new ArrayList ();
            
            if (document == null || selection == null || element == null)
            return string.Empty;

            bool invalidSelection;
            ArrayList comments;
            variables = GetSelectedVariables (element, selection, out invalidSelection, out comments);
            ArrayList declarationComments = comments;

            if ((variables == null || variables.Count < 2) || invalidSelection)
                return string.Empty;

            string declaration = GetNewDeclaration (document, scope, variables, declarationComments);

            return declaration;
        }
        #endregion
        #region InitializeFields
        /// <summary>
        /// Clears the cached preview ranges so the next preview rebuilds them from the current
        /// selection.
        /// </summary>
        private void InitializeFields()
        {
            _UseCodeRanges = null;
            _RemoveCodeRanges = null;
        }
        #endregion

        #region Refactoring events

        #region rpCreateDeclaration_CheckAvailability
        private void rpCreateDeclaration_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Availability is checked for each new context, so cached preview ranges from an
            // earlier selection are dropped first.
            InitializeFields();
            ea.Availability = GetAvailability (ea);
        }
        #endregion
        #region rpCreateDeclaration_Apply
        /// <summary>
        /// Passes the enclosing method or accessor as the scope, which decides whether visibility
        /// is copied onto the generated declaration.
        /// </summary>
        private void rpCreateDeclaration_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ArrayList variables;
            string declaration = GetMultivariableDeclaration (ea.TextDocument, ea.TextView.Selection,
                                                              ea.Element, ea.MethodOrPropertyAccessor, out variables);
            CreateDeclaration (ea.TextDocument, variables, declaration);            
        }
        #endregion
        #region rpCreateDeclaration_TearDown
        private void rpCreateDeclaration_TearDown(object sender, TearDownRefactoringEventArgs ea)
        {
            InitializeFields();
        }
        #endregion
        #region GetPreviewRanges
        /// <summary>
        /// Fills the preview range caches from the current selection. They stay null if fewer than
        /// two declarations are found.
        /// </summary>
        private void GetPreviewRanges (LanguageElement active, TextViewSelection selection)
        {
            if (active == null || selection == null)
                return;

            bool invalidSelection;
            ArrayList comments;
            ArrayList variables = GetSelectedVariables (active, selection, out invalidSelection, out comments);

            if (variables == null || variables.Count < 2)
                return;

            _UseCodeRanges = new ArrayList ();
            _RemoveCodeRanges = new ArrayList ();

            for (int i=0; i<variables.Count; i++)
            {
                BaseVariable baseVar = variables[i] as BaseVariable;

                if (variables != null)
                {
                    // An initialized declaration highlights from its name through its initializer.
                    // If the initializer is missing, this declaration adds no ranges at all, not
                    // even a strikethrough.
                    if (baseVar as InitializedVariable != null)
                    {
                        Expression expression = ((InitializedVariable)baseVar).Expression;

                        if (expression == null)
                            continue;

                        SourceRange range = new SourceRange (baseVar.NameRange.Start, expression.Range.End);
                        _UseCodeRanges.Add (range);
                    }
                    else
                    {
                        // Without an initializer, the highlight covers the name, extended over its
                        // first array name modifier.
                        SourceRange range = baseVar.NameRange;

                        for (int j=0; j<baseVar.DetailNodeCount; j++)
                        {
                            LanguageElement element = (LanguageElement) baseVar.DetailNodes[j];
                            if (element != null && element as ArrayNameModifier != null)
                            {
                                range = new SourceRange (baseVar.NameRange.Start, element.Range.End);
                                break;
                            }
                        }

                        _UseCodeRanges.Add (range);
                    }

                    // The first declaration keeps its type and modifiers. Every later one loses
                    // the text before its name, which the preview shows struck through.
                    if (i != 0)
                        _RemoveCodeRanges.Add (new SourceRange (baseVar.Range.Start, baseVar.NameRange.Start));
                }
            }
        }
        #endregion
        #region CreateCodePreviewWindow
        /// <summary>
        /// Shows the generated declaration as a code preview anchored at the top of the range it
        /// will replace.
        /// </summary>
        private void CreateCodePreviewWindow(PrepareContentPreviewEventArgs ea)
        {
            ArrayList variables;
            string declaration = GetMultivariableDeclaration (ea.TextDocument, ea.TextView.Selection, 
                                                              ea.Element, ea.MethodOrPropertyAccessor, out variables);
            if (declaration == string.Empty || variables == null || variables.Count == 0)
                return;

            SourceRange varsRange = GetVariablesRange (variables);
            if (varsRange == SourceRange.Empty)
                return;

            ea.AddCodePreview (varsRange.Top, declaration);
        }
        #endregion
        #region AddPreviewItems
        /// <summary>
        /// Draws the cached ranges: highlighted ranges mark what moves into the new declaration,
        /// and struck-through ranges mark what is removed.
        /// </summary>
        private void AddPreviewItems (PrepareContentPreviewEventArgs ea)
        {
            if (_UseCodeRanges == null || _RemoveCodeRanges == null)
                return;

            for (int i=0; i<_UseCodeRanges.Count; i++)
            {
                ea.AddBrushStrokeHighlighter ((SourceRange) _UseCodeRanges[i], RefactorColors.MoveCode);
            }

            for (int i=0; i<_RemoveCodeRanges.Count; i++)
            {
                ea.AddStrikethrough ((SourceRange)_RemoveCodeRanges[i]);
            }
        }
        #endregion

        #region rpCreateDeclaration_PreparePreview
        private void rpCreateDeclaration_PreparePreview (object sender, PrepareContentPreviewEventArgs ea)
        {
            // Ranges are computed only when missing, so repeated previews for the same selection
            // reuse them until InitializeFields clears them.
            if (_UseCodeRanges == null || _RemoveCodeRanges == null)
            {
                GetPreviewRanges (ea.Element, ea.TextView.Selection);

                if (_UseCodeRanges == null || _RemoveCodeRanges == null)
                    return;
            }

            CreateCodePreviewWindow (ea);
            AddPreviewItems (ea);
        }
        #endregion
        #region rpCreateDeclaration_LanguageSupported
        /// <summary>
        /// Claims every language except JavaScript.
        /// </summary>
        private void rpCreateDeclaration_LanguageSupported (LanguageSupportedEventArgs ea)
        {
            ea.Handled = !CodeRush.Language.IsJavaScriptLanguage(ea.LanguageID);
        }
        #endregion

        #endregion

        #endregion
    }
}
