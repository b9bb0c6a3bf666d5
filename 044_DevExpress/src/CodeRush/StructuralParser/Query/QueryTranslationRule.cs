/*
 * Shared base for rules that rewrite query-syntax trees into extension-method calls with lambda
 * arguments; subclasses implement Supports and Execute and build their output with the protected
 * helpers. CreateExtensionMethodCallExpression turns a source into a qualifier and wraps it in a
 * method call that callers then fill with AddArgument. CreateLambdaExpression takes a fresh lambda
 * from LambdaFunctionExpressionHelper and attaches parameters and a body. The
 * FormAnonymousTypeIfNeeded overloads reduce a list of names, references or declarations to one
 * expression or an anonymous object creation, and into targets pass through ProcessIntoTargets,
 * ProcessIntoTarget and CreateInitializerFromIntoTarget to become member initializers.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser.Query
{
    /// <summary>
    /// Creates lambda nodes whose ranges differ from each other by drawing on one counter that
    /// every caller shares.
    /// </summary>
    internal sealed class LambdaFunctionExpressionHelper
    {
        /// <summary>
        /// Static and private, and changed only in CreateLambdaFunction, so it keeps counting
        /// across every rule and translator; the n-th lambda created gets the range (n, n).
        /// </summary>
        private static int _CurrentLambdaFunctionIndex = 0;

        internal static LambdaFunctionExpression CreateLambdaFunction()
        {
            // Incremented before use, so the first lambda gets (1, 1) and no lambda gets (0, 0).
            _CurrentLambdaFunctionIndex++;

            // Don't change these lines!
            // These lines will create unique Range for Lambda Function Expression.
            var range = new SourceRange(_CurrentLambdaFunctionIndex, _CurrentLambdaFunctionIndex);
            var lambdaFunction = new LambdaFunctionExpression();
            lambdaFunction.SetRange(range);

            return lambdaFunction;
        }
    }

    public abstract class QueryTranslationRule : ISourceTreeModificationRule
    {
        /// <summary>
        /// Set once in the constructor and read through Translator; SelectRule uses it for the
        /// select simplification setting and for the iterator binder.
        /// </summary>
        private QueryExpressionTranslator _Translator;
        public QueryTranslationRule(QueryExpressionTranslator translator)
        {
            _Translator = translator;
        }

        /// <summary>
        /// True only for Visual Basic code, only when the cloned qualifier has a non-empty range,
        /// and only for Select, Where and OrderBy. In that case the caller wraps the qualifier as a
        /// queryable collection reference that carries the element type.
        /// </summary>
        private bool CanCreateQueryableCollectionReferenceExpression(Expression expression, Expression qualifier, string name)
        {
            if (ParserServices.IsInVisualBasic(expression))
            {
                if (qualifier.Range.IsEmpty == false)
                    return name == "Select" || name == "Where" || name == "OrderBy";
            }

            return false;
        }

        /// <summary>
        /// A null source gives a null qualifier; otherwise the method works on the result of Clone
        /// rather than on the source node. With addParens set, a source cs becomes (cs), and a
        /// source that is already parenthesized is not wrapped a second time.
        /// </summary>
        private Expression CreateExtensionMethodQualifier(Expression expression, string name, TypeReferenceExpression type, bool addParens)
        {
            if (expression == null)
                return null;

            Expression qualifier = expression.Clone() as Expression;
            if (CanCreateQueryableCollectionReferenceExpression(expression, qualifier, name))
                qualifier = new QueryableCollectionReferenceExpression(qualifier, type);
            if (addParens && !(qualifier is ParenthesizedExpression))
                qualifier = new ParenthesizedExpression(qualifier);

            return qualifier;
        }

        /// <summary>
        /// Scans only the direct entries of the list, not their children, and gives false for a
        /// null or empty list.
        /// </summary>
        private bool Contains(NodeList nodes, LanguageElementType elementType)
        {
            if (nodes == null || nodes.Count == 0)
                return false;

            int nodesCount = nodes.Count;
            for (int i = 0; i < nodesCount; i++)
            {
                LanguageElement node = nodes[i] as LanguageElement;
                if (node != null && node.ElementType == elementType)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing for a null creation; AddDetailNodeIfNeeded keeps the initializer from being
        /// registered twice as a detail node.
        /// </summary>
        private void SetObjectInitializer(ObjectCreationExpression objectCreation, ObjectInitializerExpression objectInitializer)
        {
            if (objectCreation == null)
                return;

            objectCreation.ObjectInitializer = objectInitializer;
            AddDetailNodeIfNeeded(objectCreation, objectInitializer);
        }

        /// <summary>
        /// Converts one member of a multi-member anonymous type. Strings and in expressions become
        /// references by name, and a query ident with an expression becomes "Name = cloned
        /// expression". Any other expression is cloned, and any other object gives null, which the
        /// caller drops.
        /// </summary>
        private Expression GetInitializer(Object obj)
        {
            if (obj == null)
                return null;
            else if (obj is string)
                return new ElementReferenceExpression((string)obj);
            else if (obj is InExpression)
            {
                InExpression inExpr = (InExpression)obj;
                return new ElementReferenceExpression(inExpr.QueryIdent.Name, inExpr.QueryIdent.NameRange);
            }
            else if (obj is QueryIdent)
            {
                QueryIdent union = (QueryIdent)obj;
                if (union.Expression == null)
                    return new ElementReferenceExpression(union.Name, union.NameRange);

                Expression expression = union.Expression.Clone() as Expression;
                MemberInitializerExpression memberInitializer = new MemberInitializerExpression();
                memberInitializer.Name = union.Name;
                memberInitializer.Value = expression;
                memberInitializer.NameRange = union.NameRange;
                AddDetailNodeIfNeeded(memberInitializer, expression);

                return memberInitializer;
            }
            else if (obj is Expression)
            {
                Expression expr = (Expression)obj;
                return expr.Clone() as Expression;
            }

            return null;
        }

        /// <summary>
        /// Handles the same cases as GetInitializer, except that a query ident with an expression
        /// yields only the cloned expression with no member name. This suits the single-element
        /// case, where no anonymous type is built.
        /// </summary>
        private Expression GetInitializerExpression(Object obj)
        {
            if (obj == null)
                return null;
            else if (obj is string)
                return new ElementReferenceExpression((string)obj);
            else if (obj is InExpression)
            {
                InExpression inExpr = (InExpression)obj;
                return new ElementReferenceExpression(inExpr.QueryIdent.Name, inExpr.QueryIdent.NameRange);
            }
            else if (obj is QueryIdent)
            {
                QueryIdent union = (QueryIdent)obj;
                if (union.Expression == null)
                    return new ElementReferenceExpression(union.Name, union.NameRange);

                return union.Expression.Clone() as Expression;
            }
            else if (obj is Expression)
            {
                Expression expr = (Expression)obj;
                return expr.Clone() as Expression;
            }

            return null;
        }

        /// <summary>
        /// Collects references to the range variables of every in expression of each from clause
        /// and of every let declaration, in clause order. Other clauses add nothing, and a null
        /// query yields an empty collection.
        /// </summary>
        private LanguageElementCollection GetControlVariablesFromQuery(QueryExpression query)
        {
            LanguageElementCollection controlVars = new LanguageElementCollection();
            if (query == null)
                return controlVars;

            int count = query.DetailNodeCount;
            for (int i = 0; i < count; i++)
            {
                LanguageElement node = query.DetailNodes[i] as LanguageElement;
                if (node == null)
                    continue;

                if (node is FromExpression)
                {
                    FromExpression fromExpression = (FromExpression)node;
                    for (int j = 0; j < fromExpression.InExpressions.Count; j++)
                    {
                        InExpression inExpression = fromExpression.InExpressions[j] as InExpression;
                        if (inExpression != null && inExpression.QueryIdent != null)
                            controlVars.Add(new ElementReferenceExpression(inExpression.QueryIdent.Name));
                    }
                }
                else if (node is LetExpression)
                {
                    LetExpression letExpression = (LetExpression)node;
                    for (int j = 0; j < letExpression.Declarations.Count; j++)
                    {
                        QueryIdent declaration = letExpression.Declarations[j] as QueryIdent;
                        if (declaration != null)
                            controlVars.Add(new ElementReferenceExpression(declaration.Name));
                    }
                }
            }
            return controlVars;
        }

        /// <summary>
        /// For a query ident the aggregate or property is its Expression, which may be null; any
        /// other element is returned unchanged.
        /// </summary>
        private LanguageElement GetAggregateFunctionOrProperty(LanguageElement intoTarget)
        {
            if (intoTarget == null)
                return null;
            if (intoTarget is QueryIdent)
            {
                QueryIdent ident = (QueryIdent)intoTarget;
                return ident.Expression;
            }
            return intoTarget;
        }

        /// <summary>
        /// Builds "Name = initializer" named after the into target, with a qualifier that is never
        /// parenthesized here. When no initializer can be made, the member is created without a
        /// value.
        /// </summary>
        private LanguageElement ProcessIntoTarget(Expression qualifier, TypeReferenceExpression lambdaParamType,
            string lambdaParamName, SourceRange lambdaParamNameRange, LanguageElement intoTarget)
        {
            if (intoTarget == null)
                return null;

            Expression initializer = CreateInitializerFromIntoTarget(
                qualifier, lambdaParamType, lambdaParamName, lambdaParamNameRange, intoTarget, false);

            MemberInitializerExpression memberInit = new MemberInitializerExpression();
            memberInit.Name = intoTarget.Name;
            memberInit.NameRange = intoTarget.NameRange;
            if (initializer != null)
            {
                memberInit.Value = initializer;
                AddDetailNodeIfNeeded(memberInit, initializer);
            }

            return memberInit;
        }


        /// <summary>
        /// Copies only the name, name range and range of the into target; its expression and type
        /// are not carried over, so the new ident is a bare range variable.
        /// </summary>
        protected QueryIdent CreateQueryIdent(IntoExpression intoExpression)
        {
            if (intoExpression == null)
                return null;

            QueryIdent intoTarget = intoExpression.IntoTarget;
            if (intoTarget == null)
                return null;

            string name = intoTarget.Name;
            SourceRange nameRange = intoTarget.NameRange;
            SourceRange range = intoTarget.Range;

            QueryIdent queryIdent = new QueryIdent(name);
            queryIdent.SetRange(range);
            queryIdent.NameRange = nameRange;

            return queryIdent;
        }

        /// <summary>
        /// A null ident does not count as empty.
        /// </summary>
        private bool IsEmptyQueryIdent(QueryIdent queryIdent)
        {
            if (queryIdent == null)
                return false;

            return queryIdent.Expression == null;
        }

        /// <summary>
        /// False only when there is exactly one target and it is either a plain element reference
        /// or a query ident without an expression. For example "select x" needs no interpretation,
        /// while "select x.A" and "select x, y" do.
        /// </summary>
        protected bool NeedInterpretSelector(LanguageElementCollection selectorTargets)
        {
            if (selectorTargets.Count != 1)
                return true;

            LanguageElement element = selectorTargets[0];

            return !(element is ElementReferenceExpression) && !IsEmptyQueryIdent(element as QueryIdent);
        }

        /// <summary>
        /// True only when the query is a single from clause with exactly one in expression.
        /// </summary>
        protected bool HasSingleInExpression(QueryExpression sql)
        {
            if (sql == null || sql.DetailNodeCount != 1)
                return false;

            FromExpression from = sql.DetailNodes[0] as FromExpression;
            return from != null && from.InExpressions.Count == 1;
        }
        /// <summary>
        /// Looks one level deep, in both the detail nodes and the nodes of the element.
        /// </summary>
        protected bool Contains(LanguageElement element, LanguageElementType elementType)
        {
            if (element == null)
                return false;

            return Contains(element.DetailNodes, elementType) || Contains(element.Nodes, elementType);
        }
        /// <summary>
        /// Only members expose a declared type; any other element yields null.
        /// </summary>
        protected TypeReferenceExpression GetDeclarationType(LanguageElement e)
        {
            if (e is Member)
                return ((Member)e).MemberTypeReference;
            else
                return null;
        }
        /// <summary>
        /// Besides the type test, requires the element type tag to be FromExpression and at least
        /// one in expression.
        /// </summary>
        protected bool FromExpressionIsValid(FromExpression fromExpr)
        {
            return fromExpr != null && fromExpr.ElementType == LanguageElementType.FromExpression &&
                fromExpr.InExpressions != null && fromExpr.InExpressions.Count > 0;
        }

        /// <summary>
        /// Ignores null arguments and skips a node that is already present, so repeated calls for
        /// the same pair add the node once.
        /// </summary>
        protected void AddDetailNodeIfNeeded(LanguageElement parent, LanguageElement node)
        {
            if (parent == null || node == null)
                return;
            NodeList nodes = parent.DetailNodes;
            if (!nodes.Contains(node))
                parent.AddDetailNode(node);
        }

        protected MethodCallExpression CreateExtensionMethodCallExpression(InExpression inExpression,
            string name, SourceRange nameRange, params TypeReferenceExpression[] typeArguments)
        {
            // The source and element type come from the InExpression, and the caller's nameRange
            // is passed on to the method reference.
            Expression source = (inExpression == null) ? null : inExpression.Expression;
            // A null in expression, or one without a query ident, gives no element type.
            TypeReferenceExpression type = (inExpression == null || inExpression.QueryIdent == null)
                ? null : inExpression.QueryIdent.MemberTypeReference;

            return CreateExtensionMethodCallExpression(source, name, type, nameRange, typeArguments);
        }

        /// <summary>
        /// Defaults the element type to null. Every overload ends in the six-argument version, and
        /// only the overloads that take addParens can turn parentheses off; the rest pass true.
        /// </summary>
        protected MethodCallExpression CreateExtensionMethodCallExpression(Expression source, string name,
            SourceRange nameRange, params TypeReferenceExpression[] typeArguments)
        {
            return CreateExtensionMethodCallExpression(source, name, null, nameRange, typeArguments);
        }

        protected MethodCallExpression CreateExtensionMethodCallExpression(Expression source, string name,
            TypeReferenceExpression type, SourceRange nameRange, params TypeReferenceExpression[] typeArguments)
        {
            return CreateExtensionMethodCallExpression(source, name, type, nameRange, true, typeArguments);
        }

        protected MethodCallExpression CreateExtensionMethodCallExpression(Expression source, string name, SourceRange nameRange,
            bool addParens, params TypeReferenceExpression[] typeArguments)
        {
            return CreateExtensionMethodCallExpression(source, name, null, nameRange, addParens, typeArguments);
        }

        /// <summary>
        /// The qualifier becomes both the method reference's qualifier and its node, type arguments
        /// go to TypeArguments and to the detail nodes, and the reference becomes both the target
        /// and the node of the call. For source cs, name "Where" and addParens set, the result is
        /// (cs).Where() with no arguments, and callers add arguments afterwards with AddArgument.
        /// </summary>
        protected MethodCallExpression CreateExtensionMethodCallExpression(Expression source, string name,
            TypeReferenceExpression type, SourceRange nameRange, bool addParens, params TypeReferenceExpression[] typeArguments)
        {
            Expression qualifier = CreateExtensionMethodQualifier(source, name, type, addParens);
            MethodReferenceExpression methodReference = new MethodReferenceExpression(qualifier, name, nameRange);
            methodReference.AddNode(qualifier);
            if (typeArguments != null && typeArguments.Length > 0)
            {
                for (int i = 0; i < typeArguments.Length; i++)
                {
                    TypeReferenceExpression paramType = typeArguments[i];
                    methodReference.TypeArguments.Add(paramType);
                    AddDetailNodeIfNeeded(methodReference, paramType);
                }
            }

            MethodCallExpression methodCall = new MethodCallExpression(methodReference);
            methodCall.AddNode(methodReference);
            return methodCall;
        }

        /// <summary>
        /// The initializer expression is also registered as a detail node of the declaration.
        /// </summary>
        protected QueryIdent CreateDeclaration(TypeReferenceExpression decType, string name, SourceRange nameRange, Expression expr)
        {
            QueryIdent decl = new QueryIdent();
            decl.MemberTypeReference = decType;
            decl.Name = name;
            decl.NameRange = nameRange;
            decl.Expression = expr;
            AddDetailNodeIfNeeded(decl, expr);

            return decl;
        }
        /// <summary>
        /// Both the ident and the source expression are registered as detail nodes, with nulls
        /// skipped.
        /// </summary>
        protected InExpression CreateInExpression(QueryIdent ident, Expression expression)
        {
            InExpression inExpression = new InExpression();
            inExpression.QueryIdent = ident;
            AddDetailNodeIfNeeded(inExpression, ident);
            inExpression.Expression = expression;
            AddDetailNodeIfNeeded(inExpression, expression);
            return inExpression;
        }
        /// <summary>
        /// A null value leaves the member without a value.
        /// </summary>
        protected MemberInitializerExpression CreateMemberInitializerExpression(string name, SourceRange nameRange, Expression value)
        {
            MemberInitializerExpression memberInitializer = new MemberInitializerExpression();
            memberInitializer.Name = name;
            memberInitializer.NameRange = nameRange;
            if (value != null)
            {
                memberInitializer.Value = value;
                AddDetailNodeIfNeeded(memberInitializer, value);
            }
            return memberInitializer;
        }
        protected LambdaExpression CreateLambdaExpression(TypeReferenceExpression paramType, string paramName, SourceRange paramNameRange, Expression expr)
        {
            return CreateLambdaExpression(paramType, paramName, paramNameRange, expr, false);
        }

        /// <summary>
        /// Without a type the parameter is implicitly typed, as in "c =&gt; ..."; with a type it is
        /// declared explicitly.
        /// </summary>
        protected Param CreateLambdaParameter(string name, TypeReferenceExpression type, SourceRange nameRange) 
        {                        
            if (type == null)
                return new LambdaImplicitlyTypedParam(name) { NameRange = nameRange };
            else
            {
                Param param = new Param(name) { NameRange = nameRange };
                param.SetMemberTypeReference(type);
                return param;
            }
        }

        /// <summary>
        /// A null paramName yields a parameterless lambda. When isAggregare is set and the body is
        /// only a reference whose name matches the parameter's exactly, including case, the body
        /// becomes "param &gt; 0", so parameter x with argument x gives x =&gt; x &gt; 0. Otherwise
        /// expr itself becomes the body, and a null expr leaves the lambda without a body.
        /// </summary>
        protected LambdaExpression CreateLambdaExpression(TypeReferenceExpression paramType, string paramName,
            SourceRange paramNameRange, Expression expr, bool isAggregare)
        {
            LambdaExpression lambdaExpr = LambdaFunctionExpressionHelper.CreateLambdaFunction();
            if (paramName != null)
            {
                Param param = CreateLambdaParameter(paramName, paramType, paramNameRange);
                lambdaExpr.AddParameter(param);
            }

            ElementReferenceExpression reference = expr as ElementReferenceExpression;
            if (isAggregare && reference != null && paramName != null &&
                String.Compare(reference.Name, paramName, false) == 0)
            {
                PrimitiveExpression zero = new PrimitiveExpression("0");
                zero.PrimitiveType = PrimitiveType.Integer;
                RelationalOperation relation = new RelationalOperation(
                    new ElementReferenceExpression(paramName), RelationalOperator.Greater, zero);
                lambdaExpr.AddNode(relation);
            }
            else if (expr != null)
                lambdaExpr.AddNode(expr);

            return lambdaExpr;

        }

        /// <summary>
        /// paramTypes and paramNameRanges are indexed in step with paramNames, so each needs at
        /// least as many entries. The body comes from declarations when these are given, otherwise
        /// from the parameter names: one parameter x with null declarations gives x =&gt; x, and
        /// two parameters x and y give a lambda returning new { x, y }.
        /// </summary>
        protected LambdaExpression CreateLambdaExpression(TypeReferenceExpression[] paramTypes, string[] paramNames,
            SourceRange[] paramNameRanges, LanguageElementCollection declarations)
        {
            LambdaExpression lambdaExpr = LambdaFunctionExpressionHelper.CreateLambdaFunction();
            if (paramNames != null)
            {
                for (int i = 0; i < paramNames.Length; i++)
                {
                    TypeReferenceExpression type = paramTypes[i];
                    Param param = CreateLambdaParameter(paramNames[i], paramTypes[i], paramNameRanges[i]);
                    lambdaExpr.AddParameter(param);
                }
            }

            Expression expressionStatement = null;
            if (declarations != null)
                expressionStatement = FormAnonymousTypeIfNeeded(declarations);
            else
                expressionStatement = FormAnonymousTypeIfNeeded(paramNames, paramNameRanges);

            if (expressionStatement != null)
                lambdaExpr.AddNode(expressionStatement);

            return lambdaExpr;
        }

        /// <summary>
        /// Turns a query's range variables into one reference or an anonymous object; for example,
        /// from a in xs from b in ys gives new { a, b }.
        /// </summary>
        protected Expression FormAnonymousTypeIfNeeded(QueryExpression query)
        {
            if (query == null)
                return null;
            LanguageElementCollection args = GetControlVariablesFromQuery(query);
            return FormAnonymousTypeIfNeeded(args);
        }

        protected Expression FormAnonymousTypeIfNeeded(SelectExpression selectExpr)
        {
            if (selectExpr == null)
                return null;
            return FormAnonymousTypeIfNeeded(selectExpr.ReturnedElements);
        }

        /// <summary>
        /// Each into target first becomes a member initializer, so the result is either that lone
        /// initializer or an anonymous object built from all of them.
        /// </summary>
        protected Expression FormAnonymousTypeIfNeeded(Object qualifier,
            TypeReferenceExpression lambdaParamType, string lambdaParamName,
            SourceRange lambdaParamNameRange, LanguageElementCollection intoTargets)
        {
            LanguageElement[] unions = ProcessIntoTargets(
                qualifier, lambdaParamType, lambdaParamName, lambdaParamNameRange, intoTargets);
            return FormAnonymousTypeIfNeeded(unions);
        }

        /// <summary>
        /// A null collection gives null here, whereas the object array overload gives an empty
        /// object creation.
        /// </summary>
        protected Expression FormAnonymousTypeIfNeeded(LanguageElementCollection declarations)
        {
            if (declarations == null)
                return null;

            LanguageElement[] array = new LanguageElement[declarations.Count];
            declarations.CopyTo(array, 0);

            return FormAnonymousTypeIfNeeded(array);
        }

        /// <summary>
        /// Null arrays, or arrays of different lengths, give null.
        /// </summary>
        protected Expression FormAnonymousTypeIfNeeded(string[] paramNames, SourceRange[] paramNameRanges)
        {
            if (paramNames == null || paramNameRanges == null || paramNames.Length != paramNameRanges.Length)
                return null;

            int length = paramNames.Length;
            LanguageElement[] array = new LanguageElement[length];
            for (int i = 0; i < length; i++)
                array[i] = new ElementReferenceExpression(paramNames[i], paramNameRanges[i]);

            return FormAnonymousTypeIfNeeded(array);
        }

        /// <summary>
        /// Null or empty input gives an object creation with no type and no initializer. A single
        /// declaration gives only its expression, with no anonymous type. Two or more give an
        /// anonymous object with one initializer each, dropping any that GetInitializer cannot
        /// convert; for example, ["x", "y"] gives new { x, y }.
        /// </summary>
        protected Expression FormAnonymousTypeIfNeeded(object[] declarations)
        {
            ObjectCreationExpression objectCreation = new ObjectCreationExpression((TypeReferenceExpression)null);

            if (declarations == null || declarations.Length == 0)
                return objectCreation;

            if (declarations.Length == 1)
                return GetInitializerExpression(declarations[0]);

            ObjectInitializerExpression objectInitializer = new ObjectInitializerExpression();
            if (declarations != null)
            {
                for (int i = 0; i < declarations.Length; i++)
                {
                    Expression initializer = GetInitializer(declarations[i]);
                    if (initializer != null)
                        objectInitializer.AddInitializer(initializer);
                }
            }
            SetObjectInitializer(objectCreation, objectInitializer);

            return objectCreation;
        }

        /// <summary>
        /// A source that is not a call becomes a member access on the qualifier, unless the
        /// qualifier's name matches the source's name ignoring case. A call is rebuilt as an
        /// extension call on the qualifier, with each argument turned into an aggregate lambda.
        /// With qualifier g, target Key gives g.Key and target g gives g; Sum(x) with lambda
        /// parameter x and no parentheses gives g.Sum(x =&gt; x &gt; 0).
        /// </summary>
        protected Expression CreateInitializerFromIntoTarget(Expression qualifier, TypeReferenceExpression lambdaParamType,
            string lambdaParamName, SourceRange lambdaParamNameRange, LanguageElement intoTarget, bool addParens)
        {
            if (intoTarget == null)
                return null;

            LanguageElement initializerSource = GetAggregateFunctionOrProperty(intoTarget);
            if (initializerSource == null)
                return null;

            if (initializerSource is MethodCallExpression == false)
            {
                if (qualifier != null && String.Compare(qualifier.Name, initializerSource.Name, true) == 0)
                    return new ElementReferenceExpression(initializerSource.Name, initializerSource.NameRange);
                else
                    return new QualifiedElementReference(qualifier, initializerSource.Name, initializerSource.NameRange);
            }

            MethodCallExpression methodCall = (MethodCallExpression)initializerSource;
            MethodCallExpression extensionMethodCall = CreateExtensionMethodCallExpression(qualifier,
                methodCall.Name, methodCall.NameRange, addParens);

            int count = methodCall.ArgumentsCount;
            for (int i = 0; i < count; i++)
            {
                LambdaExpression lambdaExpr = CreateLambdaExpression(lambdaParamType,
                    lambdaParamName, lambdaParamNameRange, methodCall.Arguments[i], true);
                extensionMethodCall.AddArgument(lambdaExpr);
            }

            return extensionMethodCall;
        }

        /// <summary>
        /// A string qualifier becomes a reference by that name and an expression is used as it is;
        /// anything else leaves the qualifier null. Targets that yield null are dropped, and the
        /// order of the rest is kept.
        /// </summary>
        protected LanguageElement[] ProcessIntoTargets(Object qualifier,
            TypeReferenceExpression lambdaParamType, string lambdaParamName,
            SourceRange lambdaParamNameRange, LanguageElementCollection intoTargets)
        {
            ArrayList unions = new ArrayList();

            Expression source = null;
            if (qualifier is string)
                source = new ElementReferenceExpression((string)qualifier);
            else if (qualifier is Expression)
                source = (Expression)qualifier;

            if (intoTargets != null)
            {
                int cnt = intoTargets.Count;
                for (int i = 0; i < cnt; i++)
                {
                    LanguageElement intoTarget = intoTargets[i];
                    LanguageElement union = ProcessIntoTarget(
                        source, lambdaParamType, lambdaParamName, lambdaParamNameRange, intoTarget);

                    if (union != null)
                        unions.Add(union);
                }
            }
            return (LanguageElement[])unions.ToArray(typeof(LanguageElement));
        }

        public QueryExpressionTranslator Translator
        {
            get { return _Translator; }
        }
        public SourceTreeEnumerationMode EnumerationMode
        {
            get { return SourceTreeEnumerationMode.MultiRecursivePass; }
        }

       public abstract bool Supports(LanguageElement element);
       public abstract LanguageElement Execute(LanguageElement element);
    }
}
