/*
 * Supports type inference for lambdas, anonymous methods and method groups over the structural
 * source tree, plus a resolver for properties of a VB-style My Forms class. TypeInferenceHelper
 * classifies expressions, pulls parameter and return types out of lambdas and delegates, and
 * resolves them through an ISourceTreeResolver. When no resolver is passed,
 * ParserServices.SourceTreeResolver is used. Lambdas are activated by reducing and cloning them
 * and then giving each parameter a resolve point for the matching delegate parameter type.
 * Activated lambdas and lambda return types are cached in a ResolvingCache when one is available.
 * TypeInferenceResult and TypeVariableContext are plain holders for inference state;
 * MyFormsResolver synthesizes a property when a form class with the requested name exists in the
 * project.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser
{
    /// <summary>
    /// NodeList that also exposes the ITypeReferenceExpressionCollection view; the collections
    /// built by the helper methods below are of this type.
    /// </summary>
    internal class ITypeReferenceExpressionCollectionImpl : NodeList, ITypeReferenceExpressionCollection
    {
        /// <summary>
        /// Overridden so that base NodeList operations that need a fresh list produce this same
        /// type, keeping the typed interface available.
        /// </summary>
        protected override NodeList CreateInstance()
        {
            return new ITypeReferenceExpressionCollectionImpl();
        }

        #region ITypeReferenceExpressionCollection Members

        int ITypeReferenceExpressionCollection.IndexOf(ITypeReferenceExpression t)
        {
            return IndexOf(t);
        }

        /// <summary>
        /// Uses an "as" cast, so a node at that index that is not a type reference yields null
        /// instead of throwing.
        /// </summary>
        ITypeReferenceExpression ITypeReferenceExpressionCollection.this[int index]
        {
            get { return this[index] as ITypeReferenceExpression; }
        }

        #endregion
    }

    /// <summary>
    /// Static-only helper; the private constructor prevents instances.
    /// </summary>
    public sealed class TypeInferenceHelper
    {

        #region Constants

        /// <summary>
        /// Names passed to resolver.ResolveType when wrapping async lambda results; the backtick-1
        /// suffix is the CLR metadata form of a generic type with one type parameter.
        /// </summary>
        private const string STR_SystemThreadingTasksTask = "System.Threading.Tasks.Task";
        private const string STR_SystemThreadingTasksTask1 = "System.Threading.Tasks.Task`1";

        #endregion

        #region Constructors and Destructor

        private TypeInferenceHelper()
        {
        }

        #endregion

        /// <summary>
        /// Replaces the element with its reduced form and the types with a new collection of
        /// reduced entries; any entry whose reduction is not a type reference is dropped, so the
        /// new collection can be shorter than the input.
        /// </summary>
        private static void ReduceToCommonType(ref IExpression element, ref ITypeReferenceExpressionCollection types)
        {
            //it's important that element should be reduced firstly, because some element types can be replaced with others at reduction
            element = SourceModelUtils.ReduceToCommonType(element) as IExpression;

            // A null types collection stays null; only the element is reduced in that case.
            if (types == null) return;

            // A new collection is built and assigned back through the ref parameter, so the
            // caller's original collection is not modified.
            ITypeReferenceExpressionCollectionImpl tempTypes = new ITypeReferenceExpressionCollectionImpl();
            for (int i = 0; i < types.Count; i++)
            {
                ITypeReferenceExpression type = SourceModelUtils.ReduceToCommonType(types[i]) as ITypeReferenceExpression;
                if (type != null)
                    tempTypes.Add(type);
            }

            types = tempTypes;
        }

        /// <summary>
        /// Treats the first non-null child that is not a parameter as the lambda's expression body;
        /// if that child is not an IExpression the method returns null instead of looking further.
        /// </summary>
        private static IExpression GetLambdaExpression(IElementCollection children)
        {
            if (children == null) return null;

            for (int i = 0, count = children.Count; i < count; i++)
            {
                IElement child = children[i];
                if (child != null && !(child is IParameterElement))
                    return child as IExpression;
            }

            return null;
        }

        /// <summary>
        /// Depth-first search that appends every return statement to result; it descends only into
        /// statement children, so children that are not statements are never searched.
        /// </summary>
        private static void GetReturnStatements(IElementCollection result, IElementCollection children)
        {
            if (result == null || children == null) return;

            for (int i = 0, count = children.Count; i < count; i++)
            {
                IElement child = children[i];
                if (child is IReturnStatement)
                    result.Add(child);
                else if (child is IStatement)
                    GetReturnStatements(result, child.Children);
            }
        }

        /// <summary>
        /// Only the first return statement found in depth-first order decides the expression; a
        /// bare return gives whatever Expression the statement reports.
        /// </summary>
        private static IExpression GetLambdaReturnExpression(IElementCollection children)
        {
            ElementTypeFilter elementFilter = new ElementTypeFilter(LanguageElementType.ReturnStatement);

            IElementCollection result = new IElementCollection();
            GetReturnStatements(result, children);

            // No return statement at all means the caller falls back to treating the body as an
            // expression.
            if (result.Count == 0) return null;

            IReturnStatement returnStatement = result[0] as IReturnStatement;
            if (returnStatement == null) return null;

            return returnStatement.Expression;
        }

        /// <summary>
        /// True when a throw sits directly among the children, or when an if with an else has a
        /// throw in both branches, checked recursively. Example: "if (a) throw x; else throw y;"
        /// gives true, while "if (a) throw x;" without an else gives false. Throws inside loops or
        /// other blocks are not looked at.
        /// </summary>
        private static bool HasUnhandledThrow(IElementCollection children)
        {
            if (children == null || children.Count == 0) return false;

            foreach (IElement child in children)
            {
                if (child is IThrowStatement) return true;

                IIfStatement ifStatement = child as IIfStatement;
                if (ifStatement != null)
                {
                    IElseStatement elseStatement = ifStatement.ElseStatement as IElseStatement;
                    if (elseStatement != null)
                    {
                        if (HasUnhandledThrow(ifStatement.Children) && HasUnhandledThrow(elseStatement.Children))
                            return true;
                    }
                }
            }

            return false;
        }

        private static LiteExpression GetArgumentFromParameter(IParameterElement parameter, IElement parent)
        {
            // A null parameter yields no argument.
            if (parameter == null)
                return null;

            return CreateArgument(parameter.Type, parameter.Direction, parent);
        }

        /// <summary>
        /// Builds a synthetic argument carrying only a type and a direction, for overload lookup
        /// against real method declarations; it is parented under the given element so it has a
        /// position in the tree.
        /// </summary>
        private static LiteExpression CreateArgument(ITypeReferenceExpression type, ArgumentDirection direction, IElement parent)
        {
            LiteTypeReferenceExpressionWrapper typeWrapper = new LiteTypeReferenceExpressionWrapper(type);

            LiteArgumentDirectionExpression argumentExpression = new LiteArgumentDirectionExpression(direction, typeWrapper);
            argumentExpression.SetParent(parent);
            return argumentExpression;
        }

        /// <summary>
        /// Resolves the lambda's return expression, then wraps it for async lambdas. Example: an
        /// async lambda whose return expression resolves to int becomes Task`1 activated with int;
        /// an async lambda with no return value becomes Task. If Task`1 cannot be resolved, the
        /// unwrapped type is returned.
        /// </summary>
        internal static IElement GetLambdaReturnType(ISourceTreeResolver resolver, IExpression returnExpression, IAnonymousMethodExpression lambda, bool isActivatedLambda)
        {
            IElement lambdaReturnType = GetLambdaReturnType(resolver, returnExpression, isActivatedLambda);

            if (lambda != null && lambda.IsAsynchronous)
            {
                TypeReferenceExpression lambdaReturnTypeExpression = SourceModelUtils.CreateTypeReferenceExpression(lambdaReturnType);
                // A null reference built from the resolved return type is taken to mean that the
                // lambda returns no value.
                if (lambdaReturnTypeExpression == null)
                {
                    // An asynchronous lambda that returns no value has the type Task
                    return resolver.ResolveType(lambda, STR_SystemThreadingTasksTask) as ITypeElement;
                }

                ITypeElement taskType = resolver.ResolveType(lambda, STR_SystemThreadingTasksTask1) as ITypeElement;
                if (taskType == null)
                {
                    return lambdaReturnType;
                }

                // The resolve-point table is created fresh for this activation and is not kept
                // afterwards.
                System.Collections.Hashtable activationResolvePoints = new System.Collections.Hashtable();
                TypeReferenceExpressionCollection parameters = new TypeReferenceExpressionCollection();
                parameters.Add(lambdaReturnTypeExpression);
                return GenericElementActivator.ActivateMemberIfNeeded(resolver, taskType, null, parameters, activationResolvePoints) as ITypeElement;
            }

            return lambdaReturnType;
        }

        /// <summary>
        /// With a resolving cache, the info returned by the cache's AddActivatedLambda is used;
        /// without one, a new uncached info object is returned. A null lambda or a null activated
        /// lambda yields null.
        /// </summary>
        private static LambdaExpressionInfo AddActivatedLambdaToCache(IAnonymousMethodExpression lambda, IAnonymousMethodExpression activatedLambda, ITypeReferenceExpressionCollection activationParameters)
        {
            if (lambda == null || activatedLambda == null) return null;

            ResolvingCache resolvingCache = LiteModelUtils.GetResolvingCache() as ResolvingCache;
            if (resolvingCache == null) return new LambdaExpressionInfo(lambda, activatedLambda, activationParameters);

            return resolvingCache.AddActivatedLambda(lambda, activatedLambda, activationParameters);
        }

        /// <summary>
        /// Looks up an activated copy of the lambda in the cache, keyed by the lambda and the
        /// delegate's explicit parameter types; on a miss it activates a clone and stores it.
        /// delegateElement is dereferenced before any check, so callers must pass a non-null
        /// delegate.
        /// </summary>
        internal static LambdaExpressionInfo GetActivatedLambda(ISourceTreeResolver resolver, IAnonymousMethodExpression lambda, IDelegateElement delegateElement)
        {
            if (lambda == null)
                return null;

            ITypeReferenceExpressionCollection activationParameters = GetParameterTypes(delegateElement.Parameters);

            LambdaExpressionInfo lambdaExpressionInfo = null;
            ResolvingCache resolvingCache = LiteModelUtils.GetResolvingCache() as ResolvingCache;
            if (resolvingCache != null)
            {
                lambdaExpressionInfo = resolvingCache.GetActivatedLambda(resolver, lambda, activationParameters);
            }

            if (lambdaExpressionInfo == null)
            {
                IExpression activatedLambda = ActivateLambdaExpression(lambda, activationParameters);
                lambdaExpressionInfo = AddActivatedLambdaToCache(lambda, activatedLambda as IAnonymousMethodExpression, activationParameters);
            }

            return lambdaExpressionInfo;
        }

        /// <summary>
        /// Activated lambdas are always resolved directly and never read from or written to the
        /// cache. Other lambdas are cached by their return expression through the resolver's cache.
        /// A cached null counts as a miss, so null results are resolved again on every call.
        /// </summary>
        internal static IElement GetLambdaReturnType(ISourceTreeResolver resolver, IExpression returnExpression, bool isActivatedLambda)
        {
            if (isActivatedLambda)
                return ResolveExpression(resolver, returnExpression);

            ResolvingCache resolvingCache = resolver.GetResolvingCache() as ResolvingCache;
            if (resolvingCache == null)
                return ResolveExpression(resolver, returnExpression);

            IElement declaration = resolvingCache.GetLambdaReturnType(returnExpression);
            if (declaration != null)
                return declaration;

            declaration = ResolveExpression(resolver, returnExpression);
            resolvingCache.AddLambdaReturnType(returnExpression, declaration);
            return declaration;
        }

        /// <summary>
        /// Unwraps System.Linq.Expressions.Expression`1: the activated type of its first type
        /// parameter is resolved and returned when it is a delegate. Example:
        /// Expression&lt;Func&lt;int, bool&gt;&gt; yields the Func&lt;int, bool&gt; delegate. Any
        /// other context type yields null.
        /// </summary>
        internal static IDelegateElement GetDelegateTypeFromExpression(ISourceTreeResolver resolver, ITypeElement contextType)
        {
            if (contextType == null)
                return null;

            if (!contextType.Is(resolver, "System.Linq.Expressions.Expression`1"))
                return null;

            ITypeParameterCollection typeParameters = contextType.TypeParameters;
            if (typeParameters == null || typeParameters.Count == 0)
                return null;

            ITypeParameter typeParameter = typeParameters[0];
            if (typeParameter == null)
                return null;

            ITypeReferenceExpression activatedType = typeParameter.ActivatedType as ITypeReferenceExpression;
            return GetDeclaration(resolver, activatedType) as IDelegateElement;
        }

        /// <summary>
        /// Produces one synthetic argument per delegate parameter, keeping each parameter's type
        /// and direction, in parameter order. A delegate without parameters yields an empty
        /// collection; only a null delegate yields null.
        /// </summary>
        internal static LiteExpressionCollection GetArgumentsFromDelegateType(IDelegateElement delegateType, IElement parent)
        {
            if (delegateType == null)
                return null;

            LiteExpressionCollection result = new LiteExpressionCollection();

            IParameterElementCollection parameters = delegateType.Parameters;
            if (parameters == null || parameters.Count == 0)
                return result;

            foreach (IParameterElement parameter in parameters)
            {
                LiteExpression argument = GetArgumentFromParameter(parameter, parent);
                if (result != null)
                    result.Add(argument);
            }

            return result;
        }

        /// <summary>
        /// Builds an unqualified type reference by name, parented to the type parameter's parent,
        /// so IsTypeParameter-style name checks can match it.
        /// </summary>
        public static ITypeReferenceExpression CreateTypeReference(ITypeParameter typeParameter)
        {
            if (typeParameter == null)
                return null;

            LiteTypeReferenceExpression result = new LiteSimpleTypeReferenceExpression(typeParameter.Name);
            result.SetParent(typeParameter.Parent);
            return result;
        }

        /// <summary>
        /// Type references pass through unchanged and type elements are converted; anything else
        /// gives null. Types from referenced assemblies are returned without setting a parent,
        /// while source types get the element's parent.
        /// </summary>
        public static ITypeReferenceExpression ConvertToTypeReference(IElement element)
        {
            if (element is ITypeReferenceExpression)
                return (ITypeReferenceExpression)element;
            else if (element is ITypeElement)
            {
                ITypeReferenceExpression result = LiteModelUtils.CreateTypeReference((ITypeElement)element);
                if (element.InReferencedAssembly) return result;

                IElementModifier resultModifier = (IElementModifier)result;
                resultModifier.SetParent(element.Parent);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Both overloads read xj.Name, so a null second argument throws.
        /// </summary>
        public static bool ContainsTypeParameter(ITypeReferenceExpressionCollection inputTypes, ITypeParameter xj)
        {
            return ContainsTypeParameter(inputTypes, xj.Name);
        }

        public static bool ContainsTypeParameter(ITypeReferenceExpressionCollection inputTypes, ITypeReferenceExpression xj)
        {
            return ContainsTypeParameter(inputTypes, xj.Name);
        }

        /// <summary>
        /// True when any entry in the collection is an unqualified reference with exactly this
        /// name; a null or empty collection gives false.
        /// </summary>
        public static bool ContainsTypeParameter(ITypeReferenceExpressionCollection inputTypes, string name)
        {
            if (inputTypes == null || inputTypes.Count == 0)
                return false;

            for (int i = 0, count = inputTypes.Count; i < count; i++)
            {
                if (IsTypeParameter(inputTypes[i], name))
                    return true;
            }

            return false;
        }

        public static bool IsTypeParameter(ITypeReferenceExpression outputType, ITypeParameter xi)
        {
            return IsTypeParameter(outputType, xi.Name);
        }

        public static bool IsTypeParameter(ITypeReferenceExpression outputType, ITypeReferenceExpression xi)
        {
            return IsTypeParameter(outputType, xi.Name);
        }

        /// <summary>
        /// Matches only a reference with no Source qualifier and an exact, case-sensitive name.
        /// Example: a reference "T" matches "T", but a qualified "Outer.T" does not. Type arguments
        /// inside a reference are not inspected.
        /// </summary>
        public static bool IsTypeParameter(ITypeReferenceExpression outputType, string name)
        {
            if (outputType == null || name == null)
                return false;

            return (outputType.Source == null && outputType.Name == name);
        }

        public static bool IsLambdaExpression(IExpression e)
        {
            // Covers both the C# and the VB lambda element types.
            return e != null && (e.ElementType == LanguageElementType.LambdaExpression || e.ElementType == LanguageElementType.VBLambdaExpression);
        }

        /// <summary>
        /// A lambda counts as implicitly typed when GetParameterTypes collects no explicitly typed
        /// parameter. This includes a parameterless lambda such as "() =&gt; 1", while a lambda
        /// with at least one typed parameter counts as explicit.
        /// </summary>
        public static bool IsImplicitlyTypedLambdaExpression(IExpression e)
        {
            if (e == null) return false;

            if (e.ElementType != LanguageElementType.LambdaExpression && e.ElementType != LanguageElementType.VBLambdaExpression)
                return false;

            ITypeReferenceExpressionCollection lambdaArgTypes = GetLambdaArgumentTypes(e);
            return (lambdaArgTypes == null || lambdaArgTypes.Count == 0);
        }

        public static bool IsImplicitlyTypedParameter(IParameterElement parameter)
        {
            return parameter != null && parameter.ElementType == LanguageElementType.ImplicitParameter;
        }

        /// <summary>
        /// A null reference counts as implicit; otherwise the reference must have no Source, an
        /// empty or null name and the Inferred reference kind.
        /// </summary>
        public static bool IsImplicitTypeReference(ITypeReferenceExpression type)
        {
            if (type == null) return true;

            if (type.Source == null && (type.Name == null || type.Name.Length == 0))
                return type.TypeReferenceType == TypeReferenceType.Inferred;

            return false;
        }

        public static bool IsExplicitlyTypedLambdaExpression(IExpression e)
        {
            if (e == null) return false;

            return IsLambdaExpression(e) && !IsImplicitlyTypedLambdaExpression(e);
        }

        public static bool IsAnonymousMethod(IExpression e)
        {
            // Lambdas also implement IAnonymousMethodExpression, so the lambda element types are
            // excluded here.
            return e is IAnonymousMethodExpression && !IsLambdaExpression(e);
        }

        public static bool IsImplicitlyTypedAnonymousMethod(IExpression e)
        {
            IAnonymousMethodExpression lambdaAnonymousMethodExpression = e as IAnonymousMethodExpression;
            // Keyed on ParameterListOmitted alone, so any anonymous method expression with an
            // omitted parameter list qualifies; the lambda element types are not excluded here.
            return lambdaAnonymousMethodExpression != null && lambdaAnonymousMethodExpression.ParameterListOmitted;
        }

        public static bool IsExplicitlyTypedAnonymousMethod(IExpression e)
        {
            return IsAnonymousMethod(e) && !IsImplicitlyTypedAnonymousMethod(e);
        }

        public static bool IsMethodGroup(IExpression e)
        {
            // Whether the language allows calls without parentheses changes what counts as a
            // method group reference.
            return IsMethodGroup(e, ParserServices.SupportsParenslessCalls(e));
        }

        /// <summary>
        /// Returns false whenever the host settings report a version below VS2010; otherwise the
        /// expression is a method group when a method group reference can be extracted from it.
        /// </summary>
        public static bool IsMethodGroup(IExpression e, bool supportsParenslessCalls)
        {
            if (ParserServices.VSSettingsService.VersionAtLeast(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010))
            {
                IExpression expression = LiteModelUtils.GetMethodGroupReference(e, supportsParenslessCalls);
                return expression != null;
            }

            return false;
        }

        public static bool IsReferenceType(ITypeReferenceExpression ue)
        {
            return IsReferenceType(ParserServices.SourceTreeResolver, ue);
        }

        /// <summary>
        /// An unresolved type is treated as a reference type; only enums and structs count as value
        /// types, so classes, interfaces and delegates all give true.
        /// </summary>
        public static bool IsReferenceType(ISourceTreeResolver resolver, ITypeReferenceExpression ue)
        {
            ITypeElement typeDeclaration = GetDeclaration(resolver, ue);
            if (typeDeclaration == null)
                return true;

            return !(typeDeclaration is IEnumerationElement) && !(typeDeclaration is IStructElement);
        }

        /// <summary>
        /// Lambdas are checked first, then non-lambda anonymous methods; any other expression
        /// yields null.
        /// </summary>
        public static ITypeReferenceExpressionCollection GetLambdaOrAnonymousMethodArgumentTypes(IExpression e)
        {
            if (IsLambdaExpression(e))
                return GetLambdaArgumentTypes(e);
            else if (IsAnonymousMethod(e))
                return GetAnonymousMethodArgumentTypes(e);

            return null;
        }

        public static ITypeReferenceExpressionCollection GetLambdaArgumentTypes(IExpression e)
        {
            ILambdaExpression lambda = e as ILambdaExpression;
            if (lambda == null) return null;

            return GetParameterTypes(lambda.Parameters);
        }

        public static ITypeReferenceExpressionCollection GetAnonymousMethodArgumentTypes(IExpression e)
        {
            IAnonymousMethodExpression anonymousMethod = e as IAnonymousMethodExpression;
            if (anonymousMethod == null) return null;

            return GetParameterTypes(anonymousMethod.Parameters);
        }

        public static ITypeReferenceExpressionCollection GetDelegateParameterTypes(ITypeReferenceExpression t)
        {
            return GetDelegateParameterTypes(ParserServices.SourceTreeResolver, t);
        }

        /// <summary>
        /// Accepts either a delegate type or an Expression`1 wrapping one; non-delegate types yield
        /// null, as does a null reference.
        /// </summary>
        public static ITypeReferenceExpressionCollection GetDelegateParameterTypes(ISourceTreeResolver resolver, ITypeReferenceExpression t)
        {
            if (t == null) return null;

            IDelegateElement del = GetLambdaDelegate(resolver, t);
            if (del == null) return null;

            return GetParameterTypes(del.Parameters);
        }

        public static ITypeReferenceExpression GetDelegateReturnType(ITypeReferenceExpression t)
        {
            return GetDelegateReturnType(ParserServices.SourceTreeResolver, t);
        }

        /// <summary>
        /// Returns the delegate's declared return type reference, or null when the type is not a
        /// delegate or an Expression`1 over one.
        /// </summary>
        public static ITypeReferenceExpression GetDelegateReturnType(ISourceTreeResolver resolver, ITypeReferenceExpression t)
        {
            if (t == null) return null;

            IDelegateElement del = GetLambdaDelegate(resolver, t);
            if (del == null) return null;

            return del.Type;
        }

        /// <summary>
        /// Collects only explicitly typed parameters: null, implicit and untyped parameters are
        /// skipped, so positions can shift. Example: a lambda "(int a, b)" with b implicit yields
        /// just [int]. An empty list gives an empty collection; only a null list gives null.
        /// </summary>
        public static ITypeReferenceExpressionCollection GetParameterTypes(IParameterElementCollection parameters)
        {
            if (parameters == null) return null;

            ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
            for (int i = 0, count = parameters.Count; i < count; i++)
            {
                IParameterElement parameter = parameters[i];
                if (parameter == null) continue;

                if (!IsImplicitlyTypedParameter(parameter) && parameter.Type != null)
                    result.Add(parameter.Type);
            }

            return result;
        }

        /// <summary>
        /// Despite the name, this resolves the reference as an expression and keeps the result only
        /// when it is a type element.
        /// </summary>
        public static ITypeElement GetDeclaration(ITypeReferenceExpression reference)
        {
            return ResolveExpressionType(ParserServices.SourceTreeResolver, reference);
        }

        public static ITypeElement GetDeclaration(ISourceTreeResolver resolver, ITypeReferenceExpression reference)
        {
            return ResolveExpressionType(resolver, reference);
        }

        public static IElement ResolveExpression(IExpression expression)
        {
            return ResolveExpression(ParserServices.SourceTreeResolver, expression);
        }

        public static ITypeElement ResolveExpressionType(IExpression expression)
        {
            return ResolveExpressionType(ParserServices.SourceTreeResolver, expression);
        }

        public static ITypeElement ResolveExpressionType(ISourceTreeResolver resolver, IExpression e)
        {
            return ResolveExpression(resolver, e) as ITypeElement;
        }

        /// <summary>
        /// A null resolver falls back to the global one. Nullable type references go through
        /// ResolveNullable, and a non-type result becomes null. A result of System.Void is replaced
        /// by System.Object, so callers never see void here.
        /// </summary>
        public static IElement ResolveExpression(ISourceTreeResolver resolver, IExpression expression)
        {
            if (resolver == null)
                resolver = ParserServices.SourceTreeResolver;

            if (expression == null) return null;

            ITypeReferenceExpression typeRefExpression = expression as ITypeReferenceExpression;
            if (typeRefExpression != null && typeRefExpression.IsNullable)
                return resolver.ResolveNullable(typeRefExpression) as ITypeElement;

            IElement result = resolver.ResolveExpression(expression, false);

            if (LiteModelUtils.IsSystemVoid(result))
                return resolver.ResolveSystemObject(expression);

            return result;
        }

        public static IDelegateElement GetLambdaDelegate(ITypeReferenceExpression context)
        {
            return GetLambdaDelegate(ParserServices.SourceTreeResolver, context);
        }

        /// <summary>
        /// Returns the context type itself when it is a delegate; otherwise it tries to unwrap
        /// Expression`1; anything else yields null.
        /// </summary>
        public static IDelegateElement GetLambdaDelegate(ISourceTreeResolver resolver, ITypeReferenceExpression context)
        {
            ITypeElement contextType = GetDeclaration(resolver, context);

            IDelegateElement result = contextType as IDelegateElement;
            if (result == null)
            {
                result = GetDelegateTypeFromExpression(resolver, contextType);
                if (result == null)
                    return null;
            }

            return result;
        }

        public static IExpression ActivateLambdaExpression(IExpression e, ITypeReferenceExpressionCollection parameterTypes)
        {
            return ActivateLambdaExpression(e, parameterTypes, true);
        }

        /// <summary>
        /// Reduces the lambda, clones it unless told not to, and sets the type of each parameter i
        /// to a resolve point created from parameterTypes[i]. Parameters beyond the number of types
        /// keep their own types, as do those whose type cannot create a resolve point. A
        /// non-anonymous-method expression gives null; a lambda with no parameters gives back the
        /// original input.
        /// </summary>
        public static IExpression ActivateLambdaExpression(IExpression e, ITypeReferenceExpressionCollection parameterTypes, bool cloneExpression)
        {
            if (e == null) return null;
            // The original is kept because the reduction below can replace e with another element.
            IExpression input = e;

            // Reduction has to run before cloning so that the clone is taken from the reduced
            // form.
            ReduceToCommonType(ref e, ref parameterTypes);
            IExpression result = e;
            if (cloneExpression)
            {
                // The clone is reparented to the original's parent, which gives it the same
                // position in the tree as the source lambda.
                result = e.Clone() as IExpression;
                ((IElementModifier)result).SetParent(e.Parent);
            }

            IAnonymousMethodExpression anonymousMethodExpression = result as IAnonymousMethodExpression;
            if (anonymousMethodExpression == null) return null;

            IParameterElementCollection parameters = anonymousMethodExpression.Parameters;
            if (parameters == null || parameters.Count == 0)
                return input;

            int count = parameterTypes.Count;
            for (int i = 0, parametersCount = parameters.Count; i < parametersCount; i++)
            {
                if (i >= count) break;

                IParameterElement parameter = parameters[i];
                ITypeReferenceExpression type = parameterTypes[i];
                ITypeReferenceExpression typeInferenceResult = null;

                ITypeReferenceExpressionModifier typeModifier = type as ITypeReferenceExpressionModifier;
                if (typeModifier != null)
                    typeInferenceResult = typeModifier.CreateResolvePoint();

                if (typeInferenceResult != null)
                {
                    IParameterElementModifier parameterModifier = parameter as IParameterElementModifier;
                    if (parameterModifier != null)
                        parameterModifier.SetType(typeInferenceResult);
                }
            }

            return result;
        }

        public static bool InferLambdaOrAnonymousMethodHasUnhandledThrow(IExpression element)
        {
            // Only the lambda's own children are examined, using the top-level rules of
            // HasUnhandledThrow.
            if (element == null) return false;

            return HasUnhandledThrow(element.Children);
        }

        /// <summary>
        /// Prefers the expression of the first return statement in a block body and otherwise uses
        /// the body expression. Example: "x =&gt; { return x; }" gives "x", while "x =&gt; x + 1"
        /// has no return and gives "x + 1".
        /// </summary>
        public static IExpression InferLambdaOrAnonymousMethodReturnTypeExpression(IExpression e)
        {
            if (e == null) return null;

            IElementCollection children = e.Children;
            if (children == null || children.Count == 0) return null;

            IExpression lambdaReturnExpression = GetLambdaReturnExpression(children);
            if (lambdaReturnExpression == null)
                lambdaReturnExpression = GetLambdaExpression(children);

            return lambdaReturnExpression;
        }

        public static IElement InferLambdaOrAnonymousMethodReturnType(IExpression e)
        {
            return InferLambdaOrAnonymousMethodReturnType(ParserServices.SourceTreeResolver, e);
        }

        public static IElement InferLambdaOrAnonymousMethodReturnType(ISourceTreeResolver resolver, IExpression e)
        {
            if (e == null) return null;

            IExpression lambdaReturnExpression = InferLambdaOrAnonymousMethodReturnTypeExpression(e);
            if (lambdaReturnExpression == null)
                return null;

            // The return expression is resolved and kept only when it resolves to a type element;
            // anything else gives null.
            return ResolveExpressionType(resolver, lambdaReturnExpression);
        }

        /// <summary>
        /// For a delegate whose last parameter is a params array, returns candidate last arguments:
        /// one of the array type and, when it is an array, one of its element type. Example:
        /// "params object[]" yields object[] and object, covering the normal and expanded call
        /// forms. Otherwise null.
        /// </summary>
        private static IElementCollection GetPossibleLastArguments(IDelegateElement delegateType, IElement parent)
        {
            if (delegateType == null)
                return null;

            IParameterElementCollection parameters = delegateType.Parameters;
            if (parameters == null || parameters.Count == 0)
                return null;

            IParameterElement lastParameter = parameters[parameters.Count - 1];
            if (lastParameter == null || !lastParameter.IsParamArray)
                return null;

            ITypeReferenceExpression elementType = lastParameter.Type;
            if (elementType == null)
                return null;

            IElementCollection result = new IElementCollection();
            result.Add(CreateArgument(elementType, ArgumentDirection.Input, parent));

            if (elementType.IsArrayType)
                result.Add(CreateArgument(elementType.BaseType, ArgumentDirection.Input, parent));

            return result;
        }

        /// <summary>
        /// Finds the methods a method group can bind to for the delegate, using synthetic arguments
        /// built from the delegate's parameters. With Option Strict off, a failed lookup is retried
        /// with no arguments. For a params delegate, each candidate last argument is tried too.
        /// Results are appended without removing duplicates.
        /// </summary>
        public static IElementCollection GetMethodsForMethodGroupReference(ISourceTreeResolver resolver, IExpression methodGroupReference, IDelegateElement delegateType)
        {
            if (resolver == null || methodGroupReference == null || delegateType == null)
                return null;

            LiteExpressionCollection arguments = GetArgumentsFromDelegateType(delegateType, methodGroupReference);
            if (arguments == null)
                return null;

            IElementCollection methods = new IElementCollection();

            IElementCollection foundedMethods = resolver.FindMethodDeclarations(methodGroupReference, arguments, false, true);

            // The zero-argument retry happens only when the first lookup returned null, not when
            // it returned an empty collection.
            if (foundedMethods == null && SourceModelUtils.IsStrictOptionOff(methodGroupReference))
                foundedMethods = resolver.FindMethodDeclarations(methodGroupReference, new LiteExpressionCollection(), false, true);

            if (foundedMethods != null)
                methods.AddRange(foundedMethods);

            IElementCollection possibleLastArguments = GetPossibleLastArguments(delegateType, methodGroupReference);
            if (possibleLastArguments != null)
            {
                foreach (IExpression possibleLastArgument in possibleLastArguments)
                {
                    // The last argument slot is reused: the previous last argument is removed and
                    // the candidate takes its place, so the argument count stays the same. The
                    // list is non-empty here because a params delegate has at least one parameter.
                    arguments.RemoveAt(arguments.Count - 1);
                    arguments.Add(possibleLastArgument);

                    foundedMethods = resolver.FindMethodDeclarations(methodGroupReference, arguments, false, true);
                    if (foundedMethods != null)
                        methods.AddRange(foundedMethods);
                }
            }

            return methods;
        }

        /// <summary>
        /// Hidden from IntelliSense. Returns true when the expression is an argument of a generic
        /// invocation without explicit type arguments and one of the generic method template's type
        /// parameters is referenced only inside the parameter that receives this expression.
        /// Example: in M&lt;T&gt;(Func&lt;T&gt; f) called as M(() =&gt; 1), T occurs only in f's
        /// type, so true; if T also occurs in the return type, that type parameter does not
        /// qualify.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static bool ImplicitlyTypedLambdaExpressionIsNecessary(IExpression expression)
        {
            if (expression == null)
                return false;

            IGenericExpression genericExpression = expression.GetParent(LanguageElementType.InvocationExpression, LanguageElementType.MethodCallStatement) as IGenericExpression;
            if (genericExpression == null || (genericExpression.TypeArguments != null && genericExpression.TypeArguments.Count > 0))
                return false;

            LambdaExpressionInference lambdaInference = new LambdaExpressionInference();
            ITypeReferenceExpression referenceExpression = lambdaInference.GetTypeFromExpressionContext(expression);
            if (referenceExpression == null)
                return false;

            IGenericElement genericParent = referenceExpression.ParentMethod as IGenericElement;
            if (genericParent == null || !genericParent.IsGeneric)
                return false;

            // The check runs against the generic template, not the activated method, because type
            // parameter references live in the template's declaration.
            IMethodElement parent = genericParent.GenericTemplate as IMethodElement;
            if (parent == null)
                return false;

            ITypeParameterCollection typeParameters = parent.TypeParameters;
            if (typeParameters == null || typeParameters.Count == 0)
                return false;

            IParameterElement parameterExpression = referenceExpression.Parent as IParameterElement;
            if (parameterExpression == null || parent.Parameters == null)
                return false;

            IParameterElement parameter = null;
            // The template parameter is matched by name to the parameter that the expression's
            // context type belongs to.
            foreach (IParameterElement tempParameter in parent.Parameters)
            {
                if (tempParameter != null && tempParameter.Name == parameterExpression.Name)
                {
                    parameter = tempParameter;
                    break;
                }
            }

            if (parameter == null)
                return false;

            // Collects every type reference inside the template and maps each declaration to the
            // references that point to it.
            ScopeReferencesResolver referencesResolver = new ScopeReferencesResolver(new ElementTypeFilter(typeof(ITypeReferenceExpression)));
            ScopeResolveResult result = referencesResolver.Resolve(parent);
            DeclarationReferencesMapping denotions = result.GetDeclarationReferencesMapping();

            foreach (ITypeParameter typeParameter in typeParameters)
            {
                // Type parameters with no references are skipped; the first type parameter whose
                // references all lie under the parameter decides true.
                if (typeParameter != null && denotions.Contains(typeParameter))
                {
                    IElementCollection references = denotions[typeParameter];
                    if (references != null && references.Count > 0)
                    {
                        bool allReferencesParentedByParameter = true;
                        foreach (IElement reference in references)
                        {
                            if (reference != null && !reference.IsParentedBy(parameter))
                            {
                                allReferencesParentedByParameter = false;
                                break;
                            }
                        }
                        if (allReferencesParentedByParameter)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Search for dominant type.
        /// </summary>
        /// <param name="types">All possible types in collection.</param>
        /// <returns>That dominant type [Result type is from SourceTree.]. If it somewhat was wrong - null.</returns>
        public static IElement GetDominantType(ISourceTreeResolver resolver, IElementCollection types)
        {
            // Folds the types pairwise, starting from the first: when
            // HasNarrowingConversion(result, candidate) holds, the current result is kept;
            // otherwise, when HasNarrowingConversion(candidate, result) holds, the candidate
            // becomes the result; when neither holds, there is no dominant type and null is
            // returned. Any null entry also gives null. A single-entry collection returns that
            // entry.
            if (types == null || types.Count == 0) return null;

            IElement result = null;
            foreach (IElement possibleType in types)
            {
                if (possibleType == null) return null;
                if (result == null)
                {
                    result = possibleType;
                    continue;
                }

                // When narrowing conversion exists - target type is always more generic.
                if (!DevExpress.CodeRush.StructuralParser.CodeAnalysis.TypeComparer.HasNarrowingConversion(resolver, result, possibleType))
                {
                    if (DevExpress.CodeRush.StructuralParser.CodeAnalysis.TypeComparer.HasNarrowingConversion(resolver, possibleType, result))
                    {
                        result = possibleType;
                        continue;
                    }
                    else return null;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Holds a success flag and a Hashtable of inferred types. GetTypeReferences returns the
    /// table's values that are type references, in the table's enumeration order, skipping other
    /// values; if Types has been set to null it returns null.
    /// </summary>
    public class TypeInferenceResult
    {
        bool _InferenceResult;

        Hashtable _Types;

        public TypeInferenceResult()
        {
            // The table is created on construction, so Types is non-null until a caller replaces
            // it.
            _Types = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
        }

        public ITypeReferenceExpressionCollection GetTypeReferences()
        {
            if (_Types == null) return null;

            ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
            foreach (DictionaryEntry entry in _Types)
            {
                ITypeReferenceExpression typeReference = entry.Value as ITypeReferenceExpression;
                if (typeReference != null)
                    result.Add(typeReference);
            }
            return result;
        }

        public bool InferenceResult
        {
            get { return _InferenceResult; }
            set { _InferenceResult = value; }
        }

        public Hashtable Types
        {
            get { return _Types; }
            set { _Types = value; }
        }
    }

    /// <summary>
    /// Per-type-variable inference state: the name identifies the variable, the state starts as
    /// UnFixed, and bounds are stored with their direction.
    /// </summary>
    public class TypeVariableContext
    {
        string _Name;
        TypeVariableState _State;
        List<Tuple<IElement, TypeParameterDirection>> _Bounds;

        //fixed type or expression with which fixed type can be inferred
        IElement _FixedElement;

        bool _IsExpression;

        /// <summary>
        /// The type parameter is used only for its name, which is read immediately, so a null type
        /// parameter throws.
        /// </summary>
        public TypeVariableContext(ITypeParameter typeParameter)
            : this(typeParameter.Name)
        {
        }

        public TypeVariableContext(string name)
        {
            _Name = name;
            _State = TypeVariableState.UnFixed;
            _Bounds = new List<Tuple<IElement, TypeParameterDirection>>();
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public TypeVariableState State
        {
            get { return _State; }
            set { _State = value; }
        }

        /// <summary>
        /// Read-only reference to the list created in the constructor; callers add bounds by
        /// changing this list in place.
        /// </summary>
        public List<Tuple<IElement, TypeParameterDirection>> Bounds
        {
            get { return _Bounds; }
        }

        public IElement FixedElement
        {
            get { return _FixedElement; }
            set { _FixedElement = value; }
        }

        public bool IsExpression
        {
            get { return _IsExpression; }
            set { _IsExpression = value; }
        }

        public bool HasNonEmptyBounds
        {
            get { return this.Bounds != null && this.Bounds.Count > 0; }
        }
    }

    /// <summary>
    /// Resolves member access on the VB-style MyForms class into a synthetic property for a form
    /// class of the same name found in the project.
    /// </summary>
    class MyFormsResolver
    {
        #region Constants

        private const string STR_MyFormsName = "My.MyProject.MyForms";
        private const string STR_WinFormTypeFullName = "System.Windows.Forms.Form";

        #endregion

        #region Methods

        /// <summary>
        /// Returns a one-element collection holding a property created on the MyForms class, but
        /// only when the type is that class and the project has a form class with the requested
        /// name; otherwise null.
        /// </summary>
        internal static IElementCollection ResolveMyFormsProperty(ISourceTreeResolver resolver, IElement type, string name)
        {
            if (type == null || resolver == null) return null;

            if (!IsMyForms(type))
                return null;

            IClassElement formType = FindForm(resolver, type, name);
            if (formType == null)
                return null;

            ITypeElement parentType = type as ITypeElement;
            IElement result = LiteModelUtils.CreateProperty(parentType, name, name);

            IElementCollection temp = new IElementCollection();
            temp.Add(result);

            return temp;
        }

        private static bool IsMyForms(IElement type)
        {
            IClassElement @class = type as IClassElement;
            if (@class == null)
                return false;

            IProjectElement project = @class.Project;
            if (project == null)
                return false;

            ProjectSourceModelCache cache = project.SourceModel as ProjectSourceModelCache;
            if (cache == null)
                return false;

            // The expected full name comes from the project cache's AddRootNamespace applied to
            // the constant, and the comparison with the class's full name is an exact string
            // match.
            string targetFullName = cache.AddRootNamespace(STR_MyFormsName);
            return @class.FullName == targetFullName;
        }

        private static IClassElement FindForm(ISourceTreeResolver resolver, IElement type, string name)
        {
            if (resolver == null)
                return null;

            IClassElement @class = type as IClassElement;
            if (@class == null)
                return null;

            IProjectElement project = @class.Project;
            if (project == null)
                return null;

            ProjectSourceModelCache cache = project.SourceModel as ProjectSourceModelCache;
            if (cache == null)
                return null;

            // Names are compared with the language's case rules; project symbols are scanned in
            // key order and the first element that matches and is a form is returned.
            bool isLanguageCaseSensitive = ParserServices.LanguageService.IsLanguageCaseSensitive(type);
            HybridObjectStorage projectSymbols = cache.ProjectSymbols;
            foreach (string uniqueName in projectSymbols.Keys)
            {
                IElement element = projectSymbols[uniqueName] as IElement;
                if (LiteModelUtils.NamesMatch(element, name, isLanguageCaseSensitive) && IsForm(resolver, element))
                    return element as IClassElement;
            }

            return null;
        }

        private static bool IsForm(ISourceTreeResolver resolver, IElement element)
        {
            if (element == null || resolver == null)
                return false;

            IClassElement @class = element as IClassElement;
            if (@class == null)
                return false;

            // True when the class is or derives from System.Windows.Forms.Form, as resolved
            // through the resolver.
            return @class.Is(resolver, STR_WinFormTypeFullName);
        }

        #endregion
    }
}
