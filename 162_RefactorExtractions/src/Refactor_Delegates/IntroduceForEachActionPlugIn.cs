/*
 * Offers a refactoring that rewrites a foreach loop as a ForEach call, passing the loop body as a
 * delegate: list loops become a call on the list, and other loops become a static Array.ForEach
 * call that also receives the collection. The check-availability handler finds the enclosing loop
 * and accepts only a caret in the loop header or a selection covering the whole loop or all of its
 * statements. The preview and apply handlers both build the call through GetForEachActionCode,
 * which sets _DeclarationType before the later steps read it. Apply deletes the loop text, inserts
 * the re-indented call, moves the caret and declares the System namespace. The element builder is
 * cached lazily and reset at the start of every availability check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

using DevExpress.ZenmeRix.Constants;
using System.Xml.XPath;

namespace Refactor_Delegates 
{
    public class IntroduceForEachActionPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Placeholder body shown in the preview instead of the real statements when the loop body
        /// has more than four nodes.
        /// </summary>
        private const String STR_CodeGoesHere = "Code goes here...";
        /// <summary>
        /// Full runtime name of the open generic List&lt;T&gt;; the resolved collection
        /// expression's FullName is compared against it.
        /// </summary>
        private const String STR_SystemGenericList = "System.Collections.Generic.List`1";
        /// <summary>
        /// Prefix for the static Array.ForEach call; GetForEachActionCall uses it whenever the
        /// collection is not a generic list.
        /// </summary>
        private const String STR_Array = "Array";

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpIntroduceAction = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceAction)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpIntroduceAction
            // 
            this.rpIntroduceAction.ActionHintText = "$Introduce ForEach Action";
            this.rpIntroduceAction.AutoActivate = true;
            this.rpIntroduceAction.AutoUndo = true;
            this.rpIntroduceAction.Description = "$Replaces the contents of the List-iterating loop with an \r\nanonymous method, which is passed as the Action delegate to the List<T>.ForEach method.";
            this.rpIntroduceAction.ProviderName = "Introduce ForEach Action";
            this.rpIntroduceAction.Register = true;
            this.rpIntroduceAction.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceAction_CheckAvailability);
            this.rpIntroduceAction.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceAction_PreparePreview);
            this.rpIntroduceAction.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpIntroduceAction_LanguageSupported);
            this.rpIntroduceAction.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceAction_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceAction)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// Provider created in InitializeComponent, whose Register and event wiring make this
        /// plug-in's handlers run for availability, preview, language checks and apply.
        /// </summary>
        RefactoringProvider rpIntroduceAction;
        #endregion

        #region Fields
        /// <summary>
        /// {0} is the call prefix and {1} the language's member-access operator; for example
        /// "Array" and "." give "Array.ForEach", and a list expression "items" gives
        /// "items.ForEach".
        /// </summary>
        private const String STR_ExpressionFormat = "{0}{1}ForEach";

        /// <summary>
        /// Kind of collection the loop iterates, decided anew each time code is generated and then
        /// used to shape the call and its arguments.
        /// </summary>
        private enum DeclarationType
        {
            Undefined,
            Array,
            GenericList
        }

        /// <summary>
        /// Lazily filled by the ElementBuilder property and cleared by InitializeFields, so the
        /// next access fetches the builder of the language that is active at that time.
        /// </summary>
        private ElementBuilder _ElementBuilder;
        /// <summary>
        /// Written by GetForEachActionCode before GetForEachActionCall, AddForEachActionArguments
        /// and GetForEachNodes read it; calling those methods on their own would use the value left
        /// by the previous generation.
        /// </summary>
        private DeclarationType _DeclarationType;
        #endregion

        #region Properties
        /// <summary>
        /// Returns the cached builder, asking the language service for the active one only when the
        /// cache is null.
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
        #endregion

        #region Main Refactoring

        #region Constructor(s)
        /// <summary>
        /// InitializeComponent must run first because it creates rpIntroduceAction, which
        /// LoadUserInterfaceText then writes to.
        /// </summary>
        public IntroduceForEachActionPlugIn()
        {
            // The CodeRush menu component requires the following call.
            InitializeComponent();
            LoadUserInterfaceText();
        }
        #endregion

        #region LoadUserInterfaceText
        /// <summary>
        /// Overwrites the display name, description and hint text set by the designer with the
        /// values from the UI resource class, and adds the message shown when the refactoring is
        /// reported as a code issue.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            this.rpIntroduceAction.DisplayName = DevExpress.Refactor.Core.UI.IntroduceForEachAction.Name;
            this.rpIntroduceAction.Description = DevExpress.Refactor.Core.UI.IntroduceForEachAction.Description;
            this.rpIntroduceAction.ActionHintText = DevExpress.Refactor.Core.UI.IntroduceForEachAction.ActionHintText;
            this.rpIntroduceAction.CodeIssueMessage = "ForEach Action can be called";
        }
        #endregion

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

        #region LanguageSupported

        /// <summary>
        /// Marks the provider as handled only for C# and Visual Basic; for any other language
        /// Handled stays false and the refactoring is not offered.
        /// </summary>
        private void rpIntroduceAction_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = ea.LanguageID == "CSharp"
                || ea.LanguageID == "Basic";
        }
        #endregion

        #region CheckAvailability
        /// <summary>
        /// The cached builder is reset before each check so the generation that follows uses the
        /// builder of the current language.
        /// </summary>
        private void rpIntroduceAction_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            InitializeFields();
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// Requires, in order, an enclosing loop, an accepted caret or selection, and a positive
        /// content check from the host; the first failure makes the refactoring unavailable.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.NotAvailable;

            var activeForEach = GetActiveForEach(ea.Element);
            if (activeForEach == null)
                return RefactoringAvailability.NotAvailable;

            if (!IsValidSelection(ea.TextDocument, activeForEach, ea.SelectionRange, ea.Caret, ea.SelectionExists))
                return RefactoringAvailability.NotAvailable;

            if (CodeRush.Content.IsAvailable(this.rpIntroduceAction, activeForEach))
                return RefactoringAvailability.Available;

            return RefactoringAvailability.NotAvailable;
        }

        /// <summary>
        /// A caret inside the loop body still finds the loop, because when the element itself is
        /// not a loop the search walks up to an enclosing ForEach ancestor.
        /// </summary>
        private ForEach GetActiveForEach(LanguageElement element)
        {
            if (element == null)
                return null;

            if (element is ForEach)
                return element as ForEach;

            return element.GetParent(LanguageElementType.ForEach) as ForEach;
        }

        /// <summary>
        /// Rejects loops with no first detail or no collection expression. With no selection, the
        /// caret must lie between the loop's start and the start of its first detail. With a
        /// selection, it must cover the whole loop or all body statements, with only whitespace
        /// around them.
        /// </summary>
        private bool IsValidSelection(TextDocument document, ForEach forEach, SourceRange selectionRange, SourcePoint caret, bool selectionExists)
        {
            if (forEach == null || forEach.FirstDetail == null)
                return false;

            // A ForEach loop without a base-list is invalid
            if (forEach.Expression == null)
                return false;

            if (!selectionExists)
            {
                // Despite its name, this is the start point of the first detail's range, which
                // bounds the header region where the caret is accepted.
                var endOfFirstDetail = forEach.FirstDetail.Range.Start;
                var rangeInFirstDetail = new SourceRange(forEach.Range.Start, endOfFirstDetail);
                // The inequality rejects a caret sitting exactly at the first detail's start, even
                // if the range test would accept that point.
                if (rangeInFirstDetail.Contains(caret) && caret != endOfFirstDetail)
                    return true;
            }
            else
            {
                if (IsEntireForEachSelected(document, forEach, selectionRange))
                    return true;

                if (AreAllForEachNodesSelected(document, forEach, selectionRange))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts an exact match of the loop's range, or a larger selection whose extra text
        /// before and after the loop is only whitespace.
        /// </summary>
        private bool IsEntireForEachSelected(TextDocument document, ForEach forEach, SourceRange selectionRange)
        {
            if (forEach == null)
                return false;

            var forEachRange = forEach.Range;
            if (forEachRange == selectionRange)
                return true;

            return LeadingAndTrailingRangesAreEmpty(document, selectionRange, forEachRange);
        }

        /// <summary>
        /// Same test as for the whole loop, but against the span from the first to the last body
        /// statement; a body with no statements yields an empty range.
        /// </summary>
        private bool AreAllForEachNodesSelected(TextDocument document, ForEach forEach, SourceRange selectionRange)
        {
            if (forEach == null)
                return false;

            var nodesRange = GetNodesRange(forEach.Nodes);
            if (nodesRange == selectionRange)
                return true;

            return LeadingAndTrailingRangesAreEmpty(document, selectionRange, nodesRange);
        }

        /// <summary>
        /// The outer range must fully enclose the inner one. For example, a selection that starts
        /// two spaces before the loop and ends on the line break after its closing brace passes,
        /// because both leftover ranges trim to nothing.
        /// </summary>
        private bool LeadingAndTrailingRangesAreEmpty(TextDocument document, SourceRange outerRange, SourceRange innerRange)
        {
            if (outerRange.Start > innerRange.Start || outerRange.End < innerRange.End)
                return false;

            var leadingRange = new SourceRange(outerRange.Start, innerRange.Start);
            var trailingRange = new SourceRange(innerRange.End, outerRange.End);

            return SourceRangeTextIsEmpty(document, leadingRange) && SourceRangeTextIsEmpty(document, trailingRange);
        }

        /// <summary>
        /// Whitespace-only text counts as empty; with no document the method returns false, so the
        /// selection is rejected.
        /// </summary>
        private bool SourceRangeTextIsEmpty(TextDocument document, SourceRange leadingRange)
        {
            if (document == null)
                return false;

            return document.GetText(leadingRange).Trim() == String.Empty;
        }
        #endregion

        #region PreparePreview
        /// <summary>
        /// Shows the generated call at the loop's start and strikes out the loop header, from the
        /// loop's start up to one character past the collection expression.
        /// </summary>
        private void rpIntroduceAction_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            var activeForEach = GetActiveForEach(ea.Element);
            if (activeForEach == null)
                return;

            CreateCodePreviewWindow(ea, activeForEach);

            var forEachEndSourcePoint = activeForEach.Expression.Range.End;
            // The +1 on the offset extends the strikethrough over the character after the
            // collection expression, such as the closing parenthesis of the header.
            ea.AddStrikethrough(new SourceRange(activeForEach.Range.Start, new SourcePoint(forEachEndSourcePoint.Line, forEachEndSourcePoint.Offset + 1)));
        }

        private void CreateCodePreviewWindow(PrepareContentPreviewEventArgs ea, ForEach forEach)
        {
            if (forEach == null || forEach.Expression == null)
                return;

            // Preview mode replaces a long body with the placeholder comment.
            var code = GetForEachActionCode(forEach, true);
            // Removes the caret text command from the generated code so it does not appear as
            // literal text in the preview.
            code = code.Replace(TextCommands.Caret, String.Empty);
            ea.AddCodePreview(forEach.Range.Start, code);
        }
        #endregion

        #region Apply
        private void rpIntroduceAction_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            var forEach = GetActiveForEach(ea.Element);
            ApplyRefactoring(ea.TextDocument, forEach);
        }

        /// <summary>
        /// A missing loop is logged with a stack trace, and the document is left unchanged.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, ForEach forEach)
        {
            if (forEach == null)
            {
                Log.SendErrorWithStackTrace("Active ForEach is null.");
                return;
            }

            var code = GetForEachActionCode(forEach, false);
            IntroduceForEachAction(document, forEach, code);
        }

        /// <summary>
        /// Does nothing for a missing document or loop, or for empty generated code. Otherwise the
        /// loop's text is replaced by the generated call, the caret moves to where the loop began,
        /// and System, the namespace of Array, is declared.
        /// </summary>
        private void IntroduceForEachAction(TextDocument document, ForEach forEach, String delegateCode)
        {
            if (document == null || forEach == null || CodeRush.StrUtil.IsNullOrEmpty(delegateCode))
                return;

            // A copy of the range is kept so the insertion point and caret target do not depend on
            // the loop element after its text is deleted.
            var forEachSourceRange = forEach.Range.Clone();
            var startLeadingWhiteSpace = document.GetLine(forEachSourceRange.Start.Line);
            // Indentation of the loop's first line, which every later line of the inserted code
            // must carry.
            var startLeadingWhiteSpaceStr = CodeRush.StrUtil.GetLeadingWhiteSpace(startLeadingWhiteSpace);

            // The first line is inserted at the loop's own start, after its existing indentation,
            // so only the following lines get the prefix. With a loop indented eight spaces, lines
            // two onward gain eight spaces.
            delegateCode = AdjustIndentsForLinesExceptFirst(startLeadingWhiteSpaceStr, delegateCode);
            document.DeleteText(forEachSourceRange);
            document.InsertText(forEachSourceRange.Start, delegateCode);

            CodeRush.Caret.MoveTo(forEachSourceRange.Start);
            CodeRush.Source.DeclareNamespaceReference("System");
        }

        /// <summary>
        /// Prefixes every line but the first; null, empty and single-line code come back unchanged.
        /// </summary>
        private string AdjustIndentsForLinesExceptFirst(string leadingWhiteSpace, string code)
        {
            if (string.IsNullOrEmpty(code))
                return code;

            var lines = CodeRush.StrUtil.SplitLines(code);
            if (lines.Length == 0 || lines.Length == 1)
                return code;

            for (int i = 1; i < lines.Length; i++)
                lines[i] = leadingWhiteSpace + lines[i];

            return CodeRush.StrUtil.JoinLines(lines);
        }
        #endregion

        #region GetCode

        /// <summary>
        /// Order matters: the declaration type is set first because the call name, argument list
        /// and cast handling all depend on it. The trailing line terminator is removed so the
        /// inserted text does not add an extra blank line where the loop stood.
        /// </summary>
        private String GetForEachActionCode(ForEach forEach, Boolean isPreview)
        {
            if (forEach == null)
                return String.Empty;

            _DeclarationType = GetDeclarationType(forEach.Expression);
            var methodCall = GetForEachActionCall(forEach.Expression);
            var expression = GetForEachActionExpression(forEach, isPreview);
            AddForEachActionArguments(forEach.Expression, methodCall, expression);

            var code = CodeRush.Language.GenerateElement(methodCall);
            return CodeRush.StrUtil.RemoveLastLineTerminator(code);
        }

        /// <summary>
        /// Uses a bare method name when the body is a single suitable call, and otherwise an
        /// anonymous method or lambda built from the body.
        /// </summary>
        private Expression GetForEachActionExpression(ForEach forEach, Boolean isPreview)
        {
            if (forEach == null)
                return null;

            return ShouldUseOptimizedExpression(forEach) ?
                GetOptimizedExpression(forEach) :
                GetDelegateExpression(forEach, isPreview);
        }

        /// <summary>
        /// For a generic list, the prefix is the generated text of a copy of the collection
        /// expression, so "customers" yields "customers.ForEach"; for arrays and unresolved
        /// collections the prefix stays "Array".
        /// </summary>
        private MethodCall GetForEachActionCall(Expression expression)
        {
            if (expression == null)
                return null;

            var iteratorPrefix = STR_Array;
            if (_DeclarationType == DeclarationType.GenericList)
                iteratorPrefix = CodeRush.Language.GenerateExpressionCode(expression.Clone() as Expression);

            var forEachActionName = String.Format(STR_ExpressionFormat, iteratorPrefix, CodeRush.Language.TypeAccessOperator);
            return ElementBuilder.BuildMethodCall(forEachActionName);
        }

        /// <summary>
        /// Resolves the collection expression: List&lt;T&gt; gives GenericList, and a
        /// one-dimensional array type gives Array. Anything unresolved, a multi-dimensional array
        /// or any other type gives Undefined.
        /// </summary>
        private DeclarationType GetDeclarationType(Expression expression)
        {
            if (expression == null)
                return DeclarationType.Undefined;

            var resolved = expression.Resolve(ParserServices.SourceTreeResolver);
            if (resolved == null)
                return DeclarationType.Undefined;
            if (resolved.FullName == STR_SystemGenericList)
                return DeclarationType.GenericList;

            if (resolved is ITypeReferenceExpression)
            {
                var typeReference = (ITypeReferenceExpression)resolved;
                if (typeReference.IsArrayType && typeReference.Rank == 1)
                    return DeclarationType.Array;
            }

            return DeclarationType.Undefined;
        }

        /// <summary>
        /// Array.ForEach takes the array as its first argument, so for arrays a copy of the
        /// collection expression is added before the delegate. A list's ForEach receives only the
        /// delegate.
        /// </summary>
        private void AddForEachActionArguments(Expression forEachExp, MethodCall forEachAction, Expression forEachActionExp)
        {
            if (forEachExp == null || forEachAction == null || forEachActionExp == null)
                return;

            if (_DeclarationType == DeclarationType.Array)
                forEachAction.Arguments.Add((Expression)forEachExp.Clone());

            forEachAction.Arguments.Add(forEachActionExp);
        }

        /// <summary>
        /// Builds an anonymous method from the body nodes, one parameter and an async flag. It
        /// converts that method to a lambda when the IDE version check passes and the language is
        /// C#, passing the raw body text only when the loop contains compiler directives.
        /// </summary>
        private AnonymousMethodExpression GetDelegateExpression(ForEach forEach, Boolean isPreview)
        {
            if (forEach == null)
                return null;

            var methodExpression = new AnonymousMethodExpression();

            AddDelegateNodes(forEach, methodExpression, isPreview);
            methodExpression.AddParameters(GetDelegateParameters(forEach));
            methodExpression.IsAsynchronous = IsAsynchronous(methodExpression, forEach);

            return CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010) && CodeRush.Language.IsCSharp ?
                DelegatesHelper.ConvertToLambdaExpression(methodExpression, GetForEachBlockCode(forEach)) :
                methodExpression;
        }

        /// <summary>
        /// Returns the raw text between the loop's braces only when the loop contains compiler
        /// directives. It returns null when there are none, when the block is empty or when no
        /// document is active, and the lambda is then built from the parsed nodes.
        /// </summary>
        private static String GetForEachBlockCode(ForEach forEach)
        {
            if (forEach == null)
                return null;

            if (!ForEachContainsCompilerDirectives(forEach))
                return null;

            var blockRange = new SourceRange(forEach.BlockStart.End, forEach.BlockEnd.Start);
            if (blockRange.IsEmpty)
                return null;

            var activeDocument = CodeRush.Documents.ActiveTextDocument;
            if (activeDocument == null)
                return null;

            return activeDocument.GetText(blockRange);
        }

        /// <summary>
        /// Marks the delegate async only when the enclosing method is async and the copied body
        /// holds at least one return statement; a loop outside any method is never async.
        /// </summary>
        private Boolean IsAsynchronous(AnonymousMethodExpression exp, ForEach forEach)
        {
            if (exp == null || forEach == null)
                return false;

            var parentMethod = forEach.GetParentMethod();
            if (parentMethod == null)
                return false;

            var expressions = SourceModelUtils.GetElementEnumerator(exp, new ElementTypeFilter(LanguageElementType.Return));
            var numberOfReturnStatements = 0;
            foreach (var e in expressions)
                ++numberOfReturnStatements;

            return parentMethod.IsAsynchronous && numberOfReturnStatements > 0;
        }

        /// <summary>
        /// Checks the directives of the active document rather than the loop's own document, and
        /// reports true when any directive's range lies inside the loop's range.
        /// </summary>
        public static Boolean ForEachContainsCompilerDirectives(ForEach forEach)
        {
            if (forEach == null || forEach.Range.IsEmpty)
                return false;

            var activeDocument = CodeRush.Documents.ActiveTextDocument;
            if (activeDocument == null)
                return false;

            foreach (CompilerDirective compilerDirective in activeDocument.CompilerDirectives)
                if (forEach.Range.Contains(compilerDirective.Range))
                    return true;

            return false;
        }

        /// <summary>
        /// Produces exactly one parameter named after the loop variable. An implicitly typed
        /// variable gets a type derived from the collection, an explicit one keeps its declared
        /// type, and a first detail that is not a variable yields no parameters.
        /// </summary>
        private LanguageElementCollection GetDelegateParameters(ForEach forEach)
        {
            var parameters = new LanguageElementCollection();
            if (forEach == null)
                return parameters;

            var forEachVariable = forEach.FirstDetail as Variable;
            if (forEachVariable == null)
                return parameters;

            if (forEachVariable is ImplicitVariable)
            {
                var expectedType = GetImplicitVariableType(forEachVariable, forEach.Expression);
                parameters.Add(new Param(expectedType, forEachVariable.Name));
                return parameters;
            }

            parameters.Add(new Param(forEachVariable.MemberType, forEachVariable.Name));
            return parameters;
        }

        private void AddDelegateNodes(ForEach forEach, AnonymousMethodExpression exp, Boolean isPreview)
        {
            if (forEach == null || exp == null)
                return;

            // In the preview, a body of more than four nodes is shown as a one-line placeholder
            // comment, while apply always copies every node.
            if (isPreview && forEach.NodeCount > 4)
            {
                var commentExpression = ElementBuilder.BuildComment(STR_CodeGoesHere, CommentType.SingleLine);
                exp.AddNode(commentExpression);
            }
            else
                exp.AddNodes(GetForEachNodes(forEach));
        }
        
        /// <summary>
        /// For generic lists whose Add parameter type differs from the loop variable's type, casts
        /// are inserted into the loop's own nodes first, and those nodes are then cloned, so the
        /// copies carry the casts. For example, a List&lt;object&gt; iterated as string s can get
        /// ((string)s) at the references that need it.
        /// </summary>
        private LanguageElementCollectionBase GetForEachNodes(ForEach forEach)
        {
            var items = new LanguageElementCollectionBase();
            if (forEach == null)
                return items;

            if (_DeclarationType == DeclarationType.GenericList)
            {
                // Need to see if any of the references to the iterator variable are being passed to members 
                // which require TypeCasts for conversion.
                ITypeElement genericListType = ResolveGenericListType(forEach.Expression);
                TypeReferenceExpression iteratorTypeRef;
                ITypeElement iteratorType = ResolveIteratorType(forEach, out iteratorTypeRef);
                if (genericListType != null && iteratorType != null && genericListType.FullName != iteratorType.FullName)
                    AddTypeCastExpressionsWhereRequired(forEach, genericListType, iteratorTypeRef);
            }

            foreach (LanguageElement node in forEach.Nodes)
                items.Add(node.Clone() as LanguageElement);

            return items;
        }

        /// <summary>
        /// References are collected in one pass and replaced in a second, so the collection being
        /// walked is not changed while replacements are made.
        /// </summary>
        private void AddTypeCastExpressionsWhereRequired(ForEach forEach, ITypeElement genericListType, TypeReferenceExpression iteratorTypeRef)
        {
            if (forEach == null || genericListType == null || iteratorTypeRef == null)
                return;

            var forEachLoopVariable = GetForEachLoopVariable(forEach);
            if (forEachLoopVariable == null)
                return;

            var references = new ReferenceSearcher().FindReferences(forEach, forEachLoopVariable);
            if (references == null)
                return;

            // Get references that need to be type-cast
            var referencesToBeTypeCast = new LanguageElementCollection();
            foreach (LanguageElement reference in references)
                if (ShouldUseTypeCast(reference, genericListType))
                    referencesToBeTypeCast.Add(reference);

            foreach (LanguageElement reference in referencesToBeTypeCast)
            {
                // The cast is wrapped in parentheses so that any enclosing member access or call
                // binds to the cast result, as in ((string)s).Length, rather than to the bare
                // variable.
                var parenthesizedExpression = new ParenthesizedExpression(
                    new TypeCastExpression(iteratorTypeRef, reference.Clone() as Expression));
                LanguageElement.ReplaceChildElement(reference, parenthesizedExpression);
            }
        }

        /// <summary>
        /// Resolves the declaration of the element that contains the reference and asks for a cast
        /// when that declaration belongs to a type other than the list's element type; a missing
        /// parent, declaration or declaring type means no cast.
        /// </summary>
        private bool ShouldUseTypeCast(LanguageElement reference, ITypeElement genericListType)
        {
            if (reference == null || genericListType == null)
                return false;

            var parent = reference.Parent;
            if (parent == null)
                return false;

            var declaration = parent.GetDeclaration(false);
            if (declaration == null)
                return false;

            var parentType = declaration.ParentType;
            if (parentType == null)
                return false;

            return parentType.FullName != genericListType.FullName;
        }

        /// <summary>
        /// Prefers the loop's explicit loop variable and otherwise resolves the declaration of the
        /// first detail.
        /// </summary>
        private BaseVariable GetForEachLoopVariable(ForEach forEach)
        {
            if (forEach == null)
                return null;

            if (forEach.LoopVariable != null)
                return forEach.LoopVariable as BaseVariable;

            var firstDetail = forEach.FirstDetail;
            return firstDetail != null ? firstDetail.GetDeclaration(true) as BaseVariable : null;
        }

        /// <summary>
        /// The out parameter is cleared first so every return path leaves it assigned. The explicit
        /// loop variable's type reference is preferred; otherwise the first detail's declaration
        /// supplies the type reference, and the resolved type comes from the first detail itself.
        /// </summary>
        private ITypeElement ResolveIteratorType(ForEach forEach, out TypeReferenceExpression iteratorTypeRef)
        {
            iteratorTypeRef = null;
            if (forEach == null)
                return null;

            var resolver = ParserServices.SourceTreeResolver;
            var loopVariable = forEach.LoopVariable as BaseVariable;
            if (loopVariable != null && loopVariable.MemberTypeReference != null)
            {
                iteratorTypeRef = loopVariable.MemberTypeReference.Clone() as TypeReferenceExpression;
                var loopVariableTypeRef = loopVariable.MemberTypeReference;
                return loopVariableTypeRef.Resolve(resolver) as ITypeElement;
            }

            var firstDetail = forEach.FirstDetail as Expression;
            if (firstDetail != null)
            {
                BaseVariable declaration = firstDetail.GetDeclaration(true) as BaseVariable;
                if (declaration != null && declaration.MemberTypeReference != null)
                    iteratorTypeRef = declaration.MemberTypeReference.Clone() as TypeReferenceExpression;

                var firstDetailExpression = firstDetail as Expression;
                if (firstDetailExpression != null)
                    return firstDetailExpression.Resolve(resolver) as ITypeElement;
            }

            return null;
        }

        /// <summary>
        /// Takes the list's element type from the parameter of its first Add method that has
        /// exactly one parameter, as Add(T) on List&lt;T&gt;, and returns null when no such method
        /// resolves.
        /// </summary>
        private ITypeElement ResolveGenericListType(Expression expression)
        {
            if (expression == null)
                return null;

            var resolver = ParserServices.SourceTreeResolver;
            ITypeElement type = expression.Resolve(resolver) as ITypeElement;
            if (type == null)
                return null;

            var members = type.FindMembers("Add");
            if (members == null)
                return null;

            foreach (var member in members)
            {
                var method = member as IMethodElement;
                if (method != null && method.Parameters.Count == 1)
                    return ((IExpression)((IHasType)method.Parameters[0]).Type).Resolve(resolver) as ITypeElement;
            }

            return null;
        }

        /// <summary>
        /// For a named collection variable, the variable's initializer expression is used; for any
        /// other expression, the expression itself is used. Without an initializer, the loop
        /// variable's own type is kept; otherwise the expression's type name goes through the
        /// host's "EnumerableType" string lookup. Null inputs give an empty result.
        /// </summary>
        private String GetImplicitVariableType(Variable var, Expression forEachExp)
        {
            String varType = String.Empty;
            if (var == null || forEachExp == null)
                return varType;

            Expression resolvedExpression = null;
            if (forEachExp is ElementReferenceExpression)
            {
                InitializedValue declaredVar = forEachExp.GetDeclaration() as InitializedValue;
                if (declaredVar != null)
                    resolvedExpression = declaredVar.Expression;
            }
            else
            {
                resolvedExpression = forEachExp;
            }

            if (resolvedExpression == null)
            {
                varType = var.MemberType;
            }
            else
            {
                varType = CodeRush.Refactoring.GetExpressionTypeName(resolvedExpression);
                varType = CodeRush.Strings.Get("EnumerableType", varType);
            }

            return varType;
        }

        /// <summary>
        /// Spans from the start of the first node to the end of the last; with no nodes it returns
        /// SourceRange.Empty, which rarely matches a real selection.
        /// </summary>
        private SourceRange GetNodesRange(NodeList nodes)
        {
            if (nodes == null || nodes.Count == 0)
                return SourceRange.Empty;

            var nodesLastIndex = nodes.Count - 1;
            var startNode = (LanguageElement)nodes[0];
            var endNode = (LanguageElement)nodes[nodesLastIndex];

            return new SourceRange(startNode.Range.Start, endNode.Range.End);
        }

        /// <summary>
        /// For a body such as Process(item), this yields the text "Process", giving
        /// Array.ForEach(items, Process). When the call's qualifier is a method reference, the
        /// qualifier's text is used instead, and Visual Basic wraps the name in AddressOf because
        /// that language needs it to create a delegate from a method.
        /// </summary>
        private Expression GetOptimizedExpression(ForEach forEach)
        {
            if (forEach == null)
                return null;

            var methodCall = forEach.Nodes[0] as MethodCall;
            if (methodCall == null)
                return null;

            var methodName = methodCall.Name;
            if (methodCall.Qualifier is MethodReferenceExpression)
                methodName = methodCall.Qualifier.ToString();

            Expression optimizedExpression = new SnippetExpression(methodName);
            return CodeRush.Language.IsBasic ? new AddressOfExpression(optimizedExpression) : optimizedExpression;
        }

        /// <summary>
        /// The body can be replaced by a method group only when it is a single call, free of
        /// directives, whose one argument is the loop variable, and whose declaration has exactly
        /// one parameter and returns nothing.
        /// </summary>
        private Boolean ShouldUseOptimizedExpression(ForEach forEach)
        {
            if (forEach == null)
                return false;

            if (forEach.NodeCount != 1)
                return false;

            if (ForEachContainsCompilerDirectives(forEach))
                return false;

            var methodCall = forEach.Nodes[0] as MethodCall;
            if (methodCall == null)
                return false;

            if (methodCall.ArgumentsCount != 1)
                return false;

            var methodCallArg = (Expression)methodCall.Arguments[0];
            if (methodCallArg == null)
                return false;

            // The single argument must carry the same name as the first detail, so a call that
            // passes something other than the loop variable keeps the full delegate form.
            if (methodCallArg.Name != ((LanguageElement)forEach.FirstDetail).Name)
                return false;

            return SignatureMatchDelegate(methodCall);
        }

        /// <summary>
        /// A call whose declaration cannot be resolved to a method is never reduced to a method
        /// name.
        /// </summary>
        private Boolean SignatureMatchDelegate(MethodCall methodCall)
        {
            if (methodCall == null)
                return false;

            var methodDeclaration = methodCall.GetDeclaration() as IMethodElement;
            if (methodDeclaration == null)
                return false;

            if (methodDeclaration.Parameters.Count != 1)
                return false;

            return methodDeclaration.MethodType == MethodTypeEnum.Void;
        }
        #endregion

        #region InitializeFields
        /// <summary>
        /// Called at the start of every availability check; it only drops the cached builder.
        /// </summary>
        private void InitializeFields() => _ElementBuilder = null;
        #endregion
        #endregion
    }
}
