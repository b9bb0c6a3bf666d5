/*
 * Base class for CodeRush refactorings that insert contract or guard code into the method or
 * property accessor at the caret. A subclass supplies GetChanges, which returns the file changes
 * and the namespaces to import. Apply first fills the shared protected fields from the context and
 * records the caret. It then fixes the line breaks of each change, applies the changes, and turns
 * the returned ranges into linked identifiers. After that it declares the namespaces, formats the
 * enclosing member, and finally restores the caret and clears the fields. PrepareForPreview runs
 * the same GetChanges between InitializeVariables and ClearVariables to feed a preview helper. The
 * helper methods build emptiness checks for a value, with an IsNullOrEmpty call for strings, plus
 * negated forms of these checks for contract conditions.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.ZenmeRix.TextBuffers;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.Refactor.Core;
using DevExpress.Refactor;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using Refactor_Strings;
using StringHelper = Refactor_Strings.StringHelper;


namespace Refactor_CreateMethodContract
{
    /// <summary>
    /// Per-invocation state lives in the fields below. InitializeVariables sets them and
    /// ClearVariables resets them, so they are only meaningful between those two calls.
    /// </summary>
    public abstract class MethodContractRefactoring : BaseRefactoring
    {
        #region Members
        /// <summary>
        /// Assigned with "as Method", so it is null whenever the active element is a property
        /// accessor, even though the field's type is the wider MemberWithParameters.
        /// </summary>
        protected MemberWithParameters _ActiveMember = null;
        /// <summary>
        /// Set when the active element is a property accessor, and null otherwise.
        /// </summary>
        protected PropertyAccessor _PropertyAccessor = null;
        protected TextView _ActiveView = null;
        protected TextDocument _ActiveDocument = null;
        /// <summary>
        /// Language-specific builder used to create the assignments and method calls in the
        /// generated checks.
        /// </summary>
        protected ElementBuilder _Builder = null;
        /// <summary>
        /// Created once per instance and left untouched by ClearVariables, so the same helper
        /// serves preparing, painting and hiding a preview.
        /// </summary>
        private PreviewHelper _PreviewHelper = new PreviewHelper();
        #region Revert CaretPos
        /// <summary>
        /// Named edit point at the caret's original location. Because it lives in the document, it
        /// moves with inserted text, and ExecutePostChanges returns the caret to it.
        /// </summary>
        private EditPoint _CaretEditPoint = null;
        #endregion
        #endregion Members

        #region Abstract
        /// <summary>
        /// Returns the edits to make, and through namespaceReferences the namespaces to import. It
        /// reads the protected fields, so it is only called after InitializeVariables has
        /// succeeded.
        /// </summary>
        protected abstract FileChangeCollection GetChanges(out List<string> namespaceReferences);
        #endregion

        #region Properties
        #region Add Reference
        /// <summary>
        /// Read by CorrectReferenceInsertPositionIfNeeded to move an insert point to the statement
        /// that holds this reference.
        /// </summary>
        internal LanguageElement ActiveReference { get; set; }
        internal LanguageElement ActiveReferenceDeclaration { get; set; }
        #endregion
        #endregion Properties

        #region Declaration Insert/code setup
        #region Utility
        /// <summary>
        /// Returns the first child node that is neither a comment nor an XML doc comment. It
        /// returns null for a null element, for one with no Nodes, or when every child is a
        /// comment.
        /// </summary>
        private LanguageElement GetFirstNode(LanguageElement element)
        {
            if (element == null)
                return null;

            if (element.Nodes == null)
                return null;

            for (int i = 0; i < element.NodeCount; i++)
            {
                LanguageElement node = element.Nodes[i] as LanguageElement;
                if (node == null)
                    continue;

                if (node is Comment)
                    continue;
                if (node is XmlDocComment)
                    continue;

                return node;
            }

            return null;
        }

        /// <summary>
        /// Only CodeRush.Source.ActiveMethod is read, so nothing happens inside a property accessor
        /// or when the method has no non-comment child.
        /// </summary>
        private void RestoreCaretPos()
        {
            Method m = CodeRush.Source.ActiveMethod;
            if (m == null)
                return;

            LanguageElement node = GetFirstNode(m);
            if (node == null)
                return;

            if (_ActiveView != null && _ActiveView.Caret != null)
                _ActiveView.Caret.MoveTo(node.Range.Start);
        }

        /// <summary>
        /// Accepts a type when either its resolved type name or the simple name that
        /// DefaultValueGenerator maps from its written name equals "string", ignoring case. The
        /// fallback covers types the resolver cannot find.
        /// </summary>
        private bool IsStringType(ITypeReferenceExpression type)
        {
            if (type == null)
                return false;

            // Pointer and reference types are judged by their base type, one level deep.
            if (type.IsPointerType || type.IsReferenceType)
                type = type.BaseType;

            if (CodeRush.StrUtil.IsNullOrEmpty(type.Name))
                return false;

            ITypeElement resolve = ParserServices.SourceTreeResolver.Resolve(type) as ITypeElement;
            if (resolve != null && resolve.Name.ToLower() == "string")
                return true;
            string name = DefaultValueGenerator.GetSimpleTypeName(type.Name);
            if (name == null)
                return false;
            return name.ToLower() == "string";
        }
        #endregion

        #region Link Setup
        /// <summary>
        /// Handles one file's link data. It opens the file's buffer if it is not already loaded and
        /// registers each range as a multi-link with the text currently in it. It reports the
        /// earliest-starting range through firstRange, which stays Empty when the buffer or data is
        /// missing.
        /// </summary>
        private void SetupLink(FileSourceRange linkRange, out SourceRange firstRange)
        {
            firstRange = SourceRange.Empty;
            string fileName = linkRange.File.Name;
            ITextBuffer buffer = CodeRush.TextBuffers[fileName];
            if (buffer == null)
                buffer = CodeRush.TextBuffers.Open(fileName);
            if (buffer == null)
                return;

            // Only a SourceRange[] payload is handled; any other Data leaves the file without
            // links.
            SourceRange[] rangeList = linkRange.Data as SourceRange[];
            if (rangeList == null)
                return;

            foreach (SourceRange range in rangeList)
            {
                string oldIdText = buffer.GetText(range);
                CodeRush.LinkedIdentifiers.AddMultiLink(buffer, range, oldIdText);
                #region Get First Range
                // The IsEmpty test lets the first range seed the comparison, and later ranges
                // replace it only when they start earlier.
                if (firstRange.IsEmpty || range.Start < firstRange.Start)
                    firstRange = range;
                #endregion
            }
        }

        /// <summary>
        /// Links from every file go into one multi-link group. The group is closed in finally even
        /// if a link fails, and afterwards the earliest range found is selected in the active view.
        /// </summary>
        private void SetupLinks(FileSourceRangeCollection linkRanges)
        {
            if (linkRanges == null)
                return;

            SourceRange firstRange = SourceRange.Empty;
            IMultiLidContainerGroup group = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try
            {
                for (int i = 0; i < linkRanges.Count; i++)
                {
                    SourceRange range;
                    SetupLink(linkRanges[i], out range);
                    #region Get First Range
                    if (firstRange.IsEmpty || range.Start < firstRange.Start)
                        firstRange = range;
                    #endregion
                }
            }
            finally
            {
                group.Close();
                if (!firstRange.IsEmpty)
                    _ActiveView.Selection.Set(firstRange);
            }
        }
        #endregion
        #endregion

        #region Pre/Post Insert TextPos
        /// <summary>
        /// Reparses first so the freshly inserted text is part of the tree. Then the whole method
        /// or accessor now holding the caret is reformatted, not just the inserted lines.
        /// </summary>
        private void FormatActiveScope()
        {
            CodeRush.Source.ParseIfTextChanged();
            LanguageElement element = CodeRush.Source.ActiveMethodOrPropertyAccessor;
            if (element == null)
                return;

            _ActiveDocument.Format(element.Range, true);
        }

        /// <summary>
        /// Text from pos to the end of its line, taken through LogicalRange. It returns empty when
        /// pos already sits at the line end.
        /// </summary>
        private string GetRightText(TextDocument doc, SourcePoint pos)
        {
            SourceRange range = doc.GetLineRange(pos.Line);
            if (pos == range.End)
                return string.Empty;

            SourceRange old = new SourceRange(pos, range.End);
            SourceRange logicalRange = old.LogicalRange;

            return doc.GetText(logicalRange);
        }

        /// <summary>
        /// Text from the start of pos's line up to pos, or empty when pos is at the line start.
        /// </summary>
        private string GetLeftText(TextDocument doc, SourcePoint pos)
        {
            SourceRange range = doc.GetLineRange(pos.Line);
            if (pos == range.Start)
                return String.Empty;

            SourceRange old = new SourceRange(range.Start, pos);
            SourceRange logicalRange = old.LogicalRange;

            return doc.GetText(logicalRange);
        }

        /// <summary>
        /// Prepends a line break when non-whitespace text precedes the insertion point, so the
        /// inserted code starts on its own line. For example, inserting after "int x = 1;" on the
        /// same line gives "\r\n" + text.
        /// </summary>
        private void AddStartTerminatorIfNeeded(TextDocument doc, SourcePoint pos, ref string text)
        {
            string leftText = GetLeftText(doc, pos);
            if (leftText != null)
                leftText = leftText.Trim();

            if (!CodeRush.StrUtil.IsNullOrEmpty(leftText))
                text = "\r\n" + text;
        }

        /// <summary>
        /// Balances the tail of the inserted text. If code follows pos on the line, the text is
        /// made to end with a line break so that code moves to the next line. If only whitespace
        /// follows, one trailing line break is removed so no extra blank line appears.
        /// </summary>
        private void AddEndTerminatorIfNeeded(TextDocument doc, SourcePoint pos, ref string text)
        {
            string rightText = GetRightText(doc, pos);
            if (rightText != null)
                rightText = rightText.Trim();

            bool needEndTerminator = !CodeRush.StrUtil.IsNullOrEmpty(rightText);
            if (!needEndTerminator && CodeRush.StrUtil.EndsWithLineTerminator(text))
                text = CodeRush.StrUtil.RemoveLastLineTerminator(text);
            else if (needEndTerminator && !CodeRush.StrUtil.EndsWithLineTerminator(text))
                text += "\r\n";
        }

        /// <summary>
        /// Rewrites each change's text in place before it is applied, because the checks read the
        /// document's current line text. The start is checked at Range.Start and the end at
        /// Range.End. Null changes and changes with empty text are left as they are.
        /// </summary>
        private void ProcessChanges(FileChangeCollection changes, TextDocument doc)
        {
            if (changes == null)
                return;

            int count = changes.Count;
            for (int i = 0; i < count; i++)
            {
                FileChange change = changes[i];
                if (change != null)
                {
                    string text = change.Text;
                    if (!CodeRush.StrUtil.IsNullOrEmpty(text))
                    {
                        AddStartTerminatorIfNeeded(doc, change.Range.Start, ref text);
                        AddEndTerminatorIfNeeded(doc, change.Range.End, ref text);
                        change.Text = text;
                    }
                }
            }
        }
        #endregion

        #region Init/Clear Variables
        /// <summary>
        /// Returns false and leaves the fields as they were when the caret is in neither a method
        /// nor a property accessor. Apply stops in that case.
        /// </summary>
        protected bool InitializeVariables(RefactoringContext context)
        {
            LanguageElement element = InfoUtils.GetActiveMethodOrPropertyAccessor(context.CodeActive);
            if (element == null)
                return false;

            _ActiveMember = element as Method;
            _PropertyAccessor = element as PropertyAccessor;
            _ActiveView = context.View;
            _ActiveDocument = context.Document;
            _Builder = CodeRush.Language.GetActiveElementBuilder();
            return true;
        }

        /// <summary>
        /// Preview counterpart of the overload above, taking the view and document from the preview
        /// event args.
        /// </summary>
        protected bool InitializeVariables(PrepareRefactoringPreviewEventArgs args)
        {
            LanguageElement element = InfoUtils.GetActiveMethodOrPropertyAccessor(args.CodeActive);
            if (element == null)
                return false;

            _ActiveMember = element as Method;
            _PropertyAccessor = element as PropertyAccessor;
            _ActiveView = args.TextView;
            _ActiveDocument = args.TextDocument;
            _Builder = CodeRush.Language.GetActiveElementBuilder();
            return true;
        }

        /// <summary>
        /// Resets only the per-run fields; _PreviewHelper and the ActiveReference properties keep
        /// their values.
        /// </summary>
        private void ClearVariables()
        {
            _ActiveView = null;
            _ActiveDocument = null;
            _ActiveMember = null;
            _PropertyAccessor = null;
            _Builder = null;
            _CaretEditPoint = null;
        }
        #endregion
        #region Conditional Check Setup
        /// <summary>
        /// Wraps the single check in a list. The list is empty when no check can be built and null
        /// only for a null declaration. The hasEmptyCheck result is dropped.
        /// </summary>
        protected ArrayList GetExpressionsForActiveDeclaration(LanguageElement declaration, MethodContractRefactoring contract)
        {
            if (declaration == null)
                return null;

            ArrayList results = new ArrayList();
            bool hasEmptyCheck;
            Expression expression = GetExpressionForActiveDeclaration(declaration, contract, out hasEmptyCheck);
            if (expression != null)
                results.Add(expression);

            return results;
        }

        /// <summary>
        /// Builds the check from the declaration's type. For an implicitly typed variable the
        /// written type is replaced with the resolved one, when resolution succeeds.
        /// </summary>
        protected Expression GetExpressionForActiveDeclaration(LanguageElement declaration, MethodContractRefactoring contract, out bool hasEmptyCheck)
        {
            hasEmptyCheck = false;

            if (declaration == null)
                return null;

            IHasType hasType = declaration as IHasType;
            if (hasType == null)
                return null;

            ITypeReferenceExpression typeReference = hasType.Type;
            if (declaration is InitializedVariable)
            {
                InitializedVariable initVar = declaration as InitializedVariable;
                if (initVar.IsImplicit)
                {
                    IElement type = ParserServices.SourceTreeResolver.ResolveElementType(declaration);
                    if (type != null)
                        typeReference = SourceModelUtils.CreateTypeReferenceExpression(type, false);
                }
            }
            // Only a plain TypeReferenceExpression continues. Any other reference kind, or a
            // missing type, yields no check.
            if (typeReference == null || !(typeReference is TypeReferenceExpression))
                return null;

            bool needDeclareSystemNamespace;
            Expression expression = GetCheckForValue(declaration.Name, typeReference, out hasEmptyCheck, out needDeclareSystemNamespace);
            if (expression != null)
            {
                // Only an ExitMethodRefactoring receives the namespace flag; other contracts
                // ignore it.
                if (contract is ExitMethodRefactoring)
                    (contract as ExitMethodRefactoring).needDeclareSystemNamespace = needDeclareSystemNamespace;
                return expression;
            }

            return null;
        }

        protected string GetParamInitializationExpansion(Param param)
        {
            if (param == null)
                return string.Empty;

            // Produces the text "name = <default value for the parameter's type>" in the active
            // language.
            Expression expression = DefaultValueGenerator.GetDefaultInitializerForType(InfoUtils.GetTypeReference((IHasType)param));
            Assignment assignment = _Builder.BuildAssignment(param.Name, expression);
            return CodeRush.Language.GenerateElement(assignment);
        }

        ///<summary>Sets all the 'out' variables to their default value.</summary>
        protected string GetOutInitializationExpansion()
        {
            return GetOutInitializationExpansion(true);
        }

        ///<summary>Sets all the 'out' variables to their default value.</summary>
        ///<param name="checkAssignments">Indicates if should make afterwards that there are no other assignments.</param>
        protected string GetOutInitializationExpansion(bool checkAssignments)
        {
            // The cast gives null inside a property accessor, and what InfoUtils returns for that
            // case decides the result. Parameters whose initialization text is empty are skipped,
            // and the rest are joined one per line.
            ArrayList paramList = InfoUtils.GetOutTypeParameters(_ActiveMember as Method, checkAssignments);
            if (paramList == null || paramList.Count == 0)
                return string.Empty;

            StringCollection results = new StringCollection();

            int count = paramList.Count;
            for (int i = 0; i < count; i++)
            {
                string initExpansion = GetParamInitializationExpansion(paramList[i] as Param);
                if (initExpansion == null || initExpansion.Length == 0)
                    continue;
                results.Add(initExpansion);
            }
            return CodeRush.StrUtil.JoinLines(results, false);
        }

        /// <summary>
        /// Builds a one-argument IsNullOrEmpty call on name, with the qualifying prefix taken from
        /// StringHelper. needDeclareSystemNamespace is set when the code style does not use
        /// built-in type keywords.
        /// </summary>
        protected Expression GetIsNullOrEmptyExpression(string name, out bool needDeclareSystemNamespace)
        {
            string varFullName = StringHelper.GetStringMethodCall("IsNullOrEmpty");
            needDeclareSystemNamespace = !CodeRush.CodeStyle.UseBuiltInTypes;

            MethodCallExpression methodCall = _Builder.BuildMethodCallExpression(varFullName);
            ExpressionCollection expressions = new ExpressionCollection();
            ElementReferenceExpression elementReference = new ElementReferenceExpression(name);
            expressions.Add(elementReference);
            methodCall.Arguments = expressions;
            return methodCall;
        }

        protected Expression GetCheckForParameter(Param param, out bool hasEmptyCheck, out bool needDeclareSystemNamespace)
        {
            return GetCheckForValue(param.Name, param.MemberTypeReference, out hasEmptyCheck, out needDeclareSystemNamespace);
        }

        /// <summary>
        /// Starts from DefaultValueGenerator's check and swaps it for an IsNullOrEmpty call when
        /// the type is a string. hasEmptyCheck still reports what the generator said, even after
        /// the swap. The final check is simplified, and the method returns null when there is no
        /// check.
        /// </summary>
        protected Expression GetCheckForValue(string value, ITypeReferenceExpression typeReference, out bool hasEmptyCheck, out bool needDeclareSystemNamespace)
        {
            needDeclareSystemNamespace = false;
            Expression check = DefaultValueGenerator.GetEmptyExpressionCheck(value, typeReference, out hasEmptyCheck);

            if (IsStringType(typeReference))
                check = GetIsNullOrEmptyExpression(value, out needDeclareSystemNamespace);

            if (check == null)
                return null;
            return check.Simplify();
        }

        /// <summary>
        /// Builds Contract.Result&lt;T&gt;() from a clone of typeRef, so the type node is not moved
        /// out of its own tree.
        /// </summary>
        private MethodCallExpression GetResultMethodCall(ITypeReferenceExpression typeRef)
        {
            ElementReferenceExpression elementRef = new ElementReferenceExpression("Contract.Result");
            elementRef.AddTypeArgument((TypeReferenceExpression)typeRef.Clone());
            return new MethodCallExpression(elementRef);
        }

        /// <summary>
        /// Turns Contract.Result&lt;T&gt;() into source text and uses that text as the value being
        /// checked. The namespace flag is discarded.
        /// </summary>
        protected Expression GetCheckForReturnValue(ITypeReferenceExpression typeRef, out bool hasEmptyCheck)
        {
            MethodCallExpression methodCall = GetResultMethodCall(typeRef);
            string valueText = ParserServices.LanguageService.GenerateElement(methodCall);
            bool dummy;
            return GetCheckForValue(valueText, typeRef, out hasEmptyCheck, out dummy);
        }

        /// <summary>
        /// Parenthesizes and negates a check, then simplifies it, turning a failure test into the
        /// condition a contract requires.
        /// </summary>
        protected Expression GetContractCheckForExpression(Expression check)
        {
            LogicalInversion inversion = new LogicalInversion(new ParenthesizedExpression(check));
            return inversion.Simplify();
        }

        /// <summary>
        /// Same negation as GetContractCheckForExpression, applied to the return-value check.
        /// </summary>
        protected Expression GetContraCheckForReturnValue(TypeReferenceExpression returnTypeReference, out bool hasEmptyCheck)
        {
            Expression check = GetCheckForReturnValue(returnTypeReference, out hasEmptyCheck);
            LogicalInversion inversion = new LogicalInversion(new ParenthesizedExpression(check));
            return inversion.Simplify();
        }
        #endregion
        #region GetChanges Helper
        protected FileChangeCollection GetChanges()
        {
            List<string> namespaceReferences;
            return GetChanges(out namespaceReferences);
        }
        #endregion
        #region PreviewHelper
        /// <summary>
        /// The fields are filled from the preview args and cleared in finally even if GetChanges
        /// throws. Painting is requested only when at least one change exists.
        /// </summary>
        protected override void PrepareForPreview(PrepareContentPreviewEventArgs ea, out bool wantPaintPreview)
        {
            wantPaintPreview = false;
            FileChangeCollection changes = null;
            InitializeVariables((PrepareRefactoringPreviewEventArgs)ea);
            try { changes = GetChanges(); }
            finally { ClearVariables(); }

            if (_PreviewHelper == null || changes == null || changes.Count == 0)
                return;

            wantPaintPreview = true;
            _PreviewHelper.PreparePreview(changes);
        }

        /// <summary>
        /// Moves pos to the start of the statement containing ActiveReference. It uses the
        /// statement's end instead when the reference is the variable being declared, or lies
        /// within an assignment's left side, so the inserted code follows the value being set. For
        /// "x = Load();" with reference x, pos becomes the end of that statement.
        /// </summary>
        protected void CorrectReferenceInsertPositionIfNeeded(ref SourcePoint pos)
        {
            if (ActiveReference == null)
                return;

            LanguageElement statement = ActiveReference.GetParentStatementOrVariable();
            if (statement == null)
                return;

            pos = statement.Range.Start;
            if (statement is BaseVariable && ActiveReference.NameRange == (statement as BaseVariable).NameRange)
            {
                pos = statement.Range.End;
                return;
            }

            Assignment assignment = statement as Assignment;
            if (assignment != null && assignment.LeftSide != null)
            {
                if (assignment.LeftSide == ActiveReference || assignment.LeftSide.Range.Contains(ActiveReference.Range))
                {
                    pos = statement.Range.End;
                    return;
                }
            }
        }

        protected override void HidePreview(HideContentPreviewEventArgs ea)
        {
            if (_PreviewHelper == null)
                return;

            _PreviewHelper.HidePreview();
        }

        protected override void PaintPreview(EditorPaintEventArgs ea)
        {
            if (_PreviewHelper == null)
                return;

            _PreviewHelper.Paint(ea.TextView);
        }
        #endregion
        #region Apply
        /// <summary>
        /// Marks the caret's location with a named edit point before any text changes, so the
        /// location can be found again after insertion shifts the text.
        /// </summary>
        protected virtual void ExecuteBeforeChanges(RefactoringContext context)
        {
            int segmentTokenIndex;
            SourcePoint caret = context.Caret.SourcePoint;
            _CaretEditPoint = context.Document.CreateEditPoint(caret.Line, caret.Offset, "Add Contract caret location", out segmentTokenIndex);
            _CaretEditPoint.SetOption(EditPointOptions.Greedy, false);
        }

        /// <summary>
        /// Runs from Apply's finally, so the caret is restored even when applying fails.
        /// </summary>
        protected virtual void ExecutePostChanges(RefactoringContext context)
        {
            if (_CaretEditPoint != null)
                context.Caret.MoveTo(_CaretEditPoint.ToSourcePoint());
        }

        /// <summary>
        /// Order matters here. Line breaks are adjusted before applying because they depend on the
        /// current line text. Links come from the ranges that ApplyChanges returns. Namespaces are
        /// declared next, and formatting runs last on the reparsed code.
        /// </summary>
        protected override void Apply(RefactoringContext context)
        {
            if (!InitializeVariables(context))
                return;

            ExecuteBeforeChanges(context);
            try
            {
                List<string> namespaceReferences;
                FileChangeCollection changes = GetChanges(out namespaceReferences);
                ProcessChanges(changes, context.Document);

                FileSourceRangeCollection linkRanges = CodeRush.File.ApplyChanges(changes, false);
                SetupLinks(linkRanges);

                if (namespaceReferences != null)
                {
                    foreach (string namespaceReference in namespaceReferences)
                        CodeRush.Source.DeclareNamespaceReference(namespaceReference);
                }
                FormatActiveScope();
            }
            finally
            {
                ExecutePostChanges(context);
                ClearVariables();
            }
        }
        #endregion
    }
}
