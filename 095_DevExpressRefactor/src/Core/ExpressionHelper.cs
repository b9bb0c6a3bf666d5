/*
 * Offers static helpers over the CodeRush structural parser tree for two jobs. The first turns a
 * chain of binary operators into an ordered list of operands. The second works out which type
 * parameters of a generic enclosing element a method must declare. It gathers those used inside a
 * selected range, those in parameter or return types, and those their constraints name, then
 * clones them into a new GenericModifier on that method. GenerateInvokeExpression then builds a
 * call to the method that repeats those parameter names as type arguments.
 */
#region ' Imports References '
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
#endregion

namespace DevExpress.Refactor.Core{
    public sealed class ExpressionHelper {
        /// <summary>
        /// Every member is static; the private constructor keeps the class from being instantiated.
        /// </summary>
        private ExpressionHelper(){
        }
        /// <summary>
        /// Rejects three BinaryOperatorExpression subclasses so they are never split into operands;
        /// a null expression also counts as invalid.
        /// </summary>
        private static bool IsValidAssociativeExpression(BinaryOperatorExpression expression){
            if (expression == null){
                return false;
            }

            return !(expression is ConditionalTypeCast)
                && !(expression is TypeCheck)
                && !(expression is AttributeVariableInitializer);
        }
        /// <summary>
        /// Only the outermost node is checked against IsValidAssociativeExpression, and its
        /// operator then decides which operators the rest of the left-nested chain may use.
        /// </summary>
        private static void GetAssociativeExpressionParts(ExpressionCollection collector, Expression expression){
            if (collector == null || expression == null){
                return;
            }
            BinaryOperatorExpression be = expression as BinaryOperatorExpression;
            if (be == null){
                return;
            }
            if (!IsValidAssociativeExpression(be)){
                return;
            }

            // The right operand is added before recursing, so the collector fills from right to
            // left and the public overload reverses it.
            collector.Add(be.RightSide);
            ExpressionHelper.GetAssociativeExpressionParts(collector, be.LeftSide, be.BinaryOperator);
        }
        /// <summary>
        /// Walks down the left spine while operators stay compatible with op. For ((a + b) + c),
        /// the outer call adds c, this call adds b, then adds a because a is not binary, giving [c,
        /// b, a].
        /// </summary>
        private static void GetAssociativeExpressionParts(ExpressionCollection collector, Expression expression, BinaryOperatorType op){
            if (collector == null || expression == null){
                return;
            }
            BinaryOperatorExpression be = expression as BinaryOperatorExpression;
            if (be == null){
                collector.Add(expression);
                return;
            }
            // An incompatible operator ends the chain and the whole node is kept as a single
            // operand.
            if (!SourceModelUtils.IsCompatibleBinaryOperator(be.BinaryOperator, op)){
                collector.Add(be);
                return;
            }

            // Only the left side is recursed into, so a right-nested operand such as the (b + c)
            // in a + (b + c) stays whole.
            collector.Add(be.RightSide);
            ExpressionHelper.GetAssociativeExpressionParts(collector, be.LeftSide, op);
        }
        /// <summary>
        /// True when any lite reference to param found within target has its first name range
        /// inside selection; a null param or no references gives false.
        /// </summary>
        private static bool IsTypeParameterUsedInside(AccessSpecifiedElement target, TypeParameter param, SourceRange selection){
            if (param == null){
                return false;
            }
            ReferenceSearcher searcher = new ReferenceSearcher();
            IElementCollection elements = searcher.FindLiteReferences(target, param);
            if (elements == null || elements.Count == 0){
                return false;
            }
            for(int i = 0; i < elements.Count; i++){
                IElement el = elements[i];
                if (el == null){
                    continue;
                }
                if (selection.Contains(el.NameRanges[0])){
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Filters the modifier's type parameters, in declaration order, to those referenced inside
        /// selection; returns null when the modifier has no TypeParameters collection.
        /// </summary>
        private static TypeParameterCollection GetUsedInsideTypeParameters(AccessSpecifiedElement target, GenericModifier generic, SourceRange selection){
            TypeParameterCollection typeParameters = generic.TypeParameters;
            if (typeParameters == null){
                return null;
            }
            TypeParameterCollection result = new TypeParameterCollection();
            for (int i = 0; i < typeParameters.Count; i++){
                if (ExpressionHelper.IsTypeParameterUsedInside(target, typeParameters[i], selection)){
                    result.Add(typeParameters[i]);
                }
            }
            return result;
        }
        /// <summary>
        /// Non-Param elements are skipped, and a type parameter used by several parameters is added
        /// once per parameter; GetUniqueTypeParameters removes the repeats later.
        /// </summary>
        private static TypeParameterCollection GetTypeParametersFromParameterTypes(GenericModifier generic, LanguageElementCollection parameters){
            TypeParameterCollection collector = new TypeParameterCollection();
            if(generic == null || parameters == null){
                return collector;
            }
            for(int i = 0; i < parameters.Count; i++){
                Param p = parameters[i] as Param;
                if (p != null){
                    TypeParameterCollection tparams = ExpressionHelper.FindTypeParametersForMemberType(generic, p);
                    if (tparams != null){
                        foreach (TypeParameter tp in tparams) {
                            collector.Add(tp);
                        }
                    }
                }
            }
            return collector;
        }
        private static TypeParameterCollection GetTypeParametersFromReturnType(GenericModifier generic, Member member){
            TypeParameterCollection typeParams = new TypeParameterCollection();
            if (generic == null || member == null){
                return typeParams;
            }
            TypeParameterCollection tparams = ExpressionHelper.FindTypeParametersForMemberType(generic, member);
            if(tparams != null){
                foreach (TypeParameter tparam in tparams) {
                    typeParams.Add(tparam);
                }
            }
            return typeParams;
        }
        /// <summary>
        /// Deduplicates by Name against what result already holds, so the first occurrence wins and
        /// order follows the call order.
        /// </summary>
        private static void AddUniqueTypeParameters(TypeParameterCollection result, TypeParameterCollection typeParameters){
            if (typeParameters == null){
                return;
            }
            for (int i = 0; i < typeParameters.Count; i++){
                if (result.Find(typeParameters[i].Name) == null){
                    result.Add(typeParameters[i]);
                }
            }
        }
        private static TypeParameterCollection GetUniqueTypeParameters(TypeParameterCollection first, TypeParameterCollection second, TypeParameterCollection third){
            TypeParameterCollection result = new TypeParameterCollection();
            if (first == null && second == null && third == null){
                return result;
            }
            AddUniqueTypeParameters(result, first);
            AddUniqueTypeParameters(result, second);
            AddUniqueTypeParameters(result, third);
            return result;
        }
        /// <summary>
        /// True when any reference in the collection mentions name, directly or through its base
        /// type or type arguments.
        /// </summary>
        private static bool TypeReferenceUsesName(TypeReferenceExpressionCollection types, string name){
            if (types == null){
                return false;
            }
            for (int i = 0, cnt = types.Count; i < cnt; i++) {
                if (TypeReferenceUsesName(types[i], name)){
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Recurses through BaseType and, for generic references, TypeArguments; for
        /// Dictionary&lt;string, List&lt;T&gt;&gt; the name T is found two levels down in the type
        /// arguments.
        /// </summary>
        private static bool TypeReferenceUsesName(TypeReferenceExpression typeRef, string name){
            if (typeRef == null){
                return false;
            }
            if (typeRef.Name == name){
                return true;
            }
            if (TypeReferenceUsesName(typeRef.BaseType, name)){
                return true;
            }
            return typeRef.IsGeneric && TypeReferenceUsesName(typeRef.TypeArguments, name);
        }
        /// <summary>
        /// Without a type reference only plain string equality with MemberType is tested, so a type
        /// held only as text matches just when it is exactly the parameter name.
        /// </summary>
        private static bool IsTypeParameterUsedInside(Member member, TypeParameter typeParameter){
            string name = typeParameter.Name;
            if (member.MemberTypeReference == null){
                return member.MemberType == name;
            }
            return TypeReferenceUsesName(member.MemberTypeReference, name);
        }
        /// <summary>
        /// Expects generic.TypeParameters to be non-null and returns the matches in declaration
        /// order.
        /// </summary>
        private static TypeParameterCollection FindTypeParametersForMemberType(GenericModifier generic, Member member){
            TypeParameterCollection result = new TypeParameterCollection();
            TypeParameterCollection collection = generic.TypeParameters;
            for (int j = 0; j < collection.Count; j++) {
                TypeParameter param = collection[j];
                if (ExpressionHelper.IsTypeParameterUsedInside(member, param)) {
                    result.Add(param);
                }
            }
            return result;
        }
        /// <summary>
        /// Uses the method's own Parameters and also looks at its return type.
        /// </summary>
        private static TypeParameterCollection GetGenericTypeParameters(AccessSpecifiedElement target, Method method, SourceRange range){
            return ExpressionHelper.GetGenericTypeParameters(target, method, method.Parameters, range);
        }
        /// <summary>
        /// Passes a null method, so return types are never considered on this path.
        /// </summary>
        private static TypeParameterCollection GetGenericTypeParameters(AccessSpecifiedElement target, LanguageElementCollection parameters, SourceRange range){
            return ExpressionHelper.GetGenericTypeParameters(target, null, parameters, range);
        }
        /// <summary>
        /// Unions the type parameters used in range, in parameter types and in the return type,
        /// deduplicated by name in that order. It returns null when target is not generic or
        /// nothing is used, and that null is what NeedToAddGenericModifier tests.
        /// </summary>
        private static TypeParameterCollection GetGenericTypeParameters(AccessSpecifiedElement target, Method method, LanguageElementCollection parameters, SourceRange range){
            if (target == null || target.GenericModifier == null){
                return null;
            }

            GenericModifier generic = target.GenericModifier;
            TypeParameterCollection usedInsideParams = GetUsedInsideTypeParameters(target, generic, range);
            TypeParameterCollection paramTypes = GetTypeParametersFromParameterTypes(generic, parameters);
            TypeParameterCollection returnTypes = null;
            if (method != null){
                returnTypes = GetTypeParametersFromReturnType(generic, method);
            }
            TypeParameterCollection result = GetUniqueTypeParameters(usedInsideParams, paramTypes, returnTypes);
            if (result == null || result.Count == 0){
                return null;
            }
            // Type parameters named by constraints of the chosen ones are appended after the
            // union, limited to those declared within target.Range.
            TypeParameterCollection typeParams = ExpressionHelper.GetTypeParametersFromConstraints(result, target.Range);
            if (typeParams != null){
                result.AddRange(typeParams);
            }

            // Clones are returned so the new method's GenericModifier gets its own TypeParameter
            // nodes rather than the target's declarations.
            return CloneTypeParameters(result);
        }
        private static TypeParameterCollection CloneTypeParameters(TypeParameterCollection typeParameters){
            if (typeParameters == null){
                return null;
            }
            TypeParameterCollection result = new TypeParameterCollection();
            foreach (TypeParameter tp in typeParameters) {
                result.Add((TypeParameter)tp.Clone());
            }
            return result;
        }
        /// <summary>
        /// Gathers type parameters named in NamedTypeParameterConstraint detail nodes. Type
        /// parameters with fewer than two detail nodes are skipped, and the scan starts after the
        /// first detail node.
        /// </summary>
        private static TypeParameterCollection GetTypeParametersFromConstraints(TypeParameterCollection typeParameters, SourceRange targetRange){
            if (typeParameters == null){
                return null;
            }
            TypeParameterCollection result = new TypeParameterCollection();
            foreach (TypeParameter tp in typeParameters) {
                if (tp.DetailNodeCount < 2) {
                    continue;
                }
                for (int i = 1; i < tp.DetailNodeCount; i++){
                    NamedTypeParameterConstraint constraint = tp.DetailNodes[i] as NamedTypeParameterConstraint;
                    if (constraint != null){
                        CollectTypeParamFromTypeRefs(targetRange, result, constraint.TypeReference);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// A non-generic reference is resolved to its declaration and kept only if that is an
        /// ITypeParameter; a generic one such as IComparer&lt;U&gt; is recursed into through its
        /// detail nodes so U can be found.
        /// </summary>
        private static void CollectTypeParamFromTypeRefs(SourceRange targetRange, TypeParameterCollection result, TypeReferenceExpression typeExpression){
            if (typeExpression == null){
                return;
            }
            if (!typeExpression.IsGeneric){
                ITypeParameter tParam = typeExpression.GetDeclaration() as ITypeParameter;
                if(tParam != null){
                    // Keeps only type parameters declared inside targetRange; the NodeList base
                    // Add is used because tParam is typed only as ITypeParameter.
                    if (targetRange.Contains(tParam.FirstNameRange)){
                        ((NodeList)result).Add(tParam);
                    }
                }
                return;
            }
            foreach (TypeReferenceExpression inner in typeExpression.DetailNodes)
            {
                CollectTypeParamFromTypeRefs(targetRange, result, inner);
            }
        }

        /// <summary>
        /// Needs more than two operands, so a + b is false and a + b + c is true.
        /// </summary>
        public static bool IsAssociativeExpression(Expression expression){
            ExpressionCollection parts = ExpressionHelper.GetAssociativeExpressionParts(expression);
            return parts != null && parts.Count > 2;
        }
        /// <summary>
        /// Returns an empty collection when expression is not a valid binary operator expression.
        /// </summary>
        public static ExpressionCollection GetAssociativeExpressionParts(Expression expression){
            // A container already holds its operands, so its list is returned as is without
            // flattening or reversing.
            if (expression is AssociativeContainerExpression) {
                AssociativeContainerExpression ace = (AssociativeContainerExpression)expression;
                return ace.Expressions;
            }

            ExpressionCollection collector = new ExpressionCollection();
            ExpressionHelper.GetAssociativeExpressionParts(collector, expression);
            if (collector == null || collector.Count == 0){
                return collector;
            }

            ExpressionCollection result = new ExpressionCollection();
            int n = collector.Count;
            // Restores source order by reading the right-to-left collector backwards and drops any
            // null operands.
            for (int i = n - 1; i >= 0; i--) {
                if(collector[i] != null){
                    result.Add(collector[i]);
                }
            }
            return result;
        }
        public static bool NeedToAddGenericModifier(AccessSpecifiedElement target, LanguageElementCollection parameters, SourceRange range){
            return ExpressionHelper.GetGenericTypeParameters(target, parameters, range) != null;
        }
        public static bool NeedToAddGenericModifier(AccessSpecifiedElement target, Method method, SourceRange range){
            return ExpressionHelper.GetGenericTypeParameters(target, method, range) != null;
        }
        /// <summary>
        /// Sets a GenericModifier on method only when at least one type parameter is needed. This
        /// must run before GenerateInvokeExpression so that method.IsGeneric is set and the call
        /// gets type arguments.
        /// </summary>
        public static void AddGenericModifierIfNeeded(AccessSpecifiedElement target, Method method, SourceRange range){
            if (target == null || method == null){
                return;
            }
            TypeParameterCollection collection = ExpressionHelper.GetGenericTypeParameters(target, method, range);
            if (collection == null || collection.Count == 0){
                return;
            }
            GenericModifier genericModifier = new GenericModifier(collection);
            method.SetGenericModifier(genericModifier);
        }
        /// <summary>
        /// Builds a call by name with an empty source range. The arguments are added both to the
        /// Arguments list and as detail nodes of the call.
        /// </summary>
        public static MethodCallExpression GenerateInvokeExpression(Method method, ExpressionCollection arguments){
            MethodReferenceExpression methodRef = new MethodReferenceExpression(method.Name, SourceRange.Empty);
            AddTypeArguments(methodRef, method);
            MethodCallExpression result = new MethodCallExpression(methodRef);
            result.Arguments.AddRange(arguments);
            result.AddDetailNodes(arguments);
            return result;
        }
        /// <summary>
        /// Uses the method's own type parameter names as type arguments, for example Foo&lt;T,
        /// U&gt;. When those parameters were cloned from the enclosing target, the same names are
        /// in scope at a call site inside that target.
        /// </summary>
        public static void AddTypeArguments(MethodReferenceExpression methodRef, Method method){
            if (methodRef == null || method == null){
                return;
            }
            if (!method.IsGeneric){
                return;
            }
            TypeReferenceExpressionCollection typeRefs = new TypeReferenceExpressionCollection();
            GenericModifier generic = method.GenericModifier;
            TypeParameterCollection tParams = generic.TypeParameters;
            for (int i = 0, tParamsSize = tParams.Count; i < tParamsSize; i++){
                TypeReferenceExpression typeRef = new TypeReferenceExpression(tParams[i].Name, SourceRange.Empty);
                typeRefs.Add(typeRef);
            }
            methodRef.TypeArguments = typeRefs;
            methodRef.AddDetailNodes(typeRefs);
        }
    }
}
