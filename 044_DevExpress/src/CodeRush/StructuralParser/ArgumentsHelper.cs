/*
 * Static helpers that overload resolution uses to pick argument expressions out of a call, resolve
 * their types and rank candidate parameters against each other. Arguments are found by position or
 * by name, and their types are resolved through an ISourceTreeResolver, optionally into a
 * Hashtable keyed by the argument or parameter object. A constant-folding path (GetConstValue with
 * GetResultBinaryExpression) evaluates literals, const fields, const locals, enum members and
 * operator trees, so GetMinimumArgumentTypes can report the narrowest primitive types a constant
 * argument fits. Lambda and method group arguments are checked against delegate types, and an
 * implicitly typed lambda is first activated against the delegate. The Compare* methods return a
 * negative number when the first type is the better match, a positive one when the second is, and
 * 0 when no preference is found.
 */
namespace DevExpress.CodeRush.StructuralParser {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
    
    
    public sealed class ArgumentsHelper {
        
        /// <summary>
        /// Full name compared with the resolved target type of an async lambda that returns no
        /// value, so such a lambda is accepted for a delegate returning a non-generic Task.
        /// </summary>
        private const string STR_SystemThreadingTasksTask = "System.Threading.Tasks.Task";
        
        /// <summary>
        /// Private so the class cannot be instantiated; every member is static.
        /// </summary>
        private ArgumentsHelper() {
        }
        
        /// <summary>
        /// Tests one argument as a named argument. After an optional removal of its direction
        /// wrapper, it must be an IAttributeVariableInitializer whose left side is an element
        /// reference with a non-empty name matching name under the given case rule. On a match the
        /// whole initializer is returned, not its right-hand value, so callers get the name :=
        /// value node. Every other shape yields null.
        /// </summary>
        private static IExpression FindArgumentByName(IExpression argument, string name, bool stripDirection, bool isCaseSensitive) {
            if (String.IsNullOrEmpty(name) || (argument == null)) {
                return null;
            }
            IExpression result = ArgumentsHelper.GetArgumentExpression(argument, stripDirection);
            if ((result == null)) {
                return null;
            }
            if (!(result is IAttributeVariableInitializer)) {
                return null;
            }
            IAttributeVariableInitializer initializer = result as IAttributeVariableInitializer;
            if (((initializer.LeftSide == null) 
                        || !(initializer.LeftSide is IElementReferenceExpression))) {
                return null;
            }
            IElementReferenceExpression referenceExpression = initializer.LeftSide as IElementReferenceExpression;
            if (((referenceExpression == null) 
                        || String.IsNullOrEmpty(referenceExpression.Name))) {
                return null;
            }
            if (LiteModelUtils.NamesMatch(referenceExpression.Name, name, isCaseSensitive)) {
                return result;
            }
            return null;
        }
        
        /// <summary>
        /// Searches a call's arguments for the named argument called name. The slot at paramNumber
        /// is tried first when it is in range. Then every slot is scanned from index 0, so the
        /// first match in order wins and the paramNumber slot may be checked twice. An empty name
        /// or an empty collection returns null at once.
        /// </summary>
        private static IExpression FindArgumentByName(string name, IExpressionCollection arguments, bool stripDirection, bool isCaseSensitive, int paramNumber) {
            if (String.IsNullOrEmpty(name) 
                        || ((arguments == null) 
                        || (arguments.Count == 0))) {
                return null;
            }
            if ((paramNumber >= 0) 
                        && (paramNumber < arguments.Count)) {
                IExpression exprByPosition = ArgumentsHelper.FindArgumentByName(arguments[paramNumber], name, stripDirection, isCaseSensitive);
                if ((exprByPosition != null)) {
                    return exprByPosition;
                }
            }
            for (int i = 0; (i < arguments.Count); i = (i + 1)) {
                IExpression result = ArgumentsHelper.FindArgumentByName(arguments[i], name, stripDirection, isCaseSensitive);
                if ((result != null)) {
                    return result;
                }
            }
            return null;
        }
        
        /// <summary>
        /// With stripDirection set, an argument direction wrapper (such as ref or out) is replaced
        /// by the expression it wraps; otherwise the argument comes back unchanged.
        /// </summary>
        private static IExpression GetArgumentExpression(IExpression argument, bool stripDirection) {
            if ((argument == null)) {
                return null;
            }
            if ((stripDirection && (argument is IArgumentDirectionExpression))) {
                return ((IArgumentDirectionExpression)(argument)).Expression;
            }
            return argument;
        }
        
        /// <summary>
        /// Resolves the type a parameter accepts. For a params array the declared array type is
        /// stripped one level, so params int[] values resolves to int; other parameters go through
        /// the resolver's own ResolveElementType. SearchInAssemblies is forced on for the lookup,
        /// and the saved value is put back in the finally block, so the option is restored even
        /// when resolution throws. A null resolver returns null.
        /// </summary>
        public static IElement ResolveElementType(ISourceTreeResolver resolver, IParameterElement param) {
            if ((resolver == null)) {
                return null;
            }
            // Saved so that the caller's setting survives this call.
            bool recursiveState = resolver.Options.SearchInAssemblies;
            resolver.Options.SearchInAssemblies = true;
            try {
                if (param.IsParamArray) {
                    ITypeReferenceExpression paramType = param.Type;
                    if ((paramType == null)) {
                        return null;
                    }
                    // Only array types are unwrapped; a params parameter whose declared type is
                    // not an array is resolved as declared.
                    if (paramType.IsArrayType) {
                        paramType = paramType.BaseType;
                    }
                    return resolver.ResolveType(paramType);
                }
                return resolver.ResolveElementType(param);
            }
            finally {
                resolver.Options.SearchInAssemblies = recursiveState;
            }
        }
        
        /// <summary>
        /// Cached form of ResolveElementType, keyed by the parameter object. ContainsKey is tested
        /// rather than the stored value, so a parameter whose type resolved to null is stored as
        /// null and is not resolved again. Without a cache every call resolves afresh.
        /// </summary>
        private static IElement ResolveElementType(ISourceTreeResolver resolver, Hashtable typesCache, IParameterElement param) {
            if ((typesCache == null)) {
                return ArgumentsHelper.ResolveElementType(resolver, param);
            }
            IElement elementType = null;
            if (typesCache.ContainsKey(param)) {
                elementType = (typesCache[param] as IElement);
            }
            else {
                elementType = ArgumentsHelper.ResolveElementType(resolver, param);
                typesCache.Add(param, elementType);
            }
            return elementType;
        }
        
