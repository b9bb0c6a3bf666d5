using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.MetaData.Signatures;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using System.Reflection;

namespace DevExpress.ZenmeRix.Decompiler {
  public partial class InstructionProcessor {
    /// <summary>
    /// Walks a snapshot of _Result and substitutes each temp assignment's value wherever that temp
    /// is used inside the call arguments. The temp's declaration and its assignment are then
    /// deleted. It stops at the first assignment whose target is not a plain unqualified reference
    /// to a Variable. It also stops when nothing has been inlined so far.
    /// </summary>
    void InlineTempVariablesFromResult(ExpressionCollection arguments) {
      LanguageElementCollection statementsToDelete = new LanguageElementCollection();
      // Iterates over a copy because the loop body removes items from _Result.
      foreach (LanguageElement element in _Result.Cast<LanguageElement>().ToList()) {
        Assignment assignment = element as Assignment;
        if(assignment != null) {
          ElementReferenceExpression target = assignment.LeftSide as ElementReferenceExpression;
          if(target == null || target is QualifiedElementReference)
            return;
          Variable variable = _Cache.GetDeclaration(target) as Variable;
          if(variable == null)
            return;
          // The assignment's own target counts among the variable's references, so it is dropped
          // to leave only the uses.
          ExpressionList references = _Cache.GetReferences(variable);
          references.Remove(target);
          foreach (Expression reference in references) {
            for (int i = 0; i < arguments.Count; i++) {
              // A use that is a whole argument replaces the slot directly, while a use nested
              // inside an argument is swapped in its parent node.
              if(reference == arguments[i]) {
                arguments[i] = assignment.Expression;
                statementsToDelete.Add(assignment);
              }
              else if(reference.IsParentedBy(arguments[i])) {
                if(reference.IsDetailNode)
                  reference.Parent.ReplaceDetailNode(reference, assignment.Expression);
                else 
                  reference.Parent.ReplaceNode(reference, assignment.Expression);
                statementsToDelete.Add(assignment);
              }
            }
          }
          // statementsToDelete is shared across iterations, so once any inlining has happened this
          // check no longer stops the loop.
          if(statementsToDelete.Count == 0)
            return;
          _Result.Remove(variable);
          foreach (LanguageElement element2 in statementsToDelete) {
            _Result.Remove(element2);
          }
        }
      }
    }

