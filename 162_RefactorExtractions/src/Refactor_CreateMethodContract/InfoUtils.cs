/*
 * Static helpers over the CodeRush structural parser that find which parameters of a method or
 * property accessor still lack a null-style check, and which out parameters are or are not
 * assigned, plus getters for CodeRush text-command strings. GetReferenceTypeParameters filters
 * each parameter through IsValidForCheck, which resolves its type with SourceTreeResolver and
 * keeps only resolved types that are neither struct nor enum. ElementHasCheck then scans every
 * local reference for a check of the requested CheckType, and parameters without one are gathered
 * into the returned list. GetOutTypeParameters does the same kind of pass for out parameters using
 * AssignmentAnalysis.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace Refactor_CreateMethodContract
{
    public partial class InfoUtils
    {
        /// <summary>
        /// A parameter whose trimmed name equals this literal is treated as nameless and is never
        /// checked or returned.
        /// </summary>
        private const string STR_EmptyParamName = "...";
        private const string STR_NullName = "null";

        /// <summary>
        /// The private constructor keeps the helpers from being instantiated.
        /// </summary>
        private InfoUtils()
        { }

        /// <summary>
        /// Null scope or parameter gives false. PossiblyAssigned also counts, so a parameter
        /// assigned on only some paths is treated as assigned.
        /// </summary>
        static private bool HasAssignment(LanguageElement scope, Param param)
        {
            if (scope == null || param == null)
                return false;

            AssignmentAnalysisResult result = AssignmentAnalysis.Detect(scope, param.Name);
            return (result == AssignmentAnalysisResult.AssignedOnly
                || result == AssignmentAnalysisResult.FirstUseIsAssignment
                || result == AssignmentAnalysisResult.AssignedBeforeReferenced
                || result == AssignmentAnalysisResult.PossiblyAssigned);
        }

        /// <summary>
        /// Null counts as empty; otherwise only a name equal to the placeholder after trimming
        /// does.
        /// </summary>
        static private bool NameIsEmpty(string name)
        {
            if (name == null)
                return true;
            name = name.Trim();
            return name == STR_EmptyParamName;
        }

        static private bool IsReference(IElement first)
        {
            if (first == null)
                return false;
            ITypeReferenceExpression tempTRef = first as ITypeReferenceExpression;
            return (tempTRef != null) && tempTRef.IsReferenceType;
        }

        static private bool IsPointer(IElement first)
        {
            if (first == null)
                return false;
            ITypeReferenceExpression tempTRef = first as ITypeReferenceExpression;
            return (tempTRef != null) && tempTRef.IsPointerType;
        }

        /// <summary>
        /// Follows BaseType while the type is a reference or pointer wrapper, so a pointer to a
        /// pointer to Foo yields Foo; if a BaseType in the chain is null, the result is null.
        /// </summary>
        static private ITypeReferenceExpression StripFromReferenceModifiers(ITypeReferenceExpression type)
        {
            if (type == null)
                return type;

            ITypeReferenceExpression innerType = type as ITypeReferenceExpression;
            while(innerType != null)
            {
                if (!IsReference(innerType) && !IsPointer(innerType))
                    break;
                innerType = innerType.BaseType;
            }
            return innerType;
        }

        /// <summary>
        /// Each stage (resolver present, stripped type, declaration, element type) returns null
        /// with the flag still false on failure, so couldMakeResolving is true only when a type
        /// element was actually obtained.
        /// </summary>
        static public ITypeElement GetReferenceType(ITypeReferenceExpression typeReference, out bool couldMakeResolving)
        {
            couldMakeResolving = false;
            if (ParserServices.SourceTreeResolver == null)
                return null;

            ITypeReferenceExpression innerTypeReference = StripFromReferenceModifiers(typeReference);
            if (innerTypeReference == null)
                return null;

            IElement identifier = ParserServices.SourceTreeResolver.GetDeclaration(innerTypeReference);
            if (identifier == null)
                return null;

            ITypeElement typeObject = ParserServices.SourceTreeResolver.ResolveElementType(identifier) as ITypeElement;
            if (typeObject == null)
                return null;
                
            couldMakeResolving = true;
            return typeObject;
        }

        /// <summary>
        /// Classes, interfaces and other non-struct, non-enum types count as reference types; an
        /// unresolved type gives false.
        /// </summary>
        static private bool HasReferenceType(Param param, out bool couldMakeResolving)
        {
            couldMakeResolving = false;
            if (param == null)
                return false;

            ITypeElement typeObject = GetReferenceType(param.MemberTypeReference, out couldMakeResolving);
            if (typeObject == null)
                return false;

            return !(typeObject is IStructElement) && !(typeObject is IEnumerationElement);
        }

        static private bool IsValidForCheck(Param param, bool skipUnresolvedParameters)
        {
            // Ref, out, optional and nameless parameters are rejected before any type resolution
            // is attempted.
            if (param == null || param.IsReferenceParam || param.IsOutParam || param.IsOptional || NameIsEmpty(param.Name))
                return false;

            bool couldMakeResolving;
            bool isSupportedParam = HasReferenceType(param, out couldMakeResolving);
            // When resolution failed, HasReferenceType has already returned false, so the result
            // is false whether or not skipping is requested.
            if (!couldMakeResolving && skipUnresolvedParameters == true)
                return false;

            return isSupportedParam;
        }

        /// <summary>
        /// Passes false for findInParents and hands back the matched call through call.
        /// </summary>
        static private bool InMethodCall(ReferenceExpressionBase expr, string qualifierName, string name, out LanguageElement call)
        {
            return InMethodCall(expr, qualifierName, name, false, out call);
        }

        /// <summary>
        /// Returns the qualifier of a statement call or an expression call when that qualifier is a
        /// method reference, and null for any other element.
        /// </summary>
        static private MethodReferenceExpression GetMethodReference(LanguageElement element)
        {
            if (element == null)
                return null;

            MethodCall asMethodCall = element as MethodCall;
            if (asMethodCall != null)
                return asMethodCall.Qualifier as MethodReferenceExpression;

            MethodCallExpression asMethodCallExpression = element as MethodCallExpression;
            if (asMethodCallExpression != null)
                return asMethodCallExpression.Qualifier as MethodReferenceExpression;

            return null;
        }

        static private bool InMethodCall(ReferenceExpressionBase expr, string qualifierName, string name, bool findInParents)
        {
            LanguageElement unusedMethodCall;
            return InMethodCall(expr, qualifierName, name, findInParents, out unusedMethodCall);
        }

        /// <summary>
        /// Three shapes count as a check, each only with the reference on the left or inside the
        /// call: "x == ...", "x is ...", or an IsNullOrEmpty call with any qualifier. A reversed
        /// comparison such as "null == x" is not matched here.
        /// </summary>
        static private LanguageElement GetCheck(ReferenceExpressionBase expr)
        {
            RelationalOperation relOp = expr.Parent as RelationalOperation;
            if (relOp != null && relOp.RelationalOperator == RelationalOperator.Equal && relOp.LeftSide == expr)
                return relOp;

            Is isOp = expr.Parent as Is;
            if (isOp != null && isOp.LeftSide == expr)
                return isOp;

            LanguageElement unusedMethodCall;
            // The boolean result is ignored; the matched call element is taken from the out
            // argument.
            InMethodCall(expr, null, "IsNullOrEmpty", out unusedMethodCall);
            return unusedMethodCall;
        }

        static private bool ExpressionHasCheck(ReferenceExpressionBase expr, CheckType checkType)
        {
            if (expr == null)
                return false;

            switch(checkType)
            {
                // For Exit and ThrowException, the check must lie under an enclosing if whose
                // first node is a return or yield break, or a throw, respectively. For example,
                // "if (x == null) return;" satisfies Exit, but "if (x == null) { Log(); return; }"
                // does not, because the first node is the Log call.
                case CheckType.Exit:
                case CheckType.ThrowException:
                {
                    LanguageElement relOp = GetCheck(expr);
                    if (relOp == null)
                        return false;

                    If parentIf = relOp.GetParent(LanguageElementType.If) as If;
                    if (parentIf == null)
                        return false;

                    // An if with no nodes cannot hold an exit or throw.
                    if (parentIf.NodeCount < 1)
                        return false;

                    LanguageElement firstStatement = parentIf.Nodes[0] as LanguageElement;
                    if (checkType == CheckType.Exit)
                    {
                        if (firstStatement is Return || firstStatement is YieldBreak)
                            return true;     
                    }

                    if (checkType == CheckType.ThrowException)
                    {
                        if (firstStatement is Throw)
                            return true;
                    }

                    return false;
                }

                // Both Debug.Assert and an unqualified assert are accepted, with findInParents
                // passed as true.
                case CheckType.Assertion:
                    return InMethodCall(expr, "Debug", "Assert", true) || InMethodCall(expr, "", "assert", true);

                case CheckType.ContractAssert:
                    return InMethodCall(expr, "Contract", "Assert", true);

                case CheckType.ContractAssume:
                    return InMethodCall(expr, "Contract", "Assume", true);

                case CheckType.ContractEnsures:
                    return InMethodCall(expr, "Contract", "Ensures", true);

                case CheckType.ContractInvariant:
                    return InMethodCall(expr, "Contract", "Invariant", true);

                case CheckType.ContractRequires:
                    return InMethodCall(expr, "Contract", "Requires", true);
                        
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true at the first reference in scope that carries the requested check; entries
        /// that are not ReferenceExpressionBase are skipped, and no references at all gives false.
        /// </summary>
        static internal bool ElementHasCheck(LanguageElement scope, LanguageElement element, CheckType checkType)
        {
            if (scope == null || element == null)
                return false;

            ArrayList allRefs = CodeRush.Refactoring.FindAllLocalReferences(scope, element);
            if (allRefs == null || allRefs.Count == 0)
                return false;

            int refCount = allRefs.Count;
            for (int i = 0; i < refCount; i++)
            {
                ReferenceExpressionBase expr = allRefs[i] as ReferenceExpressionBase;
                if (expr != null && ExpressionHasCheck(expr, checkType))
                    return true;   
            }

            return false;
        }

        static private bool ParamHasCheck(ArrayList collection, LanguageElement scope, Param param, CheckType checkType)
        {
            bool paramHasCheck = false;

            // Skipping unresolved parameters is requested only for the ThrowException kind.
            bool skipUnresolvedParameters = (checkType == CheckType.ThrowException);
            if (collection == null || !IsValidForCheck(param, skipUnresolvedParameters))
                return paramHasCheck;

            // A valid parameter without a check is added to the collection once, with duplicates
            // ignored. The return value only says whether a check was found, and invalid
            // parameters or a null collection give false without adding anything.
            if (ElementHasCheck(scope, param, checkType))
            {
                paramHasCheck = true;
            }
            else if (!collection.Contains(param))
            {
                collection.Add(param);
            }

            return paramHasCheck;
        }

        static public string GetLinkedText(string text)  
        {
            // Null or zero-length text yields an empty string instead of a formatted link command.
            if (text == null || text.Length == 0)
                return string.Empty;

            return CodeRush.TextCommands.Format("Link", new string[] { text });
        }

        static public ArrayList GetOutTypeParameters(Method method, bool checkAssignments)
        {
            bool dummyHasAssignment;
            return GetOutTypeParameters(method, checkAssignments, out dummyHasAssignment);
        }

        /// <summary>
        /// Only named out parameters are considered. hasAssignment is set if any of them is
        /// assigned; with checkAssignments true only unassigned ones are returned, otherwise all of
        /// them. For example, with out a assigned and out b not, checkAssignments true returns [b]
        /// and hasAssignment is true.
        /// </summary>
        static public ArrayList GetOutTypeParameters(Method method, bool checkAssignments, out bool hasAssignment)
        {
            hasAssignment = false;
            ArrayList parameters = new ArrayList();
            if (method == null)
                return parameters;

            for (int parameterIndex = 0; parameterIndex < method.Parameters.Count; parameterIndex++)
            {
                Param param = method.Parameters[parameterIndex] as Param;
                if (param != null && param.IsOutParam && !NameIsEmpty(param.Name))
                {
                    bool paramHasAssignment = HasAssignment(method, param);
                    if (paramHasAssignment)
                        hasAssignment = true;

                    if (!checkAssignments || !paramHasAssignment)
                        parameters.Add(param);
                }
            }

            return parameters;
        }

        static public ArrayList GetReferenceTypeParameters(IHasParameters hasParameters, CheckType checkType)
        {
            bool dummyHasCheck;
            return GetReferenceTypeParameters(hasParameters, checkType, out dummyHasCheck);
        }

        /// <summary>
        /// For a property accessor, its parameters are checked in the accessor scope, then its
        /// implicit variable. Outside C++, the same parameters are then rechecked with the parent
        /// property as scope, so checks written there also set hasCheck. Nothing is removed from
        /// the list, so a parameter added in the accessor pass stays even if the property pass
        /// finds a check. In C++, the list is returned after the accessor pass.
        /// </summary>
        static public ArrayList GetReferenceTypeParameters(IHasParameters hasParameters, CheckType checkType, out bool hasCheck)
        {
            hasCheck = false;
            ArrayList parameters = new ArrayList();
            if (hasParameters == null)
                return parameters;

            LanguageElement actingScope = hasParameters as LanguageElement;
            if (hasParameters is PropertyAccessor)
            {
                PropertyAccessor accessor = (PropertyAccessor)hasParameters;

                for (int parameterIndex = 0; parameterIndex < hasParameters.Parameters.Count; parameterIndex++)
                {
                    Param param = hasParameters.Parameters[parameterIndex] as Param;
                    
                    bool parameterHasCheck = ParamHasCheck(parameters, actingScope, param, checkType);
                    if (parameterHasCheck && !hasCheck)
                        hasCheck = true;      
                }

                // If the implicit variable is not a Param, the cast gives null and IsValidForCheck
                // rejects it.
                bool implicitParameterHasCheck = ParamHasCheck(parameters, accessor, accessor.ImplicitVariable as Param, checkType);
                if (implicitParameterHasCheck && !hasCheck)
                    hasCheck = true;

                if (!CodeRush.Language.IsCPlusPlus)
                    actingScope = accessor.GetParentProperty();
                else
                    return parameters;
            }

            for (int parameterIndex = 0; parameterIndex < hasParameters.Parameters.Count; parameterIndex++)
            {
                Param param = hasParameters.Parameters[parameterIndex] as Param;

                bool parameterHasCheck = ParamHasCheck(parameters, actingScope, param, checkType);
                if (parameterHasCheck && !hasCheck)
                    hasCheck = true;
            }

            return parameters;
        }

        /// <summary>
        /// Falls back to an "object" type reference when there is no element or its type is not a
        /// TypeReferenceExpression.
        /// </summary>
        static public TypeReferenceExpression GetTypeReference(IHasType hasType)
        {
            if (hasType == null)
                return new TypeReferenceExpression("object");

            TypeReferenceExpression typeReference = hasType.Type as TypeReferenceExpression;
            if (typeReference == null)
                return new TypeReferenceExpression("object");

            return typeReference;
        }

        /// <summary>
        /// Falls back to an "object" type reference when the member carries no type reference.
        /// </summary>
        static public TypeReferenceExpression GetTypeReference(Member element)
        {
            TypeReferenceExpression result = element.MemberTypeReference;
            if (result == null)
                result = new TypeReferenceExpression("object");

            return result;
        }

        /// <summary>
        /// Returns the element itself if it is a method or accessor, otherwise the nearest
        /// enclosing one.
        /// </summary>
        static public LanguageElement GetActiveMethodOrPropertyAccessor(LanguageElement element)
        {
            if (element == null)
                return null;

            if (element is Method || element is PropertyAccessor)
                return element;
            else
                return element.GetParentMethodOrAccessor();
        }

        /// <summary>
        /// Builds the language's text for the null literal, lower-cased, and falls back to
        /// "null" when the language produces no text.
        /// </summary>
        static public string GetNullName()
        {
            PrimitiveExpression pe = new PrimitiveExpression(String.Empty);
            pe.PrimitiveType = PrimitiveType.Null;
            string nullName = CodeRush.Language.GenerateElement(pe);

            if (String.IsNullOrEmpty(nullName))
                nullName = STR_NullName;
            else
                nullName = nullName.ToLower();

            return nullName;
        }

        /// <summary>
        /// Each of these getters asks CodeRush.TextCommands.Format for the command of that name on
        /// every read; nothing is cached.
        /// </summary>
        static public string GotoInsertionPoint
        {
            get { return CodeRush.TextCommands.Format("GotoInsertionPoint"); }
        }

        static public string BeginFormat
        {
            get { return CodeRush.TextCommands.Format("BeginFormat"); }
        }

        static public string EndFormat
        {
            get { return CodeRush.TextCommands.Format("EndFormat"); }
        }

        static public string Marker
        {
            get { return CodeRush.TextCommands.Format("Marker"); }
        }

        static public string Cursor
        {
            get { return CodeRush.TextCommands.Format("Cursor"); }
        }
    }
}