        /// <summary>
        /// True as soon as any type in the collection reports that it uses a type parameter of
        /// generic; an empty collection gives false.
        /// </summary>
        private static bool UsesTypeParameters(IGenericElement generic, ITypeReferenceExpressionCollection types) {
            foreach (ITypeReferenceExpression type in types) {
                if (type.UsesTypeParameters(generic)) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Matches name against generic's type parameter names with ordinal, case-sensitive string
        /// equality; a null or non-generic element has no type parameters to match.
        /// </summary>
        private static bool ContainsTypeParameter(IGenericElement generic, string name) {
            if (((generic == null) 
                        || !generic.IsGeneric)) {
                return false;
            }
            foreach (ITypeParameter parameter in generic.TypeParameters) {
                if ((parameter.Name == name)) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Works out which primitive types a binary operation can produce from the candidate types
        /// of each operand. Arithmetic operators keep the types common to both sides, in the order
        /// of the left list: left {Int32, UInt32, Int64} with right {Int32, Int64} gives {Int32,
        /// Int64}. Bitwise operators keep the common types but drop Double, Single and Decimal.
        /// Shifts need Int32 among the right-hand candidates and then keep Int32, UInt32, Int64 and
        /// UInt64 wherever the left side offers them. Any other operator yields an empty list.
        /// </summary>
        private static System.Collections.Generic.List<PrimitiveType> GetTypeBinaryExpression(BinaryOperatorType binaryOperator, System.Collections.Generic.List<PrimitiveType> leftSideTypes, System.Collections.Generic.List<PrimitiveType> rightSideTypes) {
            System.Collections.Generic.List<PrimitiveType> binaryTypes = new System.Collections.Generic.List<PrimitiveType>();
            switch (binaryOperator) {
                case BinaryOperatorType.Add:
                case BinaryOperatorType.Divide:
                case BinaryOperatorType.Modulus:
                case BinaryOperatorType.Multiply:
                case BinaryOperatorType.Subtract:
                    {
                        foreach (PrimitiveType leftSideType in leftSideTypes) {
                            if (rightSideTypes.Contains(leftSideType)) {
                                binaryTypes.Add(leftSideType);
                            }
                        }
                        break;
                    }
                case BinaryOperatorType.BitwiseAnd:
                case BinaryOperatorType.BitwiseOr:
                case BinaryOperatorType.BitwiseXOr:
                    {
                        foreach (PrimitiveType leftSideType2 in leftSideTypes) {
                            if (rightSideTypes.Contains(leftSideType2)) {
                                binaryTypes.Add(leftSideType2);
                            }
                        }
                        // Floating-point and decimal types have no bitwise operators, so they are
                        // taken out of the intersection.
                        if (binaryTypes.Contains(PrimitiveType.Double)) {
                            binaryTypes.Remove(PrimitiveType.Double);
                        }
                        if (binaryTypes.Contains(PrimitiveType.Single)) {
                            binaryTypes.Remove(PrimitiveType.Single);
                        }
                        if (binaryTypes.Contains(PrimitiveType.Decimal)) {
                            binaryTypes.Remove(PrimitiveType.Decimal);
                        }
                        break;
                    }
                case BinaryOperatorType.ShiftRight:
                case BinaryOperatorType.ShiftLeft:
                    {
                        // NOTE: B135736 (for this option RightSideType == Int32)
                        if (rightSideTypes.Contains(PrimitiveType.Int32)) {
                            if (leftSideTypes.Contains(PrimitiveType.Int32)) {
                                binaryTypes.Add(PrimitiveType.Int32);
                            }
                            if (leftSideTypes.Contains(PrimitiveType.UInt32)) {
                                binaryTypes.Add(PrimitiveType.UInt32);
                            }
                            if (leftSideTypes.Contains(PrimitiveType.Int64)) {
                                binaryTypes.Add(PrimitiveType.Int64);
                            }
                            if (leftSideTypes.Contains(PrimitiveType.UInt64)) {
                                binaryTypes.Add(PrimitiveType.UInt64);
                            }
                        }
                        break;
                    }
            }
            return binaryTypes;
        }
        
        /// <summary>
        /// Folds one binary operator over two constant values. Both values must be boxed decimal,
        /// or both boxed double; any other pairing, including decimal with double, returns null.
        /// Arithmetic keeps the operands' type and returns the result boxed. Bitwise operators also
        /// need both decimals to pass the long or ulong range checks, and they return the result
        /// converted back to decimal, so 12 &amp; 10 gives 8m. Operators without a case here return
        /// null.
        /// </summary>
        private static object GetResultBinaryExpression(BinaryOperatorType binaryOperator, object leftValue, object rightValue) {
            bool isDecimalType = false;
            bool isLongType = false;
            bool isULongType = false;
            bool isOperationWithShift = false;
            decimal leftDecimal = default(decimal);
            decimal rightDecimal = default(decimal);
            double leftDouble = 0;
            double rightDouble = 0;
            long leftLong = 0;
            long rightLong = 0;
            ulong leftULong = 0;
            ulong rightULong = 0;
            int shiftNumber = 0;
            // Decimal is tested first. Only the double pair reaches the else-if, and isDecimalType
            // stays false there, which is the flag the operator cases test to choose double
            // arithmetic.
            if ((leftValue is decimal) 
                        && (rightValue is decimal)) {
                isDecimalType = true;
                leftDecimal = ((decimal)(leftValue));
                rightDecimal = ((decimal)(rightValue));
            }
            else if ((leftValue is double) 
                        && (rightValue is double)) {
                leftDouble = ((double)(leftValue));
                rightDouble = ((double)(rightValue));
            }
            else {
                return null;
            }
            // The PrimitiveTypeUtils.IsLong test runs before the explicit cast, which throws
            // OverflowException for a decimal outside the long range.
            if ((isDecimalType 
                        && (PrimitiveTypeUtils.IsLong(leftDecimal) 
                        && PrimitiveTypeUtils.IsLong(rightDecimal)))) {
                isLongType = true;
                leftLong = ((long)(leftDecimal));
                rightLong = ((long)(rightDecimal));
            }
            // This check is made independently of the long check, so a pair that passes both tests
            // sets both flags.
            if ((isDecimalType 
                        && (PrimitiveTypeUtils.IsULong(leftDecimal) 
                        && PrimitiveTypeUtils.IsULong(rightDecimal)))) {
                isULongType = true;
                leftULong = ((ulong)(leftDecimal));
                rightULong = ((ulong)(rightDecimal));
            }
            // The shift count is taken from the right operand only when one of the integral forms
            // applies and the value passes the int test; otherwise it stays 0.
            if (((isLongType 
                        || isULongType) 
                        && PrimitiveTypeUtils.IsInt(rightDecimal))) {
                shiftNumber = ((int)(rightDecimal));
            }
            switch (binaryOperator) {
                case BinaryOperatorType.Add:
                    {
                        if (!isDecimalType) {
                            return (leftDouble + rightDouble);
                        }
                        return (leftDecimal + rightDecimal);
                    }
                case BinaryOperatorType.Subtract:
                    {
                        if (!isDecimalType) {
                            return (leftDouble - rightDouble);
                        }
                        return (leftDecimal - rightDecimal);
                    }
                case BinaryOperatorType.Multiply:
                    {
                        if (!isDecimalType) {
                            return (leftDouble * rightDouble);
                        }
                        return (leftDecimal * rightDecimal);
                    }
                case BinaryOperatorType.Divide:
                    {
                        if (!isDecimalType) {
                            return (leftDouble / rightDouble);
                        }
                        // Decimal division by zero gives no constant here; double
                        // division yields infinity or NaN.
                        if ((rightDecimal == decimal.Zero)) {
                            return null;
                        }
                        return (leftDecimal / rightDecimal);
                    }
                case BinaryOperatorType.Modulus:
                    {
                        if (!isDecimalType) {
                            return (leftDouble % rightDouble);
                        }
                        // Same rule as for division: decimal modulus by zero produces no constant,
                        // while double modulus by zero yields NaN.
                        if ((rightDecimal == decimal.Zero)) {
                            return null;
                        }
                        return (leftDecimal % rightDecimal);
                    }
                case BinaryOperatorType.BitwiseAnd:
                    {
                        // Long takes priority over ulong when both flags are set; when neither is
                        // set the range tests failed and no constant is produced.
                        if (isLongType) {
                            return ((decimal)(leftLong & rightLong));
                        }
                        if (isULongType) {
                            return ((decimal)(leftULong & rightULong));
                        }
                        return null;
                    }
                case BinaryOperatorType.BitwiseOr:
                    {
                        if (isLongType) {
                            return ((decimal)(leftLong | rightLong));
                        }
                        if (isULongType) {
                            return ((decimal)(leftULong | rightULong));
                        }
                        return null;
                    }
                case BinaryOperatorType.BitwiseXOr:
                    {
                        if (isLongType) {
                            return ((decimal)(leftLong ^ rightLong));
                        }
                        if (isULongType) {
                            return ((decimal)(leftULong ^ rightULong));
                        }
                        return null;
                    }
                case BinaryOperatorType.ShiftRight:
                    {
                        if ((isOperationWithShift 
                                    && (isLongType || isULongType))) {
                            if (!isLongType) {
                                return (leftULong >> shiftNumber);
                            }
                            return (leftLong >> shiftNumber);
                        }
                        return null;
                    }
                case BinaryOperatorType.ShiftLeft:
                    {
                        if ((isOperationWithShift 
                                    && (isLongType || isULongType))) {
                            if (!isLongType) {
                                return (leftULong << shiftNumber);
                            }
                            return (leftLong << shiftNumber);
                        }
                        return null;
                    }
            }
            return null;
        }
        
        /// <summary>
        /// Rewrites an operator tree into a single primitive by folding each side recursively. A
        /// primitive comes back as it is. A binary node whose two sides both fold is replaced by a
        /// new LitePrimitiveExpression holding GetResultBinaryExpression's value, which is wrapped
        /// even when that value is null. Any other node, such as a reference or a unary operator,
        /// makes the whole fold null.
        /// </summary>
        private static IPrimitiveExpression ReplaceBinaryOperatorForPrimitive(IExpression expression) {
            if ((expression is IPrimitiveExpression)) {
                return ((IPrimitiveExpression)(expression));
            }
            if ((expression is IBinaryOperatorExpression)) {
                IBinaryOperatorExpression binaryExpression = ((IBinaryOperatorExpression)(expression));
                IPrimitiveExpression leftValue = ArgumentsHelper.ReplaceBinaryOperatorForPrimitive(binaryExpression.LeftSide);
                IPrimitiveExpression rightValue = ArgumentsHelper.ReplaceBinaryOperatorForPrimitive(binaryExpression.RightSide);
                if (((leftValue == null) 
                            || (rightValue == null))) {
                    return null;
                }
                object newValue = ArgumentsHelper.GetResultBinaryExpression(binaryExpression.BinaryOperator, leftValue.Value, rightValue.Value);
                return new LitePrimitiveExpression(newValue);
            }
            return null;
        }
        
        /// <summary>
        /// Computes the candidate primitive types of an expression used as an operand. Binary nodes
        /// recurse into both sides and combine the two lists with GetTypeBinaryExpression, and a
        /// missing side gives an empty list. Literals take their candidates from
        /// PrimitiveTypeUtils.GetBinaryOperatorPossibleTypes. Any other expression is resolved and
        /// mapped by full name to one primitive type, and an Int32 one can also gain UInt32 when it
        /// names a suitable constant. An unresolvable expression yields an empty list, which then
        /// empties the intersection for the enclosing operator.
        /// </summary>
        private static System.Collections.Generic.List<PrimitiveType> GetPartBinaryExpressionType(ISourceTreeResolver resolver, IExpression expression) {
            System.Collections.Generic.List<PrimitiveType> binaryTypes = new System.Collections.Generic.List<PrimitiveType>();
            IBinaryOperatorExpression binaryExpression = (expression as IBinaryOperatorExpression);
            if ((binaryExpression != null)) {
                IExpression leftSide = binaryExpression.LeftSide;
                IExpression rightSide = binaryExpression.RightSide;
                if (((leftSide == null) 
                            || (rightSide == null))) {
                    return binaryTypes;
                }
                System.Collections.Generic.List<PrimitiveType> leftSideType = ArgumentsHelper.GetPartBinaryExpressionType(resolver, leftSide);
                System.Collections.Generic.List<PrimitiveType> rightSideType = ArgumentsHelper.GetPartBinaryExpressionType(resolver, rightSide);
                if (((leftSideType == null) 
                            || (rightSideType == null))) {
                    return binaryTypes;
                }
                return ArgumentsHelper.GetTypeBinaryExpression(binaryExpression.BinaryOperator, leftSideType, rightSideType);
            }
            IPrimitiveExpression pe = (expression as IPrimitiveExpression);
            if ((pe != null)) {
                return PrimitiveTypeUtils.GetBinaryOperatorPossibleTypes(pe.Value, pe.PrimitiveType);
            }
            // Checked only after the two casts above, which both give null for a null expression.
            if ((expression == null)) {
                return binaryTypes;
            }
            IElement element = resolver.ResolveExpression(expression);
            if ((element == null)) {
                return binaryTypes;
            }
            PrimitiveType t = PrimitiveTypeUtils.ToPrimitiveType(element.FullName);
            binaryTypes.Add(t);
            // Only Int32 gets the extra candidate, and UInt32 is appended after it, so the list
            // reads {Int32, UInt32}.
            if ((t == PrimitiveType.Int32)) {
                ArgumentsHelper.AppendTypesWithUIntForConstExpression(binaryTypes, expression, resolver);
            }
            return binaryTypes;
        }
        
        /// <summary>
        /// Adds UInt32 to types when expression refers to a constant whose folded value lies
        /// between 0 and int.MaxValue. A const X = 5 adds UInt32, while -1 adds nothing. The
        /// unboxing cast to decimal throws for any other boxed type, such as double, and the empty
        /// catch turns that into adding nothing.
        /// </summary>
        private static void AppendTypesWithUIntForConstExpression(System.Collections.Generic.List<PrimitiveType> types, IExpression expression, ISourceTreeResolver resolver) {
            if (((expression == null) 
                        || (resolver == null))) {
                return;
            }
            IExpression init = ArgumentsHelper.GetConstInitializationExpression(resolver, expression);
            if ((init == null)) {
                return;
            }
            object constVal = ArgumentsHelper.GetConstValue(resolver, init);
            if ((constVal == null)) {
                return;
            }
            try {
                decimal val = ((decimal)(constVal));
                if (((val >= decimal.Zero) 
                            && (val <= int.MaxValue))) {
                    types.Add(PrimitiveType.UInt32);
                }
            }
            catch { 
            }
        }
        
        /// <summary>
        /// Decides whether an expression is built only from constant pieces that GetConstValue can
        /// fold. Literals count when their PrimitiveType is Int32, Int64 or None. Binary and unary
        /// operators count when all their operands do. An element reference counts when it leads to
        /// a const or enum initializer that itself qualifies. Anything else, including parentheses
        /// and a null expression, gives false.
        /// </summary>
        private static bool IsOnlyWithPrimitiveBinaryExpression(ISourceTreeResolver resolver, IExpression expression) {
            if ((expression == null)) {
                return false;
            }
            IPrimitiveExpression pe = (expression as IPrimitiveExpression);
            if ((pe != null)) {
                return ArgumentsHelper.CanUseConstantConversion(pe.PrimitiveType);
            }
            if ((expression is IBinaryOperatorExpression)) {
                IBinaryOperatorExpression binary = ((IBinaryOperatorExpression)(expression));
                // Check on init case
                if ((binary is IAttributeVariableInitializer)) {
                    return ArgumentsHelper.IsOnlyWithPrimitiveBinaryExpression(resolver, binary.RightSide);
                }
                else {
                    return (ArgumentsHelper.IsOnlyWithPrimitiveBinaryExpression(resolver, binary.LeftSide) 
                                && ArgumentsHelper.IsOnlyWithPrimitiveBinaryExpression(resolver, binary.RightSide));
                }
            }
            if ((expression is IUnaryOperatorExpression)) {
                IUnaryOperatorExpression unary = ((IUnaryOperatorExpression)(expression));
                return ArgumentsHelper.IsOnlyWithPrimitiveBinaryExpression(resolver, unary.Expression);
            }
            if ((expression is IElementReferenceExpression)) {
                IExpression init = ArgumentsHelper.GetConstInitializationExpression(resolver, expression);
                if ((init != null)) {
                    return ArgumentsHelper.IsOnlyWithPrimitiveBinaryExpression(resolver, init);
                }
            }
            return false;
        }
        
        /// <summary>
        /// Evaluates an expression to a boxed constant, or to null when it is not constant.
        /// Literals give their Value. References follow GetConstInitializationExpression and
        /// evaluate the initializer. Unary minus negates a decimal or double, unary plus passes the
        /// value through, and any other unary operator gives null. Binary operators fold both sides
        /// through GetResultBinaryExpression, and parentheses are looked through. For const A = 2
        /// and B = A * 3 with decimal literals, evaluating B reaches A's literal and returns 6m.
        /// </summary>
        private static object GetConstValue(ISourceTreeResolver resolver, IExpression expression) {
            if ((expression is IPrimitiveExpression)) {
                return ((IPrimitiveExpression)(expression)).Value;
            }
            if ((expression is IElementReferenceExpression)) {
                IExpression init = ArgumentsHelper.GetConstInitializationExpression(resolver, expression);
                if ((init == null)) {
                    return null;
                }
                return ArgumentsHelper.GetConstValue(resolver, init);
            }
            if ((expression is IUnaryOperatorExpression)) {
                IUnaryOperatorExpression unaryExpression = ((IUnaryOperatorExpression)(expression));
                object unaryValue = ArgumentsHelper.GetConstValue(resolver, unaryExpression.Expression);
                if ((unaryValue == null)) {
                    return null;
                }
                switch (unaryExpression.UnaryOperator) {
                    case UnaryOperatorType.Negate:
                        {
                            if ((unaryValue is decimal)) {
                                return (-((decimal)(unaryValue)));
                            }
                            if ((unaryValue is double)) {
                                return (-((double)(unaryValue)));
                            }
                            // Negating a value that is neither decimal nor double leaves the
                            // switch; the type tests below then fail and the method returns null.
                            break;
                        }
                    case UnaryOperatorType.Plus:
                        {
                            return unaryValue;
                        }
                    default:
                        {
                            return null;
                        }
                }
            }
            if ((expression is IBinaryOperatorExpression)) {
                IBinaryOperatorExpression binaryExpression = ((IBinaryOperatorExpression)(expression));
                object leftValue = ArgumentsHelper.GetConstValue(resolver, binaryExpression.LeftSide);
                object rightValue = ArgumentsHelper.GetConstValue(resolver, binaryExpression.RightSide);
                // A side that does not fold leaves this branch and ends at the final return null.
                if (((leftValue != null) 
                            && (rightValue != null))) {
                    return ArgumentsHelper.GetResultBinaryExpression(binaryExpression.BinaryOperator, leftValue, rightValue);
                }
            }
            else if ((expression is IParenthesizedExpression)) {
                return ArgumentsHelper.GetConstValue(resolver, ((IParenthesizedExpression)(expression)).Expression);
            }
            return null;
        }
        
        /// <summary>
        /// Computes the implicit value of an enum member by walking its enclosing type's members in
        /// declaration order up to that member. Each earlier enum member sets the running value to
        /// its explicit literal when it has one, then adds 1; members with non-literal values still
        /// add 1. For A, B = 5, C the walk gives 1 after A and 6 after B, so C gets 6, while A
        /// itself gets 0. The result is a new decimal LitePrimitiveExpression, or null when the
        /// member is not found among its parent's members.
        /// </summary>
        public static IExpression GetEnumElementValueExpression(IEnumElement enumElement) {
            if ((enumElement == null)) {
                return null;
            }
            ITypeElement enumType = enumElement.ParentType;
            if ((enumType == null)) {
                return null;
            }
            IMemberElementCollection members = enumType.Members;
            if (((members == null) 
                        || (members.Count == 0))) {
                return null;
            }
            decimal defaultValue = default(decimal);
            bool elementFound = false;
            foreach (IMemberElement member in members) {
                IEnumElement currentEnum = (member as IEnumElement);
                if ((currentEnum != null)) {
                    if ((currentEnum == enumElement)) {
                        elementFound = true;
                        break;
                    }
                    IPrimitiveExpression currentPE = (currentEnum.ValueExpression as IPrimitiveExpression);
                    if ((currentPE != null)) {
                        try {
                            defaultValue = ((decimal)(currentPE.Value));
                        }
                        catch {
                            // A literal whose value is not a boxed decimal makes the unboxing cast
                            // throw; continue then skips the increment for that member, so the
                            // running value stays as it was.
                            continue;
                        }
                    }
                    defaultValue = (defaultValue + 1);
                }
            }
            if (elementFound) {
                return new LitePrimitiveExpression(defaultValue);
            }
            return null;
        }
        
        /// <summary>
        /// Finds the expression that a reference's constant value comes from, through the
        /// reference's first declaration: the initializer of a const field or of a const local, or
        /// the value of an enum member. A non-const local, any other kind of declaration, or a
        /// failed lookup gives null.
        /// </summary>
        private static IExpression GetConstInitializationExpression(ISourceTreeResolver resolver, IExpression reference) {
            if ((reference == null)) {
                return null;
            }
            IElement decl = resolver.FindFirstElementDeclaration(reference);
            if ((decl == null)) {
                return null;
            }
            if ((decl is LiteConstFieldElement)) {
                return ((LiteConstFieldElement)(decl)).Expression;
            }
            else if ((decl is IVariableDeclarationStatement)) {
                IVariableDeclarationStatement variable = ((IVariableDeclarationStatement)(decl));
                if (variable.IsConst) {
                    return variable.Expression;
                }
            }
            else if ((decl is IEnumElement)) {
                // Enum members count as constants only in Visual Basic, or when the reference is
                // the direct operand of a cast such as (int)Color.Red; other C# uses return null.
                // An enum member without a written value gets its implicit value computed from its
                // position.
                if (ParserServices.IsInVisualBasic(reference) 
                            || (reference.Parent is ITypeCastExpression)) {
                    IEnumElement enumElement = ((IEnumElement)(decl));
                    IExpression valueExpr = enumElement.ValueExpression;
                    if ((valueExpr != null)) {
                        return valueExpr;
                    }
                    return ArgumentsHelper.GetEnumElementValueExpression(enumElement);
                }
            }
            return null;
        }
        
        /// <summary>
        /// Lists the resolved primitive types that a constant value fits. In Visual Basic, or when
        /// the constant is typed Int32, PrimitiveTypeUtils.GetPrimitiveTypes picks the candidates
        /// from the value. In C# for any other type only UInt64 is offered, and only when the value
        /// lies between 0 and ulong.MaxValue. Each candidate is resolved in the context of start
        /// and unresolved ones are dropped. No candidates at all returns null.
        /// </summary>
        private static IElementCollection GetMinimumArgumentTypesForPrimitiveValue(ISourceTreeResolver resolver, IElement start, object primitiveValue, PrimitiveType primitiveType) {
            System.Collections.Generic.List<PrimitiveType> primTypes = new System.Collections.Generic.List<PrimitiveType>();
            if ((ParserServices.IsInVisualBasic(start) 
                        || (primitiveType == PrimitiveType.Int32))) {
                primTypes = PrimitiveTypeUtils.GetPrimitiveTypes(primitiveValue);
            }
            else {
                // The unboxing cast needs a boxed decimal here; any other boxed type throws
                // InvalidCastException.
                decimal val = ((decimal)(primitiveValue));
                if (((val >= decimal.Zero) 
                            && (val <= ulong.MaxValue))) {
                    primTypes.Add(PrimitiveType.UInt64);
                }
            }
            if (((primTypes == null) 
                        || (primTypes.Count == 0))) {
                return null;
            }
            IElementCollection resultTypes = new IElementCollection();
            foreach (PrimitiveType type in primTypes) {
                // Resolve turns each primitive kind into the matching type element as seen from
                // start.
                IElement result = resolver.Resolve(start, type);
                if ((result != null)) {
                    resultTypes.Add(result);
                }
            }
            return resultTypes;
        }
        
        /// <summary>
        /// Entry point for a literal argument. Literals whose PrimitiveType is not Int32, Int64 or
        /// None give null; the rest go to GetMinimumArgumentTypesForPrimitiveValue with the literal
        /// itself as the resolution context.
        /// </summary>
        internal static IElementCollection GetMinimumArgumentTypesForPrimitive(ISourceTreeResolver resolver, IPrimitiveExpression primitiveExpression) {
            if (((resolver == null) 
                        || (primitiveExpression == null))) {
                return null;
            }
            if (!ArgumentsHelper.CanUseConstantConversion(primitiveExpression.PrimitiveType)) {
                return null;
            }
            return ArgumentsHelper.GetMinimumArgumentTypesForPrimitiveValue(resolver, primitiveExpression, primitiveExpression.Value, primitiveExpression.PrimitiveType);
        }
        
        /// <summary>
        /// Handles a cast argument. The cast's Target is examined only when the given type is Int32
        /// or Int64, recursively through GetMinimumArgumentTypes with the same type. Other cases
        /// return an empty collection rather than null.
        /// </summary>
        private static IElementCollection GetMinimumArgumentTypesForTypeCast(ISourceTreeResolver resolver, ITypeCastExpression typeCastExpression, IElement type) {
            IElementCollection result = new IElementCollection();
            if (((resolver == null) 
                        || ((typeCastExpression == null) 
                        || (type == null)))) {
                return result;
            }
            PrimitiveType t = PrimitiveTypeUtils.ToPrimitiveType(type.FullName);
            if (((t != PrimitiveType.Int32) 
                        && (t != PrimitiveType.Int64))) {
                return result;
            }
            return ArgumentsHelper.GetMinimumArgumentTypes(resolver, typeCastExpression.Target, type);
        }
        
        /// <summary>
        /// The primitive kinds that take part in constant-based argument typing: Int32, Int64 and
        /// None.
        /// </summary>
        private static bool CanUseConstantConversion(PrimitiveType primitiveType) {
            return ((primitiveType == PrimitiveType.Int32) || ((primitiveType == PrimitiveType.Int64) 
                        || (primitiveType == PrimitiveType.None)));
        }
        
        /// <summary>
        /// Handles a C# reference to a constant. The given type must be Int32, Int64 or None, the
        /// reference must lead to a const or enum initializer, and that initializer must fold to a
        /// decimal. The value then picks the candidate types, with the given type's primitive kind
        /// passed along. Visual Basic references go to the Basic variant before any null check.
        /// Failures return an empty collection.
        /// </summary>
        private static IElementCollection GetMinimumArgumentTypesForReference(ISourceTreeResolver resolver, IElementReferenceExpression referenceExpression, IElement type) {
            if (ParserServices.IsInVisualBasic(referenceExpression)) {
                return ArgumentsHelper.GetMinimumArgumentTypesForBasicReference(resolver, referenceExpression, type);
            }
            IElementCollection result = new IElementCollection();
            if (((resolver == null) 
                        || ((referenceExpression == null) 
                        || (type == null)))) {
                return result;
            }
            PrimitiveType primType = PrimitiveTypeUtils.ToPrimitiveType(type.FullName);
            if (!ArgumentsHelper.CanUseConstantConversion(primType)) {
                return result;
            }
            IExpression init = ArgumentsHelper.GetConstInitializationExpression(resolver, referenceExpression);
            if ((init == null)) {
                return result;
            }
            object constValue = ArgumentsHelper.GetConstValue(resolver, init);
            if (((constValue == null) 
                        || !(constValue is decimal))) {
                return result;
            }
            return ArgumentsHelper.GetMinimumArgumentTypesForPrimitiveValue(resolver, referenceExpression, constValue, primType);
        }
        
        /// <summary>
        /// Visual Basic form of the reference case. The accepted given types are Int16, Int32,
        /// Int64 and Byte instead of Int32, Int64 and None; the remaining steps match the C# form.
        /// </summary>
        private static IElementCollection GetMinimumArgumentTypesForBasicReference(ISourceTreeResolver resolver, IElementReferenceExpression referenceExpression, IElement type) {
            IElementCollection result = new IElementCollection();
            if (((resolver == null) 
                        || ((referenceExpression == null) 
                        || (type == null)))) {
                return result;
            }
            PrimitiveType primType = PrimitiveTypeUtils.ToPrimitiveType(type.FullName);
            if (((primType != PrimitiveType.Int16) 
                        && ((primType != PrimitiveType.Int32) 
                        && ((primType != PrimitiveType.Int64) 
                        && (primType != PrimitiveType.Byte))))) {
                return result;
            }
            IExpression init = ArgumentsHelper.GetConstInitializationExpression(resolver, referenceExpression);
            if ((init == null)) {
                return result;
            }
            object constValue = ArgumentsHelper.GetConstValue(resolver, init);
            if (((constValue == null) 
                        || !(constValue is decimal))) {
                return result;
            }
            return ArgumentsHelper.GetMinimumArgumentTypesForPrimitiveValue(resolver, referenceExpression, constValue, primType);
        }
        
        /// <summary>
        /// For an operator expression built only from foldable constants, the folded value picks
        /// the candidate types as if it were an Int32 constant. Otherwise the operand-based
        /// candidates from GetPartBinaryExpressionType are each resolved in the expression's
        /// context and added.
        /// </summary>
        private static IElementCollection GetMinimumArgumentTypesForBinary(ISourceTreeResolver resolver, IBinaryOperatorExpression binaryExpression) {
            IElementCollection result = new IElementCollection();
            if (((resolver == null) 
                        || (binaryExpression == null))) {
                return result;
            }
            if (ArgumentsHelper.IsOnlyWithPrimitiveBinaryExpression(resolver, binaryExpression)) {
                object constValue = ArgumentsHelper.GetConstValue(resolver, binaryExpression);
                if ((constValue == null)) {
                    return result;
                }
                LitePrimitiveExpression pe = new LitePrimitiveExpression(constValue);
                pe.SetParent(binaryExpression);
                // The folded value is typed by Int32 rules, whatever the literal kinds of the
                // operands.
                return ArgumentsHelper.GetMinimumArgumentTypesForPrimitiveValue(resolver, binaryExpression, constValue, PrimitiveType.Int32);
            }
            System.Collections.Generic.List<PrimitiveType> binTypes = ArgumentsHelper.GetPartBinaryExpressionType(resolver, binaryExpression);
            foreach (PrimitiveType t in binTypes) {
                result.Add(resolver.Resolve(binaryExpression, t));
            }
            return result;
        }
        
        /// <summary>
        /// A unary expression is folded and typed like an Int32 constant; a null resolver, a null
        /// expression or a non-constant operand returns null.
        /// </summary>
        private static IElementCollection GetMinimumArgumentTypesForUnary(ISourceTreeResolver resolver, IUnaryOperatorExpression unaryExpression) {
            if (((resolver == null) 
                        || (unaryExpression == null))) {
                return null;
            }
            object constValue = ArgumentsHelper.GetConstValue(resolver, unaryExpression);
            if ((constValue == null)) {
                return null;
            }
            return ArgumentsHelper.GetMinimumArgumentTypesForPrimitiveValue(resolver, unaryExpression, constValue, PrimitiveType.Int32);
        }
        
        /// <summary>
        /// Maps a character to the code that Visual Basic's Asc reports, using
        /// System.Text.Encoding.Default. Codes below the cut-off are returned as the UTF-16 value.
        /// Otherwise the character is encoded. With a single-byte encoding that byte is the result.
        /// With a multibyte encoding a one-byte output is returned as it is, and a two-byte output
        /// is read as a signed 16-bit value with the first byte high, so a lead byte of 0x80 or
        /// above gives a negative code. Any encoding failure yields null.
        /// </summary>
        private static int? AscAnalog(char ch) {
            int Code = System.Convert.ToInt32(ch);
            // NOTE: we assume code page has ASCII in range from 0 to 120
            if ((Code < 120)) {
                return Code;
            }
            try {
                byte[] buffer;
                System.Text.Encoding encoding = System.Text.Encoding.Default;
                char[] charArray = new char[] {
                        ch};
                if (encoding.IsSingleByte) {
                    buffer = new byte[1];
                    int bytesWritten = encoding.GetBytes(charArray, 0, 1, buffer, 0);
                    return ((int)(buffer[0]));
                }
                buffer = new byte[2];
                // Get the output.
                if ((encoding.GetBytes(charArray, 0, 1, buffer, 0) == 1)) {
                    return ((int)(buffer[0]));
                }
                // BitConverter reads in machine byte order, so on little-endian machines the bytes
                // are swapped first; that way buffer[0] becomes the high byte on every platform.
                if (System.BitConverter.IsLittleEndian) {
                    byte tempByte = buffer[0];
                    buffer[0] = buffer[1];
                    buffer[1] = tempByte;
                }
                Code = System.BitConverter.ToInt16(buffer, 0);
            }
            catch {
                return null;
            }
            return Code;
        }
        
        /// <summary>
        /// Computes the constant result of a Visual Basic Asc or AscW call with one argument. The
        /// call must resolve to a method declared in a referenced assembly on
        /// Microsoft.VisualBasic.Strings, so a method with the same name declared in source is not
        /// folded. The argument must fold to a char or to a non-empty string, whose first character
        /// is used. AscW("A") gives 65, which then picks the candidates as an Int32 constant.
        /// </summary>
        private static IElementCollection GetMinimumArgumentTypesForMethodCall(ISourceTreeResolver resolver, IMethodCallExpression methodCall, IElement argumentType) {
            if (((resolver == null) 
                        || (methodCall == null))) {
                return null;
            }
            // Asc, AscW
            if (!ParserServices.IsInVisualBasic(methodCall)) {
                return null;
            }
            if (((methodCall.Arguments == null) 
                        || (methodCall.Arguments.Count != 1))) {
                return null;
            }
            string name = methodCall.Name;
            if (String.IsNullOrEmpty(name)) {
                return null;
            }
            // Any other name returns null before the declaration is looked up, which keeps
            // resolver work away from unrelated calls.
            if (((String.Compare(name, "Asc", true) != 0) 
                        && (String.Compare(name, "Ascw", true) != 0))) {
                return null;
            }
            IMethodElement declaration = (resolver.GetDeclaration(methodCall) as IMethodElement);
            if (((declaration == null) 
                        || !declaration.InReferencedAssembly)) {
                return null;
            }
            ITypeElement parentType = declaration.ParentType;
            if (((parentType == null) 
                        || (parentType.FullName != "Microsoft.VisualBasic.Strings"))) {
                return null;
            }
            object constValue = ArgumentsHelper.GetConstValue(resolver, methodCall.Arguments[0]);
            if ((constValue == null)) {
                return null;
            }
            char character;
            if ((constValue is char)) {
                character = ((char)(constValue));
            }
            else if ((constValue is string)) {
                string str = ((string)(constValue));
                if (String.IsNullOrEmpty(str)) {
                    return null;
                }
                character = str[0];
            }
            else {
                return null;
            }
            // This name check is case-insensitive, as Visual Basic names are.
            int? constant = ((String.Compare(name, "Asc", true) == 0) 
                        ? ArgumentsHelper.AscAnalog(character)
                        : new int?(((int)(character))));
            // A null code from AscAnalog becomes a null decimal and ends the computation with
            // null.
            decimal? val = ((constant == null) 
                        ? ((decimal?)(null))
                        : new decimal(((int)(constant))));
            if ((val == null)) {
                return null;
            }
            return ArgumentsHelper.GetMinimumArgumentTypesForPrimitiveValue(resolver, methodCall, val.Value, PrimitiveType.Int32);
        }
        
        /// <summary>
        /// Dispatches on the argument's node kind to find the narrowest primitive types a constant
        /// argument could be passed as. Literals, references, casts, binary and unary operators,
        /// parentheses and Asc/AscW calls each have a handler, and parentheses recurse.
        /// argumentType is consulted only by the reference and cast cases. A null resolver or
        /// argument returns null, and an unhandled kind returns an empty collection. The handlers
        /// return either null or an empty collection on failure, so callers must treat both as no
        /// result.
        /// </summary>
        internal static IElementCollection GetMinimumArgumentTypes(ISourceTreeResolver resolver, IElement argument, IElement argumentType) {
            if (((resolver == null) 
                        || (argument == null))) {
                return null;
            }
            IElementCollection result = new IElementCollection();
            if ((argument is IPrimitiveExpression)) {
                return ArgumentsHelper.GetMinimumArgumentTypesForPrimitive(resolver, ((IPrimitiveExpression)(argument)));
            }
            // RID #B108129 Optimize axis=-e in VB [TestCase R110821-1]
            if ((argument is IElementReferenceExpression)) {
                return ArgumentsHelper.GetMinimumArgumentTypesForReference(resolver, ((IElementReferenceExpression)(argument)), argumentType);
            }
            if ((argument is ITypeCastExpression)) {
                return ArgumentsHelper.GetMinimumArgumentTypesForTypeCast(resolver, ((ITypeCastExpression)(argument)), argumentType);
            }
            if ((argument is IBinaryOperatorExpression)) {
                return ArgumentsHelper.GetMinimumArgumentTypesForBinary(resolver, ((IBinaryOperatorExpression)(argument)));
            }
            if ((argument is IUnaryOperatorExpression)) {
                return ArgumentsHelper.GetMinimumArgumentTypesForUnary(resolver, ((IUnaryOperatorExpression)(argument)));
            }
            if ((argument is IParenthesizedExpression)) {
                return ArgumentsHelper.GetMinimumArgumentTypes(resolver, ((IParenthesizedExpression)(argument)).Expression, argumentType);
            }
            if ((argument is IMethodCallExpression)) {
                return ArgumentsHelper.GetMinimumArgumentTypesForMethodCall(resolver, ((IMethodCallExpression)(argument)), argumentType);
            }
            return result;
        }
        
        /// <summary>
        /// Compares the lambda's declared parameters with the delegate's parameters through
        /// SignatureHelper.DelegateParametersMatch; null inputs give false.
        /// </summary>
        private static bool CheckLamdaParameters(ISourceTreeResolver resolver, IParameterElementCollection parameters, IAnonymousMethodExpression lambda, TypeConversionMode mode) {
            if (((resolver == null) 
                        || ((parameters == null) 
                        || (lambda == null)))) {
                return false;
            }
            return SignatureHelper.DelegateParametersMatch(resolver, lambda, lambda.Parameters, parameters, mode);
        }
        
        /// <summary>
        /// True for a null literal, also when it is wrapped in any number of parentheses.
        /// </summary>
        private static bool IsNullPrimitiveExpression(IExpression expr) {
            if ((expr == null)) {
                return false;
            }
            IPrimitiveExpression pe = (expr as IPrimitiveExpression);
            if ((pe != null)) {
                return pe.IsNullLiteral;
            }
            IParenthesizedExpression pare = (expr as IParenthesizedExpression);
            if ((pare != null)) {
                return ArgumentsHelper.IsNullPrimitiveExpression(pare.Expression);
            }
            return false;
        }
        
        /// <summary>
        /// Decides whether the lambda's body can produce type, where a null or void type means no
        /// value is expected. Visual Basic lambdas of the LambdaFunctionExpression kind match only
        /// a missing or void type. When no return expression is inferred, the decision rests on
        /// unhandled throws, an async Task target or a void target. Otherwise the checks run in
        /// order: nested lambda against the delegate, null literal against a non-void type,
        /// conversion of the inferred type, void target, and method group conversion.
        /// </summary>
        private static bool CheckLambdaReturnType(ISourceTreeResolver resolver, ITypeReferenceExpression type, IAnonymousMethodExpression lambda, TypeConversionMode mode, bool isActivatedLambda) {
            if (((resolver == null) 
                        || (lambda == null))) {
                return false;
            }
            bool isBasicLanguage = ParserServices.IsInVisualBasic(lambda);
            if ((isBasicLanguage 
                        && (lambda.ElementType == LanguageElementType.LambdaFunctionExpression))) {
                return ((type == null) 
                            || ElementFilters.IsVoidTypeRef(type));
            }
            IExpression retExpr = TypeInferenceHelper.InferLambdaOrAnonymousMethodReturnTypeExpression(lambda);
            if ((retExpr == null)) {
                if (isBasicLanguage) {
                    // NOTE: Throw also - if there are unhandled is compiler error
                    return TypeInferenceHelper.InferLambdaOrAnonymousMethodHasUnhandledThrow(lambda);
                }
                // NOTE: this way we drive this lambda to AnonymousMethodExpression inside TypeInferenceHelper.InferReturnTypeExpressions
                if (lambda.IsAsynchronous) {
                    // The Task check is reached only for async lambdas that return nothing, which
                    // then match a delegate whose return type is exactly
                    // System.Threading.Tasks.Task.
                    ITypeElement typeElement = (resolver.ResolveExpression(type) as ITypeElement);
                    if (((typeElement != null) 
                                && (typeElement.FullName == ArgumentsHelper.STR_SystemThreadingTasksTask))) {
                        return true;
                    }
                }
                return (((type == null) 
                            || ElementFilters.IsVoidTypeRef(type)) || TypeInferenceHelper.InferLambdaOrAnonymousMethodHasUnhandledThrow(lambda));
            }
            // A returned lambda is checked by converting it to the delegate that type describes;
            // when no such delegate is found there is no match.
            IAnonymousMethodExpression anonExpr = (retExpr as IAnonymousMethodExpression);
            if ((anonExpr != null)) {
                IDelegateElement delegateType = TypeInferenceHelper.GetLambdaDelegate(resolver, type);
                if ((delegateType == null)) {
                    return false;
                }
                return ArgumentsHelper.HasLambdaConversion(resolver, delegateType, anonExpr, mode);
            }
            bool isNullPrimitiveExpr = ArgumentsHelper.IsNullPrimitiveExpression(retExpr);
            if (isNullPrimitiveExpr) {
                return ((type != null) 
                            && !ElementFilters.IsVoidTypeRef(type));
            }
            // An unresolved return type matches a void or missing target here; with a non-void
            // target the checks below continue with a null type.
            IElement retType = TypeInferenceHelper.GetLambdaReturnType(resolver, retExpr, lambda, isActivatedLambda);
            if ((retType == null)) {
                if (((type == null) 
                            || ElementFilters.IsVoidTypeRef(type))) {
                    return true;
                }
            }
            if ((ElementFilters.IsVoidType((retType as ITypeElement)) 
                        && !isNullPrimitiveExpr)) {
                return ((type == null) 
                            || ElementFilters.IsVoidTypeRef(type));
            }
            if (TypeComparer.HasConversion(resolver, retType, type, mode)) {
                return true;
            }
            // After the conversion test fails, a void or missing target still accepts the body,
            // since a value-returning body can be used where no value is expected.
            if (((type == null) 
                        || ElementFilters.IsVoidTypeRef(type))) {
                return true;
            }
            // A body that returns a method group needs a method group conversion to the delegate
            // that type describes.
            IExpression methodGroup = LiteModelUtils.GetMethodGroupReference(retExpr);
            if ((methodGroup != null)) {
                IDelegateElement delegateType = TypeInferenceHelper.GetLambdaDelegate(resolver, type);
                if (((delegateType != null) 
                            && ArgumentsHelper.HasMethodGroupConversion(resolver, TypeInferenceHelper.GetLambdaDelegate(resolver, type), methodGroup, mode))) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Returns true for exactly the names System.SByte, System.UInt16, System.UInt32 and
        /// System.UInt64; CompareElementTypes uses it to decide whether the built-in tie-break
        /// applies.
        /// </summary>
        private static bool IsSignedNumericType(string type) {
            if (String.IsNullOrEmpty(type)) {
                return false;
            }
            return ((type == "System.SByte") || ((type == "System.UInt16") || ((type == "System.UInt32") 
                        || (type == "System.UInt64"))));
        }
        
        /// <summary>
        /// Encodes the C# better-conversion-target preference of a signed integer type over
        /// unsigned types. SByte is preferred over Byte, UInt16, UInt32 and UInt64; Int16 over
        /// UInt16, UInt32 and UInt64; Int32 over UInt32 and UInt64; Int64 over UInt64. Any other
        /// pair, or a null or empty name, gives false.
        /// </summary>
        private static bool IsBestBuiltInTypeConversion(string firstType, string secondType) {
            if (((firstType == null) 
                        || ((secondType == null) 
                        || (secondType.Length == 0)))) {
                return false;
            }
            if ((firstType == "System.SByte")) {
                return ((secondType == "System.Byte") 
                            || ((secondType == "System.UInt16") 
                            || ((secondType == "System.UInt32") 
                            || (secondType == "System.UInt64"))));
            }
            if ((firstType == "System.Int16")) {
                return ((secondType == "System.UInt16") 
                            || ((secondType == "System.UInt32") 
                            || (secondType == "System.UInt64")));
            }
            if ((firstType == "System.Int32")) {
                return ((secondType == "System.UInt32") 
                            || (secondType == "System.UInt64"));
            }
            if ((firstType == "System.Int64")) {
                return (secondType == "System.UInt64");
            }
            return false;
        }
        
        /// <summary>
        /// Returns -1 when firstType is preferred by that rule, 1 when secondType is, and 0
        /// otherwise. Int32 against UInt32 gives -1, and UInt64 against Int64 gives 1.
        /// </summary>
        private static int CompareBuiltInTypes(IElement firstType, IElement secondType) {
            if (((firstType == null) 
                        || (secondType == null))) {
                return 0;
            }
            if (ArgumentsHelper.IsBestBuiltInTypeConversion(firstType.FullName, secondType.FullName)) {
                return -1;
            }
            if (ArgumentsHelper.IsBestBuiltInTypeConversion(secondType.FullName, firstType.FullName)) {
                return 1;
            }
            return 0;
        }
        
        /// <summary>
        /// Builds a LambdaActivator that captures resolver. It returns the lambda with parameter
        /// types taken from delegateElement through TypeInferenceHelper.GetActivatedLambda. When no
        /// delegate is given or activation yields no info, it falls back to the unchanged lambda.
        /// </summary>
        private static LambdaActivator GetActivator(ISourceTreeResolver resolver) {
            return delegate (IAnonymousMethodExpression lambda, IDelegateElement delegateElement) {
                if ((delegateElement == null)) {
                    return lambda;
                }
                LambdaExpressionInfo info = TypeInferenceHelper.GetActivatedLambda(resolver, lambda, delegateElement);
                if ((info == null)) {
                    return lambda;
                }
                return info.ActivatedExpression;
            };
        }
        
        /// <summary>
        /// Only an unqualified reference, one with no Source, whose name matches parameterName
        /// counts as a use of the lambda parameter.
        /// </summary>
        private static bool IsLambdaParameterReference(IElement element, string parameterName, bool isCaseSensitive) {
            IElementReferenceExpression reference = (element as IElementReferenceExpression);
            if ((reference == null)) {
                return false;
            }
            if ((reference.Source != null)) {
                return false;
            }
            return LiteModelUtils.NamesMatch(reference, parameterName, isCaseSensitive);
        }
        
        /// <summary>
        /// Lazily walks element and all of its descendants depth-first and yields each matching
        /// reference in pre-order, starting with element itself. One nested iterator is created per
        /// tree level.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<IExpression> GetLambdaParametersReferences(IElement element, string parameterName, bool isCaseSensitive) {
            if (ArgumentsHelper.IsLambdaParameterReference(element, parameterName, isCaseSensitive)) {
                yield return (element as IExpression);
            }
            foreach (IElement child in element.AllChildren) {
                foreach (IExpression reference in ArgumentsHelper.GetLambdaParametersReferences(child, parameterName, isCaseSensitive)) {
                    yield return reference;
                }
            }
        }
        
        /// <summary>
        /// Compares two lists of corresponding parameter references by whether the surrounding code
        /// gives each one a type. A position where only the first reference has a context type
        /// gives -1, only the second gives 1, and both or neither gives 0. The overall result is
        /// the first non-zero verdict, and any later opposite verdict turns it into 0; lists of
        /// different lengths also give 0. Verdicts [0, -1, -1] give -1, and [-1, 1] give 0.
        /// </summary>
        private static int CompareLambdaParameterReferences(ISourceTreeResolver resolver, List<IExpression> firstReferences, List<IExpression> secondReferences) {
            LambdaExpressionInference inference = new LambdaExpressionInference(resolver);
            if (((firstReferences == null) 
                        || ((secondReferences == null) 
                        || (firstReferences.Count != secondReferences.Count)))) {
                return 0;
            }
            int result = 0;
            for (int i = 0; (i < firstReferences.Count); i = (i + 1)) {
                ITypeReferenceExpression firstType = inference.GetTypeFromExpressionContext(firstReferences[i]);
                ITypeReferenceExpression secondType = inference.GetTypeFromExpressionContext(secondReferences[i]);
                int compareResult = ((firstType == null) ? ((secondType == null) ? 0 : 1) : ((secondType == null) ? -1 : 0));
                if ((compareResult != 0)) {
                    if ((result == 0)) {
                        result = compareResult;
                    }
                    else if ((result != compareResult)) {
                        return 0;
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Walks the parameters of two activations of the same lambda. For each position whose
        /// parameter types differ, it compares how that parameter's uses are typed in each version.
        /// Verdicts combine as in CompareLambdaParameterReferences: the first non-zero one stands
        /// unless a later one disagrees, which gives 0. Differing parameter counts also give 0.
        /// </summary>
        private static int CompareActivatedLambdas(ISourceTreeResolver resolver, IAnonymousMethodExpression firstLambda, IAnonymousMethodExpression secondLambda, bool isCaseSensitive) {
            if (((firstLambda == null) 
                        || (secondLambda == null))) {
                return 0;
            }
            IParameterElementCollection firstParameters = firstLambda.Parameters;
            IParameterElementCollection secondParameters = secondLambda.Parameters;
            if (((firstParameters == null) 
                        || ((secondParameters == null) 
                        || (firstParameters.Count != secondParameters.Count)))) {
                return 0;
            }
            int result = 0;
            for (int i = 0; (i < firstParameters.Count); i = (i + 1)) {
                IParameterElement firstP = firstParameters[i];
                IParameterElement secondP = secondParameters[i];
                if (((firstP != null) 
                            && ((secondP != null) 
                            && !TypeComparer.TypesAreEqual(resolver, firstP.Type, secondP.Type)))) {
                    List<IExpression> firstReferences = new List<IExpression>(ArgumentsHelper.GetLambdaParametersReferences(firstLambda, firstParameters[i].Name, isCaseSensitive));
                    List<IExpression> secondReferences = new List<IExpression>(ArgumentsHelper.GetLambdaParametersReferences(secondLambda, secondParameters[i].Name, isCaseSensitive));
                    int compareResult = ArgumentsHelper.CompareLambdaParameterReferences(resolver, firstReferences, secondReferences);
                    if ((compareResult != 0)) {
                        if ((result == 0)) {
                            result = compareResult;
                        }
                        else if ((result != compareResult)) {
                            return 0;
                        }
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Breaks a tie between two delegate types for an implicitly typed lambda argument by
        /// activating the lambda against each delegate and comparing the results; lambdas that are
        /// not implicitly typed give 0.
        /// </summary>
        private static int CompareDelegateTypes(ISourceTreeResolver resolver, IAnonymousMethodExpression lambda, IDelegateElement firstDelegate, IDelegateElement secondDelegate) {
            if (!TypeInferenceHelper.IsImplicitlyTypedLambdaExpression(lambda)) {
                return 0;
            }
            LambdaActivator activator = ArgumentsHelper.GetActivator(resolver);
            IAnonymousMethodExpression firstActivatedLambda = activator(lambda, firstDelegate);
            IAnonymousMethodExpression secondActivatedLambda = activator(lambda, secondDelegate);
            return ArgumentsHelper.CompareActivatedLambdas(resolver, firstActivatedLambda, secondActivatedLambda, LiteModelUtils.IsCaseSensitive(lambda));
        }
        
        /// <summary>
        /// Ranks two delegate types as parameter types. A delegate that returns a value is
        /// preferred over one returning void or nothing. When both return values, their return
        /// types are ranked by CompareElementTypes, which can come back here for nested delegates.
        /// If they are still tied and the argument is a lambda, the activation comparison decides;
        /// otherwise the result is 0.
        /// </summary>
        private static int CompareDelegateTypes(ISourceTreeResolver resolver, IDelegateElement firstDelegateType, IDelegateElement secondDelegateType, IElement argument) {
            if (((resolver == null) 
                        || ((firstDelegateType == null) 
                        || (secondDelegateType == null)))) {
                return 0;
            }
            ITypeReferenceExpression firstReturnType = firstDelegateType.Type;
            ITypeReferenceExpression secondReturnType = secondDelegateType.Type;
            // A missing return type counts the same as void.
            bool isFirstValuable = ((firstReturnType != null) && !ElementFilters.IsVoidTypeRef(firstReturnType));
            bool isSecondValuable = ((secondReturnType != null) && ! ElementFilters.IsVoidTypeRef(secondReturnType));
            if (isFirstValuable && !isSecondValuable)
                return -1;
            if (isSecondValuable && !isFirstValuable)
                return 1;
            if (isFirstValuable && isSecondValuable) {
                int compareResult = ArgumentsHelper.CompareElementTypes(resolver, firstReturnType, secondReturnType);
                if ((compareResult != 0)) {
                    return compareResult;
                }
            }
            IAnonymousMethodExpression lambda = (argument as IAnonymousMethodExpression);
            if ((lambda == null)) {
                return 0;
            }
            return ArgumentsHelper.CompareDelegateTypes(resolver, lambda, firstDelegateType, secondDelegateType);
        }
        
        /// <summary>
        /// Puts the receiver in front of the call's arguments, so that an extension method call can
        /// be matched against the full parameter list with the this parameter first. A null
        /// receiver gives null, and null arguments give a one-element list.
        /// </summary>
        internal static IExpressionCollection GetExtensionMethodArguments(IElement thisArgument, IExpressionCollection arguments) {
            if ((thisArgument == null)) {
                return null;
            }
            LiteExpressionCollection batchArguments = new LiteExpressionCollection();
            ((NodeList)(batchArguments)).Add(thisArgument);
            if ((arguments != null)) {
                ((NodeList)(batchArguments)).AddRange(arguments);
            }
            return batchArguments;
        }
        
        /// <summary>
        /// Creates an implicit this reference to serve as the receiver of a Visual Basic extension
        /// method call. Elements of the full model get a ThisReferenceExpression and other elements
        /// a LiteThisReferenceExpression, so the receiver belongs to the same model as element. Its
        /// parent is set to element, giving it that resolution context. Outside Visual Basic, null
        /// is returned.
        /// </summary>
        internal static IThisReferenceExpression GetBasicThisReferenceForExtensionMethod(IElement element) {
            if ((element == null)) {
                return null;
            }
            if (!ParserServices.IsInVisualBasic(element)) {
                return null;
            }
            IThisReferenceExpression thisKey = null;
            if ((element is LanguageElement)) {
                thisKey = new ThisReferenceExpression();
            }
            else {
                thisKey = new LiteThisReferenceExpression();
            }
            IElementModifier modifier = (thisKey as IElementModifier);
            if ((modifier != null)) {
                modifier.SetParent(element);
            }
            return thisKey;
        }
        
        /// <summary>
        /// For a named argument name := lambda, the value side is examined. The result is null
        /// unless that value, or the plain argument, is a lambda or an anonymous method.
        /// </summary>
        internal static IAnonymousMethodExpression GetLambdaExpressionFromArgument(IExpression argument) {
            IExpression lambdaExpr = ((argument is IAttributeVariableInitializer) 
                        ? ((IBinaryOperatorExpression)(((IAttributeVariableInitializer)(argument)))).RightSide
                        : argument);
            return (lambdaExpr as IAnonymousMethodExpression);
        }
        
        /// <summary>
        /// Uses TypeConversionMode.MayResultInOverload as the default mode.
        /// </summary>
        internal static bool HasLambdaConversion(ISourceTreeResolver resolver, IDelegateElement delegateType, IAnonymousMethodExpression lambda) {
            return ArgumentsHelper.HasLambdaConversion(resolver, delegateType, lambda, TypeConversionMode.MayResultInOverload);
        }
        
        /// <summary>
        /// Tests whether the lambda converts to delegateType. An implicitly typed lambda expression
        /// is first activated against the delegate, and the activated copy is checked instead.
        /// Whether the anonymous method is implicitly typed is decided before activation, and only
        /// a typed one has its parameter list checked against the delegate's. The return type check
        /// follows unless that parameter check failed.
        /// </summary>
        internal static bool HasLambdaConversion(ISourceTreeResolver resolver, IDelegateElement delegateType, IAnonymousMethodExpression lambda, TypeConversionMode mode) {
            if (((resolver == null) 
                        || ((delegateType == null) 
                        || (lambda == null)))) {
                return false;
            }
            bool untyped = TypeInferenceHelper.IsImplicitlyTypedAnonymousMethod(lambda);
            IParameterElementCollection parameters = delegateType.Parameters;
            ITypeReferenceExpression type = delegateType.Type;
            bool isActivatedLambda = false;
            if (TypeInferenceHelper.IsImplicitlyTypedLambdaExpression(lambda)) {
                LambdaActivator activator = ArgumentsHelper.GetActivator(resolver);
                lambda = activator(lambda, delegateType);
                isActivatedLambda = true;
            }
            if ((!untyped && !ArgumentsHelper.CheckLamdaParameters(resolver, parameters, lambda, mode))) {
                return false;
            }
            return ArgumentsHelper.CheckLambdaReturnType(resolver, type, lambda, mode, isActivatedLambda);
        }
        
        /// <summary>
        /// Collects the methods a method group can name for delegateType and asks
        /// SignatureHelper.FindMatchingMethod for one that fits, passing along whether the group
        /// could be an extension method call. No candidates or no match gives false.
        /// </summary>
        internal static bool HasMethodGroupConversion(ISourceTreeResolver resolver, IDelegateElement delegateType, IExpression methodGroupReference, TypeConversionMode mode) {
            if (((resolver == null) 
                        || ((delegateType == null) 
                        || (methodGroupReference == null)))) {
                return false;
            }
            IElementCollection methods = TypeInferenceHelper.GetMethodsForMethodGroupReference(resolver, methodGroupReference, delegateType);
            if (((methods == null) 
                        || (methods.Count == 0))) {
                return false;
            }
            IElement method = SignatureHelper.FindMatchingMethod(resolver, methodGroupReference, methods, delegateType, mode, ArgumentsHelper.CanBeExtensionMethodCall(resolver, methodGroupReference));
            if ((method == null)) {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Conversion is tested from argumentType to parameterType, with the argument expression
        /// passed through; a null parameter type gives false.
        /// </summary>
        internal static bool HasParamConversion(ISourceTreeResolver resolver, IElement parameterType, IElement argumentType, IExpression argument, TypeConversionMode mode) {
            if (((resolver == null) 
                        || (parameterType == null))) {
                return false;
            }
            return TypeComparer.HasConversion(resolver, argumentType, parameterType, argument, mode);
        }
        
        /// <summary>
        /// True when any argument resolves to a dynamic type element; the scan stops at the first
        /// such argument.
        /// </summary>
        internal static bool ArgumentsContainDynamicExpression(ISourceTreeResolver resolver, IExpressionCollection arguments) {
            if (((arguments == null) 
                        || (arguments.Count == 0))) {
                return false;
            }
            foreach (IExpression expr in arguments) {
                IDynamicTypeElement dynType = (resolver.ResolveExpression(expr) as IDynamicTypeElement);
                if ((dynType != null)) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Decides whether a qualified call such as a.M could bind to an extension method. The
        /// qualifier must resolve. A qualifier that resolves to something other than a type allows
        /// it, and a type qualifier allows it only when that type is not static. For list.Where
        /// with a local list this is true, for a call through a static class name it is false, and
        /// an unqualified call gives false.
        /// </summary>
        public static bool CanBeExtensionMethodCall(ISourceTreeResolver resolver, IExpression expression) {
            IWithSource withSrc = (expression as IWithSource);
            if ((withSrc == null)) {
                return false;
            }
            IElement sourceElement = resolver.ResolveExpression(withSrc.Source);
            if ((sourceElement == null)) {
                return false;
            }
            ITypeElement typeElement = (sourceElement as ITypeElement);
            if ((typeElement == null)) {
                return true;
            }
            return !typeElement.IsStatic;
        }
        
        public static IElement ResolveExpression(ISourceTreeResolver resolver, IExpression expression) {
            return ResolveExpression(resolver, expression, false);
        }
        
        /// <summary>
        /// When the expression contains a method group reference, that reference is resolved in its
        /// place; otherwise the expression itself is resolved.
        /// </summary>
        public static IElement ResolveExpression(ISourceTreeResolver resolver, IExpression expression, bool resolveMethodGroup) {
            if (((resolver == null) 
                        || (expression == null))) {
                return null;
            }
            IExpression methodGroup = LiteModelUtils.GetMethodGroupReference(expression);
            if ((methodGroup == null)) {
                return resolver.ResolveExpression(expression, resolveMethodGroup);
            }
            return resolver.ResolveExpression(methodGroup, resolveMethodGroup);
        }
        
        // NOTE: default value: resolveLambda = true
        public static Hashtable ResolveArgumentTypes(ISourceTreeResolver resolver, IExpressionCollection arguments) {
            return ArgumentsHelper.ResolveArgumentTypes(resolver, arguments, true);
        }
        
        public static Hashtable ResolveArgumentTypes(ISourceTreeResolver resolver, IExpressionCollection arguments, bool resolveLambda) {
            return ArgumentsHelper.ResolveArgumentTypes(resolver, arguments, resolveLambda, false);
        }
        
        // NOTE: default resolveMethodGroup == false
        public static Hashtable ResolveArgumentTypes(ISourceTreeResolver resolver, IExpressionCollection arguments, bool resolveLambda, bool resolveMethodGroup) {
            bool unused;
            return ArgumentsHelper.ResolveArgumentTypes(resolver, arguments, resolveLambda, resolveMethodGroup, out unused);
        }
        
        /// <summary>
        /// Resolves each argument's type into a Hashtable keyed by the argument expression object.
        /// When resolveLambda is false, lambda arguments, named ones included, are stored with a
        /// null value and are not resolved. An argument that fails to resolve is left out of the
        /// table and sets hasUnresolvedArguments, so ContainsKey tells a skipped lambda (present,
        /// null) from an unresolved argument (absent). Hashtable.Add throws if the same expression
        /// object appears twice.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Hashtable ResolveArgumentTypes(ISourceTreeResolver resolver, IExpressionCollection arguments, bool resolveLambda, bool resolveMethodGroup, out bool hasUnresolvedArguments) {
            hasUnresolvedArguments = false;
            Hashtable cache = new Hashtable();
            if (((arguments == null) 
                        || (arguments.Count == 0))) {
                return cache;
            }
            int count = arguments.Count;
            for (int i = 0; (i < count); i = (i + 1)) {
                IExpression arg = arguments[i];
                if (!resolveLambda) {
                    IAnonymousMethodExpression anonExpr = ArgumentsHelper.GetLambdaExpressionFromArgument(arg);
                    if ((anonExpr != null)) {
                        cache.Add(arg, null);
                        continue;
                    }
                }
                // Method group unwrapping and the resolveMethodGroup flag are applied through
                // ResolveExpression.
                IElement type = ArgumentsHelper.ResolveExpression(resolver, arg, resolveMethodGroup);
                if ((type == null)) {
                    hasUnresolvedArguments = true;
                }
                else {
                    cache.Add(arg, type);
                }
            }
            return cache;
        }
        
        /// <summary>
        /// Locates the nearest ancestor of expression that is a method call statement, method call
        /// expression or method call, and returns the arguments of the first two kinds. An ancestor
        /// of the third kind, or no ancestor at all, gives null.
        /// </summary>
        public static IExpressionCollection GetArguments(IMethodReferenceExpression expression) {
            if ((expression == null)) {
                return null;
            }
            IElement parentExpr = expression.GetParent(LanguageElementType.MethodCallStatement, LanguageElementType.MethodCallExpression, LanguageElementType.MethodCall);
            if ((parentExpr == null)) {
                return null;
            }
            if ((parentExpr is IMethodCallStatement)) {
                return ((IMethodCallStatement)(parentExpr)).Arguments;
            }
            if ((parentExpr is IMethodCallExpression)) {
                return ((IMethodCallExpression)(parentExpr)).Arguments;
            }
            return null;
        }
        
        // NOTE: default: stripDirection = true
        public static IExpression GetArgument(IExpressionCollection arguments, int paramNumber, string paramName) {
            return ArgumentsHelper.GetArgument(arguments, paramNumber, paramName, true);
        }
        
        /// <summary>
        /// The parameter name comes from LiteModelUtils.GetSignaturePart of element.
        /// </summary>
        public static IExpression GetArgument(IExpressionCollection arguments, int paramNumber, IElement element, bool stripDirection) {
            string paramName = LiteModelUtils.GetSignaturePart(element);
            return ArgumentsHelper.GetArgument(arguments, paramNumber, paramName, stripDirection);
        }
        
        /// <summary>
        /// Case sensitivity is taken from the language of the first argument, so the empty check
        /// has to come first.
        /// </summary>
        public static IExpression GetArgument(IExpressionCollection arguments, int paramNumber, string paramName, bool stripDirection) {
            if (((arguments == null) 
                        || (arguments.Count == 0))) {
                return null;
            }
            bool isCaseSensitive = LiteModelUtils.IsCaseSensitive(arguments[0]);
            return ArgumentsHelper.GetArgument(arguments, paramNumber, paramName, stripDirection, isCaseSensitive);
        }
        
        /// <summary>
        /// Picks the argument for a parameter. The expression at paramNumber, with its direction
        /// wrapper removed if stripDirection is set, is used unless it is missing or is itself a
        /// named initializer; in those cases a search by name follows. For F(b := 2, a := 1),
        /// asking for parameter 0 named a finds the named b at slot 0, so the search checks slot 0
        /// again and then finds slot 1. A named match returns the whole name := value node, and no
        /// match returns null.
        /// </summary>
        public static IExpression GetArgument(IExpressionCollection arguments, int paramNumber, string paramName, bool stripDirection, bool isCaseSensitive) {
            if ((arguments == null)) {
                return null;
            }
            IExpression argument = null;
            if ((arguments != null 
                        && (paramNumber >= 0) 
                        && (paramNumber < arguments.Count))) {
                argument = ArgumentsHelper.GetArgumentExpression(arguments[paramNumber], stripDirection);
            }
            // A named initializer at the expected position is not taken as the positional match,
            // because its name can belong to a different parameter.
            if ((argument == null) 
                        || (argument is IAttributeVariableInitializer)) {
                argument = ArgumentsHelper.FindArgumentByName(paramName, arguments, stripDirection, isCaseSensitive, paramNumber);
            }
            return argument;
        }
        
        /// <summary>
        /// Tests conversion from the type first accepts to the type second accepts, both resolved
        /// through ResolveElementType, so params parameters are compared by element type.
        /// </summary>
        public static bool HasConversion(ISourceTreeResolver resolver, IParameterElement first, IParameterElement second, TypeConversionMode mode) {
            if (((resolver == null) 
                        || ((first == null) 
                        || (second == null)))) {
                return false;
            }
            IElement firstType = ArgumentsHelper.ResolveElementType(resolver, first);
            IElement secondType = ArgumentsHelper.ResolveElementType(resolver, second);
            return TypeComparer.HasConversion(resolver, firstType, secondType, mode);
        }
        
        /// <summary>
        /// Tests conversion from the type of expr to the type aParam accepts.
        /// </summary>
        public static bool HasConversion(ISourceTreeResolver resolver, IParameterElement aParam, IExpression expr, TypeConversionMode mode) {
            if (((resolver == null) 
                        || ((aParam == null) 
                        || (expr == null)))) {
                return false;
            }
            IElement paramType = ArgumentsHelper.ResolveElementType(resolver, aParam);
            IElement argumentType = ArgumentsHelper.ResolveExpression(resolver, expr);
            return TypeComparer.HasConversion(resolver, argumentType, paramType, mode);
        }
        
        // NOTE: parameter argument is optional
        public static bool HasParamConversion(ISourceTreeResolver resolver, IParameterElement parameter, IElement argumentType, IExpression argument, TypeConversionMode mode) {
            return ArgumentsHelper.HasParamConversion(resolver, parameter, argumentType, argument, (argument != null), mode);
        }
        
        // NOTE: useMinMatch == (argument != null)
        public static bool HasParamConversion(ISourceTreeResolver resolver, IParameterElement parameter, IElement argumentType, IExpression argument, bool useMinMatch, TypeConversionMode mode) {
            if (((resolver == null) 
                        || (parameter == null))) {
                return false;
            }
            IElement parameterType = ArgumentsHelper.ResolveElementType(resolver, parameter);
            if (ArgumentsHelper.HasParamConversion(resolver, parameterType, argumentType, argument, mode)) {
                return true;
            }
            if (parameter.IsParamArray) {
                parameterType = resolver.ResolveType(parameter.Type);
                if (ArgumentsHelper.HasParamConversion(resolver, parameterType, argumentType, argument, mode)) {
                    return true;
                }
            }
            if ((parameter.IsOptional 
                        && (argument is IEmptyArgumentExpression))) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Conversion is tested from type to the type the parameter accepts.
        /// </summary>
        public static bool HasParamConversion(ISourceTreeResolver resolver, IParameterElement parameter, IElement type, TypeConversionMode mode) {
            if (((resolver == null) 
                        || ((parameter == null) 
                        || (type == null)))) {
                return false;
            }
            IElement parameterType = ArgumentsHelper.ResolveElementType(resolver, parameter);
            return TypeComparer.HasConversion(resolver, type, parameterType, mode);
        }
        
        public static int CompareTypes(ISourceTreeResolver resolver, IParameterElement firstParam, IParameterElement secondParam) {
            return ArgumentsHelper.CompareTypes(resolver, firstParam, secondParam, null);
        }
        
        /// <summary>
        /// Resolves the types both parameters accept and ranks them with CompareElementTypes; a
        /// negative result means firstParam is the better match for argument.
        /// </summary>
        public static int CompareTypes(ISourceTreeResolver resolver, IParameterElement firstParam, IParameterElement secondParam, IElement argument) {
            if (((resolver == null) 
                        || ((firstParam == null) 
                        || (secondParam == null)))) {
                return 0;
            }
            IElement firstType = ArgumentsHelper.ResolveElementType(resolver, firstParam);
            IElement secondType = ArgumentsHelper.ResolveElementType(resolver, secondParam);
            return ArgumentsHelper.CompareElementTypes(resolver, firstType, secondType, argument);
        }
        
        // more universal variant
        public static int CompareTypes(ISourceTreeResolver resolver, Hashtable typesCache, IParameterElement firstParam, IParameterElement secondParam) {
            return ArgumentsHelper.CompareTypes(resolver, typesCache, firstParam, secondParam, null);
        }
        
        // more universal variant
        public static int CompareTypes(ISourceTreeResolver resolver, Hashtable typesCache, IParameterElement firstParam, IParameterElement secondParam, IElement argument) {
            if (((resolver == null) 
                        || ((firstParam == null) 
                        || (secondParam == null)))) {
                return 0;
            }
            if ((typesCache == null)) {
                return ArgumentsHelper.CompareTypes(resolver, firstParam, secondParam, argument);
            }
            IElement firstType = ArgumentsHelper.ResolveElementType(resolver, typesCache, firstParam);
            IElement secondType = ArgumentsHelper.ResolveElementType(resolver, typesCache, secondParam);
            return ArgumentsHelper.CompareElementTypes(resolver, firstType, secondType, argument);
        }
        
        public static int CompareParameterType(ISourceTreeResolver resolver, IParameterElement firstParam, IElement secondType) {
            return ArgumentsHelper.CompareParameterType(resolver, firstParam, secondType, null);
        }
        
        /// <summary>
        /// Ranks a parameter's accepted type against a type that is already resolved.
        /// </summary>
        public static int CompareParameterType(ISourceTreeResolver resolver, IParameterElement firstParam, IElement secondType, IElement argument) {
            if (((resolver == null) 
                        || ((firstParam == null) 
                        || (secondType == null)))) {
                return 0;
            }
            IElement firstType = ArgumentsHelper.ResolveElementType(resolver, firstParam);
            return ArgumentsHelper.CompareElementTypes(resolver, firstType, secondType, argument);
        }
        
        public static int CompareElementTypes(ISourceTreeResolver resolver, IElement firstType, IElement secondType) {
            return ArgumentsHelper.CompareElementTypes(resolver, firstType, secondType, null);
        }

        /// <summary>
        /// Uses type itself when it is a delegate; otherwise asks TypeInferenceHelper for the
        /// delegate type it derives from type as a type element.
        /// </summary>
        private static IDelegateElement GetDelegate(ISourceTreeResolver resolver, IElement type) {
            IDelegateElement delegateType = (type as IDelegateElement);
            if ((delegateType == null)) {
                delegateType = TypeInferenceHelper.GetDelegateTypeFromExpression(resolver, type as ITypeElement);
            }
            return delegateType;
        }
        
        /// <summary>
        /// Ranks two parameter types for an argument, with a negative result favouring firstType.
        /// In order: equal types tie, two delegate types go to CompareDelegateTypes, and a type
        /// identical to the argument's resolved type wins. In Visual Basic the type the argument
        /// converts to implicitly, when the other does not accept it, wins. Then a type implicitly
        /// convertible to the other wins as the more specific one, and in C# a signed/unsigned pair
        /// is settled by the built-in rule.
        /// </summary>
        public static int CompareElementTypes(ISourceTreeResolver resolver, IElement firstType, IElement secondType, IElement argument) {
            if (((resolver == null) 
                        || ((firstType == null) 
                        || (secondType == null)))) {
                return 0;
            }
            if (TypeComparer.TypesAreEqual(resolver, firstType, secondType)) {
                return 0;
            }
            IDelegateElement firstDelegateType = GetDelegate(resolver, firstType);
            IDelegateElement secondDelegateType = GetDelegate(resolver, secondType);
            if (((firstDelegateType != null) 
                        && (secondDelegateType != null))) {
                return ArgumentsHelper.CompareDelegateTypes(resolver, firstDelegateType, secondDelegateType, argument);
            }
            IElement argType = (resolver.ResolveExpression(argument as IExpression));
            if ((argType != null)) {
                if (TypeComparer.TypesAreEqual(resolver, firstType, argType)) {
                    return -1;
                }
                if (TypeComparer.TypesAreEqual(resolver, secondType, argType)) {
                    return 1;
                }
            }
            if (ParserServices.IsInVisualBasic(argument)) {
                if ((TypeComparer.HasImplicitConversion(resolver, argType, firstType) 
                            && !TypeComparer.HasImplicitConversion(resolver, argType, secondType))) {
                    return -1;
                }
                if ((TypeComparer.HasImplicitConversion(resolver, argType, secondType) 
                            && !TypeComparer.HasImplicitConversion(resolver, argType, firstType))) {
                    return 1;
                }
            }
            // int converts implicitly to long but not back, so int against long gives -1 here when
            // neither matched the argument exactly.
            if (TypeComparer.HasImplicitConversion(resolver, firstType, secondType)) {
                return -1;
            }
            if (TypeComparer.HasImplicitConversion(resolver, secondType, firstType)) {
                return 1;
            }
            if (ParserServices.IsInCSharp(argument)) {
                if ((ArgumentsHelper.IsSignedNumericType(firstType.FullName) 
                            || ArgumentsHelper.IsSignedNumericType(secondType.FullName))) {
                    return ArgumentsHelper.CompareBuiltInTypes(firstType, secondType);
                }
            }
            return 0;
        }
        
        /// <summary>
        /// Detects whether type mentions any of generic's type parameters. Its type arguments are
        /// checked first, then the chain of BaseType links down to the innermost reference, whose
        /// name is compared with the type parameter names. For a generic element declaring T, both
        /// List&lt;T&gt; and T[] give true.
        /// </summary>
        public static bool UsesTypeParameters(ITypeReferenceExpression type, IGenericElement generic) {
            if ((type == null)) {
                return false;
            }
            if ((type.IsGeneric 
                        && ArgumentsHelper.UsesTypeParameters(generic, type.TypeArguments))) {
                return true;
            }
            if ((type.BaseType == null)) {
                return ArgumentsHelper.ContainsTypeParameter(generic, type.Name);
            }
            return ArgumentsHelper.UsesTypeParameters(type.BaseType, generic);
        }
        
        /// <summary>
        /// True only for a bare name that is one of generic's type parameters: T qualifies, while
        /// T[], List&lt;T&gt; or any reference with an element type does not.
        /// </summary>
        public static bool IsTypeParameter(ITypeReferenceExpression reference, IGenericElement generic) {
            if (((generic == null) 
                        || (reference == null))) {
                return false;
            }
            if ((reference.BaseType != null)) {
                return false;
            }
            if ((reference.IsGeneric || reference.HasElementType)) {
                return false;
            }
            return ArgumentsHelper.ContainsTypeParameter(generic, reference.Name);
        }
   }
}
