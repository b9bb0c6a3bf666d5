/*
 * Offers one refactoring that rewrites code to run in parallel: a counted for loop becomes a
 * Parallel.For call, a foreach loop becomes a Parallel.ForEach call, and a reference whose parent
 * is an InExpression becomes a call to AsParallel on that reference. The CheckAvailability handler
 * runs the validation chain and records the chosen conversion in _Mode. The Apply and
 * PreparePreview handlers later switch on that field, so availability must be checked before
 * either of them runs. For Basic the loop body is moved into a generated delegate method, whose
 * name is kept in _DelegateMethodName, and the call refers to it by address. For C# the body is
 * copied into a lambda, and break, continue and yield statements are swapped for a loop.Stop call,
 * a return, or a Push call on a results stack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using LanguageElementList = DevExpress.CodeRush.StructuralParser.LanguageElementCollectionBase;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;


namespace Refactor_Parallel
{
    public partial class ConvertToParallelPlugIn : StandardPlugIn
    {
        private const string STR_Parallel = "Parallel";
        private const string STR_For = "For";
        private const string STR_ForEach = "ForEach";
        private const string STR_SystemThreading = "System.Threading";
        private const string STR_SystemThreadingTasks = "System.Threading.Tasks";
        private const string STR_SystemThreadingCollections = "System.Threading.Collections";
        /// <summary>
        /// Name of the extra lambda parameter added when the body contains break or yield break,
        /// and also the receiver text of the generated loop.Stop call, so both come from this one
        /// constant.
        /// </summary>
        private const string STR_Loop = "loop";
        private const string STR_Stop = "Stop";
        /// <summary>
        /// Name of the ConcurrentStack local that collects yield-returned values; it is always
        /// wrapped with TextCommands.Link before it is emitted.
        /// </summary>
        private const string STR_Results = "results";
        private const string STR_ConcurrentStack = "ConcurrentStack";
        /// <summary>
        /// The backtick-1 suffix is the metadata form of a generic type with one type argument,
        /// which is the form these checks compare against ITypeElement.FullName.
        /// </summary>
        private const string STR_SystemCollectionsGenericIEnumerable = "System.Collections.Generic.IEnumerable`1";
        private const string STR_SystemCollectionsIEnumerable = "System.Collections.IEnumerable";
        private const string STR_Push = "Push";
        /// <summary>
        /// Type and name of the state parameter given to a generated Basic delegate method when its
        /// body needs to stop the loop.
        /// </summary>
        private const string STR_ParallelState = "ParallelState";
        private const string STR_LoopMethod = "loopMethod";
        private const string STR_DelegateMethod = "DelegateMethod";
        private const string STR_AsParallel = "AsParallel";

        /// <summary>
        /// Filled lazily by the ElementBuilder property and set back to null by InitializeFields on
        /// every availability check, so the next access fetches the active builder again.
        /// </summary>
        private ElementBuilder _ElementBuilder;
        /// <summary>
        /// Set only by the CheckAvailability handler; ApplyRefactoring, GetPreviewRange and
        /// GetPreviewText switch on it, so they act on whatever conversion the last check chose.
        /// </summary>
        private ModeParallel _Mode;
        /// <summary>
        /// Starts as the default delegate name and is replaced by a collision-free name in
        /// GetDelegateMethod. GetArgumentDelegateMethodReference reads it, so the delegate method
        /// has to be built before the call that refers to it.
        /// </summary>
        private string _DelegateMethodName;

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region CheckAvailability

        /// <summary>
        /// Returns the loop's single initializer, or null when there are none or more than one. For
        /// example, `for (int i = 0, j = 0; ...)` yields null, so loops with two counters are never
        /// offered.
        /// </summary>
        private LanguageElement GetInitializer(For activeFor)
        {
            if (activeFor == null)
                return null;
            LanguageElementList initializers = activeFor.Initializers;
            if (initializers == null || initializers.Count != 1)
                return null;
            return initializers[0];
        }

        /// <summary>
        /// Maps an initializer to the declaration of the loop variable. For `i = 0` the left side
        /// is resolved to the variable declared elsewhere. For `int i = 0` the Variable node itself
        /// is the declaration. Any other form gives null.
        /// </summary>
        private IElement GetDeclarationInitializer(LanguageElement initializer)
        {
            AssignmentExpression assignment = initializer as AssignmentExpression;
            if (assignment != null)
            {
                Expression left = assignment.LeftSide;
                if (left == null)
                    return null;
                return left.GetDeclaration();
            }
            Variable declaration = initializer as Variable;
            if (declaration != null)
                return declaration;
            return null;
        }

        /// <summary>
        /// Validates a Basic For...Next header. A To expression is always required. When
        /// ParallelHelper.IsVS2010() is true, Step must be absent or the literal 1, so `Step 2` and
        /// `Step -1` are rejected. Otherwise any step passes, because GetArgumentStep later
        /// forwards it as a call argument.
        /// </summary>
        private bool IsValidForNextParameters(For activeFor)
        {
            if (activeFor.ToExpression == null)
                return false;
            if (!ParallelHelper.IsVS2010())
                return true;
            Expression step = activeFor.StepExpression;
            if (step == null)
                return true;
            PrimitiveExpression primitiveExpression = step as PrimitiveExpression;
            if (primitiveExpression != null)
            {
                // The literal must hold a boxed int equal to 1; a literal of any other type or
                // value falls through to rejection.
                object val = primitiveExpression.PrimitiveValue;
                if (val is int && (int)val == 1)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts `i++` as the incrementor. When ParallelHelper.IsVS2010() is false it also
        /// accepts `i += step`. Other compound operators such as `-=` or `*=` leave operand null
        /// and are rejected.
        /// </summary>
        private bool IsValidIncrementor(LanguageElement incrementor, IElement initializer)
        {
            Expression operand = null;
            if (incrementor is UnaryIncrement)
            {
                operand = ((UnaryIncrement)incrementor).Expression;
            }
            else if (!ParallelHelper.IsVS2010() && (incrementor is AssignmentExpression) &&
                     (((AssignmentExpression)incrementor).AssignmentOperator == AssignmentOperatorType.Add))
            {
                operand = ((AssignmentExpression)incrementor).LeftSide;
            }

            if (operand == null)
                return false;
            // Reference comparison of declarations: `j++` in a loop over `i` fails, because its
            // operand resolves to a different variable.
            return operand.GetDeclaration() == initializer;
        }

        /// <summary>
        /// The condition must be `i &lt; end` or `end &gt; i`, which fits the exclusive upper bound
        /// of Parallel.For. Forms such as `i &lt;= end`, `i != end` or `i &gt; 0` are rejected.
        /// </summary>
        private bool IsValidCondition(LanguageElement condition, IElement initializer)
        {
            RelationalOperation relational = condition as RelationalOperation;
            if (relational == null)
                return false;

            Expression leftPart = relational.LeftSide;
            Expression rightPart = relational.RightSide;
            if (leftPart == null || rightPart == null)
                return false;
            if ((leftPart.GetDeclaration() == initializer) && (relational.RelationalOperator == RelationalOperator.LessThan))
                return true;
            if ((rightPart.GetDeclaration() == initializer) && (relational.RelationalOperator == RelationalOperator.GreaterThan))
                return true;
            return false;
        }

        /// <summary>
        /// Like GetInitializer, returns null unless there is exactly one incrementor, so `i++, j++`
        /// is rejected.
        /// </summary>
        private LanguageElement GetIncrementor(For activeFor)
        {
            LanguageElementList incrementors = activeFor.Incrementors;
            if (incrementors == null || incrementors.Count != 1)
                return null;
            return incrementors[0];
        }

        /// <summary>
        /// C# header rules: a condition is required and must pass IsValidCondition, and a single
        /// incrementor is required and must pass IsValidIncrementor, all tied to the same loop
        /// variable.
        /// </summary>
        private bool IsValidForParameters(For activeFor, IElement initializer)
        {
            Expression condition = activeFor.Condition;
            if (condition == null)
                return false;
            if (!IsValidCondition(condition, initializer))
                return false;
            LanguageElement incrementor = GetIncrementor(activeFor);
            if (incrementor == null)
                return false;
            if (!IsValidIncrementor(incrementor, initializer))
                return false;
            return true;
        }

        private bool IsValidLoopParameters(For activeFor, IElement initializer)
        {
            if (CodeRush.Language.IsBasic)
                return IsValidForNextParameters(activeFor);
            return IsValidForParameters(activeFor, initializer);
        }

        /// <summary>
        /// Full check for a for loop. It needs a single initializer that names a variable and a
        /// header that passes the language-specific rules. It also rejects a body that contains a
        /// return, and for Basic a body where ParallelHelper reports a local reference.
        /// </summary>
        private bool IsValidFor(For activeFor)
        {
            LanguageElement initializer = GetInitializer(activeFor);
            if (initializer == null)
                return false;
            IElement declaration = GetDeclarationInitializer(initializer);
            if (declaration == null)
                return false;
            if (!IsValidLoopParameters(activeFor, declaration))
                return false;
            // FindLoopKeywords does not descend into nested for, foreach or while loops, so a
            // return that sits inside an inner loop is not seen here.
            List<LoopKeyword> keywords = FindLoopKeywords(activeFor);
            if (IsKeyword(keywords, LoopKeyword.Return))
                return false;
            if (CodeRush.Language.IsBasic && ParallelHelper.IsLocalReferenceInElement(activeFor))
                return false;
            return true;
        }

        /// <summary>
        /// The caret or selection test runs before the loop test, so the cheaper position check
        /// filters out most calls first.
        /// </summary>
        private bool IsAvailableFor(LanguageElement active, bool selectionExists, SourceRange selection, SourcePoint caret)
        {
            For activeFor = active as For;
            if (activeFor == null)
                return false;
            if (!IsValidSelection(activeFor, selectionExists, selection, caret))
                return false;
            if (!IsValidFor(activeFor))
                return false;
            return true;
        }

        /// <summary>
        /// Accepts only when the enclosing method's return type resolves to the non-generic
        /// IEnumerable, or to IEnumerable&lt;T&gt; with a non-null first type argument. A method
        /// outside any type reference, or one returning List&lt;T&gt;, fails.
        /// </summary>
        private bool IsValidIterator(LanguageElement element)
        {
            Method parentMethod = element.GetParentMethod();
            if (parentMethod == null)
                return false;
            TypeReferenceExpression typeRef = parentMethod.MemberTypeReference;
            if (typeRef == null)
                return false;
            ITypeElement type = typeRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (type == null)
                return false;
            if (type.FullName == STR_SystemCollectionsIEnumerable)
                return true;
            if (type.FullName == STR_SystemCollectionsGenericIEnumerable)
            {
                TypeReferenceExpressionCollection args = typeRef.TypeArguments;
                if (args == null || args.Count == 0)
                    return false;
                if (typeRef.TypeArguments[0] == null)
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A loop that ends with yield break is accepted only when it is the sole node of the
        /// method body. For example, a method that declares a local and then runs the foreach is
        /// rejected.
        /// </summary>
        private bool IsValidIteratorWithYieldBreak(ForEach activeForEach)
        {
            if (!IsValidIterator(activeForEach))
                return false;
            Method parentMethod = activeForEach.GetParentMethod();
            if (parentMethod == null)
                return false;
            NodeList children = parentMethod.Nodes;
            if (children == null || children.Count != 1)
                return false;
            return children[0] == activeForEach;
        }

        private bool IsSystemCollectionsGenericIEnumerableType(ITypeElement type)
        {
            if (type == null)
                return false;
            return type.FullName == STR_SystemCollectionsGenericIEnumerable;
        }

        /// <summary>
        /// Validates the foreach source. If it resolves to a type reference, that type must be an
        /// array whose element type resolves, for example int[]. Otherwise it must be a type
        /// element that is IEnumerable&lt;T&gt; or lists IEnumerable&lt;T&gt; among its resolved
        /// base types.
        /// </summary>
        private bool IsValidForEachExpression(Expression expression)
        {
            if (expression == null)
                return false;
            IElement element = expression.Resolve(ParserServices.SourceTreeResolver);
            if (element == null)
                return false;
            ITypeReferenceExpression baseReference = element as ITypeReferenceExpression;
            if (baseReference != null)
            {
                if (!baseReference.IsArrayType)
                    return false;
                ITypeReferenceExpression itemReference = baseReference.BaseType;
                if (itemReference == null)
                    return false;
                return itemReference.Resolve(ParserServices.SourceTreeResolver) != null;
            }

            ITypeElement collection = element as ITypeElement;
            if (collection == null)
                return false;
            if (IsSystemCollectionsGenericIEnumerableType(collection))
                return true;
            // A type with no resolvable base types is rejected here, and so is a type whose bases
            // include only the non-generic IEnumerable.
            ITypeElement[] baseTypes = ParserServices.SourceTreeResolver.ResolveAllBaseTypes(collection);
            if (baseTypes == null || baseTypes.Length == 0)
                return false;
            foreach (ITypeElement type in baseTypes)
            {
                if (IsSystemCollectionsGenericIEnumerableType(type))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Full check for a foreach loop: it needs a non-comment loop variable, a valid source, and
        /// no return statement. Yield return is allowed only when ParallelHelper.IsVS2010() is
        /// false and the method is a valid iterator. Yield break also needs the loop to be the
        /// method's only statement. References to out parameters are rejected, and so are local
        /// references in Basic.
        /// </summary>
        private bool IsValidForEach(ForEach activeForEach)
        {
            if (GetInitalizerForEach(activeForEach) == null)
                return false;
            Expression expression = activeForEach.Expression;
            if (expression == null)
                return false;
            if (!IsValidForEachExpression(expression))
                return false;
            List<LoopKeyword> keywords = FindLoopKeywords(activeForEach);
            if (IsKeyword(keywords, LoopKeyword.Return))
                return false;
            if (IsKeyword(keywords, LoopKeyword.YieldReturn))
            {
                if ((ParallelHelper.IsVS2010()) || (!IsValidIterator(activeForEach)))
                    return false;
            }
            if (IsKeyword(keywords, LoopKeyword.YieldBreak))
            {
                if ((ParallelHelper.IsVS2010()) || (!IsValidIteratorWithYieldBreak(activeForEach)))
                    return false;
            }

            if (ParallelHelper.IsOutParameterReferenceInElement(activeForEach))
                return false;
            if (CodeRush.Language.IsBasic && ParallelHelper.IsLocalReferenceInElement(activeForEach))
                return false;
            return true;
        }

        private bool IsAvailableForEach(LanguageElement active, bool selectionExists, SourceRange selection, SourcePoint caret)
        {
            ForEach activeForEach = active as ForEach;
            if (activeForEach == null)
                return false;
            if (!IsValidSelection(activeForEach, selectionExists, selection, caret))
                return false;
            if (!IsValidForEach(activeForEach))
                return false;
            return true;
        }

        /// <summary>
        /// Offered only when the reference's direct parent is an InExpression. A reference anywhere
        /// else, including one nested deeper inside such an expression, is rejected.
        /// </summary>
        private bool IsValidElementReference(ElementReferenceExpression activeElementReference)
        {
            if (!(activeElementReference.Parent is InExpression))
                return false;
            return true;
        }

        private bool IsAvailableAsParallel(LanguageElement active, bool selectionExists, SourceRange selection, SourcePoint caret)
        {
            ElementReferenceExpression activeElementReference = active as ElementReferenceExpression;
            if (activeElementReference == null)
                return false;
            if (!IsValidSelection(activeElementReference, selectionExists, selection, caret))
                return false;
            if (!IsValidElementReference(activeElementReference))
                return false;
            return true;
        }

        #endregion //CheckAvailability

        /// <summary>
        /// Linear membership test; the list holds at most one entry per keyword kind.
        /// </summary>
        private bool IsKeyword(List<LoopKeyword> keywords, LoopKeyword needKeyword)
        {
            foreach (LoopKeyword keyword in keywords)
            {
                if (keyword == needKeyword)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a keyword only if it is not yet present, so the list behaves as a small set and
        /// callers test membership, never counts.
        /// </summary>
        private void AddKeyword(List<LoopKeyword> keywords, LoopKeyword addKeyword)
        {
            foreach (LoopKeyword keyword in keywords)
            {
                if (keyword == addKeyword)
                    return;
            }
            keywords.Add(addKeyword);
        }

        /// <summary>
        /// Records the kind of a single node if it is continue, break, yield return, yield break or
        /// return. Any other node adds nothing.
        /// </summary>
        private void FindLoopKeywordInNode(LanguageElement node, List<LoopKeyword> keywords)
        {
            if (node is Continue)
            {
                AddKeyword(keywords, LoopKeyword.Continue);
                return;
            }
            if (node is Break)
            {
                AddKeyword(keywords, LoopKeyword.Break);
                return;
            }
            if (node is YieldReturn)
            {
                AddKeyword(keywords, LoopKeyword.YieldReturn);
                return;
            }
            if (node is YieldBreak)
            {
                AddKeyword(keywords, LoopKeyword.YieldBreak);
                return;
            }
            if (node is Return)
            {
                AddKeyword(keywords, LoopKeyword.Return);
                return;
            }
        }

        private List<LoopKeyword> FindLoopKeywords(LanguageElement element)
        {
            return FindLoopKeywords(element, new List<LoopKeyword>());
        }

        /// <summary>
        /// Recursive walk that classifies the element itself and then its child nodes. It skips
        /// nested for, foreach and while loops, so a break or continue that belongs to an inner
        /// loop is neither reported nor rewritten. A null element or an element without children
        /// returns the list unchanged.
        /// </summary>
        private List<LoopKeyword> FindLoopKeywords(LanguageElement element, List<LoopKeyword> findedKeywords)
        {
            if (element == null)
                return findedKeywords;
            FindLoopKeywordInNode(element, findedKeywords);
            NodeList children = element.Nodes;
            if (children == null || children.Count == 0)
                return findedKeywords;
            foreach (LanguageElement node in children)
            {
                if ((node != null) && !(node is ForEach) && !(node is For) && !(node is While))
                    findedKeywords = FindLoopKeywords(node, findedKeywords);
            }
            return findedKeywords;
        }

        #region Refactor General

        /// <summary>
        /// Runs at the start of each availability check, so a builder cached for another file or
        /// language is dropped and the delegate name goes back to its default.
        /// </summary>
        private void InitializeFields()
        {
            _ElementBuilder = null;
            _DelegateMethodName = STR_DelegateMethod;
        }

        /// <summary>
        /// Computes the zone where the caret enables the refactoring. For a reference it is the
        /// whole reference. For a loop it runs from the loop's start up to the start of its first
        /// detail node, so a caret inside the body does not count. An empty range means the element
        /// can't be used.
        /// </summary>
        private SourceRange GetValidRangeElement(LanguageElement element)
        {
            SourceRange elementRange = element.Range;
            if (elementRange.IsEmpty)
                return SourceRange.Empty;
            if (element is ElementReferenceExpression)
                return elementRange;
            LanguageElement firstDetail = element.FirstDetail;
            if (firstDetail == null)
                return SourceRange.Empty;
            SourceRange firstDetailRange = firstDetail.Range;
            if (firstDetailRange.IsEmpty)
                return SourceRange.Empty;
            return new SourceRange(elementRange.Start, firstDetailRange.Start);
        }

        /// <summary>
        /// When there is a selection, it must match the element's range exactly. With no selection,
        /// the caret must lie inside the range from GetValidRangeElement. An empty selection or an
        /// empty caret is rejected.
        /// </summary>
        private bool IsValidSelection(LanguageElement active, bool selectionExists, SourceRange selection, SourcePoint caret)
        {
            if (selectionExists)
            {
                if (selection.IsEmpty)
                    return false;
                return selection == active.Range;
            }
            if (caret.IsEmpty)
                return false;
            SourceRange validRange = GetValidRangeElement(active);
            if (validRange.IsEmpty)
                return false;
            return validRange.Contains(caret);
        }

        /// <summary>
        /// Yields the start value: the right side of `i = 0`, or the initial expression of `int i =
        /// 0`. A declaration without a value is not an InitializedVariable, so the result is null
        /// and no call arguments are produced.
        /// </summary>
        private Expression GetInitializerValue(LanguageElement initializer)
        {
            AssignmentExpression assignment = initializer as AssignmentExpression;
            if (assignment != null)
            {
                return assignment.RightSide;
            }
            InitializedVariable declaration = initializer as InitializedVariable;
            if (declaration != null)
            {
                return declaration.Expression;
            }
            return null;
        }

        /// <summary>
        /// Clone gives the generated call its own copy of the start expression instead of the node
        /// still attached to the loop that is about to be deleted.
        /// </summary>
        private Expression GetArgumentStart(For activeFor)
        {
            LanguageElement initializer = GetInitializer(activeFor);
            if (initializer == null)
                return null;
            Expression valueInitializer = GetInitializerValue(initializer);
            if (valueInitializer == null)
                return null;
            return valueInitializer.Clone() as Expression;
        }

        private Expression GetArgumentEndForNext(For activeFor)
        {
            return activeFor.ToExpression;
        }

        /// <summary>
        /// Returns whichever side of the condition is not the loop variable. For `i &lt; n`, the
        /// left side resolves to the loop variable, so the result is the right side `n`. For `n
        /// &gt; i`, the left side `n` does not match, so it is returned at once.
        /// </summary>
        private Expression GetArgumentEndFor(For activeFor)
        {
            LanguageElement initializer = GetInitializer(activeFor);
            if (initializer == null)
                return null;
            IElement declaration = GetDeclarationInitializer(initializer);
            if (declaration == null)
                return null;
            RelationalOperation condition = activeFor.Condition as RelationalOperation;
            if (condition == null)
                return null;
            Expression leftPart = condition.LeftSide;
            Expression rightPart = condition.RightSide;
            if (leftPart == null || rightPart == null)
                return null;
            if (leftPart.GetDeclaration() != declaration)
                return leftPart;
            return rightPart;
        }

        /// <summary>
        /// The bound is cloned for the same reason as the start value. It is read again by
        /// IsNotChangedUpperBound and GetTODOCommentText, so all three read the same expression.
        /// </summary>
        private Expression GetArgumentEnd(For activeFor)
        {
            Expression end = null;
            if (CodeRush.Language.IsBasic)
            {
                end = GetArgumentEndForNext(activeFor);
            }
            else
            {
                end = GetArgumentEndFor(activeFor);
            }
            if(end == null)
                return null;
            return end.Clone() as Expression;
        }

        private Expression GetArgumentStepForNext(For activeFor)
        {
            return activeFor.StepExpression;
        }

        /// <summary>
        /// Only a compound assignment supplies a step. For `i += 2` the result is `2`. For `i++`
        /// the incrementor is not an AssignmentExpression, so null is returned and the call gets
        /// only start and end bounds.
        /// </summary>
        private Expression GetArgumentStepFor(For activeFor)
        {
            LanguageElement iterShift = GetIncrementor(activeFor);
            if (iterShift == null)
                return null;
            AssignmentExpression assignment = iterShift as AssignmentExpression;
            if (assignment != null)
            {
                return assignment.RightSide;
            }
            return null;
        }

        private Expression GetArgumentStep(For activeFor)
        {
            Expression step = null;
            if (CodeRush.Language.IsBasic)
            {
                step = GetArgumentStepForNext(activeFor);
            }
            else
            {
                step = GetArgumentStepFor(activeFor);
            }
            if (step == null)
                return null;
            return step.Clone() as Expression;
        }

        /// <summary>
        /// Builds the C# lambda that becomes the loop body. Its first parameter is named after the
        /// loop variable. A `loop` parameter is added only when the body contains break. For
        /// example, `for (int i = 0; i &lt; n; i++) { if (done) break; Work(i); }` becomes roughly
        /// `(i, loop) =&gt; { if (done) { loop.Stop(); return; } Work(i); }`.
        /// </summary>
        private Expression GenerateArgumentDelegate(For activeFor, string nameParam)
        {
            LambdaExpression lambda = new LambdaExpression();
            LambdaImplicitlyTypedParam paramLambda = new LambdaImplicitlyTypedParam(nameParam);
            lambda.AddParameter(paramLambda);

            // appliedKeywords and replaceElements are parallel lists: entry k of one is replaced
            // by entry k of the other in GetReplaceElements, so they must always be appended
            // together and in the same order.
            List<LoopKeyword> appliedKeywords = new List<LoopKeyword>();
            LanguageElementCollection replaceElements = new LanguageElementCollection();

            List<LoopKeyword> findedKeywords = FindLoopKeywords(activeFor);
            if (IsKeyword(findedKeywords, LoopKeyword.Break))
            {
                appliedKeywords.Add(LoopKeyword.Break);
                LambdaImplicitlyTypedParam paramLoop = new LambdaImplicitlyTypedParam(STR_Loop);
                lambda.AddParameter(paramLoop);
                MethodCall replaceMethodCallBreak = ElementBuilder.BuildMethodCall(STR_Loop +
                    CodeRush.Language.PointerAccessOperator + STR_Stop);
                replaceElements.Add(replaceMethodCallBreak);
            }
            // A continue becomes a bare return, which ends only the current iteration's delegate
            // call, not the whole loop.
            if (IsKeyword(findedKeywords, LoopKeyword.Continue))
            {
                appliedKeywords.Add(LoopKeyword.Continue);
                Return replaceReturn = new Return();
                replaceElements.Add(replaceReturn);
            }

            CopyNodesWithReplaceLoopKeywords(lambda, activeFor.Nodes, replaceElements, appliedKeywords);
            return lambda;
        }

        /// <summary>
        /// Returns null when the loop variable can't be found, which makes GetArgumentsMethodCall
        /// return null too.
        /// </summary>
        private Expression GetArgumentDelegate(For activeFor)
        {
            LanguageElement initializer = GetInitializer(activeFor);
            if (initializer == null)
                return null;
            IElement declaration = GetDeclarationInitializer(initializer);
            if (declaration == null)
                return null;

            string nameParam = declaration.Name;
            return GenerateArgumentDelegate(activeFor, nameParam);
        }

        /// <summary>
        /// Used for Basic: an AddressOf reference to the generated delegate method. It reads
        /// _DelegateMethodName when called, so GetDelegateMethod must run first for the name to
        /// match.
        /// </summary>
        private Expression GetArgumentDelegateMethodReference()
        {
            return new AddressOfExpression(new ElementReferenceExpression(_DelegateMethodName));
        }

        /// <summary>
        /// Collects the Parallel.For arguments in order: start, end, an optional step, and the
        /// delegate. For example, `for (int i = 0; i &lt; n; i += 2)` gives (0, n, 2, lambda). If
        /// start or end can't be found the collection is returned empty. If the delegate can't be
        /// built the method returns null instead of a partial list.
        /// </summary>
        private ExpressionCollection GetArgumentsMethodCall(For activeFor, bool isForNext)
        {
            ExpressionCollection ret = new ExpressionCollection();
            Expression argStart = GetArgumentStart(activeFor);
            if (argStart == null)
                return ret;
            Expression argEnd = GetArgumentEnd(activeFor);
            if (argEnd == null)
                return ret;
            ret.Add(argStart);
            ret.Add(argEnd);

            Expression argStep = GetArgumentStep(activeFor);
            if (argStep != null)
                ret.Add(argStep);
            Expression argDeleg = isForNext ? GetArgumentDelegateMethodReference() : GetArgumentDelegate(activeFor);
            if (argDeleg == null)
                return null;
            ret.Add(argDeleg);
            return ret;
        }

        /// <summary>
        /// For example, "Parallel" and "For" joined by the language's type access operator gives
        /// the call name. The namespace is imported separately by ChangeDocument.
        /// </summary>
        private string GetNameStaticMethodCall(string nameClass, string nameMethod)
        {
            //without namespace
            return nameClass + CodeRush.Language.TypeAccessOperator + nameMethod;
        }

        private LanguageElement GenerateParallelFor(For activeFor, bool isForNext)
        {
            string nameMethodCall = GetNameStaticMethodCall(STR_Parallel, STR_For);
            MethodCall replaceMethodCall = ElementBuilder.BuildMethodCall(nameMethodCall);
            if (replaceMethodCall == null)
                return null;
            foreach (Expression arg in GetArgumentsMethodCall(activeFor, isForNext))
            {
                replaceMethodCall.AddArgument(arg);
            }
            return replaceMethodCall;
        }

        /// <summary>
        /// Parameter whose type is ParallelState and whose name is loopMethod, added to a Basic
        /// delegate method when its body needs to stop the loop.
        /// </summary>
        private Param GetParallelStateParam()
        {
            return new Param(STR_ParallelState, STR_LoopMethod);
        }

        /// <summary>
        /// Builds the Basic delegate method for a For loop. It takes a name that is unique within
        /// the enclosing class, interface or struct and stores it in _DelegateMethodName. It makes
        /// the method a Function whose first parameter is the loop variable, and adds the state
        /// parameter if break occurs. The stored name is updated even when the method later returns
        /// null because the parameter can't be resolved.
        /// </summary>
        private Method GetDelegateMethod(For activeFor)
        {
            _DelegateMethodName = NameCollision.GetUniqueNameInsideScope(activeFor.GetParentClassInterfaceOrStruct(), STR_DelegateMethod);
            Method delegateMethod = new Method(_DelegateMethodName);
            delegateMethod.MethodType = MethodTypeEnum.Function;
            Param paramDelegateMethod = GetFirstParam(activeFor);
            if (paramDelegateMethod == null)
                return null;
            delegateMethod.Parameters.Add(paramDelegateMethod);

            List<LoopKeyword> appliedKeywords = new List<LoopKeyword>();
            LanguageElementCollection replaceElements = new LanguageElementCollection();

            List<LoopKeyword> findedKeywords = FindLoopKeywords(activeFor);
            if (IsKeyword(findedKeywords, LoopKeyword.Break))
            {
                appliedKeywords.Add(LoopKeyword.Break);
                Param paramLoop = GetParallelStateParam();
                delegateMethod.Parameters.Add(paramLoop);
                MethodCall replaceMethodCallBreak = ElementBuilder.BuildMethodCall(STR_Loop + 
                    CodeRush.Language.PointerAccessOperator + STR_Stop);
                replaceElements.Add(replaceMethodCallBreak);
            }
            if (IsKeyword(findedKeywords, LoopKeyword.Continue))
            {
                appliedKeywords.Add(LoopKeyword.Continue);
                Return replaceReturn = new Return();
                replaceElements.Add(replaceReturn);
            }

            CopyNodesWithReplaceLoopKeywords(delegateMethod, activeFor.Nodes, replaceElements, appliedKeywords);

            return delegateMethod;
        }

        private string GetNamespace()
        {
            // Parallel lives in System.Threading.Tasks from VS2010 on. Earlier versions use
            // System.Threading.
            if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
                return STR_SystemThreading;
            return STR_SystemThreadingTasks;
        }

        /// <summary>
        /// Renders the method as text and inserts it at the point; does nothing if the rendered
        /// text is empty or the point is empty.
        /// </summary>
        private void AddDelegateMethod(SourcePoint insertPoint, Method method, TextDocument textDocument)
        {
            string methodText = CodeRush.Language.GenerateElement(method);
            if (string.IsNullOrEmpty(methodText) || insertPoint.IsEmpty)
                return;
            CodeRush.TextExpansions.Insert(textDocument, insertPoint, methodText, false, true);
        }

        /// <summary>
        /// The delegate method is inserted at the start of the method that contains the loop. A
        /// loop outside any method gives an empty point, and AddDelegateMethod then skips the
        /// insert.
        /// </summary>
        private SourcePoint GetMethodInsertionPoint(LanguageElement loop)
        {
            Method parentMethod = loop.GetParentMethod();
            if (parentMethod == null)
                return SourcePoint.Empty;
            return parentMethod.Range.Start;
        }

        /// <summary>
        /// True only for literals, unqualified references, and unary or binary combinations of
        /// these. For example, `n` and `n - 1` return true. A QualifiedElementReference, a method
        /// call such as `GetCount()`, or null returns false.
        /// </summary>
        private bool IsNotChangedExpression(Expression expression)
        {
            if (expression is PrimitiveExpression)
                return true;
            if (expression is ElementReferenceExpression)
                return !(expression is QualifiedElementReference);
            if (expression is UnaryOperatorExpression)
                return IsNotChangedExpression(((UnaryOperatorExpression)expression).Expression);
            if (expression is BinaryOperatorExpression)
            {
                Expression leftPart = ((BinaryOperatorExpression)expression).LeftSide;
                Expression rightPart = ((BinaryOperatorExpression)expression).RightSide;
                return IsNotChangedExpression(leftPart) && IsNotChangedExpression(rightPart);
            }
            return false;
        }

        private bool IsNotChangedUpperBound(For activeFor)
        {
            Expression upperBound = GetArgumentEnd(activeFor);
            return IsNotChangedExpression(upperBound);
        }

        /// <summary>
        /// Reads the bound's source text through its range in the current document, so it must be
        /// called before ChangeDocument deletes the loop text; ApplyRefactoringFor keeps that
        /// order.
        /// </summary>
        private string GetTODOCommentText(For activeFor, TextDocument textDocument)
        {
            Expression expression = GetArgumentEnd(activeFor);
            return textDocument.GetText(expression.Range);
        }

        /// <summary>
        /// Builds a three-line line comment that names the bound expression, renders it in the
        /// active language, and inserts it at the point where the loop began.
        /// </summary>
        private void AddTODOComment(SourcePoint insertionPoint, string upperBoundExpressionAsString, TextDocument textDocument)
        {
            string text = string.Format("TODO: Check potentially-changing upper bound expression \"{0}\" which is now called only *once*,", upperBoundExpressionAsString);
            text += Environment.NewLine;
            text += " to ensure the new Parallel.For call matches behavior in the original for-loop";
            text += Environment.NewLine;
            text += "(where this upper bound expression had previously been evaluated at the start of *every* loop iteration).";
            Comment commentTODO = ElementBuilder.BuildComment(text, CommentType.Line);
            string commentText = CodeRush.Language.GenerateElement(commentTODO);
            CodeRush.TextExpansions.Insert(textDocument, insertionPoint, commentText, true, true);
        }

        private void ApplyRefactoringFor(LanguageElement active, TextDocument textDocument)
        {
            For activeFor = active as For;
            if (activeFor == null)
                return;
            LanguageElement callParallel = null;
            Method delegate_For = null;
            if (CodeRush.Language.IsBasic)
            {
                delegate_For = GetDelegateMethod(activeFor);
                if (delegate_For == null)
                    return;
                callParallel = GenerateParallelFor(activeFor, true);
                if (callParallel == null)
                    return;
            }
            else
            {
                callParallel = GenerateParallelFor(activeFor, false);
                if (callParallel == null)
                    return;
            }
            
            SourcePoint pointInsertDelegate = GetMethodInsertionPoint(activeFor);
            pointInsertDelegate.BindToCode(textDocument);

            SourcePoint startFor = activeFor.Range.Start;
            startFor.BindToCode(textDocument);
            // Captured before ChangeDocument, because after the loop text is deleted its old range
            // no longer covers the bound expression.
            string upperBoundAsString = GetTODOCommentText(activeFor, textDocument);
            ChangeDocument(activeFor, callParallel, textDocument, GetNamespace());
            // IsNotChangedUpperBound inspects the parsed loop object, not the document text, so it
            // can still run after the text has been replaced.
            if (!IsNotChangedUpperBound(activeFor))
            {
                AddTODOComment(startFor, upperBoundAsString, textDocument);
            }

            if (delegate_For != null)
                AddDelegateMethod(pointInsertDelegate, delegate_For, textDocument);
        }

        private Expression GetFirstArgument(ForEach activeForEach)
        {
            Expression collection = activeForEach.Expression;
            if (collection == null)
                return null;
            return collection.Clone() as Expression;
        }
        
        /// <summary>
        /// Returns the foreach's loop variable: the first detail node that is not a Comment.
        /// Leading comments are skipped, and the result is null if every detail is a comment or
        /// there are none.
        /// </summary>
        private LanguageElement GetInitalizerForEach(ForEach activeForEach)
        {
            LanguageElement firstDetail = activeForEach.FirstDetail;
            if (!(firstDetail is Comment))
            {
                return firstDetail;
            }
            else
            {
                if (activeForEach.DetailNodeCount > 1)
                {
                    for (int i = 1; i < activeForEach.DetailNodeCount; ++i)
                    {
                        LanguageElement detail = (LanguageElement)activeForEach.DetailNodes[i];
                        if (!(detail is Comment))
                            return detail;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Fills the parallel replacement lists for a C# foreach lambda in the fixed order Break,
        /// YieldBreak, Continue, YieldReturn. Break and yield break both become loop.Stop() and
        /// share one `loop` parameter, which addParamForLoop keeps from being added twice. Yield
        /// return becomes a results.Push call template that receives its argument later.
        /// </summary>
        private void PrepareCopyNodes(LambdaExpression lambda, List<LoopKeyword> findedKeywords, 
                                     out List<LoopKeyword> keywords, out LanguageElementCollection replaceElements)
        {
            keywords = new List<LoopKeyword>();
            replaceElements = new LanguageElementCollection();
            bool addParamForLoop = false;
            if (IsKeyword(findedKeywords, LoopKeyword.Break))
            {
                keywords.Add(LoopKeyword.Break);
                LambdaImplicitlyTypedParam paramLambdaLoop = new LambdaImplicitlyTypedParam(STR_Loop);
                lambda.AddParameter(paramLambdaLoop);
                addParamForLoop = true;
                MethodCall replaceMethodCallLoop = ElementBuilder.BuildMethodCall(
                    STR_Loop + CodeRush.Language.PointerAccessOperator + STR_Stop);
                replaceElements.Add(replaceMethodCallLoop);
            }
            if (IsKeyword(findedKeywords, LoopKeyword.YieldBreak))
            {
                keywords.Add(LoopKeyword.YieldBreak);
                if (!addParamForLoop)
                {
                    LambdaImplicitlyTypedParam paramLambdaLoop = new LambdaImplicitlyTypedParam(STR_Loop);
                    lambda.AddParameter(paramLambdaLoop);
                }
                MethodCall replaceMethodCallLoop = ElementBuilder.BuildMethodCall(
                    STR_Loop + CodeRush.Language.PointerAccessOperator + STR_Stop);
                replaceElements.Add(replaceMethodCallLoop);
            }
            if (IsKeyword(findedKeywords, LoopKeyword.Continue))
            {
                keywords.Add(LoopKeyword.Continue);
                Return replaceReturnContinue = new Return();
                replaceElements.Add(replaceReturnContinue);
            }
            if (IsKeyword(findedKeywords, LoopKeyword.YieldReturn))
            {
                keywords.Add(LoopKeyword.YieldReturn);
                // The results name is wrapped with TextCommands.Link here, in the ConcurrentStack
                // declaration and in the final return, so all three occurrences carry the same
                // link command.
                string methodName = TextCommands.Link(STR_Results) + CodeRush.Language.PointerAccessOperator + STR_Push;
                MethodCall replaceMethodCallResults = ElementBuilder.BuildMethodCall(methodName);
                replaceElements.Add(replaceMethodCallResults);
            }
        }

        /// <summary>
        /// Basic counterpart of PrepareCopyNodes. It adds the ParallelState parameter to the
        /// delegate method instead of a lambda parameter, in the same keyword order and with the
        /// same single-parameter guard.
        /// </summary>
        private void PrepareCopyNodesForNext(Method method, List<LoopKeyword> findedKeywords,
                                           out List<LoopKeyword> keywords, out LanguageElementCollection replaceElements)
        {
            keywords = new List<LoopKeyword>();
            replaceElements = new LanguageElementCollection();
            bool addParamForLoop = false;
            if (IsKeyword(findedKeywords, LoopKeyword.Break))
            {
                keywords.Add(LoopKeyword.Break);
                Param paramAction = GetParallelStateParam();
                method.Parameters.Add(paramAction);
                addParamForLoop = true;
                MethodCall replaceMethodCallLoop = ElementBuilder.BuildMethodCall(
                   STR_Loop + CodeRush.Language.PointerAccessOperator + STR_Stop);
                replaceElements.Add(replaceMethodCallLoop);
            }
            if (IsKeyword(findedKeywords, LoopKeyword.YieldBreak))
            {
                keywords.Add(LoopKeyword.YieldBreak);
                if (!addParamForLoop)
                {
                    Param paramAction = GetParallelStateParam();
                    method.Parameters.Add(paramAction);
                }
                MethodCall replaceMethodCallLoop = ElementBuilder.BuildMethodCall(
                   STR_Loop + CodeRush.Language.PointerAccessOperator + STR_Stop);
                replaceElements.Add(replaceMethodCallLoop);
            }
            if (IsKeyword(findedKeywords, LoopKeyword.Continue))
            {
                keywords.Add(LoopKeyword.Continue);
                Return replaceReturnContinue = new Return();
                replaceElements.Add(replaceReturnContinue);
            }
            if (IsKeyword(findedKeywords, LoopKeyword.YieldReturn))
            {
                keywords.Add(LoopKeyword.YieldReturn);
                string methodName = TextCommands.Link(STR_Results) + CodeRush.Language.PointerAccessOperator + STR_Push;
                MethodCall replaceMethodCallResults = ElementBuilder.BuildMethodCall(methodName);
                replaceElements.Add(replaceMethodCallResults);
            }
        }

        /// <summary>
        /// Builds the C# lambda for Parallel.ForEach. For example, `foreach (var item in items)`
        /// gives a lambda with the single parameter `item`, plus `loop` when break or yield break
        /// occurs, and the rewritten body.
        /// </summary>
        private Expression GetSecondArgument(ForEach activeForEach, List<LoopKeyword> findedKeywords)
        {
            LanguageElement initializer = GetInitalizerForEach(activeForEach);
            if (initializer == null)
                return null;
            LambdaImplicitlyTypedParam paramLambda = new LambdaImplicitlyTypedParam(initializer.Name);
            LambdaExpression lambda = new LambdaExpression();
            lambda.AddParameter(paramLambda);
            List<LoopKeyword> appliedKeywords;
            LanguageElementCollection replaceElements;
            PrepareCopyNodes(lambda, findedKeywords, out appliedKeywords, out replaceElements);

            CopyNodesWithReplaceLoopKeywords(lambda, activeForEach.Nodes, replaceElements, appliedKeywords);
            return lambda;
        }

        /// <summary>
        /// Arguments are the cloned collection and then the delegate: an AddressOf reference for
        /// Basic, or a lambda for C#. If either is missing, an empty collection is returned.
        /// </summary>
        private ExpressionCollection GetArgumentsMethodCall(ForEach activeForEach, List<LoopKeyword> findedKeywords, bool isForEachNext)
        {
            ExpressionCollection ret = new ExpressionCollection();
            
            Expression collection = GetFirstArgument(activeForEach);
            if (collection == null)
                return ret;
            Expression functionForAction = isForEachNext ? GetArgumentDelegateMethodReference() : GetSecondArgument(activeForEach, findedKeywords);
            if (functionForAction == null)
                return ret;
            
            ret.Add(collection);
            ret.Add(functionForAction);
            return ret;
        }

        private LanguageElement GenerateParallelForEach(ForEach activeForEach, List<LoopKeyword> findedKeywords, bool isForEachNext)
        {
            string nameMethodCall = GetNameStaticMethodCall(STR_Parallel, STR_ForEach);
            MethodCall replaceMethodCall = ElementBuilder.BuildMethodCall(nameMethodCall);
            if (replaceMethodCall == null)
                return null;

            foreach (Expression argument in GetArgumentsMethodCall(activeForEach, findedKeywords, isForEachNext))
            {
                replaceMethodCall.AddArgument(argument);
            }
            return replaceMethodCall;
        }

        /// <summary>
        /// Chooses the element type of the results stack from the enclosing method's return type.
        /// The non-generic IEnumerable gives `object`, and IEnumerable&lt;string&gt; gives a clone
        /// of `string`. Any other return type, or a type-argument count other than one, gives null.
        /// </summary>
        private TypeReferenceExpression GetNameTypeArgument(ForEach activeForEach)
        {
            Method parentMethod = activeForEach.GetParentMethod();
            if (parentMethod == null)
                return null;
            TypeReferenceExpression typeRef = parentMethod.MemberTypeReference;
            if (typeRef == null)
                return null;
            ITypeElement type = typeRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (type == null)
                return null;
            if (type.FullName == STR_SystemCollectionsIEnumerable)
                return new TypeReferenceExpression("object");
            if (type.FullName == STR_SystemCollectionsGenericIEnumerable)
            {
                if(typeRef.TypeArguments == null || typeRef.TypeArguments.Count != 1)
                    return null;
                TypeReferenceExpression arg = typeRef.TypeArguments[0];
                if (arg == null)
                    return null;
                return arg.Clone() as TypeReferenceExpression;
            }
            return null;
        }

        /// <summary>
        /// Builds the declaration of the results variable, an implicitly typed variable holding a
        /// new ConcurrentStack of the element type. The caret and block-anchor commands surround
        /// the linked name. It returns null when the element type can't be found.
        /// </summary>
        private LanguageElement GenerateInitializerResult(ForEach activeForEach)
        {
            TypeReferenceExpressionCollection args = new TypeReferenceExpressionCollection();
            TypeReferenceExpression arg = GetNameTypeArgument(activeForEach);
            if (arg == null)
                return null;
            args.Add(arg);
            ObjectCreationExpression expression = new ObjectCreationExpression(
                new TypeReferenceExpression(STR_ConcurrentStack, args, SourceRange.Empty));
            return new ImplicitVariable(TextCommands.Caret + TextCommands.Link(STR_Results) + TextCommands.BlockAnchor, expression);
        }

        private LanguageElement GenerateReturnResults()
        {
            return new Return(new ElementReferenceExpression(TextCommands.Link(STR_Results)));
        }

        /// <summary>
        /// Clones the statements of the enclosing method that follow the loop, in order, so they
        /// can be re-emitted after the parallel call. The first clone that fails stops the copying.
        /// </summary>
        private void AddNodesAfterForEach(ForEach activeForEach, LanguageElementCollection newElements)
        {
            Method parentMethod = activeForEach.GetParentMethod();
            if (parentMethod == null)
                return;
            NodeList children = parentMethod.Nodes;
            if (children == null || children.Count == 0)
                return;
            bool addableNodes = false;
            foreach (LanguageElement node in children)
            {
                if (node == activeForEach)
                    addableNodes = true;
                else if (addableNodes == true)
                {
                    LanguageElement newNode = node.Clone() as LanguageElement;
                    if (newNode == null)
                        return;
                    newElements.Add(newNode);
                }
            }
        }

        /// <summary>
        /// Builds the replacement for an iterator loop in this order: the results declaration, the
        /// parallel call, the statements that followed the loop, and `return results`. For example,
        /// `foreach (var x in xs) yield return x * 2;` in a method returning IEnumerable&lt;int&gt;
        /// becomes roughly `var results = new ConcurrentStack&lt;int&gt;(); Parallel.ForEach(xs, x
        /// =&gt; results.Push(x * 2)); return results;`. If the element type is unknown the
        /// collection is returned empty.
        /// </summary>
        private LanguageElementCollection GetNewElementsReplaceForEach(ForEach activeForEach, LanguageElement parallelForEach)
        {
            LanguageElementCollection newElements = new LanguageElementCollection();
            LanguageElement initializerResults = GenerateInitializerResult(activeForEach);
            if (initializerResults == null)
                return newElements;
            LanguageElement returnResults = GenerateReturnResults();
            if (returnResults == null)
                return newElements;
            newElements.Add(initializerResults);
            newElements.Add(parallelForEach);
            AddNodesAfterForEach(activeForEach, newElements);
            newElements.Add(returnResults);
            return newElements;
        }

        /// <summary>
        /// Basic delegate method for a foreach. It looks for a unique name within the enclosing
        /// class, interface, struct or module, takes the loop variable as its first parameter, and
        /// has its parameters and keyword replacements set by PrepareCopyNodesForNext.
        /// </summary>
        private Method GetDelegateMethod(ForEach activeForEach, List<LoopKeyword> findedKeywords)
        {
            if (GetInitalizerForEach(activeForEach) == null)
                return null;
            _DelegateMethodName = NameCollision.GetUniqueNameInsideScope(activeForEach.GetParentClassInterfaceStructOrModule(), STR_DelegateMethod);
            Method delegateMethod = new Method(_DelegateMethodName);
            Param paramDelegateMethod = GetFirstParam(activeForEach);
            if (paramDelegateMethod == null)
                return null;

            delegateMethod.MethodType = MethodTypeEnum.Function;
            delegateMethod.Parameters.Add(paramDelegateMethod);
            List<LoopKeyword> appliedKeywords;
            LanguageElementCollection replaceElements;
            PrepareCopyNodesForNext(delegateMethod, findedKeywords, out appliedKeywords, out replaceElements);

            CopyNodesWithReplaceLoopKeywords(delegateMethod, activeForEach.Nodes, replaceElements, appliedKeywords);
            return delegateMethod;
        }

        /// <summary>
        /// Sequence for a foreach loop. Keywords are found once and shared by delegate and call
        /// generation. If the body yields, the text from the loop to the end of the enclosing
        /// method is replaced with the results sequence and two namespaces are imported; otherwise
        /// only the loop is replaced. The Basic delegate method is inserted last.
        /// </summary>
        private void ApplyRefactoringForEach(LanguageElement active, TextDocument textDocument)
        {
            ForEach activeForEach = active as ForEach;
            if (activeForEach == null)
                return;

            List<LoopKeyword> findedKeywords = FindLoopKeywords(activeForEach);

            LanguageElement callParallel = null;
            Method delegate_ForEach = null;
            if (CodeRush.Language.IsBasic)
            {
                delegate_ForEach = GetDelegateMethod(activeForEach, findedKeywords);
                if (delegate_ForEach == null)
                    return;
                callParallel = GenerateParallelForEach(activeForEach, findedKeywords, true);
            }
            else
            {
                callParallel = GenerateParallelForEach(activeForEach, findedKeywords, false);
            }
            if (callParallel == null)
                return;

            SourcePoint pointInsertDelegate = GetMethodInsertionPoint(activeForEach);
            pointInsertDelegate.BindToCode(textDocument);

            // The iterator form deletes through the end of the method, because
            // GetNewElementsReplaceForEach re-emits the trailing statements after the call and
            // ends with its own return.
            if (IsKeyword(findedKeywords, LoopKeyword.YieldReturn) ||
                IsKeyword(findedKeywords, LoopKeyword.YieldBreak))
            {
                LanguageElementCollection newElements = GetNewElementsReplaceForEach(activeForEach, callParallel);
                if (newElements == null || newElements.Count == 0)
                    return;

                List<string> namespaces = new List<string>();
                namespaces.Add(GetNamespace());
                namespaces.Add(STR_SystemThreadingCollections);
                ChangeDocument(activeForEach, newElements, textDocument, namespaces);
            }
            else
            {
                ChangeDocument(activeForEach, callParallel, textDocument, GetNamespace());
            }
            if (delegate_ForEach != null)
                AddDelegateMethod(pointInsertDelegate, delegate_ForEach, textDocument);
        }

        /// <summary>
        /// For example, a reference `numbers` becomes `numbers.AsParallel()`. The clone keeps the
        /// new call separate from the node being replaced.
        /// </summary>
        private MethodCallExpression GenerateCallAsParallel(ElementReferenceExpression activeElementReference)
        {
            ElementReferenceExpression newElement = activeElementReference.Clone() as ElementReferenceExpression;
            if (newElement == null)
                return null;
            return new MethodCallExpression(new MethodReferenceExpression(newElement, STR_AsParallel,
                                                                          SourceRange.Empty));
        }

        private void ApplyRefactoringAsParallel(LanguageElement active, TextDocument textDocument)
        {
            ElementReferenceExpression activeElementReference = active as ElementReferenceExpression;
            if (activeElementReference == null)
                return;

            MethodCallExpression callParallelAsParallel = GenerateCallAsParallel(activeElementReference);
            if (callParallelAsParallel == null)
                return;

            // An empty namespace name is passed here, so this path doesn't name a namespace to
            // import.
            ChangeDocument(activeElementReference, callParallelAsParallel, textDocument, string.Empty);
        }

        #endregion //Refactor General

        /// <summary>
        /// Builds the delegate method's first parameter from the loop variable of a For or ForEach.
        /// The variable's declaration is resolved, through the left side if the initializer is an
        /// assignment. Its type is then resolved and its namespace stripped. The result is null if
        /// any step fails.
        /// </summary>
        private Param GetFirstParam(LanguageElement loop)
        {
            LanguageElement initializer = null;
            if (loop is For)
            {
                initializer = GetInitializer((For)loop);
            }
            else if (loop is ForEach)
            {
                initializer = GetInitalizerForEach((ForEach)loop);
            }
            if (initializer == null)
                return null;
            IElement element = null;
            if (initializer is AssignmentExpression)
            {
                Expression left = ((AssignmentExpression)initializer).LeftSide;
                if (left == null)
                    return null;
                element = left.GetDeclaration();
            }
            else
            {
                element = initializer.GetDeclaration();
            }

            if (element == null)
                return null;
            string name = element.Name;
            ITypeElement type = ParserServices.SourceTreeResolver.ResolveElementType(element) as ITypeElement;
            if (type == null)
                return null;
            return new Param(CodeRush.Source.StripNamespace(type), name);
        }

        /// <summary>
        /// Appends a clone of each non-null node to the target element; nodes whose clone is not a
        /// LanguageElement are skipped.
        /// </summary>
        private void CopyNodes(LanguageElement element, NodeList nodes)
        {
            if (nodes != null)
            {
                foreach (LanguageElement node in nodes)
                {
                    if (node != null)
                    {
                        LanguageElement cloneNode = node.Clone() as LanguageElement;
                        if (cloneNode != null)
                        {
                            element.AddNode(cloneNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds a child list in place. Each child may expand into several nodes (a break
        /// becomes loop.Stop() plus a return), so the new list is collected first and then swapped
        /// in.
        /// </summary>
        private void ReplaceNodes(NodeList oldNodes, LanguageElementCollection replaceElements, List<LoopKeyword> keywords)
        {
            LanguageElementCollection newNodes = new LanguageElementCollection();
            foreach (LanguageElement node in oldNodes)
            {
                LanguageElementCollection replacenode = ReplaceLoopKeyWords(node, replaceElements, keywords);
                newNodes.AddRange(replacenode);
            }
            oldNodes.Clear();
            foreach (LanguageElement node in newNodes)
            {
                oldNodes.Add(node);
            }
        }

        /// <summary>
        /// Finds the replacement for one statement by walking the keyword list with its index and
        /// taking the element at the same index in replaceElements. Break and yield break also get
        /// a following return, so the delegate exits after stopping the loop. The same replacement
        /// object is added for every match; only the Push call is cloned, because each copy
        /// receives its own yielded argument.
        /// </summary>
        private LanguageElementCollection GetReplaceElements(LanguageElement node, 
            LanguageElementCollection replaceElements, List<LoopKeyword> keywords)
        {
            LanguageElementCollection elements = new LanguageElementCollection();
            Return returnInLambda = new Return();
            for (int iKeyword = 0; iKeyword < keywords.Count; iKeyword			= iKeyword		+ 1)
            {
                LoopKeyword keyword = keywords[iKeyword];
                switch (keyword)
                {
                    case LoopKeyword.Break:
                        if (node is Break)
                        {
                            elements.Add(replaceElements[iKeyword]);
                            elements.Add(returnInLambda);
                        }
                        break;
                    case LoopKeyword.Continue:
                        if (node is Continue)
                        {
                            elements.Add(replaceElements[iKeyword]);
                        }
                        break;
                    case LoopKeyword.YieldReturn:
                        if (node is YieldReturn)
                        {
                            Expression arg = ((YieldReturn)node).Expression;
                            MethodCall push = replaceElements[iKeyword].Clone() as MethodCall;
                            if (!(push == null) || !(arg == null))
                                push.AddArgument(arg);
                            elements.Add(push);
                        }
                        break;
                    case LoopKeyword.YieldBreak:
                        if (node is YieldBreak)
                        {
                            elements.Add(replaceElements[iKeyword]);
                            elements.Add(returnInLambda);
                        }
                        break;
                }
            }
            return elements;
        }

        /// <summary>
        /// Returns what one statement becomes. Nested for, foreach and while loops are kept
        /// unchanged, matching FindLoopKeywords. A keyword statement returns its replacements. Any
        /// other statement has its children rewritten in place and is returned itself. A null node
        /// gives an empty collection.
        /// </summary>
        private LanguageElementCollection ReplaceLoopKeyWords(LanguageElement node, 
            LanguageElementCollection replaceElements, List<LoopKeyword> keywords)
        {
            LanguageElementCollection retLineConstruct = new LanguageElementCollection();
            if (node == null)
                return retLineConstruct;
            if ((node is For) || (node is ForEach) || (node is While))
            {
                retLineConstruct.Add(node);
                return retLineConstruct;
            }
            LanguageElementCollection getElements = GetReplaceElements(node, replaceElements, keywords);
            if (!(getElements == null) && getElements.Count > 0)
                return getElements;
            NodeList children = node.Nodes;
            if (children == null || children.Count == 0)
            {
                retLineConstruct.Add(node);
                return retLineConstruct;
            }
            ReplaceNodes(children, replaceElements, keywords);
            retLineConstruct.Add(node);
            return retLineConstruct;
        }

        /// <summary>
        /// With no keywords to replace, a plain copy is made. Otherwise each node is cloned first
        /// and the replacement runs on the clone, because ReplaceNodes edits child lists in place
        /// and the original loop must stay as it is.
        /// </summary>
        private void CopyNodesWithReplaceLoopKeywords(LanguageElement element, NodeList nodes,
            LanguageElementCollection replaceElements, List<LoopKeyword> keywords)
        {
            if (keywords == null || keywords.Count == 0)
            {
                CopyNodes(element, nodes);
                return;
            }
            if (nodes != null)
            {
                foreach (LanguageElement node in nodes)
                {
                    if (node != null)
                    {
                        LanguageElement cloneNode = node.Clone() as LanguageElement;
                        LanguageElementCollection retLineConstruct = ReplaceLoopKeyWords(cloneNode, replaceElements, keywords);
                        foreach (LanguageElement returnElem in retLineConstruct)
                        {
                            element.AddNode(returnElem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Range from the start of the element to the end of the enclosing method's last statement.
        /// It is empty when the element is not in a method or the method has no nodes.
        /// </summary>
        private SourceRange GetDeleteRange(LanguageElement element)
        {
            Method parentMethod = element.GetParentMethod();
            if (parentMethod == null)
                return SourceRange.Empty;
            if (parentMethod.Nodes == null || parentMethod.NodeCount == 0)
                return SourceRange.Empty;
            LanguageElement lastNode = parentMethod.Nodes[parentMethod.NodeCount - 1] as LanguageElement;
            if (lastNode == null)
                return SourceRange.Empty;
            return new SourceRange(element.Range.Start, lastNode.Range.End);
        }

        /// <summary>
        /// Replacement used for iterator loops. It renders each element in turn, prefixes the caret
        /// command and trims the final line break, then deletes the range up to the method's end
        /// and inserts the text there. It then gathers every linked identifier inside the inserted
        /// range into a new list, clears the list the last found link belonged to, and declares
        /// each namespace given.
        /// </summary>
        private void ChangeDocument(LanguageElement oldElement, LanguageElementCollection newElements,
            TextDocument textDocument, List<string> namespaces)
        {
            //get total range of element
            SourceRange wholeDeleteRange = GetDeleteRange(oldElement);
            string newText = string.Empty;
            foreach (LanguageElement detail in newElements)
            {
                newText += CodeRush.Language.GenerateElement(detail);
            }
            newText = TextCommands.Caret + CodeRush.StrUtil.RemoveLastLineTerminator(newText);
            textDocument.DeleteText(wholeDeleteRange);
            SourceRange Range = CodeRush.TextExpansions.Insert(textDocument, wholeDeleteRange.Start, newText, false, true);
            ILinkedIdentifierStorage links = CodeRush.LinkedIdentifiers.GetStorage(textDocument);
            var list = links.NewList();
            ILinkedIdentifierList renamedList = null;
            foreach (var link in links.Find(Range))
            {
                SourceRange LinkRange = link.Range;
                renamedList = link.List;
                list.Add(LinkRange);
            }
            if (renamedList != null)
                renamedList.Clear();
            foreach (string name in namespaces)
            {
                CodeRush.Source.DeclareNamespaceReference(name);
            }
        }

        /// <summary>
        /// Single-element replacement: only the element's own range is deleted and the rendered
        /// text, prefixed with the caret command, is inserted at its start. Then the one namespace
        /// is declared.
        /// </summary>
        private void ChangeDocument(LanguageElement oldElement, LanguageElement newElement,
            TextDocument textDocument, string namespaceDeclared)
        {
            //get total range of element
            SourceRange wholeDeleteRange = oldElement.Range;
            string newText = CodeRush.Language.GenerateElement(newElement);
            newText = TextCommands.Caret + CodeRush.StrUtil.RemoveLastLineTerminator(newText);
            textDocument.DeleteText(wholeDeleteRange);
            CodeRush.TextExpansions.Insert(textDocument, wholeDeleteRange.Start, newText, false, true);
            CodeRush.Source.DeclareNamespaceReference(namespaceDeclared);
        }

        /// <summary>
        /// Dispatches on the mode chosen by the last availability check; ModeParallel.None does
        /// nothing.
        /// </summary>
        private void ApplyRefactoring(LanguageElement active, TextDocument textDocument)
        {
            switch (_Mode)
            {
                case ModeParallel.For:
                    ApplyRefactoringFor(active, textDocument);
                    break;
                case ModeParallel.ForEach:
                    ApplyRefactoringForEach(active, textDocument);
                    break;
                case ModeParallel.AsParallel:
                    ApplyRefactoringAsParallel(active, textDocument);
                    break;

                default:
                    break;
            }
        }

        private void rpConvertToParallel_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // The provider handles only Basic and C#, the two languages whose syntax the checks
            // above branch on.
            ea.Handled = CodeRush.Language.IsBasic || CodeRush.Language.IsCSharp;
        }

        /// <summary>
        /// Fields are reset before the ParallelHelper gate. When the gate fails, the handler
        /// returns early without touching _Mode or ea.Available. Otherwise the checks run in the
        /// order For, ForEach, AsParallel, and the first that matches sets the mode.
        /// </summary>
        private void rpConvertToParallel_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            InitializeFields();
            if (!ParallelHelper.IsAvailableParallelRefactorings(ea.Element, false))
                return;

            _Mode = ModeParallel.None;

            if (IsAvailableFor(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.Caret))
                _Mode = ModeParallel.For;
            else if (IsAvailableForEach(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.Caret))
                _Mode = ModeParallel.ForEach;
            else if (IsAvailableAsParallel(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.Caret))
                _Mode = ModeParallel.AsParallel;
            ea.Available = _Mode != ModeParallel.None;
        }

        private void rpConvertToParallel_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.Element, ea.TextDocument);
        }

        private void rpConvertToParallel_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea);
        }

        private string RemoveSelection(string text)
        {
            return text.Replace(TextCommands.Caret, string.Empty).Replace(TextCommands.BlockAnchor, string.Empty);
        }

        private SourceRange GetForPreviewRange(LanguageElement active)
        {
            For activeFor = active as For;
            if (activeFor == null)
                return SourceRange.Empty;
            return activeFor.Range;
        }

        /// <summary>
        /// With yield return and no yield break, the struck-through preview covers the loop through
        /// the end of the method, matching the text that GetForEachPreviewText builds. Otherwise it
        /// covers only the loop.
        /// </summary>
        private SourceRange GetForEachPreviewRange(LanguageElement active)
        {
            ForEach activeForEach = active as ForEach;
            if (activeForEach == null)
                return SourceRange.Empty;

            List<LoopKeyword> findedKeywords = FindLoopKeywords(active);
            if (IsKeyword(findedKeywords, LoopKeyword.YieldReturn) && !IsKeyword(findedKeywords, LoopKeyword.YieldBreak))
            {
                return GetDeleteRange(active);
            }
            return activeForEach.Range;
        }

        private SourceRange GetAsParallelPreviewRange(LanguageElement active)
        {
            ElementReferenceExpression activeElementReference = active as ElementReferenceExpression;
            if (activeElementReference == null)
                return SourceRange.Empty;
            return activeElementReference.Range;
        }

        private SourceRange GetPreviewRange(LanguageElement active)
        {
            switch (_Mode)
            {
                case ModeParallel.For:
                    return GetForPreviewRange(active);
                case ModeParallel.ForEach:
                    return GetForEachPreviewRange(active);
                case ModeParallel.AsParallel:
                    return GetAsParallelPreviewRange(active);
                default:
                    return SourceRange.Empty;
            }
        }

        /// <summary>
        /// For Basic the preview shows the call with an AddressOf reference built from the current
        /// _DelegateMethodName; the delegate method itself is not previewed.
        /// </summary>
        private string GetForPreviewText(LanguageElement active)
        {
            For activeFor = active as For;
            if (activeFor == null)
                return string.Empty;
            LanguageElement previewText = GenerateParallelFor(activeFor, CodeRush.Language.IsBasic);
            if (previewText == null)
                return string.Empty;
            string text = CodeRush.Language.GenerateElement(previewText);
            return CodeRush.StrUtil.RemoveLastLineTerminator(text);
        }

        /// <summary>
        /// Strips the caret and block-anchor commands and the two further marker strings given
        /// literally in the call, so the preview shows plain code.
        /// </summary>
        private string RemoveSelectAndLinks(string text)
        {
            return text.Replace(TextCommands.Caret, string.Empty).Replace(TextCommands.BlockAnchor, string.Empty).Replace("�Link(", string.Empty).Replace(")�", string.Empty);
        }

        /// <summary>
        /// With yield return, the preview shows the whole sequence (results declaration, call,
        /// trailing statements, return); otherwise just the Parallel.ForEach call.
        /// </summary>
        private string GetForEachPreviewText(LanguageElement active)
        {
            ForEach activeForEach = active as ForEach;
            if (activeForEach == null)
                return string.Empty;

            List<LoopKeyword> findedKeywords = FindLoopKeywords(activeForEach);
            LanguageElement previewText = GenerateParallelForEach(activeForEach, findedKeywords, CodeRush.Language.IsBasic);
            if (previewText == null)
                return string.Empty;
            string text = string.Empty;
            if (IsKeyword(findedKeywords, LoopKeyword.YieldReturn))
            {
                LanguageElementCollection newElements = GetNewElementsReplaceForEach(activeForEach, previewText);
                foreach (LanguageElement element in newElements)
                {
                    text += CodeRush.Language.GenerateElement(element);
                }
            }
            else
            {
                text += CodeRush.Language.GenerateElement(previewText);
            }
            text = CodeRush.StrUtil.RemoveLastLineTerminator(text);
            text = RemoveSelectAndLinks(text);
            return text;
        }

        private string GetAsParallelPreviewText(LanguageElement active)
        {
            ElementReferenceExpression activeElementReference = active as ElementReferenceExpression;
            if (activeElementReference == null)
                return string.Empty;
            MethodCallExpression previewText = GenerateCallAsParallel(activeElementReference);
            if (previewText == null)
                return string.Empty;
            string text = CodeRush.Language.GenerateElement(previewText);
            return CodeRush.StrUtil.RemoveLastLineTerminator(text);
        }

        private string GetPreviewText(LanguageElement active)
        {
            switch (_Mode)
            {
                case ModeParallel.For:
                    return GetForPreviewText(active);
                case ModeParallel.ForEach:
                    return GetForEachPreviewText(active);
                case ModeParallel.AsParallel:
                    return GetAsParallelPreviewText(active);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Shows the generated text at the top line of the range and strikes through the range.
        /// Nothing is shown if either the text or the range is empty.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea)
        {
            LanguageElement active = ea.Element;
            TextView tv = ea.TextView;
            SourceRange range = GetPreviewRange(active);
            string text = GetPreviewText(active);
            if (string.IsNullOrEmpty(text) || range.IsEmpty)
                return;
            ea.AddCodePreview(range.Top, text);
            ea.AddStrikethrough(range);
        }

        /// <summary>
        /// Fetched from the active language on first use after each reset, so generated code
        /// follows the language of the current file.
        /// </summary>
        public ElementBuilder ElementBuilder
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
        /// InitializeComponent creates the refactoring provider and attaches the four handlers;
        /// LoadUserInterfaceText then replaces the designer's name and description with the UI
        /// texts.
        /// </summary>
        public ConvertToParallelPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            rpConvertToParallel.DisplayName = ConvertToParallel.Name;
            rpConvertToParallel.Description = ConvertToParallel.Description;
        }
    }
}