    private void ProcessConstructorInitializer(IMethodInfo methodInfo, ExpressionCollection arguments) {
      // Discards the top stack entry; the initializer syntax takes no receiver expression.
      _DataFlowStack.Pop();
      ConstructorInitializer initializer = new ConstructorInitializer();
      if(methodInfo.ParentType == _MethodInfo.ParentType) {
        initializer.Target = InitializerTarget.This;
        initializer.Name = "this"; // Note: we must set the Name because there are checks for it around for the decompilation
      }
      else {
        initializer.Target = InitializerTarget.Base;
        initializer.Name = "base"; // Note: we must set the Name because there are checks for it around for the decompilation
      }
      InlineTempVariablesFromResult(arguments);
      // Arguments are stored last first, so iterating downward adds them in source order.
      for (int i = arguments.Count - 1; i >= 0; i--) {
        initializer.AddArgument(arguments[i]);
      }
      _Result.Add(initializer);
    }
    static bool IsConvertionOperator(IMethodInfo methodInfo) {
      return methodInfo != null && (methodInfo.Name == STR_Op_Implicit || methodInfo.Name == STR_Op_Explicit);
    }
    /// <summary>
    /// An explicit operator becomes a visible cast to its return type. An implicit one is dropped
    /// and its single operand is pushed unchanged, since C# applies it silently.
    /// </summary>
    private void ProcessConvertionOperator(IMethodInfo methodInfo, ExpressionCollection arguments) {
      if(methodInfo.Name == STR_Op_Explicit) {
        Expression target = CreateTypeCastExpression(methodInfo.ReturnType, arguments[0]);
        _DataFlowStack.Push(target);
      }
      else {
        _DataFlowStack.Push(arguments[0]);
      }
    }
    /// <summary>
    /// Recognizes System.Type.GetTypeFromHandle from mscorlib, the call that typeof(T) compiles to.
    /// </summary>
    static bool IsTypeOfOperator(IMethodInfo methodInfo) {
      if(methodInfo == null || methodInfo.Name != "GetTypeFromHandle")
        return false;
      Debug.Assert(methodInfo.IsStatic);
      IAssemblyInfo item = methodInfo.Assembly;
      if(item == null || item.Name != STR_Mscorlib)
        return false;
      ITypeInfo parent = methodInfo.ParentType;
      return parent != null && parent.FullName == "System.Type";
    }
    /// <summary>
    /// Rewrites an event add or remove accessor call as `source.Event += handler` or `source.Event
    /// -= handler`, using the first event attached to the accessor.
    /// </summary>
    private void ProcessEventMethod(IMethodInfo methodInfo, ExpressionCollection arguments, Expression source) {
      AssignmentExpression assignment = new AssignmentExpression();   
      assignment.AssignmentOperator = methodInfo.IsEventAddOn ? AssignmentOperatorType.PlusEquals : AssignmentOperatorType.MinusEquals;
      assignment.LeftSide = new QualifiedElementReference(source, methodInfo.Events[0].Name, SourceRange.Empty);
      assignment.RightSide = arguments[0];
      _Result.Add(Assignment.FromAssignmentExpression(assignment));
    }
    private bool IsEventMethod(IMethodInfo methodInfo) {
      return methodInfo != null && (methodInfo.IsEventAddOn || methodInfo.IsEventRemoveOn);
    }
    /// <summary>
    /// Delegate Invoke calls are emitted by calling the delegate expression itself, so `d(x)`
    /// appears instead of `d.Invoke(x)`.
    /// </summary>
    private bool IsDelegateInvoke(IMethodInfo methodInfo) {
      return methodInfo.Name == "Invoke" && methodInfo.ParentType.IsDelegate;
    }
    /// <summary>
    /// A call with no return type or a System.Void return type cannot be used as a value, so it
    /// becomes a statement. Otherwise the call expression is pushed with its return type for later
    /// instructions to consume.
    /// </summary>
    private void ProcessSimpleMethodCall(Expression qualifier, ExpressionCollection arguments, ITypeInfo returnType) {
      if(returnType == null || returnType.FullName == "System.Void") {
        MethodCall methodCall = new MethodCall(qualifier);
        for (int i = arguments.Count - 1; i >= 0; i--) {
          methodCall.AddArgument(arguments[i]);
        }
        AddStatement(methodCall);
      }
      else {
        MethodCallExpression expression = new MethodCallExpression(qualifier);
        for (int i = arguments.Count - 1; i >= 0; i--) {
          expression.AddArgument(arguments[i]);
        }
        PushExpression(expression, returnType);
      }
    }
    /// <summary>
    /// The extension method's first parameter is the last entry in arguments. It becomes the
    /// qualifier and is removed, so `Ext(x, y)` is shown as `x.Ext(y)`.
    /// </summary>
    private void ProcessExtensionMethodCall(IMethodInfo methodInfo, ExpressionCollection arguments) {
      int qualifierIndex = arguments.Count - 1;
      Expression qualifier = arguments[qualifierIndex];
      // Parenthesizing keeps a compound receiver such as a cast or binary expression bound as a
      // whole before the member access.
      qualifier = ParenthesizeExpressionIfNeeded(qualifier);
      MethodReferenceExpression method = new MethodReferenceExpression(qualifier, methodInfo.Name);
      AddTypeArguments(method, methodInfo);
      AddExpressionTypeInfo(method, methodInfo.ReturnType);
      _Cache.Add(method, methodInfo);
      arguments.RemoveAt(qualifierIndex);
      ProcessSimpleMethodCall(method, arguments, methodInfo.ReturnType);
    }
    /// <summary>
    /// Handles the runtime `Get` method of a multi-dimensional array by turning it into indexer
    /// syntax. It returns false, leaving the stack untouched, unless the rank, stack depth and
    /// cached array type all match.
    /// </summary>
    bool TryToProcessArrayElementGetterCall(IMemberRefInfo info) {
      if(info == null || info.Name != "Get")
        return false;
      ITypeInfo parentType = GetMemberRefParentType(info);
      if(parentType == null || !parentType.IsArray)
        return false;
      IMethodSignature signature = info.Signature as IMethodSignature;
      if(signature == null)
        return false;
      // Each parameter of Get is one index, so the parameter count is the array rank.
      int rank = signature.Parameters.Length;
      if(_DataFlowStack.Count < rank + 1)
        return false;
      // expressions[rank] is the entry just beneath the indices, the same one popped last below.
      // For `a[i, j]` the stack holds a, i, j, expressions is [j, i, a], and expressions[2] is a.
      Expression[] expressions = _DataFlowStack.ToArray();
      IArrayTypeInfo arrayInfo = _TypesCache[expressions[rank]] as IArrayTypeInfo;
      if(arrayInfo == null || arrayInfo.Rank != rank || parentType.FullyQualifiedName != arrayInfo.FullyQualifiedName)
        return false;
      ExpressionCollection indices = new ExpressionCollection();
      // Indices come off the stack last first; inserting at 0 restores order, so j then i yields
      // [i, j].
      for (int i = 0; i < rank; i++) {
        indices.Insert(0, _DataFlowStack.Pop());
      }
      IndexerExpression expression = new IndexerExpression(_DataFlowStack.Pop());
      expression.AddArguments(indices);
      PushExpression(expression, signature.ReturnType.Type);
      return true;
    }
    /// <summary>
    /// Dispatches one call or newobj instruction. The order of the checks decides which C# form
    /// wins when several could apply.
    /// </summary>
    private void ProcessMethodCall(Instruction instruction) {
      IMethodInfo methodInfo = GetMethodInfo(instruction.Argument);
      // An unresolved method may still be an array accessor described only by a member reference.
      if(methodInfo == null) {
       if(TryToProcessArrayElementGetterCall(instruction.Argument as IMemberRefInfo))
          return;
      }
      IMemberRefInfo memberRefInfo = instruction.Argument as IMemberRefInfo;
      string methodName = string.Empty;
      ITypeInfo returnType = null;
      if(methodInfo != null) {
        methodName = methodInfo.Name;
        returnType = methodInfo.ReturnType;
      }
      else if(memberRefInfo != null) {
        methodName = memberRefInfo.Name;
        IMethodSignature signature = memberRefInfo.Signature as IMethodSignature;
        returnType = signature != null && signature.ReturnType != null ? signature.ReturnType.Type : null;
      }
      // When the method is a method-reference creation and arguments exist, only arguments[0] is
      // pushed, typed as the method's parent type.
      bool isMethodReferenceCreation = IsMethodReferenceCreation(methodInfo);
      ExpressionCollection arguments = methodInfo == null ? GetArgumentsFromMethodRef(memberRefInfo) : GetArguments(methodInfo, isMethodReferenceCreation);
      if(arguments == null)
        return;
      int argumentCount = arguments.Count;
      if(isMethodReferenceCreation && argumentCount > 0) {
        PushExpression(arguments[0], methodInfo.ParentType);
        return;
      }
      // If the concatenation cannot be rebuilt as a + expression, processing falls through and the
      // call is emitted normally.
      if(IsStringConcatMethodCall(methodInfo)) {
        BinaryOperatorExpression expression = TryProcessStringConcatenation(methodInfo, arguments);
        if(expression != null) {
          PushExpression(expression, methodInfo.ReturnType);
          return;
        }
      }
      bool isConstructorCall = IsConstructorCall(methodInfo);
      if(IsConstructorInitializer(instruction, isConstructorCall)) {
        ProcessConstructorInitializer(methodInfo, arguments);
        return;
      }
      OperatorType operatorType = OperatorType.None;
      // Operands are stored last first, so arguments[1] is the left operand and arguments[0] the
      // right.
      if(argumentCount == 2 && IsOverloadedBinaryOperatorCall(methodInfo, out operatorType)) {
        BinaryOperatorExpression expression = CSharpOperatorHelper.GetBinaryOperator(arguments[1], operatorType, arguments[0]);
        PushExpression(expression, methodInfo.ReturnType);
        return;
      }
      if(instruction.InstructionType == InstructionType.Newobj || isConstructorCall) {
        ITypeInfo methodRef;
        if(methodInfo != null)
          methodRef = methodInfo.ParentType; 
        else
          methodRef = memberRefInfo != null ? memberRefInfo.Parent as ITypeInfo : null; 
        if(methodRef == null)
          return;
        TypeReferenceExpression typeRef = GetTypeReference(methodRef);
        // Nullable types are excluded here because `new T?(x)` is shown as just x below.
        if(!typeRef.IsNullable) {
          ObjectCreationExpression objectCreation = new ObjectCreationExpression(typeRef);
          for (int i = argumentCount - 1; i >= 0; i--) {
            objectCreation.AddArgument(arguments[i]);
          }
          AddExpressionTypeInfo(objectCreation, returnType);
          // A constructor called with plain `call` on the address of a value-type location
          // initializes that location in place. Unless a stobj follows, this is rendered as
          // `location = new T(...)` rather than a pushed expression.
          if(isConstructorCall && instruction.InstructionType != InstructionType.Newobj && _DataFlowStack.Count > 0 && IsAddressOfValueTypeExpression(_DataFlowStack.Peek()) && !NextInstructionIsStObj(instruction)) {
            AddressOfExpression addressOf = _DataFlowStack.Pop() as AddressOfExpression;
            AddStatement(CreateAssigment(addressOf.Expression, objectCreation));
          }
          else {
            _DataFlowStack.Push(objectCreation);
            Cache.Add(objectCreation, methodInfo == null ? (IMetaDataInfo)memberRefInfo : methodInfo);
          }
          return;
        }
        else {
          // A one-argument Nullable constructor is rendered as its argument, converted to the
          // underlying type, and typed as the nullable type. Other Nullable cases fall through to
          // the plain call path.
          if(arguments.Count == 1) {
            Expression source = ConvertToElementReferenceIfNeeded(methodRef.GenericArguments[0], arguments[0]);
            PushExpression(source, methodRef);
            return;
          }
        }
      }
      // The last argument tells GetSource whether the opcode is `call` rather than `callvirt`.
      Expression qualifier = GetSource(methodInfo == null ? (IMetaDataInfo)memberRefInfo : methodInfo, false, instruction.InstructionType == InstructionType.Call);
      if(methodInfo != null) {
        // An extension method builds its own receiver from the arguments, so the computed
        // qualifier is ignored.
        if(methodInfo.IsExtensionMethod) {
          ProcessExtensionMethodCall(methodInfo, arguments);
          return;
        }

        if(IsDelegateInvoke(methodInfo)) {
          ProcessSimpleMethodCall(qualifier, arguments, methodInfo.ReturnType);
          return;
        }

        if(IsConvertionOperator(methodInfo)) {
          ProcessConvertionOperator(methodInfo, arguments);
          return;
        }
        if(IsTypeOfOperator(methodInfo)) {
          _DataFlowStack.Push(new TypeOfExpression(arguments[0] as TypeReferenceExpression));
          return;
        }
        if(IsEventMethod(methodInfo)) {
          ProcessEventMethod(methodInfo, arguments, qualifier);
          return;
        }
        if(methodInfo.IsPropertyGetter) {
          ProcessPropertyGetter(methodInfo, qualifier, arguments);
          return;
        }
        if(methodInfo.IsPropertySetter) {
          ProcessPropertySetter(methodInfo, qualifier, arguments);
          return;
        }
      }

      // Without parentheses, `(T)x.M()` would apply the cast to the call result instead of to x.
      if(qualifier != null && qualifier.ElementType == LanguageElementType.CastExpression) {
        qualifier = ParenthesizeExpression(qualifier);
      }
      // Fallback for any other call: a named method reference with generic type arguments and type
      // info, recorded in _Cache for later lookups.
      MethodReferenceExpression methodReference = new MethodReferenceExpression(qualifier, methodName);
      AddTypeArguments(methodReference, methodInfo == null ? null : methodInfo);
      AddExpressionTypeInfo(methodReference, returnType);
      _Cache.Add(methodReference, methodInfo == null ? (IMetaDataInfo)memberRefInfo : methodInfo);
      ProcessSimpleMethodCall(methodReference, arguments, returnType);
    }

