/*
 * Offers two refactorings that turn a method call statement or an initialized local variable into
 * a Task. The StartNew refactoring wraps the call in Task.Factory.StartNew and rewrites a
 * ThreadPool.QueueUserWorkItem call into the same form; the FromAsync refactoring replaces a call
 * with Task.Factory.FromAsync over a matching Begin/End method pair. Each provider runs
 * CheckAvailability before PreparePreview or Apply, and that check resets the shared link-range
 * list and the cached element builder that the later steps use. Apply generates the declaration
 * text, deletes the old statement, rewrites outside references of the variable to t.Result and
 * re-registers linked identifiers. It then inserts a Wait call directly or opens a target picker,
 * whose event handlers share the wait text, the start line and the options held in fields.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel.Design;
using System;

namespace Refactor_Parallel
{
    public partial class ExecuteStatementAsynchronouslyPlugIn : StandardPlugIn
    {
        #region Constants
        /// <summary>
        /// Full type names compared against resolved type names when matching Begin/End signatures
        /// and when recognizing Task references.
        /// </summary>
        private const string STR_SystemAsyncCallback = "System.AsyncCallback";
        private const string STR_SystemIAsyncResult = "System.IAsyncResult";
        private const string STR_SystemObject = "System.Object";
        private const string STR_SystemVoid = "System.Void";
        /// <summary>
        /// Prefix that GetParameterTypeFullName puts before the element type name of an array
        /// parameter, so an int[] parameter yields ArraySystem.Int32 and matches only another array
        /// of the same element type.
        /// </summary>
        private const string STR_Array = "Array";
        /// <summary>
        /// Prefixes joined to a method name to find its asynchronous pair, e.g. Read gives
        /// BeginRead and EndRead.
        /// </summary>
        private const string STR_Begin = "Begin";
        private const string STR_End = "End";
        private const string STR_Task = "Task";
        private const string STR_Factory = "Factory";
        private const string STR_StartNew = "StartNew";
        private const string STR_FromAsync = "FromAsync";
        /// <summary>
        /// Base name for the generated task variable; NameCollision makes it unique within the
        /// enclosing method or accessor.
        /// </summary>
        private const string STR_T = "t";
        private const string STR_Wait = "Wait";
        private const string STR_QueueUserWorkItem = "QueueUserWorkItem";
        private const string STR_ThreadPool = "ThreadPool";
        private const string STR_SystemThreadingTasks = "System.Threading.Tasks";
        private const string STR_SystemThreadingTasksTask = "System.Threading.Tasks.Task";

        /// <summary>
        /// Link markers that RemoveCommands strips, together with the caret and block-anchor
        /// commands, so text shown in previews or given to the target picker carries no command
        /// markup.
        /// </summary>
        private const string STR_StartLink = "«Link(";
        private const string STR_EndLink = ")»";
        /// <summary>
        /// Member appended to the task variable when rewriting references, so a use of the old
        /// variable x becomes t.Result.
        /// </summary>
        private const string STR_Result = "Result";
        /// <summary>
        /// Closing keywords appended in GetPreviewText_StartNew when a Visual Basic single-line
        /// lambda body is expanded onto its own lines.
        /// </summary>
        private const string STR_EndFunction = "End Function";
        private const string STR_EndSub = "End Sub";
        #endregion

        #region Fields
        /// <summary>
        /// Cached by the ElementBuilder property; InitializeFields clears it on each availability
        /// check so it is fetched again for the active language.
        /// </summary>
        private ElementBuilder _ElementBuilder;
        /// <summary>
        /// Bound ranges of linked identifiers, collected by SaveLinkRanges and re-added as one list
        /// by PasteLinksInDocument; InitializeFields creates it, so an availability check must run
        /// before Apply uses it.
        /// </summary>
        private List<SourceRange> _LinkRanges;
        /// <summary>
        /// Line where the target picker first settled; zero means no picker session is being
        /// tracked, and tpWaitCall_LocationChanged uses it to keep the picker from rising above
        /// that line.
        /// </summary>
        private int _StartPickerLine;
        /// <summary>
        /// Generated Wait call text for the current task variable; Apply sets it, and it is
        /// inserted either at once or when a picker target is chosen.
        /// </summary>
        private string _WaitCallText;
        /// <summary>
        /// Loaded lazily by the Options property and discarded when the options change.
        /// </summary>
        private ParallelOptions _Options;
        #endregion

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Common code

        /// <summary>
        /// Treats an empty caret or an empty range as invalid, so a refactoring whose target range
        /// could not be computed is not offered.
        /// </summary>
        private bool IsValidCaretPosition(SourcePoint caret, SourceRange range)
        {
            if (caret.IsEmpty || range.IsEmpty)
                return false;
            return range.Contains(caret);
        }

        /// <summary>
        /// Returns the span from the start of the call to the end of its method name, e.g. obj.Load
        /// in obj.Load(x), so StartNew is offered only while the caret is on the qualifier or the
        /// name and not on the arguments. Other element kinds give Empty, which
        /// IsValidCaretPosition rejects.
        /// </summary>
        private SourceRange GetFullNameRange(LanguageElement element)
        {
            if (element is MethodCall)
                return new SourceRange(element.Range.Start, ((MethodCall)element).NameRange.End);
            if (element is MethodCallExpression)
                return new SourceRange(element.Range.Start, ((MethodCallExpression)element).NameRange.End);
            return SourceRange.Empty;
        }

        #endregion

        #region StartNew
        /// <summary>
        /// Finds the call to wrap: the active element when it is a call, else the enclosing call
        /// statement, else the call expression that initializes a local variable. Returns null
        /// otherwise.
        /// </summary>
        private LanguageElement GetMethodCall_StartNew(LanguageElement active)
        {
            if (active == null)
                return null;

            if (active is MethodCall || active is MethodCallExpression)
                return active;

            LanguageElement parentElement = active.GetParentStatementOrVariable();
            if (parentElement is MethodCall)
                return parentElement;

            if (parentElement is InitializedVariable)
                return GetMethodCallFromVariable((InitializedVariable)parentElement);

            return null;
        }

        /// <summary>
        /// Recognizes a call of the shape Task.Factory.StartNew(...) by walking the qualifiers from
        /// the StartNew method reference to Factory and resolving the leftmost qualifier to
        /// System.Threading.Tasks.Task. A positive result makes StartNew unavailable, so a call
        /// that already starts a task is not wrapped again.
        /// </summary>
        private bool IsStartNewMethodCall(LanguageElement methodCall)
        {
            IHasQualifier hasQualifier = methodCall as MethodCallExpression;
            if (hasQualifier == null)
                hasQualifier = methodCall as MethodCall;
            if (hasQualifier == null)
                return false;

            MethodReferenceExpression reference = hasQualifier.Qualifier as MethodReferenceExpression;
            if (reference == null || reference.Name != STR_StartNew)
                return false;

            QualifiedElementReference task = reference.Qualifier as QualifiedElementReference;
            if (task == null || task.Name != STR_Factory || task.Qualifier == null)
                return false;

            IElement element = task.Qualifier.Resolve(ParserServices.SourceTreeResolver);
            if (element == null || element.FullName != STR_SystemThreadingTasksTask)
                return false;

            return true;
        }

        /// <summary>
        /// Scans every address-of expression under the call. If the addressed expression is
        /// declared as a variable whose parent member, or any access-specified element enclosing
        /// it, is marked unsafe, this returns true and StartNew is not offered.
        /// </summary>
        private bool HasAddressOfExpressionUnsafeVariables(LanguageElement methodCall)
        {
            IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator((IElement)methodCall, new ElementTypeFilter(typeof(IAddressOfExpression)));
            if (elements == null)
                return false;

            foreach (IElement item in elements)
            {
                IAddressOfExpression address = item as IAddressOfExpression;
                if (address != null)
                {
                    IExpression expr = address.Expression;
                    if (expr != null)
                    {
                        IBaseVariable variable = expr.GetDeclaration() as IBaseVariable;
                        if (variable != null)
                        {
                            AccessSpecifiedElement parentMember = variable.ParentMember as AccessSpecifiedElement;
                            while (parentMember != null)
                            {
                                if (parentMember.IsUnsafe)
                                    return true;
                                parentMember = parentMember.Parent as AccessSpecifiedElement;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the checks in a fixed order: general parallel availability, no open picker, a call
        /// found with no selection, a resolvable declaration, not a constructor call statement, the
        /// StartNew and unsafe checks, and finally the caret inside the call's name range.
        /// </summary>
        private bool IsAvailable_StartNew(LanguageElement active, bool selectionExists, SourcePoint caret)
        {
            if (!ParallelHelper.IsAvailableParallelRefactorings(active, true))
                return false;

            // A picker session from an earlier Apply is still waiting for its Wait target, and a
            // new Apply would overwrite the shared wait text and link ranges.
            if (tpWaitCall.IsActive)
                return false;

            LanguageElement methodCall = GetMethodCall_StartNew(active);
            if (methodCall == null || selectionExists)
                return false;

            // An unresolved declaration blocks the refactoring; the only exception is a
            // GetXmlNamespaceOperator element.
            IElement declaration = methodCall.GetDeclaration(false);
            if (declaration == null && !(methodCall is GetXmlNamespaceOperator))
                return false;
            IMethodElement method = declaration as IMethodElement;
            // Constructor calls written as call statements are excluded; a constructor call used
            // as an expression still passes this test.
            if (method != null && method.IsConstructor && methodCall is MethodCall)
                return false;

            if (IsStartNewMethodCall(methodCall))
                return false;

            if (IsStartNemMethodCallArgument(methodCall))
                return false;

            if (HasAddressOfExpressionUnsafeVariables(methodCall))
                return false;

            SourceRange methodName = SourceRange.Empty;
            if (methodCall is MethodCall)
                methodName = GetFullNameRange(methodCall);
            else if (methodCall is MethodCallExpression)
            {
                // A call expression qualifies only when it is the whole initializer of the
                // enclosing variable, so in var x = Foo() + 1 the Foo() call is rejected.
                InitializedVariable initializedVariable = active.GetParentStatementOrVariable() as InitializedVariable;
                if (initializedVariable == null)
                    return false;
                if (initializedVariable.Expression != methodCall)
                    return false;

                methodName = GetFullNameRange(methodCall);
            }
            else
                return false;
            if (!IsValidCaretPosition(caret, methodName))
                return false;

            return true;
        }
        #endregion
        
        #region FromAsync

        #region Common code
        /// <summary>
        /// Compares the first methodParamsCount parameters pairwise by resolved type name, then
        /// requires the next two Begin parameters to be System.AsyncCallback and System.Object. For
        /// example, Read(byte[] buf) matches BeginRead(byte[] buf, AsyncCallback cb, object state);
        /// parameter names are not compared. The caller must guarantee that the Begin list has
        /// methodParamsCount + 2 entries, which IsValidBeginMethod checks first.
        /// </summary>
        private bool IsValidParametersBeginMethod(IParameterElementCollection methodParams, IParameterElementCollection beginMethodParams, int methodParamsCount)
        {
            for (int index = 0; index < methodParamsCount; index++)
            {
                IParameterElement beginMethodParam = beginMethodParams[index];
                if (beginMethodParam == null)
                    return false;
                string fullName1 = this.GetParameterTypeFullName(beginMethodParam);
                IParameterElement methodParam = methodParams[index];
                if (methodParam == null)
                    return false;
                string fullName2 = this.GetParameterTypeFullName(methodParam);
                // GetParameterTypeFullName returns an empty name for an unresolvable type, so two
                // parameters that both fail to resolve compare equal here.
                if (!(fullName2 == fullName1))
                    return false;
            }
            IParameterElement asyncCallbackParam = beginMethodParams[methodParamsCount];
            if (GetParameterTypeFullName(asyncCallbackParam) != STR_SystemAsyncCallback)
                return false;

            IParameterElement objectParam = beginMethodParams[methodParamsCount + 1];
            if (GetParameterTypeFullName(objectParam) != STR_SystemObject)
                return false;

            return true;
        }

        /// <summary>
        /// A Begin method must be named Begin plus the method name, take exactly two extra
        /// parameters, return System.IAsyncResult and share the leading parameter types.
        /// </summary>
        private bool IsValidBeginMethod(IMethodElement beginMethod, IMethodElement method)
        {
            if (beginMethod.Name != STR_Begin + method.Name)
                return false;

            IParameterElementCollection methodParams = method.Parameters;
            IParameterElementCollection beginMethodParams = beginMethod.Parameters;
            if (methodParams == null || beginMethodParams == null)
                return false;

            int methodParamsCount = methodParams.Count;
            if (beginMethodParams.Count != methodParamsCount + 2)
                return false;

            if (GetTypeReferenceFullName(beginMethod.Type) != STR_SystemIAsyncResult)
                return false;

            return IsValidParametersBeginMethod(methodParams, beginMethodParams, methodParamsCount);
        }

        /// <summary>
        /// An End method must be named End plus the method name, have the same method type, and
        /// take a single System.IAsyncResult parameter. Its return type must resolve to the same
        /// name as the synchronous method's; void returns compare as System.Void on both sides.
        /// </summary>
        private bool IsValidEndMethod(IMethodElement endMethod, IMethodElement method)
        {
            if (endMethod.Name != STR_End + method.Name)
                return false;

            if (endMethod.MethodType != method.MethodType)
                return false;

            IParameterElementCollection endMethodParams = endMethod.Parameters;
            if (endMethodParams == null || endMethodParams.Count != 1)
                return false;

            IParameterElement param = endMethodParams[0];
            if (param == null)
                return false;

            if (GetParameterTypeFullName(param) != STR_SystemIAsyncResult)
                return false;

            string methodTypeFullName = GetTypeReferenceFullName(method.Type);
            string endMethodTypeFullName = GetTypeReferenceFullName(endMethod.Type);
            if (methodTypeFullName != endMethodTypeFullName)
                return false;

            return true;
        }

        /// <summary>
        /// A missing or unresolvable type reference is reported as System.Void. A method with no
        /// return type and one whose return type cannot be resolved therefore compare equal in
        /// IsValidEndMethod.
        /// </summary>
        private string GetTypeReferenceFullName(ITypeReferenceExpression typeReference)
        {
            if (typeReference == null)
                return STR_SystemVoid;
            ITypeElement type = typeReference.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (type == null)
                return STR_SystemVoid;
            return type.FullName;
        }

        /// <summary>
        /// Builds a comparable name for a parameter's type. An array type is unwrapped one level to
        /// its base type and prefixed with Array, so int[] gives ArraySystem.Int32. Returns an
        /// empty string when the parameter, its type or the resolution is missing.
        /// </summary>
        private string GetParameterTypeFullName(IParameterElement param)
        {
            if (param == null)
                return string.Empty;

            ITypeReferenceExpression typeExpr = param.Type;
            if (typeExpr == null)
                return string.Empty;

            string arrStr = string.Empty;
            if (typeExpr.TypeReferenceType == TypeReferenceType.Array)
            {
                arrStr = STR_Array;
                typeExpr = typeExpr.BaseType;
            }

            ITypeElement element = typeExpr.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (element == null)
                return string.Empty;

            return arrStr + element.FullName;
        }

        /// <summary>
        /// Works like GetMethodCall_StartNew, but takes the initializer through InitializedValue.
        /// It also accepts a call whose result is assigned to a variable declared in the statement
        /// just before the assignment.
        /// </summary>
        private LanguageElement GetMethodCall_FromAsunc(LanguageElement active)
        {
            if (active == null)
                return null;

            if (active is MethodCall || active is MethodCallExpression)
                return active;

            LanguageElement parentElement = active.GetParentStatementOrVariable();
            if (parentElement is MethodCall)
                return parentElement;

            if (parentElement is InitializedValue)
                return GetMethodCallFromVariable((InitializedValue)parentElement);

            return GetMethodCallFromAssignment(parentElement as Assignment);
        }

        /// <summary>
        /// Resolves the qualifier of the called method reference and returns the result only when
        /// it is a class element. Unqualified calls, and elements without a method reference
        /// qualifier, give null.
        /// </summary>
        private IClassElement GetClassElement(LanguageElement active)
        {
            if (active is IHasQualifier)
            {
                MethodReferenceExpression methodReference = ((IHasQualifier)active).Qualifier as MethodReferenceExpression;
                if (methodReference == null)
                    return null;

                if (methodReference != null)
                {
                    Expression qualifier = methodReference.Qualifier;
                    if (qualifier == null)
                        return null;
                    else
                        return qualifier.Resolve(ParserServices.SourceTreeResolver) as IClassElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Scans the members listed in classElement.Members for both a matching Begin method and a
        /// matching End method. Finding only one of the two is not enough.
        /// </summary>
        private bool IsValidMethod(IClassElement classElement, IMethodElement method)
        {
            IMemberElementCollection members = classElement.Members;
            if (members == null || members.Count == 0)
                return false;

            bool isExistsValidBeginMethod = false;
            bool isExistsValidEndMethod = false;
            foreach (IMemberElement member in members)
            {
                if (member is IMethodElement)
                {
                    if (IsValidBeginMethod((IMethodElement)member, method))
                        isExistsValidBeginMethod = true;

                    if (IsValidEndMethod((IMethodElement)member, method))
                        isExistsValidEndMethod = true;
                }
            }

            return isExistsValidBeginMethod && isExistsValidEndMethod;
        }

        /// <summary>
        /// FromAsync is offered only when the caret lies in the statement to be replaced, the
        /// call's qualifier resolves to a class, the method takes at most three parameters and that
        /// class declares both a matching Begin and End method. The limit matches the FromAsync
        /// overloads that take up to three arguments before the state object.
        /// </summary>
        private bool IsAvailable_FromAsync(LanguageElement active, bool selectionExists, SourcePoint caret)
        {
            if (!ParallelHelper.IsAvailableParallelRefactorings(active, true))
                return false;

            if (tpWaitCall.IsActive)
                return false;

            LanguageElement methodCall = GetMethodCall_FromAsunc(active);
            if (methodCall == null)
                return false;

            SourceRange range = GetReplaceRange(methodCall);
            if (!IsValidCaretPosition(caret, range))
                return false;

            IClassElement classElement = GetClassElement(methodCall);
            if (classElement == null)
                return false;

            IMethodElement method = methodCall.GetDeclaration() as IMethodElement;
            if (method == null || method.Parameters == null || method.Parameters.Count > 3)
                return false;

            return IsValidMethod(classElement, method);
        }
        #endregion

        /// <summary>
        /// Returns true when the statement is the single body of an if, else, for or foreach
        /// written without braces, e.g. if (x) Foo();. The generated declaration is then wrapped in
        /// a block so that it stays inside that body.
        /// </summary>
        private bool IsNeedBlock(LanguageElement element)
        {
            if (element == null)
                return false;

            DelimiterCapableBlock block = element.Parent as DelimiterCapableBlock;

            bool needBlock = ((block is If) || (block is Else) || (block is For) || (block is ForEach)) && !block.HasDelimitedBlock && block.NodeCount == 1;

            return needBlock;
        }

        #region QueueUserWorkItem

        /// <summary>
        /// Null literal used as the state argument of the callback when QueueUserWorkItem was
        /// called without one.
        /// </summary>
        private Expression GenerateNullPrimitive()
        {
            return new PrimitiveExpression(string.Empty) { PrimitiveType = PrimitiveType.Null };
        }

        /// <summary>
        /// Converts QueueUserWorkItem arguments into StartNew arguments. A method-group callback,
        /// as in QueueUserWorkItem(Work, data), becomes a built call Work(data) that is passed
        /// through ParallelHelper.GetDelegate, with null in place of a missing state. Any other
        /// callback, such as a lambda, is copied together with the remaining arguments unchanged.
        /// Returns null when a copy fails and an empty collection when there is no callback or the
        /// element is not a call statement.
        /// </summary>
        private ExpressionCollection GetQueueUserWorkItemArguments(LanguageElement activeMethodCall)
        {
            ExpressionCollection arguments = new ExpressionCollection();
            MethodCall queueUserWorkItemCall = activeMethodCall as MethodCall;
            if (queueUserWorkItemCall == null)
                return arguments;

            ExpressionCollection queueUserWorkItemArguments = queueUserWorkItemCall.Arguments;
            if (queueUserWorkItemArguments == null || queueUserWorkItemArguments.Count < 1)
                return arguments;

            Expression callbak = queueUserWorkItemArguments[0];
            if (callbak == null)
                return arguments;

            if (callbak is ElementReferenceExpression)
            {
                Expression param = null;
                if (queueUserWorkItemArguments.Count == 1)
                    param = GenerateNullPrimitive();
                else
                    param = queueUserWorkItemArguments[1].Clone() as Expression;

                if (param == null)
                    return null;

                MethodCall call = ElementBuilder.BuildMethodCall(callbak.Name);
                call.AddArgument(param);
                arguments.Add(ParallelHelper.GetDelegate(call));
            }
            else
            {
                foreach (Expression argument in queueUserWorkItemArguments)
                {
                    if (argument == null)
                        return null;

                    Expression copy = argument.Clone() as Expression;
                    if (copy == null)
                        return null;
                    arguments.Add(copy);
                }
            }

            return arguments;
        }

        /// <summary>
        /// Matches a call whose method reference is named QueueUserWorkItem and whose qualifier is
        /// named ThreadPool. The names are compared as written; the type is not resolved.
        /// </summary>
        private bool IsQueueUserWorkItemCall(LanguageElement activeMethodCall)
        {
            if (activeMethodCall is IHasQualifier)
            {
                MethodReferenceExpression methodReference = ((IHasQualifier)activeMethodCall).Qualifier as MethodReferenceExpression;
                if (methodReference == null || methodReference.Name != STR_QueueUserWorkItem)
                    return false;

                if (methodReference != null)
                {
                    Expression qualifier = methodReference.Qualifier;
                    if (qualifier == null)
                        return false;
                    else
                        return qualifier.Name == STR_ThreadPool;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// A QueueUserWorkItem call reuses its existing callback. Any other call is handed whole to
        /// ParallelHelper.GetDelegate, and that single result becomes the StartNew argument.
        /// </summary>
        private ExpressionCollection GetArguments_StartNew(LanguageElement activeMethodCall)
        {
            if (IsQueueUserWorkItemCall(activeMethodCall))
                return GetQueueUserWorkItemArguments(activeMethodCall);

            ExpressionCollection arguments = new ExpressionCollection();
            Expression methodCall = ParallelHelper.GetDelegate(activeMethodCall);
            if (methodCall == null)
                return arguments;

            arguments.Add(methodCall);
            return arguments;
        }

        /// <summary>
        /// Supplies the task's result type. It uses the declared type of the enclosing initialized
        /// variable when one is written, otherwise the resolved type of the call expression with
        /// its namespace stripped. Returns null when the call does not initialize a variable, and
        /// StartNew then uses a plain Task.
        /// </summary>
        public TypeReferenceExpression GetMethodTypeReference(LanguageElement activeMethodCall)
        {
            if (activeMethodCall == null)
                return null;

            InitializedVariable variable = activeMethodCall.GetParentStatementOrVariable() as InitializedVariable;
            if (variable == null)
                return null;
            TypeReferenceExpression typeReference = variable.MemberTypeReference;
            if (typeReference != null)
                return typeReference.Clone() as TypeReferenceExpression;

            Expression expr = activeMethodCall as Expression;
            if (expr == null)
                return null;

            ITypeElement type = expr.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (type == null)
                return null;

            return ElementBuilder.BuildTypeReference(CodeRush.Source.StripNamespace(type));
        }

        /// <summary>
        /// Chooses the type that qualifies Factory. Without a result type the plain Task is used.
        /// When the call itself resolves to Task`1, the variable's type is used as it is. Otherwise
        /// Task&lt;T&gt; is built around it, e.g. int x = Compute() gives Task&lt;int&gt;.
        /// </summary>
        private string GetTaskName(LanguageElement activeMethodCall)
        {
            TypeReferenceExpression typeReference = GetMethodTypeReference(activeMethodCall);
            if (typeReference == null)
                return STR_Task;

            IElement task = new SourceTreeResolver().Resolve(activeMethodCall as IMethodCallExpression);
            if (task != null && task.FullName == "System.Threading.Tasks.Task`1")
                return CodeRush.Language.GenerateElement(typeReference);

            ElementReferenceExpression reference = new ElementReferenceExpression(STR_Task);
            reference.TypeArguments.Add(typeReference);
            return CodeRush.Language.GenerateElement(reference);
        }

        /// <summary>
        /// Builds TaskName.Factory.StartNew(args) as text, using the active language's type-access
        /// and member-access operators. Returns null when no arguments could be built, which stops
        /// the refactoring.
        /// </summary>
        private MethodCallExpression GetStartNewMethodCall(LanguageElement activeMethodCall)
        {
            ExpressionCollection arguments = GetArguments_StartNew(activeMethodCall);
            if (arguments == null || arguments.Count == 0)
                return null;

            string name = GetTaskName(activeMethodCall) + CodeRush.Language.TypeAccessOperator + STR_Factory + CodeRush.Language.PointerAccessOperator + STR_StartNew;
            return ElementBuilder.BuildMethodCallExpression(name, arguments);
        }

        /// <summary>
        /// Surrounds the variable name with caret and block-anchor commands, so that after
        /// insertion they mark the new name.
        /// </summary>
        private ImplicitVariable GetVariableTask_StartNew(LanguageElement activeMethodCall, string varTaskName)
        {
            MethodCallExpression startNewMethodCall = GetStartNewMethodCall(activeMethodCall);
            if (startNewMethodCall == null)
                return null;

            return new ImplicitVariable(TextCommands.Caret + varTaskName + TextCommands.BlockAnchor, startNewMethodCall);
        }

        /// <summary>
        /// Builds name.Wait() as a call statement, using the language's member-access operator.
        /// </summary>
        private MethodCall GetWaitCall(string variableName)
        {
            string name = variableName + CodeRush.Language.PointerAccessOperator + STR_Wait;
            return ElementBuilder.BuildMethodCall(name);
        }

        /// <summary>
        /// Collects the range of every reference to the variable that lies outside parent's range,
        /// which leaves out the declaration itself. When a document is given, each range is
        /// re-bound to it so that it follows the earlier edits; previews pass null and get unbound
        /// ranges.
        /// </summary>
        private List<SourceRange> GetReferenceRanges(Variable variable, LanguageElement parent, TextDocument document)
        {
            List<SourceRange> ranges = new List<SourceRange>();
            if (variable == null)
                return ranges;

            IElementCollection references = variable.FindAllReferences();
            if (references == null)
                return ranges;

            foreach (IElement item in references)
            {
                if (item != null)
                {
                    LanguageElement reference = item.ToLanguageElement();
                    if (reference != null)
                    {
                        SourceRange range = reference.Range;
                        if (!parent.Range.Contains(range))
                        {
                            if (document != null)
                            {
                                range.RemoveAllBindings();
                                range.BindToCode(document);
                            }
                            ranges.Add(range);
                        }
                    }
                }
            }

            return ranges;
        }

        /// <summary>
        /// Returns null unless the statement enclosing the call is a variable declaration;
        /// otherwise it returns the references to that variable that lie outside the declaration.
        /// </summary>
        private List<SourceRange> GetReferenceRanges_FromAsync(LanguageElement activeMethodCall, TextDocument document)
        {

            LanguageElement declaration = activeMethodCall.GetParentStatementOrVariable();
            if (declaration == null)
                return null;

            Variable variable = declaration as Variable;
            if (variable == null)
                return null;

            return GetReferenceRanges(variable, declaration, document);
        }

        /// <summary>
        /// Same lookup as the FromAsync variant; it gives null when the wrapped call is a plain
        /// statement with no variable.
        /// </summary>
        private List<SourceRange> GetReferenceRanges_StartNew(LanguageElement activeMethodCall, TextDocument document)
        {
            LanguageElement declaration = activeMethodCall.GetParentStatementOrVariable();
            if (declaration == null)
                return null;

            Variable variable = declaration as Variable;
            if (variable == null)
                return null;

            return GetReferenceRanges(variable, declaration, document);
        }

        /// <summary>
        /// Apply path for StartNew: find the call, pick a unique linked name, generate the
        /// declaration text, edit the document, then place the Wait call. The replace range is
        /// bound to the document before ChangeDocument so that it follows insertions made ahead of
        /// it. The reference ranges are gathered while the original declaration still exists.
        /// </summary>
        private void ActivateRefactoring_StartNew(LanguageElement active, TextDocument document)
        {
            LanguageElement methodCall = GetMethodCall_StartNew(active);
            if (methodCall == null)
                return;

            string name = NameCollision.GetUniqueNameInsideScope(methodCall.GetParentMethodOrAccessor(), STR_T);
            name = TextCommands.Link(name);

            string previewText = GetPreviewText_StartNew(methodCall, false, name);
            if (string.IsNullOrEmpty(previewText))
                return;

            // Resetting to zero makes LocationChanged ignore moves until the new picker session
            // records its own line.
            _StartPickerLine = 0;
            _WaitCallText = GetWaitCallText(name);

            SourceRange replaceRange = GetReplaceRange(methodCall);
            replaceRange.BindToCode(document);
            List<SourceRange> referenceRanges = GetReferenceRanges_StartNew(methodCall, document);
            // Text that replaces each outside reference, e.g. x becomes t.Result.
            string referenceReplace = name + CodeRush.Language.PointerAccessOperator + STR_Result;

            // For a call inside a using statement's header, the task is declared just before the
            // using statement and needMoveDown is set. Otherwise the declaration takes the place
            // of the replaced statement.
            SourcePoint insertPoint = GetInsertPoint_StartNew(methodCall);
            bool needMoveDown = true;
            if (insertPoint.IsEmpty)
            {
                needMoveDown = false;
                insertPoint = replaceRange.Start;
            }

            ChangeDocument(replaceRange, insertPoint, previewText, name, document, referenceRanges, referenceReplace);
            // The bindings are removed after the edit so the range is no longer tracked.
            replaceRange.RemoveAllBindings();

            UseTargetPicker(name, document, needMoveDown);
        }
        #endregion

        #region FromAsync
        /// <summary>
        /// Builds Task.Factory.FromAsync(begin, end, args..., null). It qualifies with
        /// Task&lt;T&gt; when the called method's declared type resolves to a non-void type, e.g.
        /// int Read(...) gives Task&lt;int&gt;.Factory.FromAsync.
        /// </summary>
        private MethodCallExpression GetFromAsyncMethodCall(LanguageElement activeMethodCall)
        {
            ExpressionCollection arguments = GetArguments_FromAsync(activeMethodCall);
            if (arguments == null || arguments.Count == 0)
                return null;

            IHasType hasType = activeMethodCall.GetDeclaration() as IHasType;
            if (hasType == null)
                return null;

            string taskName = STR_Task;
            ITypeReferenceExpression typeExpr = hasType.Type;
            if (typeExpr != null)
            {
                ITypeElement type = typeExpr.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                if (type != null && type.FullName != STR_SystemVoid)
                {
                    ElementReferenceExpression reference = new ElementReferenceExpression(STR_Task);
                    reference.TypeArguments.Add(new TypeReferenceExpression(CodeRush.Source.StripNamespace(type)));
                    taskName = CodeRush.Language.GenerateElement(reference);
                }
            }

            string name = taskName + CodeRush.Language.TypeAccessOperator + STR_Factory + CodeRush.Language.PointerAccessOperator + STR_FromAsync;
            return ElementBuilder.BuildMethodCallExpression(name, arguments);
        }

        private MethodReferenceExpression GetMethodReference(LanguageElement activeMethodCall)
        {
            if (activeMethodCall is IHasQualifier)
                return ((IHasQualifier)activeMethodCall).Qualifier as MethodReferenceExpression;
            return null;
        }

        /// <summary>
        /// Derives the Begin and End references by inserting the prefix before the last occurrence
        /// of the method name in its full signature, e.g. stream.Read becomes stream.BeginRead and
        /// stream.EndRead. Visual Basic wraps each in AddressOf. Both outputs stay null when the
        /// name or signature is empty or the name is not found.
        /// </summary>
        private void GetBeginAndEndMethodCall(LanguageElement activeMethodCall, out Expression beginMethodCall, out Expression endMethodCall)
        {
            beginMethodCall = endMethodCall = null;
            MethodReferenceExpression methodReference = GetMethodReference(activeMethodCall);
            if (methodReference == null)
                return;
            string methodName = methodReference.Name;
            string fullSignature = methodReference.FullSignature;
            if (string.IsNullOrEmpty(methodName) || string.IsNullOrEmpty(fullSignature))
                return;
            int nameIndex = fullSignature.LastIndexOf(methodName, StringComparison.Ordinal);
            if (nameIndex < 0)
                return;
            string beginMethodSignature = fullSignature.Insert(nameIndex, STR_Begin);
            string endMethodSignature = fullSignature.Insert(nameIndex, STR_End);
            beginMethodCall = ElementBuilder.BuildElementReference(beginMethodSignature);
            endMethodCall = ElementBuilder.BuildElementReference(endMethodSignature);
            if (CodeRush.Language.IsBasic)
            {
                beginMethodCall = new AddressOfExpression(beginMethodCall);
                endMethodCall = new AddressOfExpression(endMethodCall);
            }
        }

        private ExpressionCollection GetArgumentsMethodCall(LanguageElement activeMethodCall)
        {
            if (activeMethodCall is IHasArguments)
                return ((IHasArguments)activeMethodCall).Arguments;
            return null;
        }

        /// <summary>
        /// Copies the call's arguments and appends a null literal for the FromAsync state
        /// parameter, so Read(buf) yields buf, null. Returns null when any argument or copy is
        /// null.
        /// </summary>
        private ExpressionCollection GetRemainArguments(LanguageElement activeMethodCall)
        {
            ExpressionCollection arguments = GetArgumentsMethodCall(activeMethodCall);
            if (arguments == null)
                return null;

            ExpressionCollection newArguments = new ExpressionCollection();
            foreach (Expression expr in arguments)
            {
                if (expr == null)
                    return null;

                Expression copy = expr.Clone() as Expression;
                if (copy == null)
                    return null;

                newArguments.Add(copy);
            }
            newArguments.Add(new PrimitiveExpression("") { PrimitiveType = PrimitiveType.Null });

            return newArguments;
        }

        /// <summary>
        /// Orders the arguments as FromAsync takes them: begin method, end method, the copied
        /// arguments, then the state. An empty collection signals failure to
        /// GetFromAsyncMethodCall.
        /// </summary>
        private ExpressionCollection GetArguments_FromAsync(LanguageElement activeMethodCall)
        {
            ExpressionCollection arguments = new ExpressionCollection();

            Expression beginMethod, endMethod;
            GetBeginAndEndMethodCall(activeMethodCall, out beginMethod, out endMethod);
            if (beginMethod == null || endMethod == null)
                return arguments;

            ExpressionCollection remainArguments = GetRemainArguments(activeMethodCall);
            if (remainArguments == null)
                return arguments;

            arguments.Add(beginMethod);
            arguments.Add(endMethod);
            arguments.AddRange(remainArguments);
            return arguments;
        }

        /// <summary>
        /// Unlike the StartNew variant, the caller passes a name already wrapped in caret and
        /// block-anchor commands.
        /// </summary>
        private ImplicitVariable GetVariableTask_FromAsync(LanguageElement activeMethodCall, string variableName)
        {
            MethodCallExpression fromAsyncMethodCall = GetFromAsyncMethodCall(activeMethodCall);
            if (fromAsyncMethodCall == null)
                return null;

            ImplicitVariable variable = new ImplicitVariable(variableName, fromAsyncMethodCall);
            return variable;
        }

        /// <summary>
        /// Picks the task variable name from the enclosing statement. A bare call gets a new unique
        /// name, an assignment reuses the assigned variable's name and a declaration reuses the
        /// declared name, each wrapped as a link. An empty result, such as an assignment to
        /// something other than a simple reference, stops the refactoring.
        /// </summary>
        private string GetVariableName(LanguageElement activeLanguageElement)
        {
            LanguageElement parent = activeLanguageElement.GetParentStatementOrVariable();
            string name = NameCollision.GetUniqueNameInsideScope(activeLanguageElement.GetParentMethodOrAccessor(), STR_T);

            if (parent is MethodCall)
                return TextCommands.Link(name);
            if (parent is Assignment)
            {
                ElementReferenceExpression variableReference = ((Assignment)parent).LeftSide as ElementReferenceExpression;
                if (variableReference == null)
                    return string.Empty;

                return TextCommands.Link(variableReference.Name);
            }
            if (parent is Variable)
                return TextCommands.Link(parent.Name);

            return string.Empty;
        }

        /// <summary>
        /// Returns the active element when it is a variable, otherwise its enclosing variable
        /// declaration.
        /// </summary>
        private LanguageElement GetActiveVariable(LanguageElement active)
        {
            if (active == null)
                return null;

            if (active is Variable)
                return active;
                
            return active.GetParent(LanguageElementType.VariableDeclaration);
        }

        /// <summary>
        /// Reparses after the edit and checks that the element now at the caret is the new task
        /// variable, comparing its name with the given name stripped of commands. The picker starts
        /// from this element, and a mismatch stops the Wait placement.
        /// </summary>
        private LanguageElement GetStartElement(string name)
        {
            CodeRush.Source.ParseIfTextChanged();
            LanguageElement element = GetActiveVariable(CodeRush.Source.CodeActive);
            string variableName = RemoveCommands(name);
            if (element == null || element.Name != variableName)
                return null;
            return element;
        }

        /// <summary>
        /// Apply path for FromAsync. The statement is replaced in place, so insertion happens at
        /// the start of the replace range and no move-down is requested from the picker.
        /// </summary>
        private void ActivateRefactoring_FromAsync(LanguageElement active, TextDocument document)
        {
            LanguageElement methodCall = GetMethodCall_FromAsunc(active);
            if (methodCall == null)
                return;
            string variableName = GetVariableName(methodCall);
            if (string.IsNullOrEmpty(variableName))
                return;

            string previewText = GetPreviewText_FromAsync(methodCall, variableName, false);
            if (string.IsNullOrEmpty(previewText))
                return;

            _StartPickerLine = 0;
            _WaitCallText = GetWaitCallText(variableName);

            SourceRange replaceRange = GetReplaceRange(methodCall);
            if (replaceRange.IsEmpty)
                return;

            List<SourceRange> referenceRanges = GetReferenceRanges_FromAsync(methodCall, document);
            string referenceReplace = variableName + CodeRush.Language.PointerAccessOperator + STR_Result;

            ChangeDocument(replaceRange, replaceRange.Start, previewText, variableName, document, referenceRanges, referenceReplace);

            UseTargetPicker(variableName, document, false);
        }
        #endregion
        
        #region Common code 2

        /// <summary>
        /// Inserts the Wait text as one undo unit. Linked identifiers in the inserted text join the
        /// saved link ranges, and all of them are re-registered as one list. Nothing happens when
        /// the point is empty or _WaitCallText is empty.
        /// </summary>
        private void InsertWaitCall(SourcePoint insertionPoint, string waitCallText)
        {
            if (insertionPoint.IsEmpty || string.IsNullOrEmpty(_WaitCallText))
                return;

            CodeRush.UndoStack.BeginUpdate("TargetPicker WaitCall");
            try
            {
                string textToInsert = waitCallText;
                TextDocument document = CodeRush.Documents.ActiveTextDocument;
                SourceRange range = CodeRush.TextExpansions.Insert(document, insertionPoint, textToInsert, false, true);
                SaveLinkRanges(document, range);
                PasteLinksInDocument(document, true);
            }
            finally
            {
                CodeRush.UndoStack.EndUpdate();
            }
        }

        /// <summary>
        /// Drops the leading line terminator by cutting the text at the length reported for its
        /// first line. Text that does not start with a terminator is returned unchanged, and null
        /// or empty text becomes an empty string.
        /// </summary>
        private string RemoveStartLineTerminator(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            if (!CodeRush.StrUtil.StartsWithLineTerminator(text))
                return text;

            int length = CodeRush.StrUtil.GetLineLength(text, 1);
            return text.Substring(length);

        }
        #endregion

        #region TargetPicker

        /// <summary>
        /// Places the Wait call. In NeverShow mode it is inserted straight after the new
        /// declaration. Otherwise the picker starts at the declaration and moves down one line. In
        /// NotShowWhenOneLocation mode the call is inserted without asking when the picker's active
        /// start and end points coincide or needMoveDown is set, at the picker's end point in the
        /// latter case. In every other case the picker stays open, records its line and shows the
        /// shortcut hint, and tpWaitCall_TargetSelected does the insertion.
        /// </summary>
        private void UseTargetPicker(string variableName, TextDocument document, bool needMoveDown)
        {
            LanguageElement startElement = GetStartElement(variableName);
            if (startElement == null) return;

            if (Options.ShowTargetPickerMode == ShowWaitTargetPicker.NeverShow)
            {
                InsertWaitCall(startElement.Range.End, Environment.NewLine + _WaitCallText);
                return;
            }

            // The picker displays plain code, so the command markers are stripped from the wait
            // text.
            tpWaitCall.Code = RemoveCommands(_WaitCallText);
            tpWaitCall.Start(CodeRush.Documents.ActiveTextView, startElement);
            tpWaitCall.MoveDown();

            if (Options.ShowTargetPickerMode == ShowWaitTargetPicker.NotShowWhenOneLocation && tpWaitCall.Location.ActiveStartPoint == tpWaitCall.Location.ActiveEndPoint | needMoveDown)
            {
                if (needMoveDown)
                    InsertWaitCall(tpWaitCall.Location.ActiveEndPoint, Environment.NewLine + _WaitCallText);
                else
                    InsertWaitCall(startElement.Range.End, Environment.NewLine + _WaitCallText);
                tpWaitCall.Stop();
                return;
            }

            // Recorded after the first MoveDown, so LocationChanged treats this line as the
            // highest allowed position.
            _StartPickerLine = tpWaitCall.Location.Line;

            keyHntParallel.Show();
        }

        /// <summary>
        /// Takes over the linked identifiers found in range: each range is bound to the document
        /// and added to _LinkRanges, then the list that holds the first link is cleared. Ranges
        /// from several inserts accumulate so that PasteLinksInDocument can link them together.
        /// </summary>
        private void SaveLinkRanges(TextDocument document, SourceRange range)
        {
            ILinkedIdentifier[] links = CodeRush.LinkedIdentifiers.Find(document, range);
            if (links == null || links.Length == 0)
                return;

            ILinkedIdentifierList list = links[0].List;

            foreach (ILinkedIdentifier link in links)
            {
                SourceRange linkRange = link.Range;
                linkRange.BindToCode(document);
                _LinkRanges.Add(linkRange);
            }

            list.Clear();
        }

        /// <summary>
        /// Adds every saved range to a single new list in the document's linked-identifier storage
        /// and then unbinds it.
        /// </summary>
        private void PasteLinksInDocument(TextDocument document, bool undoable)
        {
            ILinkedIdentifierList storage = CodeRush.LinkedIdentifiers.GetStorage(document).NewList();
            foreach (SourceRange range in _LinkRanges)
            {
                storage.Add(range, undoable);
                range.RemoveAllBindings();
            }
        }

        /// <summary>
        /// Edits run in a fixed order. The old statement is deleted and the new declaration is
        /// inserted at insertPoint. When that point differs from the deleted range's start, as
        /// before a using statement, the variable name is put where the call was; this relies on
        /// replaceRange being bound so that it has moved past the first insertion. The references
        /// are then replaced one by one, the links of each inserted piece are saved, and finally
        /// the System.Threading.Tasks namespace is imported.
        /// </summary>
        private void ChangeDocument(SourceRange replaceRange, SourcePoint insertPoint, string text, string variableName, TextDocument document, List<SourceRange> referenceRanges, string referenceReplace)
        {
            document.DeleteText(replaceRange);
            SourceRange range = CodeRush.TextExpansions.Insert(document, insertPoint, text, false, true);
            if (replaceRange.Start != insertPoint)
                CodeRush.TextExpansions.Insert(document, replaceRange.Start, variableName, false, true);
            SaveLinkRanges(document, range);

            if (referenceRanges != null)
                foreach (SourceRange referenceRange in referenceRanges)
                {
                    // The reference ranges were bound to the document when they were collected, so
                    // their positions already reflect the earlier edits.
                    SourcePoint start = referenceRange.Start;
                    document.DeleteText(referenceRange);
                    SourceRange refRange = CodeRush.TextExpansions.Insert(document, start, referenceReplace, false, true);
                    SaveLinkRanges(document, refRange);
                }

            CodeRush.Source.DeclareNamespaceReference(STR_SystemThreadingTasks);
        }

        private SourceRange GetReplaceRange(LanguageElement activeMethodCall)
        {
            // The whole enclosing statement or variable declaration is replaced, not just the
            // call; a call statement is replaced itself.
            LanguageElement parent = activeMethodCall is MethodCall ? activeMethodCall : activeMethodCall.GetParentStatementOrVariable();
            if (parent == null)
                return SourceRange.Empty;
            return parent.Range;
        }

        /// <summary>
        /// Called at the start of each availability check. It drops the cached element builder and
        /// starts an empty link-range list for the Preview and Apply steps that follow.
        /// </summary>
        private void InitializeFields()
        {
            _ElementBuilder = null;
            _LinkRanges = new List<SourceRange>();
        }

        /// <summary>
        /// Fields are skipped; only a local whose initializer is a call expression yields a call.
        /// </summary>
        private LanguageElement GetMethodCallFromVariable(InitializedValue variable)
        {
            if (variable == null || variable.IsField)
                return null;

            return variable.Expression as MethodCallExpression;
        }

        /// <summary>
        /// Accepts a pair such as Foo x; x = Bar(); only when the assignment directly follows the
        /// declaration. It resolves the left side and checks that it refers to that same
        /// declaration.
        /// </summary>
        private LanguageElement GetMethodCallFromAssignment(Assignment assignment)
        {
            if (assignment == null)
                return null;

            Variable variable = assignment.PreviousCodeSibling as Variable;
            if (variable == null)
                return null;

            ElementReferenceExpression leftElement = assignment.LeftSide as ElementReferenceExpression;
            if (leftElement == null)
                return null;

            Variable variableDeclaration = leftElement.GetDeclaration() as Variable;
            if (variableDeclaration == null)
                return null;

            if (variable != variableDeclaration)
                return null;

            return assignment.Expression as MethodCallExpression;
        }

        /// <summary>
        /// Generates the declaration text, wrapping it in a block when IsNeedBlock requires braces,
        /// and trims the line terminators at both ends. It also sets the picker's code to the Wait
        /// call, both for previews and for Apply. Previews get the text without command markers.
        /// </summary>
        private string GetPreviewText_FromAsync(LanguageElement activeMethodCall, string variableName, bool isPreview)
        {
            string varName = TextCommands.Caret + variableName + TextCommands.BlockAnchor;
            ImplicitVariable varTask = GetVariableTask_FromAsync(activeMethodCall, varName);
            if (varTask == null)
                return string.Empty;

            LanguageElement element = varTask;
            if (IsNeedBlock(activeMethodCall))
            {
                Block block = new Block();
                ElementBuilder.AddNode(block, varTask);
                varTask.SetParent(block);
                element = block;
            }

            MethodCall waitCall = GetWaitCall(variableName);
            if (waitCall == null)
                return string.Empty;

            tpWaitCall.Code = CodeRush.Language.GenerateElement(waitCall);
            string previewText = CodeRush.Language.GenerateElement(element);
            previewText = CodeRush.StrUtil.RemoveLastLineTerminator(previewText);

            previewText = RemoveStartLineTerminator(previewText);

            if (!isPreview)
                return previewText;

            return RemoveCommands(previewText);
        }

        /// <summary>
        /// Removes the caret, block-anchor and link markers in turn, so only code remains.
        /// </summary>
        private string RemoveCommands(string text)
        {
            return text.Replace(TextCommands.Caret, string.Empty).Replace(TextCommands.BlockAnchor, string.Empty).Replace(STR_StartLink, string.Empty).Replace(STR_EndLink, string.Empty);
        }

        /// <summary>
        /// Generated Wait statement text without its trailing line terminator; empty if no call
        /// could be built.
        /// </summary>
        private string GetWaitCallText(string varTaskName)
        {
            MethodCall waitCall = GetWaitCall(varTaskName);
            if (waitCall == null)
                return string.Empty;

            string waitCallText = CodeRush.Language.GenerateElement(waitCall);
            waitCallText = CodeRush.StrUtil.RemoveLastLineTerminator(waitCallText);

            return waitCallText;
        }

        /// <summary>
        /// Builds the text in the same way as the FromAsync variant. For the real edit in Visual
        /// Basic, when the call is the only node of a lambda, the text is put on its own lines and
        /// closed with End Function for a function expression and End Sub otherwise.
        /// </summary>
        private string GetPreviewText_StartNew(LanguageElement activeMethodCall, bool isPreview, string varTaskName)
        {
            ImplicitVariable varTask = GetVariableTask_StartNew(activeMethodCall, varTaskName);
            if (varTask == null)
                return string.Empty;

            LanguageElement element = varTask;
            if (IsNeedBlock(activeMethodCall))
            {
                Block block = new Block();
                ElementBuilder.AddNode(block, varTask);
                varTask.SetParent(block);
                element = block;
            }

            string previewText = CodeRush.Language.GenerateElement(element);
            previewText = CodeRush.StrUtil.RemoveLastLineTerminator(previewText);
            previewText = RemoveStartLineTerminator(previewText);

            if (isPreview)
                return RemoveCommands(previewText);
            else
            {
                LanguageElement parent = activeMethodCall.Parent;
                if (parent is LambdaExpression && parent.NodeCount == 1 && CodeRush.Language.IsBasic)
                {
                    previewText = Environment.NewLine + previewText;
                    previewText += Environment.NewLine;
                    previewText += parent.ElementType == LanguageElementType.FunctionExpression ? STR_EndFunction : STR_EndSub;
                }
                return previewText;
            }
        }

        /// <summary>
        /// Climbs from a detail node through all of its detail-node parents. If the first ancestor
        /// that is not a detail node is a using statement, it returns that statement's start so the
        /// task can be declared ahead of it; every other case returns Empty.
        /// </summary>
        private SourcePoint GetInsertPoint_StartNew(LanguageElement methodCall)
        {
            if (methodCall == null || !methodCall.IsDetailNode)
                return SourcePoint.Empty;
            LanguageElement parent = methodCall.Parent;
            while (parent != null && parent.IsDetailNode)
                parent = parent.Parent;
            if (parent == null || !(parent is UsingStatement))
                return SourcePoint.Empty;
            return parent.Range.Start;
        }
        #endregion

        #region Events
        /// <summary>
        /// Both providers support only Visual Basic and C#.
        /// </summary>
        private void rpExecuteAsynchronously_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = CodeRush.Language.IsBasic || CodeRush.Language.IsCSharp;
        }

        #region StartNew
        /// <summary>
        /// Resets the shared fields before testing availability, so the Preview and Apply steps
        /// that follow start with a fresh link list and builder.
        /// </summary>
        private void rpExecuteAsynchronouslyStartNew_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            InitializeFields();
            ea.Available = IsAvailable_StartNew(ea.Element, ea.Selection.Exists, ea.Caret);
        }

        private void rpExecuteAsynchronouslyStartNew_Apply(object sender, ApplyContentEventArgs ea)
        {
            ActivateRefactoring_StartNew(ea.Element, ea.TextDocument);
        }

        private void rpExecuteAsynchronouslyStartNew_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview_StartNew(ea);
        }
        #endregion
        
        #region FromAsync
        private void rpExecuteAsynchronouslyFromAsync_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            InitializeFields();
            ea.Available = IsAvailable_FromAsync(ea.Element, ea.Selection.Exists, ea.Caret);
        }

        private void rpExecuteAsynchronouslyFromAsync_Apply(object sender, ApplyContentEventArgs ea)
        {
            ActivateRefactoring_FromAsync(ea.Element, ea.TextDocument);
        }

        private void rpExecuteAsynchronouslyFromAsync_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview_FromAsync(ea);
        }
        #endregion

        #region TargetPicker
        /// <summary>
        /// Hides the hint and inserts the Wait text, followed by a line break, at the chosen
        /// location.
        /// </summary>
        private void tpWaitCall_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
            keyHntParallel.Hide();

            InsertWaitCall(ea.Location.SourcePoint, _WaitCallText + Environment.NewLine);
        }

        /// <summary>
        /// On cancel no Wait call is inserted, but the saved link ranges are still re-registered,
        /// this time without undo.
        /// </summary>
        private void tpWaitCall_Canceled(object sender, EventArgs e)
        {
            keyHntParallel.Hide();

            PasteLinksInDocument(CodeRush.Documents.ActiveTextDocument, false);
        }

        /// <summary>
        /// Keeps the picker from rising above its recorded start line by moving it down one line
        /// when a move lands before that line. A value of zero disables the check.
        /// </summary>
        private void tpWaitCall_LocationChanged(object sender, TargetPickerLocation newLocation)
        {
            if (_StartPickerLine == 0)
                return;
            if (_StartPickerLine > newLocation.Line)
                tpWaitCall.MoveDown();
        }
        #endregion
        #endregion

        #region Preview
        /// <summary>
        /// The preview strikes through the replaced statement and every outside reference and shows
        /// the generated text at the using statement's start or at the top of the replaced range.
        /// No document edits are made, so the ranges are collected unbound and the name is not
        /// wrapped as a link.
        /// </summary>
        private void PreparePreview_StartNew(PrepareContentPreviewEventArgs ea)
        {
            LanguageElement active = ea.Element;
            LanguageElement methodCall = GetMethodCall_StartNew(active);
            if (methodCall == null)
                return;

            List<SourceRange> deleteRanges = new List<SourceRange>();
            SourceRange range = GetReplaceRange(methodCall);
            if (!range.IsEmpty)
                deleteRanges.Add(range);
            List<SourceRange> referenceRanges = GetReferenceRanges_StartNew(methodCall, null);
            if (referenceRanges != null)
                deleteRanges.AddRange(referenceRanges);

            string varTaskName = NameCollision.GetUniqueNameInsideScope(methodCall.GetParentMethodOrAccessor(), STR_T);
            string previewText = GetPreviewText_StartNew(methodCall, true, varTaskName);
            if (string.IsNullOrEmpty(previewText))
                return;

            SourcePoint insertPoint = GetInsertPoint_StartNew(methodCall);
            if (insertPoint.IsEmpty)
                insertPoint = range.Top;
            DrawPreview(ea, previewText, insertPoint, deleteRanges);
        }

        /// <summary>
        /// Like the StartNew preview, but the text is shown at the top of the replaced statement,
        /// and it stops when no variable name can be chosen.
        /// </summary>
        private void PreparePreview_FromAsync(PrepareContentPreviewEventArgs ea)
        {
            LanguageElement active = ea.Element;
            LanguageElement methodCall = GetMethodCall_FromAsunc(active);
            if (methodCall == null)
                return;

            List<SourceRange> deleteRanges = new List<SourceRange>();
            SourceRange range = GetReplaceRange(methodCall);
            if (!range.IsEmpty)
                deleteRanges.Add(range);
            List<SourceRange> referenceRanges = GetReferenceRanges_FromAsync(methodCall, null);
            if (referenceRanges != null)
                deleteRanges.AddRange(referenceRanges);

            string variableName = GetVariableName(methodCall);
            if (string.IsNullOrEmpty(variableName))
                return;

            string previewText = GetPreviewText_FromAsync(methodCall, variableName, true);
            if (string.IsNullOrEmpty(previewText))
                return;

            DrawPreview(ea, previewText, range.Top, deleteRanges);
        }

        /// <summary>
        /// Each deleted range gets an insertion mark at its top and a strikethrough.
        /// </summary>
        private void DrawPreview(PrepareContentPreviewEventArgs ea, string previewText, SourcePoint previewPoint, IEnumerable<SourceRange> deleteRanges)
        {
            ea.AddCodePreview(previewPoint, previewText);
            foreach (SourceRange range in deleteRanges)
            {
                ea.AddInsertSymbol(range.Top);
                ea.AddStrikethrough(range);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Fetched from the active language on first use after InitializeFields, so the elements
        /// are built for the current document's language.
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

        /// <summary>
        /// Loaded from OptParallel.Storage on first access and loaded again after the
        /// OptionsChanged handler clears the cache.
        /// </summary>
        private ParallelOptions Options
        {
            get
            {
                if (_Options == null)
                {
                    _Options = new ParallelOptions();
                    _Options.Load(OptParallel.Storage);
                }

                return _Options;
            }
        }
        #endregion

        #region Event handlers
        private void ExecuteStatementAsynchronouslyPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            _Options = null;
        }
        #endregion
        #region LoadUserInterfaceText
        public ExecuteStatementAsynchronouslyPlugIn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When called, sets both providers' display names and descriptions from the UI resources,
        /// replacing the descriptions assigned in InitializeComponent.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpExecuteAsynchronouslyFromAsync.DisplayName = DevExpress.Refactor.Core.UI.ExecuteAsynchronouslyFromAsync.Name;
            rpExecuteAsynchronouslyFromAsync.Description = DevExpress.Refactor.Core.UI.ExecuteAsynchronouslyFromAsync.Description;

            rpExecuteAsynchronouslyStartNew.DisplayName = DevExpress.Refactor.Core.UI.ExecuteAsynchronouslyStartNew.Name;
            rpExecuteAsynchronouslyStartNew.Description = DevExpress.Refactor.Core.UI.ExecuteAsynchronouslyStartNew.Description;
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required by the Component Designer 
        /// </summary>
        private IContainer components;
        /// <summary>
        /// The two refactoring providers, the picker that places the Wait call and the shortcut
        /// hint shown while it is open; InitializeComponent creates them and wires their events to
        /// the handlers above.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpExecuteAsynchronouslyStartNew;
        private DevExpress.Refactor.Core.RefactoringProvider rpExecuteAsynchronouslyFromAsync;
        private DevExpress.CodeRush.PlugInCore.TargetPicker tpWaitCall;
        private DevExpress.CodeRush.Core.ShortcutsHint keyHntParallel;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExecuteStatementAsynchronouslyPlugIn));
            DevExpress.CodeRush.Core.InsertionPoint insertionPoint2 = new DevExpress.CodeRush.Core.InsertionPoint();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            this.rpExecuteAsynchronouslyStartNew = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpExecuteAsynchronouslyFromAsync = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.tpWaitCall = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
            this.keyHntParallel = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExecuteAsynchronouslyStartNew)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExecuteAsynchronouslyFromAsync)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpWaitCall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpExecuteAsynchronouslyStartNew
            // 
            this.rpExecuteAsynchronouslyStartNew.ActionHintText = "";
            this.rpExecuteAsynchronouslyStartNew.AutoActivate = true;
            this.rpExecuteAsynchronouslyStartNew.AutoUndo = true;
            this.rpExecuteAsynchronouslyStartNew.Description = "Passes this statement to the StartNew method of Task.Factory, launching an asynch" +
    "ronous operation and returning a handle to the associated Task.";
            this.rpExecuteAsynchronouslyStartNew.NeedsSelection = false;
            this.rpExecuteAsynchronouslyStartNew.ProviderName = "Execute Statement Asynchronously (StartNew)";
            this.rpExecuteAsynchronouslyStartNew.Register = true;
            this.rpExecuteAsynchronouslyStartNew.SupportsAsyncMode = false;
            this.rpExecuteAsynchronouslyStartNew.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExecuteAsynchronously_LanguageSupported);
            this.rpExecuteAsynchronouslyStartNew.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExecuteAsynchronouslyStartNew_Apply);
            this.rpExecuteAsynchronouslyStartNew.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExecuteAsynchronouslyStartNew_CheckAvailability);
            this.rpExecuteAsynchronouslyStartNew.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExecuteAsynchronouslyStartNew_PreparePreview);
            // 
            // rpExecuteAsynchronouslyFromAsync
            // 
            this.rpExecuteAsynchronouslyFromAsync.ActionHintText = "";
            this.rpExecuteAsynchronouslyFromAsync.AutoActivate = true;
            this.rpExecuteAsynchronouslyFromAsync.AutoUndo = true;
            this.rpExecuteAsynchronouslyFromAsync.Description = resources.GetString("rpExecuteAsynchronouslyFromAsync.Description");
            this.rpExecuteAsynchronouslyFromAsync.NeedsSelection = false;
            this.rpExecuteAsynchronouslyFromAsync.ProviderName = "Execute Statement Asynchronously (FromAsync)";
            this.rpExecuteAsynchronouslyFromAsync.Register = true;
            this.rpExecuteAsynchronouslyFromAsync.SupportsAsyncMode = false;
            this.rpExecuteAsynchronouslyFromAsync.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExecuteAsynchronously_LanguageSupported);
            this.rpExecuteAsynchronouslyFromAsync.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExecuteAsynchronouslyFromAsync_Apply);
            this.rpExecuteAsynchronouslyFromAsync.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExecuteAsynchronouslyFromAsync_CheckAvailability);
            this.rpExecuteAsynchronouslyFromAsync.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExecuteAsynchronouslyFromAsync_PreparePreview);
            // 
            // tpWaitCall
            // 
            this.tpWaitCall.BigHint = null;
            this.tpWaitCall.Code = null;
            insertionPoint2.ArrowFillColor = System.Drawing.Color.Red;
            insertionPoint2.ArrowFillOpacity = ((byte)(30));
            insertionPoint2.ArrowLineColor = System.Drawing.Color.Red;
            insertionPoint2.LineColor = System.Drawing.Color.Red;
            insertionPoint2.LineOpacity = ((byte)(200));
            this.tpWaitCall.InsertionPoint = insertionPoint2;
            this.tpWaitCall.IsModalMode = true;
            this.tpWaitCall.ShortcutsHint = null;
            this.tpWaitCall.Canceled += new System.EventHandler(this.tpWaitCall_Canceled);
            this.tpWaitCall.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpWaitCall_TargetSelected);
            this.tpWaitCall.LocationChanged += new DevExpress.CodeRush.PlugInCore.LocationChangedEventHandler(this.tpWaitCall_LocationChanged);
            // 
            // keyHntParallel
            // 
            this.keyHntParallel.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.None;
            this.keyHntParallel.Behavior = "Behavior";
            this.keyHntParallel.FeatureDetail = null;
            this.keyHntParallel.Key = "Key";
            shortcutsHintRow1.ActionName = "Target Picker Move Up";
            shortcutsHintRow1.Behavior = "Moves the call <b>up</b> one line. ";
            shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            shortcutsHintRow1.RowName = "";
            shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow2.ActionName = "Target Picker Move Down";
            shortcutsHintRow2.Behavior = "Moves the call <b>down</b> one line. ";
            shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            shortcutsHintRow2.RowName = "";
            shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Breaking;
            shortcutsHintRow3.ActionName = "Target Picker Move Page Up";
            shortcutsHintRow3.Behavior = "Moves the call <b>up</b> several lines. ";
            shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            shortcutsHintRow3.RowName = "";
            shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow4.ActionName = "Target Picker Move Page Down";
            shortcutsHintRow4.Behavior = "Moves the call <b>down</b> several lines. ";
            shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            shortcutsHintRow4.RowName = "";
            shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Breaking;
            shortcutsHintRow5.ActionName = "Target Picker Accept";
            shortcutsHintRow5.Behavior = "<b>Inserts</b> the call";
            shortcutsHintRow5.Icon = DevExpress.CodeRush.Core.BehaviorIcon.KeyEnter;
            shortcutsHintRow5.RowName = "";
            shortcutsHintRow5.RowStyle = DevExpress.CodeRush.Core.RowStyle.PriorBreak;
            shortcutsHintRow6.ActionName = "Target Picker Cancel";
            shortcutsHintRow6.Behavior = "<b>Does not insert</b> the call";
            shortcutsHintRow6.Icon = DevExpress.CodeRush.Core.BehaviorIcon.KeyEsc;
            shortcutsHintRow6.RowName = "";
            shortcutsHintRow6.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            this.keyHntParallel.Shortcuts.Add(shortcutsHintRow1);
            this.keyHntParallel.Shortcuts.Add(shortcutsHintRow2);
            this.keyHntParallel.Shortcuts.Add(shortcutsHintRow3);
            this.keyHntParallel.Shortcuts.Add(shortcutsHintRow4);
            this.keyHntParallel.Shortcuts.Add(shortcutsHintRow5);
            this.keyHntParallel.Shortcuts.Add(shortcutsHintRow6);
            this.keyHntParallel.Title = "Execute Statement Asynchronously";
            this.keyHntParallel.UserGuidePage = null;
            // 
            // ExecuteStatementAsynchronouslyPlugIn
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ExecuteStatementAsynchronouslyPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpExecuteAsynchronouslyStartNew)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExecuteAsynchronouslyFromAsync)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpWaitCall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
