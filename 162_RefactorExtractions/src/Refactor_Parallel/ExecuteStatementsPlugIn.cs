/*
 * Provides two refactorings for method bodies: one turns consecutive method-call statements inside
 * a selection into a single Parallel.Invoke call, and the other unpacks a Parallel.Invoke call
 * back into plain sequential calls. Each refactoring provider wires three handlers:
 * CheckAvailability runs the matching IsAvailable_ check, PreparePreview builds the replacement
 * text and strikes through the old range, and Apply rebuilds that text and writes it into the
 * document. The parallel path reads the _MethodAsParameterType mode from ParallelHelper before it
 * validates, previews or applies, because IsValidSelectedElements and GetArgument depend on it.
 * Statements are built through an ElementBuilder that is fetched lazily from the active language.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_Parallel
{
    /// <summary>
    /// Hosts the two refactoring providers created in InitializeComponent and the logic behind
    /// them; between calls it keeps only the cached builder, the preview range and the parameter
    /// mode.
    /// </summary>
    public class ExecuteStatementsPlugIn : StandardPlugIn
    {
        #region Constants ...

        /// <summary>
        /// Name parts matched against the call name and its qualifier in IsValidMethodCall, and
        /// joined with the language's type access operator to build the new call in
        /// GenerateParallelInvoke.
        /// </summary>
        private const string STR_Parallel = "Parallel";
        private const string STR_Invoke = "Invoke";

        /// <summary>
        /// One of these namespaces is declared after the parallel apply; the Visual Studio version
        /// check chooses which.
        /// </summary>
        private const string STR_SystemThreading = "System.Threading";
        private const string STR_SystemThreadingTasks = "System.Threading.Tasks";

        #endregion Constants ...

        #region Fields ...

        /// <summary>
        /// Cached builder that the ElementBuilder property creates on first use; setting it to null
        /// makes the next read fetch one from the active language again.
        /// </summary>
        private ElementBuilder _ElementBuilder;
        /// <summary>
        /// Range the preview strikes through and anchors its code preview to; the parallel preview
        /// sets it to the selection, the serial preview to the active call's range.
        /// </summary>
        private SourceRange _PreviewRange;
        /// <summary>
        /// Decides how each call becomes an argument of Parallel.Invoke; it is reloaded at the
        /// start of each parallel check, preview and apply.
        /// </summary>
        private MethodAsParameterType _MethodAsParameterType;

        #endregion Fields ...

        #region InitializePlugIn ...

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        private void InitializeFields()
        {
            _ElementBuilder = null;
        }

        #endregion InitializePlugIn ...

        #region ValidateRefactoring ...

        /// <summary>
        /// Accepts only arguments the serial refactoring can turn back into statements: an
        /// anonymous method, an AddressOf expression, or a name that resolves to a method; null or
        /// any other kind rejects the whole call.
        /// </summary>
        private bool IsValidArgumentParallelInvoke(Expression argument)
        {
            if (argument == null)
                return false;

            if (argument is AnonymousMethodExpression)
                return true;

            if (argument is AddressOfExpression)
                return true;

            // A plain name counts only when its declaration is a Method, so a name resolving to
            // any other declaration is refused.
            if (argument is ElementReferenceExpression && ((LanguageElement)argument).GetDeclaration() is Method)
                return true;

            return false;
        }

        /// <summary>
        /// Matches the shape Parallel.Invoke(a, b, ...): the call name must be Invoke, its
        /// qualifier a method reference whose own qualifier is named Parallel, and every argument
        /// must pass IsValidArgumentParallelInvoke.
        /// </summary>
        private bool IsValidMethodCall(MethodCall activeMethodCall)
        {
            if (activeMethodCall.Name != STR_Invoke)
                return false;

            MethodReferenceExpression methodReference = activeMethodCall.Qualifier as MethodReferenceExpression;
            if (methodReference == null)
                return false;

            Expression methodReferenceQualifier = methodReference.Qualifier;
            if (methodReferenceQualifier == null || methodReferenceQualifier.Name != STR_Parallel)
                return false;

            ExpressionCollection arguments = activeMethodCall.Arguments;
            // Fewer than two arguments is refused, so Parallel.Invoke(A) is not offered for serial
            // conversion.
            if (arguments == null || arguments.Count <= 1)
                return false;

            foreach (Expression argument in arguments)
            {
                if (!IsValidArgumentParallelInvoke(argument))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// With a selection, it must cover the call's range exactly; with only a caret, the caret
        /// must lie on the span from the call's start to the end of its name, or inside one of its
        /// arguments. For Parallel.Invoke(A, B), a caret on Invoke or inside B qualifies.
        /// </summary>
        private bool IsValidSelection_InSerial(MethodCall activeMethodCall, bool selectionExists, SourcePoint caret, SourceRange selection)
        {
            if (selectionExists)
            {
                if (selection.IsEmpty)
                    return false;

                return activeMethodCall.Range == selection;
            }
            else
            {
                if (caret.IsEmpty)
                    return false;

                if (GetFullNameRange(activeMethodCall).Contains(caret))
                    return true;

                ExpressionCollection arguments = activeMethodCall.Arguments;
                if (arguments == null || arguments.Count == 0)
                    return false;

                foreach (Expression argument in arguments)
                {
                    if (argument.Range.Contains(caret))
                        return true;                  
                }
                return false;
            }
        }

        /// <summary>
        /// Checks run in this order: parallel refactorings must be allowed for the element, a
        /// top-level call in the enclosing method must contain it, the selection or caret must fit
        /// that call, and last the call must have the Parallel.Invoke shape.
        /// </summary>
        private bool IsAvailable_InSerial(LanguageElement active, bool selectionExists, SourcePoint caret, SourceRange selection)
        {
            if (!ParallelHelper.IsAvailableParallelRefactorings(active, false))
                return false;

            MethodCall activeMethodCall = GetActiveMethodCall(active);
            if (activeMethodCall == null)
                return false;

            if (!IsValidSelection_InSerial(activeMethodCall, selectionExists, caret, selection))
                return false;

            if (!IsValidMethodCall(activeMethodCall))
                return false;

            return true;
        }

        /// <summary>
        /// Span of selected text before the first element, from the selection start to the element
        /// start; an element with an empty range yields an empty range.
        /// </summary>
        private SourceRange GetBeforeRange(LanguageElement element, SourceRange selection)
        {
            SourceRange elementRange = element.Range;

            if (elementRange.IsEmpty)
                return SourceRange.Empty;

            return new SourceRange(selection.Start, elementRange.Start);
        }

        /// <summary>
        /// Span of selected text after the last element, from the element end to the selection end;
        /// an element with an empty range yields an empty range.
        /// </summary>
        private SourceRange GetAfterRange(LanguageElement element, SourceRange selection)
        {
            SourceRange elementRange = element.Range;

            if (elementRange.IsEmpty)
                return SourceRange.Empty;

            return new SourceRange(elementRange.End, selection.End);
        }

        /// <summary>
        /// True only when the range holds nothing but whitespace; an empty range gives false, which
        /// makes IsValidSelection_InParallel refuse.
        /// </summary>
        private bool IsRangeWithoutText(SourceRange range, TextDocument document)
        {
            if (range.IsEmpty)
                return false;

            return document.GetText(range).Trim() == string.Empty;
        }

        /// <summary>
        /// Every selected element must be a method call that resolves to a method declaration. In
        /// Visual Basic, or when calls become bare method references, calls with arguments are
        /// refused, because an AddressOf or a method reference carries no argument list.
        /// </summary>
        private bool IsValidSelectedElements(LanguageElementCollection selectedElements)
        {
            foreach (LanguageElement element in selectedElements)
            {
                MethodCall methodCall = element as MethodCall;
                if (methodCall == null)
                    return false;

                if (CodeRush.Language.IsBasic || _MethodAsParameterType == MethodAsParameterType.UseMethodReference)
                {
                    if (methodCall.ArgumentsCount > 0)
                        return false;
                }

                IMethodElement methodElement = element.GetDeclaration() as IMethodElement;
                if (methodElement == null)
                    return false;

                // A bare method reference is only offered for void methods in this mode; other
                // members are refused.
                if (_MethodAsParameterType == MethodAsParameterType.UseMethodReference && methodElement.MethodType != MethodTypeEnum.Void)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Allows only whitespace around the fully contained statements, so a selection that ends
        /// partway into a third call is refused: that call is not collected and its text lands in
        /// the after range. Indexing the first element assumes a non-empty collection, which
        /// IsAvailable_InParallel checks beforehand.
        /// </summary>
        private bool IsValidSelection_InParallel(LanguageElementCollection selectedElements, SourceRange selection, TextDocument document)
        {
            int count = selectedElements.Count;
            LanguageElement first = selectedElements[0];
            LanguageElement last = selectedElements[count - 1];

            SourceRange before = GetBeforeRange(first, selection);
            SourceRange after = GetAfterRange(last, selection);

            return IsRangeWithoutText(before, document) && IsRangeWithoutText(after, document);
        }

        /// <summary>
        /// Comments in the selection are collected as elements; they are removed before the call
        /// checks so they neither fail IsValidSelectedElements nor count as statements, and a
        /// selection holding only comments is refused.
        /// </summary>
        private bool IsAvailable_InParallel(LanguageElement active, bool selectionExists, SourceRange selection, TextDocument document)
        {
            if (!ParallelHelper.IsAvailableParallelRefactorings(active, false))
                return false;

            LanguageElementCollection selectedElements = GetSelectedElements(active, selectionExists, selection);
            if (selectedElements == null || selectedElements.Count == 0)
                return false;

            if (!IsValidSelection_InParallel(selectedElements, selection, document))
                return false;

            CutComments(selectedElements);
            if (selectedElements.Count == 0)
                return false;

            // The mode must be loaded before IsValidSelectedElements runs, since that method reads
            // it.
            _MethodAsParameterType = ParallelHelper.GetMethodAsParameterType();

            if (!IsValidSelectedElements(selectedElements))
                return false;

            return true;
        }

        #endregion ValidateRefactoring ...

        #region ApplyRefactoring ...

        /// <summary>
        /// Turns each argument of a Parallel.Invoke call back into statements: each child node of
        /// an anonymous method becomes a statement, a method name becomes a call with no arguments,
        /// and AddressOf X becomes a call to X. Other argument kinds add nothing, and a call
        /// without arguments gives an empty collection.
        /// </summary>
        private LanguageElementCollection GetStatementsFromMethodCall(MethodCall methodCall)
        {
            LanguageElementCollection collection = new LanguageElementCollection();

            ExpressionCollection arguments = methodCall.Arguments;
            if (arguments == null || arguments.Count == 0)
                return collection;

            foreach (Expression expression in arguments)
            {
                if (expression is AnonymousMethodExpression)
                {
                    NodeList nodes = expression.Nodes;
                    if (nodes == null || nodes.Count == 0) 
                        continue;

                    foreach (LanguageElement element in nodes)
                    {
                        if (element is MethodCall)
                        {
                            // Statements that are already calls are cloned, so the returned
                            // elements are separate from the tree being replaced.
                            LanguageElement clone = element.Clone() as LanguageElement;
                            if (clone != null) 
                                collection.Add(clone);
                        }
                        else if (element is MethodCallExpression)
                        {
                            // A call written as an expression is rebuilt as a statement from its
                            // qualifier, and it keeps the original argument list.
                            MethodCallExpression methodCallExpression = (MethodCallExpression)element;
                            Expression qualifier = methodCallExpression.Qualifier;

                            MethodCall methodCallBuilt = ElementBuilder.BuildMethodCall(qualifier);
                            methodCallBuilt.Arguments = methodCallExpression.Arguments;

                            collection.Add(methodCallBuilt);
                        }
                        else
                        {
                            MethodCall temp = ElementBuilder.BuildMethodCall(element);
                            collection.Add(temp);
                        }
                    }
                }
                else if (expression is ElementReferenceExpression)
                {
                    // A bare method name, as A in Parallel.Invoke(A, B), becomes a call to A with
                    // no arguments.
                    MethodCall methodCall1 = ElementBuilder.BuildMethodCall(expression);
                    collection.Add(methodCall1);
                }
    			else if (expression is AddressOfExpression)
    			{
                    MethodCall methodCall1 = ElementBuilder.BuildMethodCall(((AddressOfExpression)expression).Expression);
    				collection.Add(methodCall1);
                }
            }

            return collection;
        }

        /// <summary>
        /// Replaces the old element's text with the generated statements, one per line. The Caret
        /// and BlockAnchor markers around the text tell the text expansion where to put the caret
        /// and the block anchor, so the inserted statements end up selected.
        /// </summary>
        private void ChangeDocument(LanguageElement oldElement, LanguageElementCollection newElements, TextDocument document)
        {
            SourceRange range = oldElement.Range;

            string strGenerated = string.Empty;

            foreach (LanguageElement element in newElements)
            {
                strGenerated += CodeRush.StrUtil.AddLineTerminatorIfNecessery(CodeRush.Language.GenerateElement(element));
            }

            // Each generated element ends with a line terminator (the code generator writes none
            // after a statement); the last one is dropped so the
            // text after the replaced range keeps its own line break.
            strGenerated = CodeRush.StrUtil.RemoveLastLineTerminator(strGenerated);

            strGenerated = TextCommands.Caret + strGenerated + TextCommands.BlockAnchor;

            // The old text is deleted first, and the new text is inserted at the same start point,
            // which is where the deleted text began.
            document.DeleteText(range);
            CodeRush.TextExpansions.Insert(document, range.Start, strGenerated, false, true);
        }



        /// <summary>
        /// Finds the top-level call around the element, unpacks its arguments into statements and
        /// writes them over the call; nothing changes when no call is found or no statement is
        /// produced.
        /// </summary>
        private void ApplyRefactoringInSerial(LanguageElement active, TextDocument document)
        {
            MethodCall activeMethodCall = GetActiveMethodCall(active);
            if (activeMethodCall == null)
                return;

            LanguageElementCollection elements = GetStatementsFromMethodCall(activeMethodCall);
            if (elements == null || elements.Count == 0)
                return;

            ChangeDocument(activeMethodCall, elements, document);
        }

        /// <summary>
        /// Builds a call named Parallel, the language's type access operator and Invoke, with one
        /// argument per element. If GetArgumentsMethodCall returns null because an element cannot
        /// be converted, the call's argument list is set to null.
        /// </summary>
        private LanguageElement GenerateParallelInvoke(LanguageElementCollection elements)
        {
            string name = STR_Parallel + CodeRush.Language.TypeAccessOperator + STR_Invoke;
            MethodCall methodCall = ElementBuilder.BuildMethodCall(name);
            ExpressionCollection expressionCollection = GetArgumentsMethodCall(elements);
            methodCall.Arguments = expressionCollection;
            return methodCall;
        }

        /// <summary>
        /// Returns a new collection in reverse order and leaves the input unchanged.
        /// </summary>
        private CommentCollection ReverseComments(CommentCollection comments)
        {
            CommentCollection result = new CommentCollection();

            for (int index = comments.Count-1; index >= 0; index--)
            {
                result.Add(comments[index]);
            }

            return result;
        }

        /// <summary>
        /// Removes every Comment from elements in place and returns the comments in their original
        /// order. Removal runs from the highest index down so earlier removals do not shift later
        /// ones; comments at 1 and 3 are taken as 3 then 1, and ReverseComments restores the order
        /// 1, 3.
        /// </summary>
        private CommentCollection CutComments(LanguageElementCollection elements)
        {
            List<int> indices = new List<int>();

            for (int index = 0; index < elements.Count; index++)
            {
                if (elements[index] is Comment)
                    indices.Add(index);
            }

            indices.Reverse();

            CommentCollection result = new CommentCollection();
            foreach (int index in indices)
            {
                Comment comment = elements[index] as Comment;
                elements.RemoveAt(index);
                result.Add(comment);
            }

            return ReverseComments(result);
        }

        /// <summary>
        /// Writes the gathered comments and then the new call at the start of range, with the Caret
        /// marker at the front of the text, and finally declares the namespace that holds Parallel.
        /// </summary>
        private void ChangeDocument(SourceRange range, CommentCollection comments, LanguageElement element, TextDocument document)
        {
            string str = string.Empty;
            foreach (Comment comment in comments)
            {
                str += CodeRush.Language.GenerateElement(comment);
            }

            str += CodeRush.Language.GenerateElement(element);
            str = TextCommands.Caret + CodeRush.StrUtil.RemoveLastLineTerminator(str);

            document.DeleteText(range);
            CodeRush.TextExpansions.Insert(document, range.Start, str, false, true);

            // Parallel is in System.Threading.Tasks from VS10 (framework 4.0) on; before, in
            // System.Threading.
            CodeRush.Source.DeclareNamespaceReference(CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS10) ? STR_SystemThreadingTasks : STR_SystemThreading);
        }

        /// <summary>
        /// The replaced range runs from the first to the last selected element and is measured
        /// before comments are cut, so comments inside the selection are replaced and written back
        /// above the new call. The mode is reloaded because GetArgument reads it while the call is
        /// generated.
        /// </summary>
        private void ApplyRefactoringInParallel(LanguageElement active, SourceRange selection, TextDocument document)
        {
            LanguageElementCollection selectedElements = GetSelectedElements(active, true, selection);
            if (selectedElements == null)
                return;

            SourceRange range = GetFullRange(selectedElements);
            if (range.IsEmpty)
                return;

            CommentCollection comments = CutComments(selectedElements);

            _MethodAsParameterType = ParallelHelper.GetMethodAsParameterType();
            LanguageElement newElement = GenerateParallelInvoke(selectedElements);
            if (newElement == null)
                return;

            ChangeDocument(range, comments, newElement, document);
        }
        #endregion ApplyRefactoring ...

        #region Member's ...

        /// <summary>
        /// Walks the direct child nodes of the enclosing method and stops at the first one whose
        /// range contains the active element. It returns that node only when the node is a
        /// MethodCall, so only calls at the top level of the method body qualify. A null child ends
        /// the search with null.
        /// </summary>
        private MethodCall GetActiveMethodCall(LanguageElement active)
        {
            if (active == null)
                return null;

            Method method = active.GetParentMethod();
            if (method == null)
                return null;

            NodeList temp = method.Nodes;
            if (temp == null || temp.Count == 0)
                return null;

            foreach (LanguageElement element in temp)
            {
                if (element == null)
                    return null;

                if (element.Range.Contains(active.Range))
                    return element as MethodCall;
            }

            return null;
        }

        /// <summary>
        /// Span from the start of the call, qualifier included, to the end of its name; for
        /// Parallel.Invoke(A, B) this covers Parallel.Invoke.
        /// </summary>
        private SourceRange GetFullNameRange(MethodCall activeMethodCall)
        {
            return new SourceRange(activeMethodCall.Range.Start, activeMethodCall.NameRange.End);
        }

        /// <summary>
        /// The active element itself when it is a method, otherwise its enclosing method.
        /// </summary>
        private Method GetActiveScope(LanguageElement active)
        {
            if (active == null)
                return null;

            if (active is Method)
                return (Method)active;

            return active.GetParentMethod();
        }

        /// <summary>
        /// Collects the direct children of the active method whose ranges lie wholly inside the
        /// selection, in node order; nested statements and partly selected children are skipped. It
        /// returns an empty collection when there is no selection or no method, and null when the
        /// method has no child nodes, so callers must check for both.
        /// </summary>
        private LanguageElementCollection GetSelectedElements(LanguageElement active, bool selectionExists, SourceRange selection)
        {
            LanguageElementCollection collection = new LanguageElementCollection();

            if (!selectionExists || selection.IsEmpty)
                return collection;

            Method activeScope = GetActiveScope(active);
            if (activeScope == null)
                return collection;

            NodeList activeScopeElements = activeScope.Nodes;
            if (activeScopeElements == null || activeScopeElements.Count == 0)
                return null;

            foreach (LanguageElement element in activeScopeElements)
            {
                if (element != null)
                {
                    SourceRange elementRange = element.Range;
                    if (!elementRange.IsEmpty) 
                    {
                        if (selection.Contains(elementRange)) 
                            collection.Add(element);
                    }
                } 
            }

            return collection;
        }

        /// <summary>
        /// Span from the first element's start to the last element's end; it relies on the elements
        /// being in source order, as GetSelectedElements returns them.
        /// </summary>
        private SourceRange GetFullRange(LanguageElementCollection elements)
        {
            if (elements == null || elements.Count == 0)
                return SourceRange.Empty;

            int count = elements.Count;
            LanguageElement first = elements[0];
            LanguageElement last = elements[count - 1];

            if (first == null || last == null)
                return SourceRange.Empty;

            return new SourceRange(first.Range.Start, last.Range.End);
        }

        /// <summary>
        /// Picks the argument form for one call. Visual Basic gets AddressOf whatever the mode;
        /// otherwise, by mode, it builds a delegate for every call, a delegate only for calls with
        /// arguments, or a bare method reference. Any other mode gives null, which makes
        /// GetArgumentsMethodCall fail.
        /// </summary>
        private Expression GetArgument(MethodCall methodCall)
        {
            if (CodeRush.Language.IsBasic)
                return ParallelHelper.GetAddressOfExpression(methodCall);

            if (_MethodAsParameterType == MethodAsParameterType.UseDelegateAlways)
                return ParallelHelper.GetDelegate(methodCall);

            if (_MethodAsParameterType == MethodAsParameterType.UseDelegateWhenNeeded)
            {
                if (methodCall.ArgumentsCount > 0)
                    return ParallelHelper.GetDelegate(methodCall);
                else 
                    return ParallelHelper.GetMethodReference(methodCall);
            }

            if (_MethodAsParameterType == MethodAsParameterType.UseMethodReference)
                return ParallelHelper.GetMethodReference(methodCall);

            return null;
        }

        /// <summary>
        /// Converts each element into an Invoke argument; a single element that is not a call, or a
        /// call that cannot be converted, makes the whole result null rather than a partial list.
        /// </summary>
        private ExpressionCollection GetArgumentsMethodCall(LanguageElementCollection elements)
        {
            ExpressionCollection collection = new ExpressionCollection();

            foreach (LanguageElement element in elements)
            {
                MethodCall methodCall = element as MethodCall;
                if (methodCall == null) 
                    return null;

                Expression argument = GetArgument(methodCall);
                if (argument == null) 
                    return null;

                collection.Add(argument);
            }

            return collection;
        }

        #endregion Member's ...

        #region Event Handlers for ProvideContent and PreparePreview ...

        /// <summary>
        /// Both providers share this handler, which accepts only Visual Basic and C#.
        /// </summary>
        private void rpExecuteStatements_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = CodeRush.Language.IsBasic || CodeRush.Language.IsCSharp;
        }

        /// <summary>
        /// Availability is computed again on each query from the element, selection and document in
        /// the event arguments.
        /// </summary>
        private void rpExecuteStatatementsInParallel_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable_InParallel(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.TextDocument);
        }

        private void rpExecuteStatatementsInParallel_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
        {
            ApplyRefactoringInParallel(ea.Element, ea.SelectionRange, ea.TextDocument);
        }

        private void rpExecuteStatatementsInParallel_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreviewInParallel(ea);
        }

        private void rpExecuteStatementsInSerial_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // The serial check also passes the caret, because without a selection the caret alone
            // can pick the call.
            ea.Available = IsAvailable_InSerial(ea.Element, ea.Selection.Exists, ea.Caret, ea.SelectionRange);
        }

        private void rpExecuteStatementsInSerial_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoringInSerial(ea.Element, ea.TextDocument);
        }

        private void rpExecuteStatementsInSerial_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreviewInSerial(ea);
        }

        #endregion Event Handlers for ProvideContent and PreparePreview ...

        #region Previews ...

        /// <summary>
        /// Stores the selection as the range to strike through and loads the mode before
        /// GetPreviewString builds the Invoke text.
        /// </summary>
        private void PreparePreviewInParallel(PrepareContentPreviewEventArgs ea)
        {
            LanguageElement active = ea.Element;
            SourceRange selection = ea.SelectionRange;
            TextView textView = ea.TextView;

            _PreviewRange = selection;

            _MethodAsParameterType = ParallelHelper.GetMethodAsParameterType();

            string strPreview = GetPreviewString(active, selection);
            if (string.IsNullOrEmpty(strPreview))
                return;

            DrawPreview(ea, strPreview);
        }

        /// <summary>
        /// Strikes through the whole active call and shows the unpacked statements at its top line.
        /// </summary>
        private void PreparePreviewInSerial(PrepareContentPreviewEventArgs ea)
        {
            LanguageElement active = ea.Element;
            TextView textView = ea.TextView;

            MethodCall activeMethodCall = GetActiveMethodCall(active);
            if (activeMethodCall == null)
                return;

            _PreviewRange = activeMethodCall.Range;

            string strPreview = GetPreviewString(activeMethodCall);
            if (string.IsNullOrEmpty(strPreview))
                return;

            DrawPreview(ea, strPreview);
        }

        /// <summary>
        /// Generates each unpacked statement and drops the final line terminator; it returns an
        /// empty string when the call yields no statements.
        /// </summary>
        private string GetPreviewString(MethodCall methodCall)
        {
            LanguageElementCollection elements = GetStatementsFromMethodCall(methodCall);
            if (elements == null || elements.Count == 0)
                return string.Empty;

            string ret = string.Empty;

            foreach (LanguageElement element in elements)
            {
                ret += CodeRush.Language.GenerateElement(element);
            }

            ret = CodeRush.StrUtil.RemoveLastLineTerminator(ret);

            return ret;
        }

        /// <summary>
        /// Selects and strips comments as the parallel apply does, but discards them, so the
        /// preview shows only the generated call.
        /// </summary>
        private string GetPreviewString(LanguageElement active, SourceRange selection)
        {
            LanguageElementCollection selectedElements = GetSelectedElements(active, true, selection);
            if (selectedElements == null)
                return string.Empty;

            CutComments(selectedElements);

            LanguageElement newElement = GenerateParallelInvoke(selectedElements);
            if (newElement == null)
                return string.Empty;

            string ret = CodeRush.Language.GenerateElement(newElement);

            return CodeRush.StrUtil.RemoveLastLineTerminator(ret);
        }

        /// <summary>
        /// The code preview is placed at the top line of the stored range, and the original text in
        /// that range is struck through.
        /// </summary>
        private void DrawPreview(PrepareContentPreviewEventArgs ea, string strPreview)
        {
            ea.AddCodePreview(_PreviewRange.Top, strPreview);
            ea.AddStrikethrough(_PreviewRange);
        }

        #endregion Previews ...

        #region InitializeComponents ...

        /// <summary>
        /// Fetched from the active language on the first read, then reused until the cache field is
        /// cleared.
        /// </summary>
        private ElementBuilder ElementBuilder
        {
            get
            {
                if (_ElementBuilder == null)
                {
                    _ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
                }
                return _ElementBuilder;
            }
        }

        /// <summary>
        /// The designer components must exist before LoadUserInterfaceText sets their display names
        /// and descriptions.
        /// </summary>
        public ExecuteStatementsPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Sets each provider's display name and description from the shared UI text, replacing the
        /// descriptions assigned in InitializeComponent.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            this.rpExecuteStatementsInParallel.DisplayName = DevExpress.Refactor.Core.UI.ExecuteStatementsInParallel.Name;
            rpExecuteStatementsInParallel.Description = DevExpress.Refactor.Core.UI.ExecuteStatementsInParallel.Description;
            
            this.rpExecuteStatementsInSerial.DisplayName = DevExpress.Refactor.Core.UI.ExecuteStatementsInSerial.Name;
            rpExecuteStatementsInSerial.Description = DevExpress.Refactor.Core.UI.ExecuteStatementsInSerial.Description;
        }

        #endregion InitializeComponents ...

        #region Designer generated code

        /// <summary>
        /// Container that owns both refactoring providers; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private RefactoringProvider rpExecuteStatementsInParallel;
        private RefactoringProvider rpExecuteStatementsInSerial;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
        {
            // Components are released only when disposing is true, that is, on explicit disposal
            // and not from a finalizer.
            if( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExecuteStatementsPlugIn));
            this.rpExecuteStatementsInParallel = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpExecuteStatementsInSerial = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExecuteStatementsInParallel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExecuteStatementsInSerial)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpExecuteStatementsInParallel
            // 
            this.rpExecuteStatementsInParallel.ActionHintText = "";
            this.rpExecuteStatementsInParallel.AutoActivate = true;
            this.rpExecuteStatementsInParallel.AutoUndo = true;
            this.rpExecuteStatementsInParallel.Description = resources.GetString("rpExecuteStatementsInParallel.Description");
            this.rpExecuteStatementsInParallel.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpExecuteStatementsInParallel.NeedsSelection = false;
            this.rpExecuteStatementsInParallel.ProviderName = "Execute Statements in Parallel";
            this.rpExecuteStatementsInParallel.Register = true;
            this.rpExecuteStatementsInParallel.SupportsAsyncMode = false;
            this.rpExecuteStatementsInParallel.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExecuteStatements_LanguageSupported);
            this.rpExecuteStatementsInParallel.Apply += new ApplyRefactoringEventHandler(this.rpExecuteStatatementsInParallel_Apply);
            this.rpExecuteStatementsInParallel.CheckAvailability += new CheckAvailabilityEventHandler(this.rpExecuteStatatementsInParallel_CheckAvailability);
            this.rpExecuteStatementsInParallel.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpExecuteStatatementsInParallel_PreparePreview);
            // 
            // rpExecuteStatementsInSerial
            // 
            this.rpExecuteStatementsInSerial.ActionHintText = "";
            this.rpExecuteStatementsInSerial.AutoActivate = true;
            this.rpExecuteStatementsInSerial.AutoUndo = true;
            this.rpExecuteStatementsInSerial.Description = "Moves the child statements out from a Parallel.Invoke call and executes them serial. " +
                "";
            this.rpExecuteStatementsInSerial.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpExecuteStatementsInSerial.NeedsSelection = false;
            this.rpExecuteStatementsInSerial.ProviderName = "Execute Statements in Serial";
            this.rpExecuteStatementsInSerial.Register = true;
            this.rpExecuteStatementsInSerial.SupportsAsyncMode = false;
            this.rpExecuteStatementsInSerial.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExecuteStatements_LanguageSupported);
            this.rpExecuteStatementsInSerial.Apply += new ApplyRefactoringEventHandler(this.rpExecuteStatementsInSerial_Apply);
            this.rpExecuteStatementsInSerial.CheckAvailability += new CheckAvailabilityEventHandler(this.rpExecuteStatementsInSerial_CheckAvailability);
            this.rpExecuteStatementsInSerial.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpExecuteStatementsInSerial_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpExecuteStatementsInParallel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExecuteStatementsInSerial)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #endregion Designer generated code
    }
}
