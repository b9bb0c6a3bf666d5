/*
 * Rewrites one parsed method call so that it targets a changed method signature: a new name, a new
 * argument order, and possibly a return value moved into an out parameter or an out parameter
 * moved into the return value. The public CreateSignatureChanges entry reads the replacement info,
 * picks a ReturnParamOperation and dispatches to an inner, simple or complex replacement. Each
 * replacement builds the new call as code elements, adding positional arguments first and named
 * ones after, then generates text in the call's language and writes it into the call range's text
 * references or expression collections. When an out argument is needed, the variable name and
 * declaration are produced first and kept in fields, because argument building reads them.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.MethodCallReplacement
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    /// <summary>
    /// One instance handles one call range with one replacement info; the tag and link flags are
    /// set by the public CreateSignatureChanges overloads before any variable is generated.
    /// </summary>
    public class SignatureChanger
    {
        /// <summary>
        /// Shared by every instance and appended to generated variable names;
        /// IncrementVariableCounter resets it to 0 when a call starts in a new method and adds one
        /// otherwise, so the first variable in a method gets suffix 0 and the next gets 1.
        /// </summary>
        static int _VarCnt = 0;
        MethodCallRange _MethodCallRange = null;
        MethodCallReplacementInfo _ReplacementInfo = null;
        /// <summary>
        /// Name of the variable that receives the call's former return value through an out
        /// argument; GetArgumentByNumber and AddNamedArguments read it, so it must be set before
        /// the call text is built.
        /// </summary>
        string _NewVariableName;
        /// <summary>
        /// Generated declaration text for that variable; it stays empty when an existing assignment
        /// target is reused.
        /// </summary>
        string _NewVariableDeclaration;
        bool _MakeVariableTags = false;
        bool _MakeVariableLinks = false;

        public SignatureChanger(MethodCallRange call, MethodCallReplacementInfo info)
        {
            _MethodCallRange = call;
            _ReplacementInfo = info;
            _MakeVariableTags = false;
            _MakeVariableLinks = false;
        }

        /// <summary>
        /// Turns a type name into a local variable name; a null or empty type falls back to
        /// "SomeType".
        /// </summary>
        private string ProcessType(string type)
        {
            if (type == null || type.Length == 0)
                return "SomeType";

            // Scans from the end so that removing a character never shifts a position still to be
            // visited. For example "List<int>Var" becomes "ListintVar" when the angle brackets are
            // not accepted as trailing identifier characters.
            for (int c = (type.Length - 1); c >= 0; c--)
            {
                if (!CodeRush.Language.IsTrailingIdentifierChar(type[c]))
                    type = type.Remove(c, 1);
            }

            return CodeRush.Strings.Get("FormatLocalName", type);
        }

        private string GenerateVarNameByType(string type)
        {
            // String concatenation treats a null type as empty, so a null type yields "Var" here
            // rather than the "SomeType" fallback.
            string outString = type + "Var";

            return ProcessType(outString);
        }

        /// <summary>
        /// True only for Basic when the call's text ends with a colon, so that the colon used as a
        /// statement separator can be appended again after the replacement.
        /// </summary>
        private bool GetColonNecessity()
        {
            if (CodeRush.Language.Active != "Basic")
                return false;

            if ((_MethodCallRange.TextBuffer == null) || (_MethodCallRange.TextBuffer.Text == null))
                return false;

            string inText = _MethodCallRange.TextBuffer.Text;

            return inText.EndsWith(":");
        }

        /// <summary>
        /// Prefers the reference spanning the whole call and falls back to the bare call reference.
        /// When the call is used as an expression and a name is given, the call text is replaced by
        /// the variable, and a trailing semicolon is kept; in every other case the call text is
        /// deleted.
        /// </summary>
        private void ReplaceTotalMethodCallWithVariable(string variableName)
        {
            if (variableName == null)
                variableName = string.Empty;

            TextReference totalRef = _MethodCallRange.TotalCallReference;

            if (totalRef == null)
                totalRef = _MethodCallRange.CallReference;

            if (totalRef == null)
                return;

            if (variableName.Length != 0 && _MethodCallRange.IsExpression)
            {
                if (totalRef.Text.EndsWith(";"))
                    variableName += ";";

                totalRef.Text = variableName;
            }
            else
                totalRef.Text = string.Empty;
        }

        private void ClearCodeRange()
        {
            if (_MethodCallRange.TextBuffer != null)
                _MethodCallRange.TextBuffer.Text = string.Empty;
        }

        /// <summary>
        /// Maps an entry of the new order to an argument expression. The value -1 stands for the
        /// new out parameter and yields "out &lt;new variable&gt;", so _NewVariableName must
        /// already be set.
        /// </summary>
        private Expression GetArgumentByNumber(int number, out CommentCollection attachedComments)
        {
            attachedComments = null;

            if (number == -1)
                return new ArgumentDirectionExpression(ArgumentDirection.Out, new SnippetExpression(_NewVariableName));

            // Out-of-range numbers and named arguments return null, and AddNumberedArguments stops
            // at the first null, so later arguments are emitted by name instead.
            if (number < 0 || number > (_MethodCallRange.Arguments.Count - 1))
                return null;

            ArgumentRange arg = _MethodCallRange.Arguments[number] as ArgumentRange;

            if (arg.IsNamedParameter)
                return null;

            attachedComments = arg.Comments;

            return new SnippetExpression(arg.Text);
        }

        /// <summary>
        /// True when an extension method is called with as many arguments as the declaration has
        /// parameters, meaning the first argument fills the extension's receiver parameter and must
        /// stay first.
        /// </summary>
        private bool FirstArgumentIsExtension()
        {
            return (_MethodCallRange.IsExtensionMethod) && (_MethodCallRange.Arguments.Count == _MethodCallRange.ParentCollection.ParamsCount);
        }

        /// <summary>
        /// Builds a fresh list on each call. When the receiver is passed as an argument it is
        /// pinned at position 0 and every non-negative index moves up by one, while -1 stays
        /// unchanged; for example [1, 0, -1] becomes [0, 2, 1, -1].
        /// </summary>
        private IList<int> GetNewArgumentsOrder()
        {
            List<int> outList = new List<int>();

            if (_ReplacementInfo == null || _ReplacementInfo.NewParamsOrder == null)
                return outList;

            bool firstIsExtension = FirstArgumentIsExtension();
            if (firstIsExtension)
                outList.Add(0);

            for (int c = 0; c < _ReplacementInfo.NewParamsOrder.Count; c++)
            {
                int outValue = (int)_ReplacementInfo.NewParamsOrder[c];

                if (firstIsExtension && outValue >= 0)
                    outValue += 1;

                outList.Add(outValue);
            }

            return outList;
        }

        private int GetNewReturnArgumentNumber()
        {
            // -2 means that no old parameter becomes the return value. Any other number is shifted
            // for the extension receiver in the same way as the argument order.
            int outValue = -2;

            if (_ReplacementInfo != null)
                outValue = _ReplacementInfo.NewReturnParamNumber;

            if (outValue != -2 && FirstArgumentIsExtension())
                outValue += 1;

            return outValue;
        }

        /// <summary>
        /// Adds arguments positionally in the new order until the first entry that cannot be
        /// resolved. lastNumber receives the position in the order list of the last argument added,
        /// not an argument index, and is -1 when none was added.
        /// </summary>
        private void AddNumberedArguments(IHasArguments hasArguments, out int lastNumber)
        {
            lastNumber = -1;

            IList<int> order = GetNewArgumentsOrder();

            if (order == null)
                return;

            for (int c = 0; c < order.Count; c++)
            {
                int paramNumber = order[c];

                CommentCollection comments = null;
                Expression expr = GetArgumentByNumber(paramNumber, out comments);

                if (expr == null)
                    break;

                lastNumber = c;
                hasArguments.AddArgument(expr);
                AddComments(expr, comments, false);
            }
        }

        /// <summary>
        /// Checks whether argumentNumber appears among the first lastNumber + 1 entries of the new
        /// order, that is, whether AddNumberedArguments already emitted it.
        /// </summary>
        private bool ArgumentWasGenerated(int argumentNumber, int lastNumber)
        {
            IList<int> order = GetNewArgumentsOrder();

            for (int c = 0; c <= lastNumber; c++)
            {
                int value = order[c];

                if (argumentNumber == value)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Decides whether an argument must be dropped because it fed the parameter that becomes
        /// the return value. Only PutParameter and ChangeParameters reach the checks below; the
        /// listed operations keep every argument.
        /// </summary>
        private bool ArgumentWasTransformed(int argumentNumber, ReturnParamOperation operation)
        {
            switch (operation)
            {
                case ReturnParamOperation.None:
                case ReturnParamOperation.InnerChanging:
                case ReturnParamOperation.TakeParameter:
                    return false;
            }

            int lastNumber = _MethodCallRange.GetLastNumberedArgument();
            StringCollection paramNames = null;

            if (_MethodCallRange.ParentCollection != null)
                paramNames = _MethodCallRange.ParentCollection.ParamNames;

            int newReturnValueParamNumber = GetNewReturnArgumentNumber();

            // A positional argument sitting at the return parameter's index is dropped.
            if (newReturnValueParamNumber <= lastNumber && argumentNumber == newReturnValueParamNumber)
                return true;

            // An argument index or return index that cannot be resolved is also treated as
            // transformed, so the argument is left out rather than emitted wrongly.
            if (_MethodCallRange.Arguments == null || argumentNumber < 0 || argumentNumber > (_MethodCallRange.Arguments.Count - 1))
                return true;

            if (paramNames == null || newReturnValueParamNumber < 0 || newReturnValueParamNumber > (paramNames.Count - 1))
                return true;

            ArgumentRange arg = (ArgumentRange)_MethodCallRange.Arguments[argumentNumber];
            // A named argument is dropped when its name matches the declared name of the return
            // parameter.
            if (arg.IsNamedParameter && arg.Name != null && arg.Name != string.Empty && arg.Name == paramNames[newReturnValueParamNumber])
                return true;

            return false;
        }

        /// <summary>
        /// Completes the argument list after the positional run. Once one argument could not be
        /// placed positionally, the remaining ones are emitted as named arguments so that their
        /// order no longer matters.
        /// </summary>
        private void AddNamedArguments(IHasArguments hasArguments, ReturnParamOperation operation, int lastNumberedParam)
            {
            Expression expr = null;

            // Only these operations add an out argument. If -1 was not already emitted
            // positionally, the out argument is added by name, using the parameter name from the
            // replacement info.
            bool returnParamWillBeGenerated = (operation == ReturnParamOperation.TakeParameter || operation == ReturnParamOperation.ChangeParameters);
            if (returnParamWillBeGenerated)
            {
                if (!ArgumentWasGenerated(-1, lastNumberedParam))
                {
                    expr = ArgumentRange.GetExpression(ArgumentDirection.Out, _ReplacementInfo.InitialReturnParamName, _NewVariableName);
                    hasArguments.AddArgument(expr);
                }
            }

            IList<int> order = GetNewArgumentsOrder();
            // full is true when every entry of the new order was emitted positionally; the
            // remaining arguments can then be copied as written.
            bool full = (lastNumberedParam >= (order.Count - 1));

            StringCollection paramNames = null;

            if (_MethodCallRange.ParentCollection != null)
                paramNames = _MethodCallRange.ParentCollection.ParamNames;

            for (int c = 0; c < _MethodCallRange.Arguments.Count; c++)
            {
                ArgumentRange arg = _MethodCallRange.Arguments[c] as ArgumentRange;
                if (ArgumentWasGenerated(c, lastNumberedParam))
                    continue;

                if (ArgumentWasTransformed(c, operation))
                    continue;

                Expression cr = null;
                // Arguments that are already named are copied as written. A positional argument
                // gets the parameter name at its own index, and it is dropped when no such name
                // exists.
                if (full || arg.IsNamedParameter)
                    cr = new SnippetExpression(arg.Text);
                else if (paramNames != null && c >= 0 && c <= (paramNames.Count - 1))
                    cr = arg.GetNamedExpression(paramNames[c]);

                if (cr != null)
                {
                    hasArguments.AddArgument(cr);
                    AddComments(cr,arg.Comments, false);
                }
            }
        }

        private void AddArguments(IHasArguments hasArguments, ReturnParamOperation operation)
        {
            // Without a new parameter order no arguments are added at all, leaving an empty
            // argument list.
            if (hasArguments == null || _ReplacementInfo.NewParamsOrder == null || _ReplacementInfo.NewParamsOrder.Count == 0)
                return;

            int lastNumberedParam = -1;
            AddNumberedArguments(hasArguments, out lastNumberedParam);
            AddNamedArguments(hasArguments, operation, lastNumberedParam);
        }

        /// <summary>
        /// Strips an out or ref wrapper so that the bare target can become the left side of an
        /// assignment.
        /// </summary>
        private Expression ReplaceDirectionIfNeeded(Expression expr)
        {
            if (expr == null)
                return null;

            if (expr is ArgumentDirectionExpression)
                return ((ArgumentDirectionExpression)expr).Expression;

            return expr;
        }

        /// <summary>
        /// For PutParameter, finds the argument that was passed to the former out parameter and
        /// builds "target = newCall(...)". It returns null unless that argument, without its
        /// direction, is an element reference; the caller then emits the bare call.
        /// </summary>
        private Assignment GetAssignmentFromExpression(Expression expression)
        {
            if (expression == null)
                return null;

            int paramIndex = GetNewReturnArgumentNumber();

            ArgumentRange param = _MethodCallRange.GetArgumentByDeclarationNumber(paramIndex);
            if (param == null || param.Expression == null)
                return null;

            Expression exprL = ReplaceDirectionIfNeeded(param.Expression);
            if (!(exprL is ElementReferenceExpression))
                return null;

            Assignment assignment = new Assignment();
            assignment.LeftSide = exprL;
            assignment.Expression = expression;

            return assignment;
        }

        /// <summary>
        /// Joins qualifier, operator and name; for example "obj", "Foo" and "." give "obj.Foo".
        /// </summary>
        private string FormName(string qualifier, string name, string accessOperator)
        {
            return string.Format("{0}{1}{2}", qualifier, accessOperator, name);
        }

        /// <summary>
        /// A constructor initializer gets an empty name, because its target is set separately, and
        /// an object creation keeps its type name. Other calls are prefixed with their source
        /// qualifier and the language's access operator, except in InnerChanging, which uses the
        /// bare new name.
        /// </summary>
        private string GenerateQualifiedName(ReturnParamOperation operation)
        {
            string outName = _ReplacementInfo.NewMethodName;
            if (_MethodCallRange.IsConstructorInitializer)
            {
                outName = string.Empty;
            }
            else if (_MethodCallRange.IsObjectCreationExpression)
            {
                outName = _MethodCallRange.Name;
            }
            else if ((operation != ReturnParamOperation.InnerChanging) && _MethodCallRange.SourceName != null && _MethodCallRange.SourceName != string.Empty)
            {
                string accessOperator = GetAccessOperator(_MethodCallRange.QualifierType);
                outName = FormName(_MethodCallRange.SourceName, _ReplacementInfo.NewMethodName, accessOperator);
            }

            if (outName == null)
                outName = string.Empty;

            return outName;
        }

        private MethodReferenceExpression GetMethodReferenceExpression(string name)
        {
            MethodReferenceExpression result = new MethodReferenceExpression(name, SourceRange.Empty);
            // Type arguments of the original call are carried over, so a generic call stays
            // generic.
            if (_MethodCallRange.TypeArguments != null && _MethodCallRange.TypeArguments.Count > 0)
                result.TypeArguments = _MethodCallRange.TypeArguments;

            return result;
        }

        private TypeReferenceExpression GetObjectType(string name)
        {
            TypeReferenceExpression objectType = new TypeReferenceExpression(name);
            if (_MethodCallRange.TypeArguments != null && _MethodCallRange.TypeArguments.Count > 0)
                objectType.TypeArguments = _MethodCallRange.TypeArguments;

            return objectType;
        }

        /// <summary>
        /// Attaches the given comments to the element. When transformComments is set, comments
        /// placed Before are changed to Preceding on the comment objects themselves.
        /// </summary>
        private void AddComments(CodeElement element, CommentCollection comments, bool transformComments)
        {
            if (element == null || comments == null)
                return;

            for (int c = 0; c < comments.Count; c++)
            {
                Comment comment = comments[c];

                if (comment.Position == SupportElementPosition.Before & transformComments)
                    comment.Position = SupportElementPosition.Preceding;

                element.AddCommentNode(comment);
            }
        }

        /// <summary>
        /// Generates code in the call's language, trimmed unless the end terminator is to be kept.
        /// When there are attached comments, the text is wrapped in a snippet and generated again
        /// so that the comments are emitted with it.
        /// </summary>
        private string GenerateElement(CodeElement element, CommentCollection comments, bool leaveEndTerminator)
        {
            if (element == null)
                return string.Empty;

            string text = CodeRush.Language.GenerateElement(element, _MethodCallRange.LanguageID);

            if (!leaveEndTerminator)
                text = text.Trim();

            if (comments == null || comments.Count == 0)
                return text;

            SnippetExpression snippetExpression = new SnippetExpression(text);
            AddComments(snippetExpression, comments, true);

            return CodeRush.Language.GenerateElement(snippetExpression, _MethodCallRange.LanguageID);
        }

        /// <summary>
        /// Picks the code element for the new call from the operation and the call's context, fills
        /// in its arguments and returns the generated text. PutParameter and ChangeParameters build
        /// an expression whose result may be assigned; any case not chosen below falls back to a
        /// MethodCall statement.
        /// </summary>
        private string GetNewMethodCallExpansion(ReturnParamOperation operation, bool leaveEndTerminator)
        {
            string name = GenerateQualifiedName(operation);
            MethodReferenceExpression methodExpr = GetMethodReferenceExpression(name);
            bool resultToVariable = false;

            IHasArguments methodCallExpr = null;
            bool hasObjectInitializer = false;

            if (_MethodCallRange.IsConstructorInitializer)
            {
                ConstructorInitializer call = new ConstructorInitializer();
                call.Target = _MethodCallRange.InitializerTarget;
                methodCallExpr = (IHasArguments)call;
            }
            else if (operation == ReturnParamOperation.InnerChanging)
            {
                if (_MethodCallRange.IsExpression)
                {
                    // An object creation with an initializer is rebuilt with a clone of that
                    // initializer so that the initializer's contents survive the renaming.
                    if (_MethodCallRange.ElementType == LanguageElementType.ObjectCreation && (((ObjectCreationExpression)_MethodCallRange.Element).ObjectInitializer != null))
                    {
                        ObjectInitializerExpression objectInitializer = ((ObjectCreationExpression)_MethodCallRange.Element).ObjectInitializer.Clone() as ObjectInitializerExpression;
                        hasObjectInitializer = true;
                        ObjectCreationExpression objectCreation = new ObjectCreationExpression(GetObjectType(name));
                        objectCreation.ObjectInitializer = objectInitializer;
                        methodCallExpr = objectCreation;
                    }
                    else
                    {
                        MethodCallExpression mce = new MethodCallExpression(methodExpr);
                        methodCallExpr = mce;
                    }
                }
                else
                {
                    MethodCall call = new MethodCall();
                    call.Qualifier = methodExpr;
                    methodCallExpr = (IHasArguments)call;
                }
            }
            else if (operation == ReturnParamOperation.PutParameter || operation == ReturnParamOperation.ChangeParameters)
            {
                methodCallExpr = new MethodCallExpression(methodExpr);
                resultToVariable = true;
            }

            if (methodCallExpr == null)
            {
                MethodCall call = new MethodCall();
                call.Qualifier = methodExpr;
                methodCallExpr = (IHasArguments)call;
            }

            AddArguments(methodCallExpr, operation);

            Assignment assignment = null;
            if (resultToVariable)
                assignment = GetAssignmentFromExpression(methodCallExpr as Expression);

            string theSource = string.Empty;
            if (assignment != null)
                theSource = GenerateElement(assignment, _MethodCallRange.AttachedComments, leaveEndTerminator);
            else
                theSource = GenerateElement(methodCallExpr as CodeElement, _MethodCallRange.AttachedComments, leaveEndTerminator);

            CodeRush.StrUtil.RemoveTypeTags(ref theSource);
            // Removes the leading "new" keyword from the generated object creation; the comparison
            // ignores case, so Basic's "New" is also removed.
            if (hasObjectInitializer && !string.IsNullOrEmpty(theSource) && theSource.StartsWith("new", StringComparison.InvariantCultureIgnoreCase))
                    theSource = theSource.Remove(0, 3);

            return theSource;
        }

        private string GenerateVariable(string name, string type, TypeReferenceExpression typeExpr)
        {
            return GenerateVariable(name, type, typeExpr, null);
        }

        /// <summary>
        /// Builds a declaration through the active element builder, initialized when an expression
        /// is given. The type reference is set afterwards so that the declaration uses the caller's
        /// type reference, and the code is generated in the call's language.
        /// </summary>
        private string GenerateVariable(string name, string type, TypeReferenceExpression typeExpr, Object expression)
        {
            ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();

            Variable var = null;
            if (expression == null)
            {
                var = eb.AddVariable(null, type, name);
            }
            else
            {
                var = eb.AddInitializedVariable(null, type, name, expression);
            }

            var.MemberTypeReference = typeExpr;

            return eb.GenerateCode(_MethodCallRange.LanguageID);
        }

        /// <summary>
        /// Reuses the variable the call already feeds. An assignment target needs no new
        /// declaration; a declared variable gets its declaration regenerated, initialized with the
        /// default return expression only when the language reports no out-parameter support. In
        /// any other context the fields are left unchanged.
        /// </summary>
        private void TakeCurrentVariable()
        {
            if (_MethodCallRange.InAssignment)
            {
                _NewVariableName = _MethodCallRange.VariableName;
                _NewVariableDeclaration = string.Empty;
                return;
            }

            if (_MethodCallRange.InVariableDeclaration)
            {
                Expression expr = _MethodCallRange.DefaultReturnExpression;
                if (CodeRush.Language.SupportsOutParameters())
                    expr = null;

                _NewVariableName = _MethodCallRange.VariableName;
                _NewVariableDeclaration = GenerateVariable(_MethodCallRange.VariableName, _MethodCallRange.VariableType, _MethodCallRange.VariableTypeReference, expr);
            }
        }

        public void TakeNewVariable()
        {
            TakeNewVariable(_MethodCallRange.MemberType, _MethodCallRange.MemberTypeReference, _MethodCallRange.DefaultReturnExpression);
        }

        /// <summary>
        /// Called once for each new variable, so the suffix counts the variables generated in the
        /// current method.
        /// </summary>
        private void IncrementVariableCounter()
        {
            if (_MethodCallRange.StartsInNewMethod)
            {
                _VarCnt = 0;
                return;
            }
            else
            {
                _VarCnt += 1;
                return;
            }
        }

        /// <summary>
        /// The link group combines the enclosing member's full name with the value, so linked
        /// copies of the name are grouped only within the same member.
        /// </summary>
        private string GenerateMultiLinkTag(IElement scope, string value)
        {
            if (scope != null)
                return GenerateMultiLinkTag(value, Propagation.Library, String.Format("scope{0} name{1}", scope.FullName, value));
            else
                return GenerateMultiLinkTag(value, Propagation.Library, String.Format("name{0}", value));
        }

        /// <summary>
        /// An empty or null value returns an empty string without adding tags.
        /// </summary>
        private string GenerateMultiLinkTag(string value, Propagation propagation, string propagationGroup)
        {
            string newValue = string.Empty;
            if (string.IsNullOrEmpty(value))
                return newValue;

            return (CodeRush.StrUtil.AddMultiLinkTagsToText(value, propagation.ToString(), propagationGroup));
        }

        /// <summary>
        /// Derives a fresh name from the type plus the shared counter, optionally wrapped in name
        /// tags, or in link tags when tags are off. It then generates the declaration and records
        /// the name on the call range for later use.
        /// </summary>
        public void TakeNewVariable(string type, TypeReferenceExpression typeRef, Expression defValueExpression)
        {
            IncrementVariableCounter();

            _NewVariableName = GenerateVarNameByType(type) + _VarCnt.ToString();

            if (_MakeVariableTags)
                _NewVariableName = CodeRush.StrUtil.AddNameTagsToText(_NewVariableName);
            else if (_MakeVariableLinks)
            {
                LanguageElement element = this._MethodCallRange.Element;

                if (element != null)
                {
                    LanguageElement scope = element.GetParentMethodOrAccessor();
                    _NewVariableName = GenerateMultiLinkTag(scope, _NewVariableName);
                }
            }

            // The declaration is left uninitialized when the language supports out parameters,
            // because the out argument assigns it.
            if (CodeRush.Language.SupportsOutParameters())
                defValueExpression = null;

            _NewVariableDeclaration = GenerateVariable(_NewVariableName, type, typeRef, defValueExpression);

            if (_MethodCallRange != null)
                _MethodCallRange.NewVariableName = _NewVariableName;
        }

        public void GenerateReturnVariable()
        {
            // An existing variable is reused only when the call alone initializes a declaration or
            // forms the right side of an assignment, and the call sits neither inside a
            // declaration list nor inside a detail-nodes statement; otherwise a new variable is
            // generated.
            if (!_MethodCallRange.InDetailNodesStatement && !_MethodCallRange.InVariableDeclarationList && (_MethodCallRange.InAssignment || _MethodCallRange.InVariableDeclaration))
            {
                TakeCurrentVariable();
                return;
            }

            TakeNewVariable();
        }

        public void GenerateReturnVariable(ReturnParamOperation operation)
        {
            // Only these two operations pass the return value out through an argument, so only
            // they need a variable.
            if (operation != ReturnParamOperation.ChangeParameters && operation != ReturnParamOperation.TakeParameter)
                return;

            GenerateReturnVariable();
        }

        /// <summary>
        /// Combines the collected expressions into one block separated by CRLF. A declaration of
        /// the list's variable from its expression text is added when the two differ. The block is
        /// then rebuilt between the list's previous and next declarations; the collection is
        /// cleared first so that nothing appears twice.
        /// </summary>
        private void GetFinalReplacementsForAssignmentList()
        {
            string firstPart = string.Empty;
            for (int c = 0; c < _MethodCallRange.CurrentExpressions.Count; c++)
            {
                firstPart = firstPart + _MethodCallRange.CurrentExpressions[c] + "\r\n";
            }

            _MethodCallRange.CurrentExpressions.Clear();

            if (_MethodCallRange.ExpressionReference != null && _MethodCallRange.VariableName != _MethodCallRange.ExpressionReference.Text)
            {
                string newString = GenerateVariable(_MethodCallRange.VariableName, _MethodCallRange.VariableType, _MethodCallRange.VariableTypeReference, _MethodCallRange.ExpressionReference.Text);
                firstPart += newString;
            }

            _MethodCallRange.AddExpressionsToCollection(_MethodCallRange.CurrentExpressions, _MethodCallRange.PrevDeclarationsInList);
            _MethodCallRange.AddExpressionToCollection(_MethodCallRange.CurrentExpressions, firstPart);
            _MethodCallRange.AddExpressionsToCollection(_MethodCallRange.CurrentExpressions, _MethodCallRange.NextDeclaratonsInList);
        }

        private void MakeReplacementForAssignmentList(ReturnParamOperation operation)
        {
            GenerateReturnVariable(operation);

            // The variable has to exist before the expansion, because the out argument refers to
            // it. The colon is re-added for Basic when the original text ended with one.
            string body = GetNewMethodCallExpansion(operation, true);
            if (GetColonNecessity())
            {
                body = body.Trim();
                body += ":";
            }

            _MethodCallRange.AddExpressionToCollection(_MethodCallRange.CurrentExpressions, _NewVariableDeclaration);
            _MethodCallRange.AddExpressionToCollection(_MethodCallRange.CurrentExpressions, body);

            ReplaceTotalMethodCallWithVariable(_NewVariableName);

            // Only the outermost call range finalizes the list and clears the buffer, so that
            // nested calls do not rewrite it midway.
            if (_MethodCallRange.ParentMethodCallRange == null)
            {
                GetFinalReplacementsForAssignmentList();
                ClearCodeRange();
            }
        }

        /// <summary>
        /// For a call nested inside a larger expression, the call becomes a separate statement
        /// placed in the base expressions after a new variable declaration, and the variable takes
        /// the call's place in the expression.
        /// </summary>
        private void MakeComplexReplacement(ReturnParamOperation operation)
        {
            GenerateReturnVariable(operation);

            string body = GetNewMethodCallExpansion(operation, true);

            ReplaceTotalMethodCallWithVariable(_NewVariableName);

            _MethodCallRange.AddVariableDeclarationToCollection(_NewVariableDeclaration);
            _MethodCallRange.AddExpressionToCollection(_MethodCallRange.BaseExpressions, body);
        }

        private void MakeSimpleReplacement(ReturnParamOperation operation)
        {
            // A reused assignment target already exists, so a declaration is collected only in the
            // other cases; the whole call text is then replaced by the trimmed new call.
            if (operation == ReturnParamOperation.ChangeParameters || operation == ReturnParamOperation.TakeParameter)
            {
                GenerateReturnVariable();
                if (!_MethodCallRange.InAssignment)
                    _MethodCallRange.AddVariableDeclarationToCollection(_NewVariableDeclaration);
            }

            string replacementText = GetNewMethodCallExpansion(operation, false);
            _MethodCallRange.TextBuffer.Text = replacementText;
        }

        /// <summary>
        /// Replaces only the call reference text, leaving the surrounding expression in place.
        /// </summary>
        private void MakeInnerReplacement()
        {
            string replacementText = GetNewMethodCallExpansion(ReturnParamOperation.InnerChanging, false);
            if (_MethodCallRange.CallReference != null)
                _MethodCallRange.CallReference.Text = replacementText;
        }

        private void CreateSignatureChanges(ReturnParamOperation operation)
        {
            if (operation == ReturnParamOperation.InnerChanging)
            {
                MakeInnerReplacement();
                return;
            }

            // A call that is a statement, or the sole value of an assignment or declaration
            // outside lists and detail-nodes statements, is rewritten in place; any other
            // expression context needs the complex rewrite.
            if (!_MethodCallRange.IsExpression || ((!_MethodCallRange.InDetailNodesStatement && !_MethodCallRange.InVariableDeclarationList) && (_MethodCallRange.InAssignment || _MethodCallRange.InVariableDeclaration)))
            {
                MakeSimpleReplacement(operation);
                return;
            }

            MakeComplexReplacement(operation);
        }

        /// <summary>
        /// Pointer qualifiers get the pointer operator, type qualifiers the type access operator,
        /// and every other qualifier the member access operator.
        /// </summary>
        public static string GetAccessOperator(LanguageElementType qualifierType)
        {
            switch (qualifierType)
            {
                case LanguageElementType.PointerReference:
                case LanguageElementType.PointerMemberReference:
                    return CodeRush.Language.PointerAccessOperator;

                case LanguageElementType.Type:
                case LanguageElementType.ExplicitTypeReference:
                case LanguageElementType.TypeReference:
                    return CodeRush.Language.TypeAccessOperator;

                default:
                    return CodeRush.Language.MemberAccessOperator;
            }
        }

        public void CreateSignatureChanges()
        {
            CreateSignatureChanges(false);
        }

        public void CreateSignatureChanges(bool makeVariableTags)
        {
            CreateSignatureChanges(makeVariableTags, false);
        }

        /// <summary>
        /// Does nothing without a call range, replacement info and new parameter order. A -1 in the
        /// order means that the old return value becomes an out argument: TakeParameter when no
        /// parameter becomes the return value (-2), ChangeParameters otherwise. Without -1, a
        /// return index above -1 gives PutParameter and anything else gives InnerChanging, which
        /// only renames and reorders.
        /// </summary>
        public void CreateSignatureChanges(bool makeVariableTags, bool makeVariableLinks)
        {
            if (_MethodCallRange == null || _ReplacementInfo == null || _ReplacementInfo.NewParamsOrder == null)
                return;

            IList<int> order = GetNewArgumentsOrder();
            // The flags must be set before dispatch, because TakeNewVariable reads them when it
            // builds the variable name.
            _MakeVariableTags = makeVariableTags;
            _MakeVariableLinks = makeVariableLinks;

            int newReturnVariableNumber = GetNewReturnArgumentNumber();

            for (int c = 0; c < order.Count; c++)
            {
                int paramNumber = order[c];

                if (paramNumber == -1)
                {
                    if (newReturnVariableNumber < -1)
                    {
                        CreateSignatureChanges(ReturnParamOperation.TakeParameter);
                        return;
                    }
                    else
                    {
                        CreateSignatureChanges(ReturnParamOperation.ChangeParameters);
                        return;
                    }
                }
            }

            if (newReturnVariableNumber > -1)
                CreateSignatureChanges(ReturnParamOperation.PutParameter);
            else
                CreateSignatureChanges(ReturnParamOperation.InnerChanging);
        }
    }
}
