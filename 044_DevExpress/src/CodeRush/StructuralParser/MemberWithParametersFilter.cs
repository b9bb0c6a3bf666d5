/*
 * Narrows a set of candidate members to those a call with the given arguments could bind to, and,
 * when type checking is on, tries to pick a single overload. Apply first drops members whose
 * parameter count or argument directions do not fit. It then builds a MembersByArgumentTypesFilter
 * that later steps share, so it must exist before FullMatch or IsLateBinding run. The survivors go
 * through type filtering, partial-declaration merging, removal of covered overloads, exact type
 * matching and a preference for less generic members. When more than one candidate remains, a
 * chain of tie-breakers runs, and null is returned if none of them leaves exactly one member.
 */
using System;
using System.Collections;
using DevExpress.CodeRush;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DevExpress.CodeRush.StructuralParser
{
    public class MemberWithParametersFilter : ElementFilterBase
    {
        private ISourceTreeResolver _Resolver;
        private IExpressionCollection _Arguments = null;
        private IExpression _Start = null;
        /// <summary>
        /// Maps each argument to its resolved type; CreateMemberArgumentTypeFilter fills it again
        /// on each typed Apply.
        /// </summary>
        private Hashtable _ArgumentTypes = null;
        private ITypeReferenceExpressionCollection _TypeArguments = null;

        /// <summary>
        /// A ParamsCountAndDirectionFilter over the same arguments; it runs first on every
        /// collection Apply.
        /// </summary>
        private IElementFilter _ParamsCountAndDirectionsFilter = null;
        /// <summary>
        /// When false, Apply returns right after the count and direction check.
        /// </summary>
        private bool _CheckTypes = false;
        private bool _SkipOverloadResolution = false;
        private TypeConversionMode _Mode;
        private bool _ArgumentCanBeUnresolved = false;
        /// <summary>
        /// Set by ArgumentsHelper.ResolveArgumentTypes; when true, Apply skips overload resolution
        /// and returns every type-compatible member.
        /// </summary>
        private bool _HasUnresolvedArguments = false;
        /// <summary>
        /// Null until CheckExtensionMethod is first read, after which it caches the computed
        /// answer.
        /// </summary>
        private bool? _CheckExtensionMethod = null;
        /// <summary>
        /// Rebuilt on every typed Apply; FullMatch, ApplyTypeFilter and IsLateBinding dereference
        /// it, so they must run after CreateMemberArgumentTypeFilter.
        /// </summary>
        private MembersByArgumentTypesFilter _Filter = null;

        /// <summary>
        /// The shorter constructors default to implicit conversions, type checking turned on and no
        /// type arguments.
        /// </summary>
        public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, IExpression start)
            : this(resolver, arguments, start, TypeConversionMode.ImplicitConversion)
        {
        }

        public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, IExpression start, 
            bool checkTypes)
            : this(resolver, arguments, start, TypeConversionMode.ImplicitConversion, checkTypes)
        {
        }

        public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, 
            IExpression start, TypeConversionMode mode)
            : this(resolver, arguments, start, mode, true)
        { 
        }

        public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, IExpression start, 
            TypeConversionMode mode, bool checkTypes)
            : this(resolver, arguments, start, null, mode, checkTypes)
        {
        }

        public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, IExpression start,
            ITypeReferenceExpressionCollection typeArguments, TypeConversionMode mode, bool checkTypes)
        {
            // Only the resolver is checked here; null arguments or a null start expression are
            // stored as given.
            if (resolver == null)
                throw new ArgumentNullException("resolver");
            _Resolver = resolver;
            _Arguments = arguments;
            _Start = start;
            _TypeArguments = typeArguments;
            _ParamsCountAndDirectionsFilter = new ParamsCountAndDirectionFilter(arguments);
            _CheckTypes = checkTypes;
            _Mode = mode;
        }

        /// <summary>
        /// Tells whether each argument's resolved type has exactly the same full name as its
        /// parameter's type or, for a lambda argument, whether the shared type filter accepts the
        /// lambda conversion under mode. No conversions are considered for other arguments, so an
        /// argument whose type differs from the parameter's fails here even if the type filter
        /// accepted it.
        /// </summary>
        private bool FullMatch(IWithParameters member, IExpressionCollection arguments, TypeConversionMode mode)
        {
            // A call with no arguments never counts as a full match.
            if (member == null || arguments == null || arguments.Count == 0)
                return false;

            IParameterElementCollection parameters = member.Parameters;

            if (SignatureHelper.IsParameterListEmpty(parameters))
                return arguments.Count == 0;

            IParameterElement parameter = null;
            // Runs to the longer of the two lists; when arguments outnumber parameters, parameter
            // keeps the last parameter, so with parameters (int a) and two arguments, the second
            // argument is also checked against a's type.
            for (int i = 0, paramsCount = Math.Max(parameters.Count, arguments.Count); i < paramsCount; i++)
            {
                if (i <= parameters.Count - 1)
                    parameter = parameters[i];

                string parameterName = LiteModelUtils.GetSignaturePart(parameter);
                IExpression argument = ArgumentsHelper.GetArgument(arguments, i, parameterName, false);

                // Any position that lacks either a parameter or an argument rejects the member.
                if (parameter == null || argument == null)
                    return false;

                IAnonymousMethodExpression lambdaArgument = argument as IAnonymousMethodExpression;
                if (lambdaArgument != null)
                {
                    if (!_Filter.HasLambdaConversion(parameter, lambdaArgument, mode))
                        return false;
                }
                else
                {
                    IElement parameterType = ArgumentsHelper.ResolveElementType(_Resolver, parameter);
                    if (parameterType == null)
                        return false;

                    IElement argType = _Resolver.ResolveExpression(argument);
                    if (argType == null)
                    {
                        // An argument whose type cannot be resolved passes only when
                        // ArgumentCanBeUnresolved is set.
                        if (!_ArgumentCanBeUnresolved)
                            return false;
                    }
                    else
                    {
                        if (parameterType.FullName != argType.FullName)
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Collects, in input order, the members that FullMatch accepts; members without parameters
        /// are skipped, and empty input gives an empty collection, not null.
        /// </summary>
        private IElementCollection FindFullMatchMembers(IElementCollection members, IExpressionCollection arguments,
            TypeConversionMode mode)
        {
            IElementCollection result = new IElementCollection();

            if (members == null || members.Count == 0 || arguments == null || arguments.Count == 0)
                return result;

            for (int i = 0; i < members.Count; i++)
            {
                IElement member = members[i];
                IWithParameters withParameters = member as IWithParameters;
                if (withParameters != null && FullMatch(withParameters, arguments, mode) && member != null)
                    result.Add(member);
            }

            return result;
        }

        /// <summary>
        /// Decides whether firstMember makes the next sorted candidate, secondMember, redundant for
        /// this call. It walks the parameters in pairs. Running out of the first member's
        /// parameters returns true. Running out of the second's returns whether any earlier
        /// position compared negative. A positive comparison returns false. On an equal comparison,
        /// a non-params parameter against a params one returns true and the reverse returns false.
        /// For example, (int) against (int, int) with equal first types reaches index 1 with
        /// firstParam null and returns true.
        /// </summary>
        private static bool MemberIsCovered(ISourceTreeResolver resolver, IExpressionCollection arguments, 
            IWithParameters firstMember, IWithParameters secondMember)
        {
            if (firstMember == null || secondMember == null) //can't be covered
                return false;

            var firstParameters = firstMember.Parameters;
            var secondParameters = secondMember.Parameters;
            if (firstParameters == null || secondParameters == null)
                return false;

            bool hasAdditionalFirst = false;
            IParameterElement firstParam = null;
            IParameterElement secondParam = null;
            for (int i = 0, paramCount = Math.Max(firstParameters.Count, secondParameters.Count); i < paramCount; i++)
            {
                firstParam = i <= firstParameters.Count - 1 ? firstParameters[i] : null;
                secondParam = i <= secondParameters.Count - 1 ? secondParameters[i] : null;

                if (firstParam == null)
                    return true;
                else if (secondParam == null)
                    return hasAdditionalFirst;

                // The argument is looked up by position and by the first member's parameter name,
                // and the two parameter types are compared relative to it.
                IExpression argument = ArgumentsHelper.GetArgument(arguments, i, firstParam.Name);
                int compareResult = ArgumentsHelper.CompareTypes(resolver, firstParam, secondParam, argument);

                if (compareResult == 0)
                {
                    if (!firstParam.IsParamArray && secondParam.IsParamArray)
                        return true;
                    else if (firstParam.IsParamArray && !secondParam.IsParamArray)
                        return false;
                }
                else if (compareResult > 0)
                    return false;
                else
                    hasAdditionalFirst = true;
            }

            return hasAdditionalFirst;
        }

        /// <summary>
        /// Instance shortcut to the static overload, using this call's resolver and arguments.
        /// </summary>
        private IElementCollection FilterCoveredMembers(IElementCollection elements)
        {
            return FilterCoveredMembers(_Resolver, _Arguments, elements);
        }

        private IElementCollection RemoveChangeableParamsIfNeeded(IElementCollection elements)
        {
            IElementCollection result = new IElementCollection();
            return result;
        }

        private bool GetTypeFilterNecessity(IElementCollection elements)
        {
            if (elements == null)
                return false;

            return true;
        }

        /// <summary>
        /// Returns the member's own type parameters, or null for a null or non-generic member;
        /// CompareGenericMembers counts null as zero.
        /// </summary>
        private ITypeParameterCollection GetTypeParameters(IMemberElement element)
        {
            if (element == null)
                return null;

            if (!(element is IGenericElement))
                return null;

            IGenericElement genericElement = (IGenericElement)element;

            return genericElement.TypeParameters;
        }

        /// <summary>
        /// Follows GenericTemplate links until an element has none and returns that element; null
        /// input returns null.
        /// </summary>
        private IGenericElement GetGenericTemplate(IGenericElement element)
        {
            IGenericElement realTemplate = element;
            while (realTemplate != null && realTemplate.GenericTemplate != null)
                realTemplate = realTemplate.GenericTemplate;

            return realTemplate;
        }

        /// <summary>
        /// Ranks a type reference that has an element type before one that has none (-1 when only
        /// first has one, 1 when only second has one); equal status gives 0.
        /// </summary>
        private int ComapreModifiers(ITypeReferenceExpression first, ITypeReferenceExpression second)
        {
            bool firstHasElementType = first.HasElementType;
            bool secondHasElementType = second.HasElementType;

            if (firstHasElementType == secondHasElementType)
                return 0;
            else if (firstHasElementType && !secondHasElementType)
                return -1;
            else if (!firstHasElementType && secondHasElementType)
                return 1;

            return 0;
        }

        /// <summary>
        /// Compares type arguments in pairs only when both references have the same number of them,
        /// returning the first nonzero result; differing counts, or no type arguments, give 0.
        /// </summary>
        private int ComapreGenerics(IGenericElement firstGeneric, IGenericElement secondGeneric, ITypeReferenceExpression first,
            ITypeReferenceExpression second, Hashtable firstTypeParameterCount, Hashtable secondTypeParameterCount)
        {
            int firstTypeArgumentCount = first.TypeArguments.Count;
            int secondTypeArgumentCount = second.TypeArguments.Count;

            if (firstTypeArgumentCount == secondTypeArgumentCount)
            {
                if (firstTypeArgumentCount == 0)
                    return 0;

                for (int argIndex = 0; argIndex < firstTypeArgumentCount; argIndex++)
                {
                    int compareResult = CompareTypes(firstGeneric, secondGeneric, first.TypeArguments[argIndex], second.TypeArguments[argIndex],
                        firstTypeParameterCount, secondTypeParameterCount);
                    if (compareResult != 0)
                        return compareResult;
                }

                return 0;
            }

            return 0;
        }

        /// <summary>
        /// Records each side's type-parameter names in its table, once per name, then ranks a
        /// concrete type before a type parameter: -1 when only second is a type parameter, 1 when
        /// only first is.
        /// </summary>
        private int CompareTypeParameters(IGenericElement firstGeneric, IGenericElement secondGeneric, ITypeReferenceExpression first, ITypeReferenceExpression second,
            Hashtable firstTypeParameterCount, Hashtable secondTypeParameterCount)
        {
            bool firstIsTypeParameter = first.IsTypeParameter(firstGeneric);
            bool secondIsTypeParameter = second.IsTypeParameter(secondGeneric);

            if (firstIsTypeParameter && !firstTypeParameterCount.ContainsKey(first.Name))
                firstTypeParameterCount.Add(first.Name, first);
            if (secondIsTypeParameter && !secondTypeParameterCount.ContainsKey(second.Name))
                secondTypeParameterCount.Add(second.Name, second);


            if (firstIsTypeParameter == secondIsTypeParameter)
                return 0;
            else if (!firstIsTypeParameter && secondIsTypeParameter)
                return -1;
            else if (firstIsTypeParameter && !secondIsTypeParameter)
                return 1;

            return 0;
        }

        /// <summary>
        /// Orders two type references by type-parameter use, then by element type, then by type
        /// arguments, then recursively by BaseType, returning the first nonzero step. A null on
        /// either side ends the chain with 0. Because the tables are filled along the way, the walk
        /// also counts distinct type parameters for CompareTypeParametersCount.
        /// </summary>
        private int CompareTypes(IGenericElement firstGeneric, IGenericElement secondGeneric, ITypeReferenceExpression first, ITypeReferenceExpression second,
            Hashtable firstTypeParameterCount, Hashtable secondTypeParameterCount)
        {
            if (first == null || second == null) //can't be covered
                return 0;

            int firstParamCompare = CompareTypeParameters(firstGeneric, secondGeneric, first, second,
                firstTypeParameterCount, secondTypeParameterCount);

            if (firstParamCompare != 0)
                return firstParamCompare;

            firstParamCompare = ComapreModifiers(first, second);

            if (firstParamCompare != 0)
                return firstParamCompare;

            firstParamCompare = ComapreGenerics(firstGeneric, secondGeneric, first, second, firstTypeParameterCount, secondTypeParameterCount);

            if (firstParamCompare != 0)
                return firstParamCompare;

            return CompareTypes(firstGeneric, secondGeneric, first.BaseType, second.BaseType, firstTypeParameterCount, secondTypeParameterCount);
        }

        /// <summary>
        /// After a structural tie, the side that used more distinct type-parameter names ranks
        /// first: if first used T and U and second used only T, the result is -1.
        /// </summary>
        private int CompareTypeParametersCount(Hashtable firstTypeParameterCount, Hashtable secondTypeParameterCount)
        {
            int firstTypeParameterCountCount = firstTypeParameterCount.Count;
            int secondTypeParameterCountCount = secondTypeParameterCount.Count;

            if (firstTypeParameterCountCount == secondTypeParameterCountCount)
                return 0;
            else if (firstTypeParameterCountCount < secondTypeParameterCountCount)
                return 1;
            else if (firstTypeParameterCountCount > secondTypeParameterCountCount)
                return -1;
            return 0;
        }

        /// <summary>
        /// Each parameter pair gets fresh tables, so type-parameter counts are per parameter, not
        /// per member.
        /// </summary>
        private int CompareGenericParam(IGenericElement firstGeneric, IGenericElement secondGeneric,
            IParameterElement firstParam, IParameterElement secondParam)
        {
            ITypeReferenceExpression firParamType = firstParam.Type;
            ITypeReferenceExpression secondParamType = secondParam.Type;

            Hashtable firstTypeParameterCount = new Hashtable();
            Hashtable secondTypeParameterCount = new Hashtable();

            int firstParamCompare = CompareTypes(firstGeneric, secondGeneric, firParamType, secondParamType, firstTypeParameterCount, secondTypeParameterCount);

            if (firstParamCompare != 0)
                return firstParamCompare;

            return CompareTypeParametersCount(firstTypeParameterCount, secondTypeParameterCount);
        }

        /// <summary>
        /// Compares two members parameter by parameter within one level of generic context, using
        /// their generic templates. A member that is not generic ranks before a generic one. The
        /// comparison returns 0 at the first position where either list has ended or either
        /// parameter is a params array or optional. Otherwise the first nonzero CompareGenericParam
        /// result wins.
        /// </summary>
        private int CompareMemberGenericParameters(IGenericElement firstGenericParent, IGenericElement secondGenericParent,
            IMemberElement first, IMemberElement second)
        {
            IGenericElement firstGeneric = GetGenericTemplate(first as IGenericElement);
            IGenericElement secondGeneric = GetGenericTemplate(second as IGenericElement);

            IWithParameters firstWithParameters = firstGeneric as IWithParameters;
            IWithParameters secondWithParameters = secondGeneric as IWithParameters;

            if (firstGeneric == null && secondGeneric != null)
                return -1;
            else if (firstGeneric != null && secondGeneric == null)
                return 1;
            else if (firstWithParameters == null && secondWithParameters == null)
                return 0;

            // Without a generic context on both sides, no parameter comparison is made.
            if (firstGenericParent == null || secondGenericParent == null)
                return 0;

            int firstParameterCount = firstWithParameters.Parameters.Count;
            int secondParameterCount = secondWithParameters.Parameters.Count;

            IParameterElement firstParam = null;
            IParameterElement secondParam = null;
            for (int i = 0, paramCount = Math.Max(firstParameterCount, secondParameterCount); i < paramCount; i++)
            {
                firstParam = i <= firstParameterCount - 1 ? firstWithParameters.Parameters[i] : null;
                secondParam = i <= secondParameterCount - 1 ? secondWithParameters.Parameters[i] : null;

                if (firstParam == null || secondParam == null)
                    return 0;

                if (firstParam.IsParamArray || secondParam.IsParamArray)
                    return 0;

                if (firstParam.IsOptional || secondParam.IsOptional)
                    return 0;

                int compareResult = CompareGenericParam(firstGenericParent, secondGenericParent, firstParam, secondParam);

                if (compareResult != 0)
                    return compareResult;
            }

            return 0;
        }

        /// <summary>
        /// Repeats the comparison with each enclosing generic type as context. It starts from the
        /// members themselves and climbs ParentType on both sides in step until either side runs
        /// out or a level decides.
        /// </summary>
        private int CompareMemberGenericParameters(IMemberElement first, IMemberElement second)
        {
            IGenericElement firstGeneric = first as IGenericElement;
            IGenericElement secondGeneric = second as IGenericElement;

            while (firstGeneric != null && secondGeneric != null)
            {
                int compareResult = CompareMemberGenericParameters(firstGeneric, secondGeneric, first, second);

                if (compareResult != 0)
                    return compareResult;

                firstGeneric = firstGeneric.ParentType;
                secondGeneric = secondGeneric.ParentType;
            }

            return 0;
        }

        /// <summary>
        /// Orders two candidates for LeaveLeassGenericMembers: a null member ranks first, then the
        /// member with fewer of its own type parameters, and CompareMemberGenericParameters breaks
        /// any remaining tie. For example, Foo(int) against Foo&lt;T&gt;(T) gives -1 from the
        /// counts 0 and 1.
        /// </summary>
        private int CompareGenericMembers(IMemberElement first, IMemberElement second)
        {
            if (first == null && second == null)
                return 0;
            else if (first == null)
                return -1;
            else if (second == null)
                return 1;


            ITypeParameterCollection firstTypeParameters = GetTypeParameters(first);
            ITypeParameterCollection secondTypeParameters = GetTypeParameters(second);

            int firstTypeParameterCount = firstTypeParameters == null ? 0 : firstTypeParameters.Count;
            int secondTypeParameterCount = secondTypeParameters == null ? 0 : secondTypeParameters.Count;

            if (firstTypeParameterCount < secondTypeParameterCount)
                return -1;
            else if (firstTypeParameterCount > secondTypeParameterCount)
                return 1;

            int compareResult = CompareMemberGenericParameters(first, second);

            if (compareResult != 0)
                return compareResult;

            return 0;
        }

        /// <summary>
        /// Removes every candidate that another candidate outranks under CompareGenericMembers,
        /// leaving the mutually tied ones in input order. The entry at i is compared with each
        /// later entry. A negative result deletes the later entry and checks the same j again; a
        /// positive one deletes the entry at i and re-examines index i without advancing. For
        /// example, [A with 0 type parameters, B with 1, C with 0] drops B while A is current and
        /// keeps A and C if they tie.
        /// </summary>
        private IElementCollection LeaveLeassGenericMembers(IElementCollection elements)
        {
            IElementCollection result = new IElementCollection();

            if (elements == null)
                return result;

            int count = elements.Count;
            result.AddRange(elements);

            int i = 0;
            while (result.Count > 0 && i < result.Count)
            {
                int j = i + 1;
                bool place = true;

                IMemberElement currentElement = result[i] as IMemberElement;

                while (result.Count > 0 && j < result.Count)
                {
                    IMemberElement nextElement = result[j] as IMemberElement;
                    int compareResult = CompareGenericMembers(currentElement, nextElement);

                    if (compareResult < 0)
                    {
                        result.RemoveAt(j);
                        continue;
                    }
                    else if (compareResult > 0)
                    {
                        result.RemoveAt(i);
                        place = false;
                        break;
                    }

                    ++j;
                }

                if (place)
                    ++i;
            }

            return result;
        }

        private Hashtable GetMinMatchTable(IExpressionCollection arguments, Hashtable argumentTypes, IElementCollection members)
        {
            if (arguments == null || argumentTypes == null || members == null)
                return null;

            Hashtable matchTable = new Hashtable();

            for (int i = 0, count = members.Count; i < count; i++)
            {
                IWithParameters member = members[i] as IWithParameters;

                if (member != null)
                {
                    IParameterElementCollection parameters = member.Parameters;

                    GetMinMatchTable(matchTable, arguments, argumentTypes, parameters);
                }
            }

            return matchTable;
        }

        private void GetMinMatchTable(Hashtable table, IExpressionCollection arguments, Hashtable argumentTypes, IParameterElementCollection parameters)
        {
            if (table == null || arguments == null || argumentTypes == null || parameters == null)
                return;

            if (SignatureHelper.IsParameterListEmpty(parameters))
                return;

            for (int i = 0, paramCount = parameters.Count; i < paramCount; i++)
            {
                IParameterElement param = parameters[i];
                IExpression arg = ArgumentsHelper.GetArgument(arguments, i, param.Name);

                if (arg != null)
                {
                    object entry = table[arg];

                    if (entry == null || (bool)entry)
                    {
                        table[arg] = true;

                        IElement argType = argumentTypes[arg] as IElement;
                        if (DevExpress.CodeRush.StructuralParser.CodeAnalysis.TypeComparer.TypesAreEqual(_Resolver, argType, param.Type))
                        {
                            table[arg] = false;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Resolves the argument types once and builds the shared type filter over elements; it
        /// must run before ApplyTypeFilter, FullMatch or IsLateBinding. The resolve call also sets
        /// _HasUnresolvedArguments, which later stops overload resolution.
        /// </summary>
        private void CreateMemberArgumentTypeFilter(IElementCollection elements)
        {
            _ArgumentTypes = ArgumentsHelper.ResolveArgumentTypes(_Resolver, _Arguments, false, false, out _HasUnresolvedArguments);

            IExpression firstArg = _Arguments != null && _Arguments.Count > 0 ? _Arguments[0] : null;

            _Filter = new MembersByArgumentTypesFilter(_Resolver, _Arguments, _ArgumentTypes, TypeConversionMode.ImplicitConversion);

            // A MinMatchTable is attached except for Visual Basic calls with more than one
            // candidate.
            if (!ParserServices.IsInVisualBasic(firstArg) || elements.Count <= 1)
                _Filter.MinMatchTable = new Hashtable();
            _Filter.Members = elements;
            // Reading CheckExtensionMethod here triggers its lazy computation.
            _Filter.CheckExtensionMethod = CheckExtensionMethod;
            _Filter.ArgumentCanBeUnresolved = ArgumentCanBeUnresolved;
        }

        /// <summary>
        /// Runs the shared filter under mode and restores the previous mode in finally, so a
        /// throwing collection does not leave the filter in the wrong mode.
        /// </summary>
        private IElementCollection ApplyTypeFilter(IElementCollection elements, TypeConversionMode mode)
        {
            TypeConversionMode oldMode = _Filter.Mode;
            _Filter.Mode = mode;
            try
            {
                return ElementCollector.CollectElements(elements, _Filter);
            }
            finally
            {
                _Filter.Mode = oldMode;
            }
        }

        /// <summary>
        /// Treats a member as a late-binding target when some argument cannot be converted to its
        /// parameter and that argument's type is System.Object. A member with a null parameter list
        /// counts as one, and an element without parameters never does.
        /// </summary>
        private bool IsLateBinding(IElement element)
        {
            IWithParameters withParameters = element as IWithParameters;
            if (withParameters == null)
                return false;
            IParameterElementCollection parameters = withParameters.Parameters;
            if (parameters == null)
                return true;
            // This leaves the shared filter in implicit mode after the call.
            _Filter.Mode = TypeConversionMode.ImplicitConversion;
            bool hasObjectParameters = false;
            for (int i = 0; i < parameters.Count; i++)
            {
                IParameterElement parameter = parameters[i];
                if (!_Filter.HasParameterConversion(parameter, i))
                {
                    ITypeElement argumentTypeForParameter = _Filter.GetArgumentTypeForParameter(parameter, i) as ITypeElement;
                    if (argumentTypeForParameter != null && argumentTypeForParameter.FullName == "System.Object")
                        hasObjectParameters = true;
                }
            }
            return hasObjectParameters;
        }

        /// <summary>
        /// Tries implicit conversions first and retries with explicit conversions as well only when
        /// that leaves nothing and the strict option is off; null or empty input returns null.
        /// </summary>
        private IElementCollection ApplyTypeFilter(IElementCollection elements, bool isStrictOptionOff)
        {
            if (elements == null || elements.Count == 0)
                return null;

            IElementCollection result = ApplyTypeFilter(elements, TypeConversionMode.ImplicitConversion);


            if (isStrictOptionOff && (result == null || result.Count == 0))
                return ApplyTypeFilter(elements, TypeConversionMode.ImplicitAndExplicitConversion);

            return result;
        }

        private void RemoveNotFullMatchedMember(ISourceTreeResolver resolver, IExpressionCollection arguments, Hashtable argumentTypes, IElementCollection resultN)
        {
            if (resolver == null || arguments == null || argumentTypes == null || resultN == null)
                return;

            for (int i = resultN.Count - 1; i >= 0; i--)
            {
                IWithParameters withParameters = resultN[i] as IWithParameters;
                if (withParameters != null && withParameters.Parameters != null)
                    for (int j = 0; j < withParameters.Parameters.Count; j++)
                    {
                        IElement argType = argumentTypes[arguments[j]] as IElement;
                        IElement parType = resolver.ResolveElementType(withParameters.Parameters[j]);

                        if (argType != null && parType != null && argType.FullName != parType.FullName)
                        {
                            resultN.Remove(withParameters);
                            break;
                        }
                    }
            }
        }

        /// <summary>
        /// Decided from the call-site expression _Start.
        /// </summary>
        private bool IsStrictOptionOff()
        {
            return SourceModelUtils.IsStrictOptionOff(_Start);
        }

        /// <summary>
        /// False when there is no call site or no project.
        /// </summary>
        private bool ProjectIsWebSite()
        {
            if (_Start == null)
                return false;

            IProjectElement project = _Start.Project;
            if (project == null)
                return false;

            return project.IsWebSite;
        }

        /// <summary>
        /// Keeps the members whose first file is the same object as the call site's first file;
        /// returns null when the call site or its file is unknown.
        /// </summary>
        private IElementCollection FilterMembersLocatedInCurrentFile(IElementCollection members)
        {
            if (_Start == null)
                return null;

            ISourceFile currFile = _Start.FirstFile;
            if (currFile == null)
                return null;

            IElementCollection result = new IElementCollection();
            foreach (IElement element in members)
            {
                if (element != null && element.FirstFile == currFile)
                    result.Add(element);
            }

            return result;
        }

        /// <summary>
        /// Sorts the candidates with MemberWithParametersComparer and keeps them in that order up
        /// to and including the first one that covers its successor, dropping everything after it.
        /// For example, sorted [A, B, C], where A does not cover B but B covers C, yields [A, B].
        /// </summary>
        internal static IElementCollection FilterCoveredMembers(ISourceTreeResolver resolver, IExpressionCollection arguments, IElementCollection elements)
        {
            IElementCollection result = new IElementCollection();

            if (elements == null || elements.Count == 0)
                return result;

            System.Collections.IComparer elementComparer = new MemberWithParametersComparer(resolver, arguments);
            elements.Sort(elementComparer);

            bool lastElementIsGood = true;
            int lastIndex = elements.Count - 1;
            for (int i = 0; i < lastIndex; i++)
            {
                IWithParameters firstMember = elements[i] as IWithParameters;
                IWithParameters secondMember = elements[i + 1] as IWithParameters;

                result.Add(elements[i]);

                if (MemberIsCovered(resolver, arguments, firstMember, secondMember))
                {
                    lastElementIsGood = false;
                    break;
                }
            }

            // Reached as true only when no pair was covered, so the last sorted member survives as
            // well.
            if (lastElementIsGood)
                result.Add(elements[lastIndex]);

            return result;
        }

        /// <summary>
        /// When every candidate is a partial method, keeps only the declarations that have a body.
        /// A non-partial or non-method candidate, a single candidate, or no bodies at all returns
        /// the input unchanged.
        /// </summary>
        private IElementCollection SkipPartialDeclarations(IElementCollection members)
        {
            if (members == null || members.Count <= 1)
                return members;

            IElementCollection result = new IElementCollection();
            foreach (IElement element in members)
            {
                IMethodElement method = element as IMethodElement;
                if (method == null || !method.IsPartial)
                    return members;
                if (method.HasDelimitedBlock)
                    result.Add(method);
            }
            if (result.Count == 0)
                return members;
            return result;
        }

        /// <summary>
        /// Runs the whole collection pipeline on a one-element list, so the element passes only if
        /// it survives every step; a null result counts as a rejection.
        /// </summary>
        public override bool Apply(IElement element)
        {
            if (element == null)
                return false;

            IElementCollection elements = new IElementCollection();
            elements.Add(element);

            elements = Apply(elements);

            return elements != null && elements.Count > 0;
        }

        public override IElementCollection Apply(IElementCollection elements)
        {
            // Null or empty input is returned as is.
            if (elements == null || elements.Count == 0)
                return elements;

            // Count and direction filtering runs even when type checking is off.
            IElementCollection result = ElementCollector.CollectElements(elements, _ParamsCountAndDirectionsFilter);
            if (!_CheckTypes)
                return result;

            // Must come before every step that uses _Filter.
            CreateMemberArgumentTypeFilter(result);

            bool isStrictOptionOff = IsStrictOptionOff();

            bool mayFilter = GetTypeFilterNecessity(result);
            if (mayFilter)
            {
                result = ApplyTypeFilter(result, isStrictOptionOff);
            }

            result = SkipPartialDeclarations(result);

            if (result == null || result.Count <= 1)
                return result;

            // Overload resolution is skipped on request, or when some argument type could not be
            // resolved, and all type-compatible candidates are returned.
            if (_SkipOverloadResolution || _HasUnresolvedArguments)
                return result;

            result = FilterCoveredMembers(result);

            if (result == null || result.Count <= 1)
                return result;

            // Full matching also allows explicit conversions when the strict option is off; this
            // mode affects only lambda arguments in FullMatch.
            TypeConversionMode mode = TypeConversionMode.ImplicitConversion;
            if (isStrictOptionOff)
                mode = TypeConversionMode.ImplicitAndExplicitConversion;

            IElementCollection fullmatchedMembers = FindFullMatchMembers(result, _Arguments, mode);
            if (fullmatchedMembers != null && fullmatchedMembers.Count > 0)
            {
                // A single exact match wins outright; several exact matches are narrowed by
                // genericity, and with none the whole covered-filtered set is narrowed instead.
                if (fullmatchedMembers.Count == 1)
                    return fullmatchedMembers;
                result = LeaveLeassGenericMembers(fullmatchedMembers);
            }
            else
                result = LeaveLeassGenericMembers(result);

            // Tie-breakers for an ambiguous or empty result, each returning as soon as it leaves
            // one member.
            if (result == null || result.Count != 1)
            {
                // With a dynamic argument, the ambiguous set is returned unchanged.
                if (ArgumentsHelper.ArgumentsContainDynamicExpression(_Resolver, _Arguments))
                    return result;

                // With the strict option off, members for which IsLateBinding holds are preferred
                // whenever there is at least one.
                if (isStrictOptionOff)
                {
                    IElementCollection lateBindedResult = new IElementCollection();
                    foreach (IElement element in result)
                    {
                        if (IsLateBinding(element))
                            lateBindedResult.Add(element);
                    }

                    if (lateBindedResult.Count > 0)
                        return lateBindedResult;
                }
                // The candidates are then narrowed by activated type and by lambda inference,
                // returning once a single member is left.
                result = LiteModelUtils.FilterCorrectMembersByActivatedType(result);
                if (result != null && result.Count == 1)
                    return result;

                IElementCollection noConvertableElements = new IElementCollection();
                result = LiteModelUtils.FilterMembersWithApprovedLambdaInference(_Resolver, result, _Arguments, noConvertableElements);
                if (result != null && result.Count == 1)
                    return result;

                // For web site projects, a single member declared in the call's own file decides.
                if (ProjectIsWebSite())
                {
                    IElementCollection currFileMembers = FilterMembersLocatedInCurrentFile(result);
                    if (currFileMembers != null && currFileMembers.Count == 1)
                        return currFileMembers;
                }

                // When no step produced a single member, null is returned rather than the
                // ambiguous set.
                return null;
            }

            return result;
        }

        /// <summary>
        /// Orders candidates for FilterCoveredMembers: elements without parameters and null
        /// parameter lists come first, then the rest are compared parameter by parameter with
        /// ArgumentsHelper.CompareTypes relative to the matching argument. When types tie, a
        /// non-params parameter ranks before a params one. When one list is a prefix of the other,
        /// the shorter ranks first, and two empty lists are equal.
        /// </summary>
        private class MemberWithParametersComparer : System.Collections.IComparer
        {
            /// <summary>
            /// Passed to every CompareTypes call made by this comparer instance.
            /// </summary>
            private Hashtable _TypesCache;
            private ISourceTreeResolver _Resolver;
            private IExpressionCollection _Arguments;

            public MemberWithParametersComparer(ISourceTreeResolver resolver, IExpressionCollection arguments)
            {
                if (resolver == null)
                    throw new ArgumentNullException("resolver");
                _Resolver = resolver;
                _TypesCache = new Hashtable();
                _Arguments = arguments;
            }            
            
            public int Compare(object x, object y)
            {
                IWithParameters firstMember = x as IWithParameters;
                IWithParameters secondMember = y as IWithParameters;

                if (firstMember == null && secondMember == null)
                    return 0;
                else if (firstMember == null)
                    return -1;
                else if (secondMember == null)
                    return 1;

                var firstParameters = firstMember.Parameters;
                var secondParameters = secondMember.Parameters;

                if (SignatureHelper.IsParameterListEmpty(firstParameters)
                    && SignatureHelper.IsParameterListEmpty(secondParameters))
                    return 0;
                if (firstParameters == null)
                    return -1;
                else if (secondParameters == null)
                    return 1;

                IParameterElement firstParam = null;
                IParameterElement secondParam = null;
                for (int i = 0, paramCount = Math.Max(firstParameters.Count, secondParameters.Count); i < paramCount; i++)
                {
                    firstParam = i <= firstParameters.Count - 1 ? firstParameters[i] : null;
                    secondParam = i <= secondParameters.Count - 1 ? secondParameters[i] : null;

                    if (firstParam != null || secondParam != null)
                    {
                        if (firstParam == null)
                            return -1;
                        else if (secondParam == null)
                            return 1;

                        IExpression argument = ArgumentsHelper.GetArgument(_Arguments, i, firstParam.Name);
                        int compareResult = ArgumentsHelper.CompareTypes(_Resolver, _TypesCache, firstParam, secondParam, argument);

                        if (compareResult == 0)
                        {
                            if (!firstParam.IsParamArray && secondParam.IsParamArray)
                                return -1;
                            else if (firstParam.IsParamArray && !secondParam.IsParamArray)
                                return 1;
                        }
                        else
                        {
                            return compareResult;
                        }
                    }
                }
                
                return 0;
            }
        }

        /// <summary>
        /// When set, Apply stops after type and partial-declaration filtering and returns all
        /// survivors.
        /// </summary>
        public bool SkipOverloadResolution
        {
            get { return _SkipOverloadResolution; }
            set { _SkipOverloadResolution = value; }
        }

        /// <summary>
        /// Computed on first read from the call site and cached; the value is copied into the type
        /// filter.
        /// </summary>
        public bool CheckExtensionMethod
        {
            get
            {
                if (!_CheckExtensionMethod.HasValue)
                    _CheckExtensionMethod = ArgumentsHelper.CanBeExtensionMethodCall(_Resolver, _Start);
                return _CheckExtensionMethod.Value;
            }
        }

        /// <summary>
        /// Lets FullMatch and the type filter accept arguments whose type cannot be resolved; set
        /// it before Apply, which copies it into the filter.
        /// </summary>
        public bool ArgumentCanBeUnresolved
        {
            get { return _ArgumentCanBeUnresolved; }
            set { _ArgumentCanBeUnresolved = value; }
        }
    }
}
