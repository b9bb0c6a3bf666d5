/*
 * Translates single stack-machine instructions into syntax-tree nodes. Each Process method pops
 * its operands from _DataFlowStack, builds an expression or statement, and then either pushes the
 * result back or emits a statement through AddStatement or _Result. Result types are recorded
 * through PushExpression or AddExpressionTypeInfo, and declarations through _Cache, so that later
 * instructions can query GetExpressionTypeInfo. SmartClone and the CacheSync overloads copy those
 * cache entries onto cloned subtrees. Operands come off in reverse push order, so the right-hand
 * side, index or value always pops before the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ZenmeRix.AssemblyResolver;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Decompiler {
    public partial class InstructionProcessor {
        /// <summary>
        /// Rewrites a jump table as a sequence of `if (arg == k) goto label;` statements, one for
        /// each non-null destination, where k is the table index plus an offset. For example, with
        /// `x - 3` on the stack, the offset is 3 and arg becomes `x`, so entry 0 compares against 3
        /// and entry 2 against 5. Every destination must already have a label in
        /// _InstructionLabels, or the dictionary lookup throws.
        /// </summary>
        private void ProcessInlineSwitch(Instruction instruction) {
            List<Instruction> destinations = instruction.Data as List<Instruction>;
            // A missing or empty table returns before popping, so the switch value stays on the
            // stack.
            if(destinations == null || destinations.Count == 0)
                return;
            Expression arg = _DataFlowStack.Pop();
            int offset = 0;
            BinaryOperatorExpression binaryExpression = arg as BinaryOperatorExpression;
            // A subtraction at the top of the switch value is folded into the case constants so
            // that the conditions compare the original operand.
            if(binaryExpression != null && binaryExpression.BinaryOperator == BinaryOperatorType.Subtract) {
                object o = GetSwitchOffsetValue(binaryExpression.RightSide);
                // Convert.ToInt32 throws on values that cannot be converted or that overflow
                // Int32; the offset then stays 0.
                try {
                    offset = Convert.ToInt32(o);
                } catch {
                    offset = 0;
                }
                arg = binaryExpression.LeftSide;
            }
            for(int i = 0; i < destinations.Count; i++) {
                Instruction destination = destinations[i];
                if(destination == null)
                    continue;
                // The constant is passed through ConvertToElementReferenceIfNeeded together with
                // arg, so its final form depends on arg.
                Expression pos = GetPrimitiveExpression(i + offset, PrimitiveType.Int32);
                pos = ConvertToElementReferenceIfNeeded(arg, pos);
                Expression condition = new RelationalOperation(arg, RelationalOperator.ValueEquality, pos);
                If ifStatement = new If();
                ifStatement.Condition = condition;
                string label = _InstructionLabels[destination].Name;
                Goto gotoExpression = new Goto();
                gotoExpression.Label = label;
                ifStatement.AddNode(gotoExpression);
                AddStatement(ifStatement);
            }
        }
        /// <summary>
        /// Pops the thrown value and emits it as a throw statement.
        /// </summary>
        private void ProcessThrow() {
            Throw throwStatement = new Throw();
            throwStatement.Expression = _DataFlowStack.Pop();
            AddStatement(throwStatement);
        }
        /// <summary>
        /// Handles a value that is discarded from the stack. A method call becomes a call
        /// statement. An empty stack, a plain reference to a Variable declaration, or an expression
        /// whose type cannot be resolved produces nothing. Any other expression is stored in a
        /// freshly named local so that its evaluation still appears in the output.
        /// </summary>
        private void ProcessExpressionToStatement() {
            Expression expression = _DataFlowStack.Count > 0 ? _DataFlowStack.Pop() : null;
            MethodCallExpression methodCall = expression as MethodCallExpression;
            if(methodCall != null) {
                AddStatement(MethodCall.FromMethodCallExpression(methodCall));
                return;
            }
            if(expression == null) {
                return;
            }
            // A bare variable reference is dropped without emitting any statement.
            if(_Cache.GetDeclaration(expression) is Variable) {
                return;
            }
            ITypeInfo resultExpressionType = GetExpressionTypeInfo(expression);
            if(resultExpressionType == null)
                return;
            InitializedUnusedVariable initVar = new InitializedUnusedVariable(GetLocalVarName());
            if (resultExpressionType != null)
                initVar.SetMemberTypeReference(GetTypeReference(resultExpressionType));
            initVar.Expression = expression;
            // The generated local is registered in _Variables next to the other locals this
            // processor creates.
            _Variables.Add(initVar);
            AddStatement(initVar);
        }
        /// <summary>
        /// Pushes `Length`, qualified with the popped array expression when the stack is non-empty,
        /// and types it as Int32.
        /// </summary>
        private void ProcessArrayLength() {
            ElementReferenceExpression lenReference = new ElementReferenceExpression("Length");
            if(_DataFlowStack.Count > 0) {
                lenReference = lenReference.CreateQualifiedElementReference();
                lenReference.Qualifier = _DataFlowStack.Pop();
            }
            PushExpression(lenReference, GetCoreType(STR_SystemInt32));
            ITypeInfo mithInfoArray = GetCoreType(STR_SystemArray);
            if(mithInfoArray == null)
                return;
            // When System.Array resolves, the reference is linked in the cache to its Length
            // property; otherwise it stays pushed without a declaration.
            IPropertyInfo prop = mithInfoArray.FindProperty(property => property.Name == "Length");
            if(prop != null)
                Cache.Add(lenReference, prop);
        }
        private void ProcessGetArrayElement() {
            // The index pops first because the array expression was pushed before it.
            Expression index = _DataFlowStack.Pop();
            Expression arrayExpression = _DataFlowStack.Pop();
            IndexerExpression indexer = new IndexerExpression(arrayExpression);
            indexer.AddArgument(index);
            ITypeInfo elementType = GetExpressionTypeInfo(arrayExpression);
            PushExpression(indexer, elementType);
        }
        /// <summary>
        /// Emits `field = value` for the field named by the instruction. Nothing is popped when the
        /// field cannot be resolved. A null value or null field reference ends the method without a
        /// statement, even after the pop.
        /// </summary>
        private void ProcessFieldAssignment(Instruction instruction) {
            IFieldInfo field = GetFieldFromInstructionArgument(instruction);
            if(field == null)
                return;
            // The value is popped with the field's type as the expected type.
            Expression rightSidePart = PopExpression(field.Type);
            ElementReferenceExpression leftSidePart = GetFieldReference(field);
            if(rightSidePart == null || leftSidePart == null)
                return;
            Statement assignment = CreateAssigment(leftSidePart, rightSidePart);
            AddStatement(assignment);
        }
        private void ProcessAdressOfExpression(Instruction instruction) {
            // A one-byte argument is the local index itself. A longer argument is read as a UInt16
            // from its first two bytes, so {5} gives index 5.
            int index = instruction.RawArgument.Length == 1 ? instruction.RawArgument[0] : BitConverter.ToUInt16(instruction.RawArgument, 0);
            ElementReferenceExpression variable = GetLocalVariableReference(index);
            // Locals of nullable type are pushed as plain references; all other locals are wrapped
            // in an address-of expression.
            Expression expression = MetaDataHelper.IsNullable(GetExpressionTypeInfo(variable)) ? (Expression)variable : new AddressOfExpression(variable);
            _DataFlowStack.Push(expression);
        }
        /// <summary>
        /// Clones an element and keeps the processor's bookkeeping consistent. A cloned
        /// InitializedUnusedVariable is added to _Variables, and cache declarations are copied node
        /// by node onto the clone.
        /// </summary>
        public LanguageElement SmartClone(LanguageElement element) {
            LanguageElement result = null;
            result = element.Clone() as LanguageElement;
            if(element is InitializedUnusedVariable) {
                InitializedUnusedVariable variable = result as InitializedUnusedVariable;
                _Variables.Add(variable);
            }
            CacheSync(element, result);
            return result;
        }
        /// <summary>
        /// Walks the old and new trees in parallel. The expression-level overload copies the
        /// declaration for expression nodes, and the collection overload then recurses into the
        /// children pairwise.
        /// </summary>
        public void CacheSync(IElement oldElement, IElement newElement) {
            if(oldElement == null || newElement == null)
                return;
            Expression oldExpression = oldElement as Expression;
            Expression newExpression = newElement as Expression;
            CacheSync(oldExpression, newExpression);
            CacheSync(oldElement.Children, newElement.Children);
        }
        private void CacheSync(Expression oldExpression, Expression newExpression) {
            if(oldExpression == null || newExpression == null)
                return;
            _Cache.Add(newExpression, _Cache.GetDeclaration(oldExpression));
        }
        private void CacheSync(IElementCollection oldElements, IElementCollection newElements) {
            // If the child counts differ, pairing by index cannot be relied on, so this level and
            // everything beneath it are left without copied entries.
            if(oldElements == null || newElements == null || oldElements.Count != newElements.Count)
                return;
            for(int i = 0; i < oldElements.Count; i++) {
                CacheSync(oldElements[i], newElements[i]);
            }
        }
        /// <summary>
        /// Peek leaves the original in place and a clone is pushed, so each of the two stack
        /// entries is a separate node with its own cache entries.
        /// </summary>
        private void DuplicateTopStackItem() {
            Expression item = _DataFlowStack.Peek();
            _DataFlowStack.Push(SmartClone(item) as Expression);
        }
        /// <summary>
        /// At an instruction where exception blocks start, appends one ExceptionBlockLabel per
        /// block to _Result. For blocks with a local index of zero or more, it also pushes a
        /// reference to that local; a negative index pushes nothing.
        /// </summary>
        private void AddExceptionBlockLabelIfNeeded(Instruction instruction) {
            if(!_ExceptionBlocks.ContainsKey(instruction))
                return;
            ExceptionBlockInfoList infoList = _ExceptionBlocks[instruction];
            if(infoList == null)
                return;
            foreach(ExceptionBlockInfo info in infoList) {
                ExceptionBlockLabel exceptionLabel = new ExceptionBlockLabel();
                _Result.Add(exceptionLabel);
                exceptionLabel.ExceptionBlockInfo = info;
                int localVariableIndex = info.LocalVariableIndex;
                if(localVariableIndex >= 0)
                    _DataFlowStack.Push(GetLocalVariableReference(localVariableIndex));
            }
        }
        /// <summary>
        /// Represents the variable-argument list as the `__arglist` keyword reference.
        /// </summary>
        private void ProcessArgList() {
            _DataFlowStack.Push(new ElementReferenceExpression("__arglist"));
        }
        /// <summary>
        /// Wraps the popped operand in a `__makeref(...)` call and pushes it without a recorded
        /// type.
        /// </summary>
        private void ProcessMakeref() {
            MethodReferenceExpression method = new MethodReferenceExpression("__makeref");
            Expression arg = _DataFlowStack.Pop();
            MethodCallExpression call = new MethodCallExpression(method);
            call.AddArgument(arg);
            _DataFlowStack.Push(call);
        }
        /// <summary>
        /// Anything other than a simple reference or a literal is parenthesized so that precedence
        /// survives: negating `a + b` yields `-(a + b)`, not `-a + b`. The result keeps the
        /// operand's type.
        /// </summary>
        private void ProcessNegation() {
            Expression operand = _DataFlowStack.Pop();
            ITypeInfo operandType = GetExpressionTypeInfo(operand);
            if(!(operand is ElementReferenceExpression) && !(operand is PrimitiveExpression))
                operand = new ParenthesizedExpression(operand);
            UnaryOperatorExpression expression = new UnaryOperatorExpression(operand);
            expression.UnaryOperator = UnaryOperatorType.Minus;
            PushExpression(expression, operandType);
        }
        /// <summary>
        /// Uses the same parenthesizing rule as negation, so inverting `a | b` yields `~(a | b)`;
        /// the result keeps the operand's type.
        /// </summary>
        private void ProcessBitwiseInversion() {
            Expression operand = _DataFlowStack.Pop();
            ITypeInfo operandType = GetExpressionTypeInfo(operand);
            if(!(operand is ElementReferenceExpression) && !(operand is PrimitiveExpression))
                operand = new ParenthesizedExpression(operand);
            UnaryOperatorExpression expression = new UnaryOperatorExpression(operand);
            expression.UnaryOperator = UnaryOperatorType.BitwiseNot;
            PushExpression(expression, operandType);
        }
        /// <summary>
        /// The value pops before the target, then the two are emitted as an assignment statement.
        /// </summary>
        private void ProcessValueTypeAssignment() {
            Expression rightSidePart = _DataFlowStack.Pop();
            Expression leftSidePart = _DataFlowStack.Pop();
            AddStatement(CreateAssigment(leftSidePart, rightSidePart));
        }
        /// <summary>
        /// Initializes the value-type target on the stack. A nullable type assigns `null`, a
        /// generic parameter assigns `default(T)`, and any other type assigns `new T()`. If the
        /// type or its reference cannot be resolved, the method returns without popping the target.
        /// </summary>
        private void ProcessValueTypeInitialization(Instruction instruction) {
            ITypeInfo valueTypeInfo = instruction.Argument as ITypeInfo;
            if(valueTypeInfo == null)
                return;
            TypeReferenceExpression valueTypeReference = GetTypeReference(valueTypeInfo);
            if(valueTypeReference == null)
                return;
            if(valueTypeReference.IsNullable) {
                PrimitiveExpression nullExpression = GetPrimitiveExpression(null, PrimitiveType.Null);
                nullExpression.Name = "null";
                AddStatement(CreateAssigment(_DataFlowStack.Pop(), nullExpression));
                return;
            }
            Expression expression = null;
            if(valueTypeInfo.IsGenericParameter) {
                expression = new DefaultValueExpression(valueTypeReference);
            } else {
                expression = new ObjectCreationExpression(valueTypeReference);
            }
            AddExpressionTypeInfo(expression, valueTypeInfo);
            Expression arg = _DataFlowStack.Pop();
            AddStatement(CreateAssigment(arg, expression));
        }
        /// <summary>
        /// Builds a stackalloc array of Byte whose length is the popped size expression. The
        /// element type is always Byte, whatever was allocated.
        /// </summary>
        private void ProcessUnmanagedArrayCreation() {
            Expression size = _DataFlowStack.Pop();
            ITypeInfo sizeType = GetCoreType("System.Byte");
            TypeReferenceExpression typeReference = GetTypeReference(sizeType);
            ExpressionCollection sizeExpressions = new ExpressionCollection();
            sizeExpressions.Add(size);
            ArrayCreateExpression expression = new ArrayCreateExpression(typeReference, sizeExpressions);
            expression.IsStackAlloc = true;
            _DataFlowStack.Push(expression);
        }
        /// <summary>
        /// Returns null for a null target or an unresolvable type. Casting zero to System.IntPtr
        /// becomes a reference to IntPtr.Zero. Languages other than Visual Basic get a plain cast.
        /// Visual Basic picks a conversion keyword by the type's full name, for example Int32 gives
        /// `CInt(x)`, and falls back to CType for every other type.
        /// </summary>
        private Expression CreateTypeCastExpression(ITypeInfo type, Expression typeCastTarget) {
            if(typeCastTarget == null)
                return null;
            TypeReferenceExpression typeExpression;
            if(type.FullName == "System.IntPtr" && IsZeroExpression(typeCastTarget)) {
                IFieldInfo zeroField = type.FindField(field => field.Name == "Zero");
                return GetFieldReference(zeroField);
            } else {
                typeExpression = GetTypeReference(type);
            }
            if(typeExpression == null)
                return null;
            if(_LanguageID != ParserLanguageID.VisualBasic) {
                return new TypeCastExpression(typeExpression, typeCastTarget);
            } else {
                switch(type.FullName) {
                    case STR_SystemBoolean:
                        return new CastTargetExpression(typeExpression, typeCastTarget) { CastKeyword = "CBool" };
                    case "System.Byte":
                        return new CastTargetExpression(typeExpression, typeCastTarget) { CastKeyword = "CByte" };
                    case "System.Char":
                        return new CastTargetExpression(typeExpression, typeCastTarget) { CastKeyword = "CChar" };
                    case "System.DateTime":
                        return new CastTargetExpression(typeExpression, typeCastTarget) { CastKeyword = "CDate" };
                    case "System.Double":
                        return new CastTargetExpression(typeExpression, typeCastTarget) { CastKeyword = "CDbl" };
                    case "System.Decimal":
                        return new CastTargetExpression(typeExpression, typeCastTarget) { CastKeyword = "CDec" };
                    case STR_SystemInt32:
                        return new CastTargetExpression(typeExpression, typeCastTarget) { CastKeyword = "CInt" };
                    case "System.Int64":
                        return new CastTargetExpression(typeExpression, typeCastTarget) { CastKeyword = "CLng" };
                    case "System.Object":
                        return new CastTargetExpression(typeExpression, typeCastTarget) { CastKeyword = "CObj" };
                    case "System.Int16":
                        return new CastTargetExpression(typeExpression, typeCastTarget) { CastKeyword = "CShort" };
                    case "System.Single":
                        return new CastTargetExpression(typeExpression, typeCastTarget) { CastKeyword = "CSng" };
                    case STR_SystemString:
                        return new CastTargetExpression(typeExpression, typeCastTarget) { CastKeyword = "CStr" };
                    default:
                        return new CTypeExpression(typeExpression, typeCastTarget);
                }
            }
        }
        /// <summary>
        /// Casts the popped value to the instruction's type and pushes the cast with that type; an
        /// unresolved type leaves the stack untouched.
        /// </summary>
        private void ProcessUnboxAny(Instruction instruction) {
            ITypeInfo type = instruction.Argument as ITypeInfo;
            if(type == null)
                return;
            Expression stackTopArg = _DataFlowStack.Pop();
            Expression castExpression = CreateTypeCastExpression(type, stackTopArg);
            PushExpression(castExpression, type);
        }
        private void ProcessLeave(Instruction instruction) {
            // The leave statement is appended to _Result directly rather than through
            // AddStatement.
            LeaveGoto leaveStatement = GetLeaveStatement(instruction);
            _Result.Add(leaveStatement);
        }
        /// <summary>
        /// No boxing node is created. The popped value passes through
        /// ConvertToElementReferenceIfNeeded with the box type and is pushed back, so boxing stays
        /// implicit in the output.
        /// </summary>
        private void ProcessBoxingOperation(Instruction instruction) {
            ITypeInfo typeInfo = instruction.Argument as ITypeInfo;
            if(typeInfo == null)
                return;
            Expression arg = _DataFlowStack.Pop();
            arg = ConvertToElementReferenceIfNeeded(typeInfo, arg);
            _DataFlowStack.Push(arg);
        }
        /// <summary>
        /// Pushes `sizeof(T)` for the instruction's type. Nothing is pushed when the type or its
        /// reference cannot be resolved.
        /// </summary>
        private void ProcessSizeOf(Instruction instruction) {
            ITypeInfo typeInfo = instruction.Argument as ITypeInfo;
            if(typeInfo == null)
                return;
            TypeReferenceExpression typeReference = GetTypeReference(typeInfo);
            if(typeReference == null)
                return;
            _DataFlowStack.Push(new SizeOfExpression(typeReference));
        }
    }
}