    /// <summary>
    /// Linear search that returns the first variable with the given name, or null if none matches.
    /// </summary>
    private Variable GetVariable(string name) {
      for (int i = 0; i < _Variables.Count; i++) {
        if(_Variables[i].Name == name)
          return _Variables[i];
      }
      return null;
    }
    /// <summary>
    /// Indices past the last parameter map to the last parameter. With three parameters, i = 5
    /// returns parameters[2]. Null is returned when there are no parameters.
    /// </summary>
    private IParameterInfo GetParameterForArgument(int i, IParameterInfo[] parameters) {
      if(parameters == null || parameters.Length == 0)
        return null;
      if(i >= parameters.Length)
        return parameters[parameters.Length - 1];
      return parameters[i];
    }

    /// <summary>
    /// Creates a single-dimension array whose length is popped as an Int32 expression; the
    /// instruction argument is the element type.
    /// </summary>
    private void ProcessArrayCreateExpression(Instruction instruction) {
      ITypeInfo type = instruction.Argument as ITypeInfo;
      if(type == null)
        return;
      TypeReferenceExpression targetType = GetTypeReference(type);
      Expression expression = PopExpression(GetCoreType(STR_SystemInt32));
      ExpressionCollection dimensions = new ExpressionCollection();
      dimensions.Add(expression);
      ArrayCreateExpression arrayCreation = new ArrayCreateExpression(targetType, dimensions);
      _DataFlowStack.Push(arrayCreation);
    }
    int GetArrayElementAssignmentIndex(Assignment assignment, Expression arrayExpression) {
      Expression value;
      return GetArrayElementAssignmentIndex(assignment, arrayExpression, out value);
    }
    /// <summary>
    /// Returns the constant first index of an `array[k] = value` assignment whose target resolves
    /// to the same declaration as arrayExpression. It returns -1 for any other shape, a
    /// non-primitive index, or a value Convert.ToInt32 rejects.
    /// </summary>
    int GetArrayElementAssignmentIndex(Assignment assignment, Expression arrayExpression, out Expression value) {
      value = null;
      if(assignment == null || arrayExpression == null)
        return -1;
      // value is set before the indexer checks, so it can be non-null even when -1 is returned.
      value = assignment.Expression;
      IndexerExpression indexer = assignment.LeftSide as IndexerExpression;
      if(indexer == null)
        return -1;
      Expression qualifier = indexer.Qualifier;
      if(qualifier == null || _Cache.GetDeclaration(qualifier) != _Cache.GetDeclaration(arrayExpression))
        return -1;
      if(indexer.Arguments == null || indexer.Arguments.Count == 0)
        return -1;
      IPrimitiveExpression argument = indexer.Arguments[0] as IPrimitiveExpression;
      try {
        return argument != null ? Convert.ToInt32(argument.Value) : -1;
      } catch {
        return -1;
      }
    }
    /// <summary>
    /// Pops value, index and array in reverse push order, builds `array[index] = value`, and tries
    /// to fold it into an initializer on the array's creation.
    /// </summary>
    private void ProcessArrayElementAssigment(Instruction instruction) {
      Expression value = PopExpression(GetTypeFromInstruction(instruction));
      Expression index = _DataFlowStack.Pop();
      Expression expr = _DataFlowStack.Pop();
      ITypeInfo type = GetExpressionTypeInfo(expr);
      if(type != null && type.IsArray && type.HasElementType) {
        value = ConvertToElementReferenceIfNeeded(type.ElementType, value);
      }
      IndexerExpression indexer = new IndexerExpression(expr);
      indexer.AddArgument(index);
      Assignment assignment = Assignment.FromAssignmentExpression(new AssignmentExpression(indexer, "=", value));

      // Folding is attempted only when the index is a constant and the array target resolves to a
      // declaration.
      int startingIndex;
      if((startingIndex = GetArrayElementAssignmentIndex(assignment, expr)) >= 0) {
        int itemValueIndex = startingIndex;

        ExpressionCollection values = new ExpressionCollection();
        values.Add(value);

        // Walks backwards over consecutive assignments whose indices descend by one. When index 0
        // is reached, the statement before it must be `array = new T[n]` with n - 1 equal to the
        // new element's index, meaning every slot is filled. For `a = new int[3]; a[0] = 1; a[1] =
        // 2;` followed by `a[2] = 3`, values grows to {1, 2, 3}. The creation gets that
        // initializer and the two element statements are removed.
        for (int i = _Result.Count - 1; i >= 0; i--) {
          Assignment existentAssignment = _Result[i] as Assignment;
          if(existentAssignment == null)
            break;

          // startingIndex reaches 0 only after the loop has collected all earlier elements, or at
          // the start when the element stored is index 0.
          if(startingIndex == 0) {
            ArrayCreateExpression arrayCreation = existentAssignment.Expression as ArrayCreateExpression;
            if(arrayCreation == null || arrayCreation.Dimensions == null || arrayCreation.Dimensions.Count != 1 || _Cache.GetDeclaration(existentAssignment.LeftSide) != _Cache.GetDeclaration(expr))
              break;
            PrimitiveExpression expression = arrayCreation.Dimensions[0] as PrimitiveExpression;
            if(expression == null)
              break;
            int rank = -1;
            try {
              rank = Convert.ToInt32(expression.PrimitiveValue);
            } catch {
              break;
            }
            // A larger length means some slots were never assigned, so the stores stay as separate
            // statements.
            if(rank - 1 != itemValueIndex)
              break;
            ArrayInitializerExpression arrayInitializer = new ArrayInitializerExpression();
            foreach (Expression item in values) {
              arrayInitializer.AddInitializer(item);
            }
            arrayCreation.Initializer = arrayInitializer;
            // When the creation is the last statement, nothing follows it to remove.
            if(i != _Result.Count - 1) {
              _Result.RemoveFrom(i + 1);
            }
            return;
          }
          else {
            // A gap or mismatch in indices ends the search, and the new assignment is added
            // normally below.
            Expression itemValue;
            if(GetArrayElementAssignmentIndex(existentAssignment, expr, out itemValue) + 1 != startingIndex)
              break;
            values.Insert(0, itemValue);
            startingIndex--;
          }
        }
      }
      AddStatement(assignment);
    }

    /// <summary>
    /// Maps typed load, store, element-store and overflow-checked conversion opcodes to the core
    /// type they operate on. Native-size integer forms map to Int32 or UInt32. Any other opcode
    /// uses its type-token argument.
    /// </summary>
    private ITypeInfo GetTypeFromInstruction(Instruction instruction) {
      switch (instruction.InstructionType) {
        case InstructionType.Ldind_I1:
        case InstructionType.Stind_I1:
        case InstructionType.Conv_Ovf_I1_Un:
        case InstructionType.Stelem_I1:
        case InstructionType.Conv_Ovf_I1:
          return GetCoreType("System.SByte");

        case InstructionType.Ldind_I2:
        case InstructionType.Stind_I2:
        case InstructionType.Conv_Ovf_I2_Un:
        case InstructionType.Stelem_I2:
        case InstructionType.Conv_Ovf_I2:
          return GetCoreType("System.Int16");

        case InstructionType.Ldind_I4:
        case InstructionType.Ldind_I:
        case InstructionType.Stind_I4:
        case InstructionType.Conv_Ovf_I4_Un:
        case InstructionType.Conv_Ovf_I_Un:
        case InstructionType.Stelem_I4:
        case InstructionType.Conv_Ovf_I4:
        case InstructionType.Stind_I:
          return GetCoreType(STR_SystemInt32);

        case InstructionType.Ldind_I8:
        case InstructionType.Stind_I8:
        case InstructionType.Conv_Ovf_I8_Un:
        case InstructionType.Stelem_I8:
        case InstructionType.Conv_Ovf_I8:
          return GetCoreType("System.Int64");

        case InstructionType.Ldind_U1:
        case InstructionType.Conv_Ovf_U1_Un:
        case InstructionType.Conv_Ovf_U1:
          return GetCoreType("System.Byte");

        case InstructionType.Ldind_U2:
        case InstructionType.Conv_Ovf_U2_Un:
        case InstructionType.Conv_Ovf_U2:
          return GetCoreType("System.UInt16");

        case InstructionType.Ldind_U4:
        case InstructionType.Conv_Ovf_U4_Un:
        case InstructionType.Conv_Ovf_U_Un:
        case InstructionType.Conv_Ovf_U4:
          return GetCoreType("System.UInt32");

        case InstructionType.Conv_Ovf_U8_Un:
        case InstructionType.Conv_Ovf_U8:
          return GetCoreType("System.UInt64");

        case InstructionType.Ldind_R4:
        case InstructionType.Stind_R4:
        case InstructionType.Stelem_R4:
          return GetCoreType("System.Single");

        case InstructionType.Ldind_R8:
        case InstructionType.Stind_R8:
        case InstructionType.Stelem_R8:
          return GetCoreType("System.Double");

        case InstructionType.Ldind_Ref:
        case InstructionType.Stind_Ref:
          return GetCoreType("System.Object");

        default:
          return instruction.Argument as ITypeInfo;
      }
    }
    /// <summary>
    /// Does nothing when no type can be found, leaving the stack as it is.
    /// </summary>
    private void ProcessTypeCastExpression(Instruction instruction) {
      ITypeInfo type = GetTypeFromInstruction(instruction);
      if(type == null)
        return;
      Expression castExpression = null;
      // castclass gives a throwing cast `(T)x`; every other opcode routed here gives `x as T`.
      if(instruction.InstructionType == InstructionType.Castclass)
        castExpression = CreateTypeCastExpression(type, _DataFlowStack.Pop());
      else {
        TypeReferenceExpression typeRef = GetTypeReference(type);
        castExpression = new ConditionalTypeCast(_DataFlowStack.Pop(), typeRef);
      }
      PushExpression(castExpression, type);
    }

    /// <summary>
    /// Returns the constant behind a switch case expression: the value of an int literal, or the
    /// value of an enum field reached through a qualified reference. Any other expression yields
    /// null.
    /// </summary>
    private object GetSwitchOffsetValue(Expression expression) {
      PrimitiveExpression primitive = expression as PrimitiveExpression;
      if(primitive != null && primitive.PrimitiveType == DevExpress.CodeRush.StructuralParser.PrimitiveType.Int)
        return primitive.PrimitiveValue;
      QualifiedElementReference reference = expression as QualifiedElementReference;
      if(reference != null) {
        IFieldInfo field = Cache.GetDeclaration(reference) as IFieldInfo;
        if(field != null && field.ParentType != null && field.ParentType.IsEnum) {
          return field.Value;
        }
      }
      return null;
    }
  }
}
