using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.Decompiler {
	public partial class InstructionProcessor {
		string GetReferenceNameFromRawArg(Instruction instruction) {
			// Builds the name as "ref" followed by each raw element in hexadecimal with no
			// padding, so elements 26 and 5 give "ref1A5"; a missing instruction or raw argument
			// gives an empty string.
			if(instruction == null || instruction.RawArgument == null) return string.Empty;
			StringBuilder builder = new StringBuilder("ref");
			for(int index = 0; index < instruction.RawArgument.Length; index++) builder.Append(instruction.RawArgument[index].ToString("X"));
			return builder.ToString();
		}
		ElementReferenceExpression GetFieldReference(Instruction instruction) {
			ITypeInfo typeInfo;
			return GetFieldReference(instruction, out typeInfo);
		}
		/// <summary>
		/// typeInfo is set to null first so callers get null whenever the argument does not resolve
		/// to a field.
		/// </summary>
		ElementReferenceExpression GetFieldReference(Instruction instruction, out ITypeInfo typeInfo) {
			typeInfo = null;
			IFieldInfo fieldInfo = GetFieldFromInstructionArgument(instruction);
			if(fieldInfo == null) return null;
			typeInfo = fieldInfo.Type;
			return GetFieldReference(fieldInfo);
		}
		ElementReferenceExpression GetFieldReference(IFieldInfo fieldInfo) {
			ElementReferenceExpression fieldReference = new ElementReferenceExpression(fieldInfo.Name);
			ITypeInfo parentType = fieldInfo.ParentType;
			Expression qualifier = null;
			// A static field is qualified by its declaring type; an instance field consumes the
			// object expression already on the data-flow stack, so the object must have been
			// pushed before this runs.
			if(fieldInfo.IsStatic) {
				qualifier = GetTypeReference(parentType);
			} else {
				qualifier = _DataFlowStack.Pop();
			}
			qualifier = RemoveAdressOfIfNeeded(qualifier);
			fieldReference = fieldReference.CreateQualifiedElementReference();
			fieldReference.Qualifier = qualifier;
			// Recording the field lets _Cache.GetDeclaration map this expression back to the
			// field, which the anonymous-method matching below depends on.
			_Cache.Add(fieldReference, fieldInfo);
			IFieldSignature signature = fieldInfo.Signature;
			if(signature != null)
				AddExpressionTypeInfo(fieldReference, signature.Type);
			return fieldReference;
		}
		IFieldInfo GetFieldFromInstructionArgument(Instruction instruction) {
			if(instruction == null || instruction.Argument == null) return null;
			IFieldInfo fieldInfo = instruction.Argument as IFieldInfo;
			// The argument is either a field defined here or a member reference, which is resolved
			// to a field through GetFieldByFieldRef.
			if(fieldInfo == null) {
				IMemberRefInfo field = instruction.Argument as IMemberRefInfo;
				if(field == null) return null;
				fieldInfo = GetFieldByFieldRef(field);
			}
			return fieldInfo;
		}
		Expression TryProcessAnonymousMethodExpression(Instruction instruction) {
			IFieldInfo fieldInfo = GetFieldFromInstructionArgument(instruction);
			// Only fields carrying the compiler-generated attribute are candidates for the
			// delegate-caching pattern.
			if(fieldInfo == null || !IsAttributeDefined(fieldInfo, STR_SystemRuntimeCompilerServicesCompilerGenerated)) return null;
			return TryProcessAnonymousMethodExpression((object)fieldInfo);
		}
		/// <summary>
		/// Matches "condition ?? (field = anonymous method)" where the condition and the assignment
		/// target are the same compiler-generated field, and returns just the anonymous method in
		/// that case; any other shape gives null.
		/// </summary>
		Expression TryProcessAnonymousMethodInsteadNullCoalesingExpression(Expression condition, Expression trueExpression) {
			AssignmentExpression assignment = trueExpression as AssignmentExpression;
			if(assignment == null) return null;
			AnonymousMethodExpression anonymousMethod = assignment.RightSide as AnonymousMethodExpression;
			if(anonymousMethod == null) return null;
			IFieldInfo fieldInfo = _Cache.GetDeclaration(condition) as IFieldInfo;
			if(fieldInfo == null || !IsAttributeDefined(fieldInfo, STR_SystemRuntimeCompilerServicesCompilerGenerated)) return null;
			if(_Cache.GetDeclaration(assignment.LeftSide) != fieldInfo) return null;
			return anonymousMethod;
		}
		/// <summary>
		/// Looks at the last three entries of _Result for the caching shape "if (field != null)
		/// goto L; field = anonymous method; L:" (in Visual Basic the condition is "Not (field Is
		/// Nothing)"). On a full match all three entries are removed and the anonymous method is
		/// returned, so the field load becomes the method expression itself; any mismatch leaves
		/// _Result untouched and returns null.
		/// </summary>
		Expression TryProcessAnonymousMethodExpression(object declaration) {
			int count = _Result.Count;
			if(count < 3) return null;
			Label nextLabel = _Result[count - 1] as Label;
			if(nextLabel == null) return null;
			Assignment methodAssigment = _Result[count - 2] as Assignment;
			if(methodAssigment == null || _Cache.GetDeclaration(methodAssigment.LeftSide) != declaration) return null;
			AnonymousMethodExpression anonymousMethod = methodAssigment.Expression as AnonymousMethodExpression;
			if(anonymousMethod == null) return null;
			If conditionalIf = _Result[count - 3] as If;
			// The If must hold exactly one node, the goto to the label that follows the
			// assignment.
			if(conditionalIf == null || conditionalIf.NodeCount != 1) return null;
			BinaryOperatorExpression conditionalExpression = null;
			if(_LanguageID == ParserLanguageID.VisualBasic) {
				LogicalInversion logicalInversion = conditionalIf.Condition as LogicalInversion;
				if(logicalInversion == null) return null;
				conditionalExpression = logicalInversion.Expression as Is;
			} else {
				RelationalOperation relOperation = conditionalIf.Condition as RelationalOperation;
				if(relOperation == null || relOperation.RelationalOperator != RelationalOperator.NotEqual) return null;
				conditionalExpression = relOperation;
			}
			if(conditionalExpression == null) return null;
			Expression thisExpression = conditionalExpression.LeftSide;
			PrimitiveExpression nullPrimitive = conditionalExpression.RightSide as PrimitiveExpression;
			if(_Cache.GetDeclaration(thisExpression) != declaration || nullPrimitive == null || nullPrimitive.PrimitiveType != PrimitiveType.Null) return null;
			Goto gotoStatemnet = conditionalIf.Nodes[0] as Goto;
			if(gotoStatemnet == null || gotoStatemnet.Label != nextLabel.Name) return null;
			_Result.Remove(nextLabel);
			_Result.Remove(methodAssigment);
			_Result.Remove(conditionalIf);
			return anonymousMethod;
		}
		void ProcessFieldReference(Instruction instruction) {
			// A compiler-generated delegate cache is replaced by its anonymous method when the
			// caching pattern matches; otherwise an ordinary field reference is pushed.
			Expression fieldReference = TryProcessAnonymousMethodExpression(instruction);
			if(fieldReference == null) {
				fieldReference = GetFieldReference(instruction);
			}
			_DataFlowStack.Push(fieldReference);
		}
		void ProcessReturn(Instruction instruction) {
			// In a void method a ret that is not the last instruction becomes an explicit bare
			// return. At the last instruction it falls through, and with an empty stack no
			// statement is added, leaving the implicit end of the method.
			if(_MethodInfo.ReturnType == null || _MethodInfo.ReturnType.Name == "Void") {
				int methodEnd = _Instructions.Count;
				if(_Instructions.IndexOf(instruction) != methodEnd - 1) {
					Return returnStatement = new Return();
					AddStatement(returnStatement);
					return;
				}
			}
			// For a value-returning method the popped value is converted to the declared return
			// type; with an empty stack nothing is emitted.
			if(_DataFlowStack.Count > 0) {
				Return returnStatement = new Return(PopExpression(_MethodInfo.ReturnType));
				AddStatement(returnStatement);
			}
		}
		RelationalOperator GetRelationalOperator(Expression rightSide, InstructionType instructionType) {
			// Comparing with null through Cgt, Cgt_Un, Bgt or Bgt_Un is read as "not equal", so "x
			// > null" becomes "x != null".
			if(IsNullExpression(rightSide)) {
				if(instructionType == InstructionType.Cgt || instructionType == InstructionType.Cgt_Un
						|| instructionType == InstructionType.Bgt || instructionType == InstructionType.Bgt_Un) {
					return RelationalOperator.NotEqual;
				}
			}
			switch(instructionType) {
				case InstructionType.Bgt_S:
				case InstructionType.Bgt:
				case InstructionType.Cgt:
					return RelationalOperator.GreaterThan;
				case InstructionType.Beq_S:
				case InstructionType.Beq:
				case InstructionType.Ceq:
					return RelationalOperator.Equal;
				// Unsigned variants map to the same operators as signed ones; signedness is not
				// kept in the output.
				case InstructionType.Bgt_Un_S:
				case InstructionType.Bgt_Un:
				case InstructionType.Cgt_Un:
					return RelationalOperator.GreaterThan;
				case InstructionType.Blt_S:
				case InstructionType.Blt:
				case InstructionType.Clt:
					return RelationalOperator.LessThan;
				case InstructionType.Blt_Un_S:
				case InstructionType.Blt_Un:
				case InstructionType.Clt_Un:
					return RelationalOperator.LessThan;
				case InstructionType.Ble_S:
				case InstructionType.Ble_Un_S:
				case InstructionType.Ble:
				case InstructionType.Ble_Un:
					return RelationalOperator.LessThanOrEqual;
				case InstructionType.Bge_S:
				case InstructionType.Bge_Un_S:
				case InstructionType.Bge:
				case InstructionType.Bge_Un:
					return RelationalOperator.GreaterThanOrEqual;
				case InstructionType.Bne_Un_S:
				case InstructionType.Bne_Un:
					return RelationalOperator.NotEqual;
				default:
					return RelationalOperator.Undefined;
			}
		}
		/// <summary>
		/// For a boolean compared with an integer 0: Equal gives "!x", and any other operator gives
		/// "x" unchanged. A non-boolean left side, a non-primitive right side, or a value
		/// Convert.ToInt32 rejects returns null so the caller tries other shapes.
		/// </summary>
		Expression CreateLogicalInversionIfNeeded(Expression firstExpression, Expression secondExpression, RelationalOperator relationalOperator) {
			ITypeInfo typeInfo = GetExpressionTypeInfo(firstExpression);
			if(!IsBoolean(typeInfo)) return null;
			PrimitiveExpression primitive = secondExpression as PrimitiveExpression;
			if(primitive == null) return null;
			try {
				if(Convert.ToInt32(primitive.PrimitiveValue) != 0) return null;
			} catch {
				return null;
			}
			if(relationalOperator == RelationalOperator.Equal)
				return new LogicalInversion(firstExpression);
			return firstExpression;
		}
		/// <summary>
		/// An "as" cast compared with null or integer 0 becomes an "is" check, and Equal wraps it
		/// as "!(x is T)", so "(o as T) == null" turns into "!(o is T)".
		/// </summary>
		Expression CreateTypeCheckIfNeeded(Expression firstExpression, Expression secondExpression, RelationalOperator relationalOperator) {
			ConditionalTypeCast conditionalTypeCast = firstExpression as ConditionalTypeCast;
			if(conditionalTypeCast == null) return null;
			if(!IsNullExpression(secondExpression) && !IsZeroExpression(secondExpression)) return null;
			TypeCheck typeCheck = new TypeCheck(conditionalTypeCast.LeftSide, conditionalTypeCast.RightSide);
			if(relationalOperator == RelationalOperator.Equal)
				return new LogicalInversion(new ParenthesizedExpression(typeCheck));
			return typeCheck;
		}
		/// <summary>
		/// Shapes are tried in a fixed order: Visual Basic null tests become "Is" or "Not ... Is",
		/// then boolean-against-zero inversion, then type checks, and only then a plain relational
		/// operation. Visual Basic null comparisons with other operators fall through to the later
		/// steps.
		/// </summary>
		Expression CreateExpressionFromRelationalOperation(Expression leftSide, Expression rightSide, RelationalOperator relationalOperator) {
			if(_LanguageID == ParserLanguageID.VisualBasic) {
				if(IsNullExpression(rightSide)) {
					Is isExpression = new Is(leftSide, rightSide);
					if(relationalOperator == RelationalOperator.Equal) {
						return isExpression;
					}
					if(relationalOperator == RelationalOperator.NotEqual) {
						return new LogicalInversion(isExpression);
					}
				}
			}
			Expression logicalInversionExpression = CreateLogicalInversionIfNeeded(leftSide, rightSide, relationalOperator);
			if(logicalInversionExpression != null) return logicalInversionExpression;
			Expression typeCheckExpression = CreateTypeCheckIfNeeded(leftSide, rightSide, relationalOperator);
			if(typeCheckExpression != null) return typeCheckExpression;
			// Each side is converted with the other side as context before parenthesizing, so the
			// conversion sees the original opposite operand only for the right side.
			rightSide = ConvertToElementReferenceIfNeeded(leftSide, rightSide);
			rightSide = ParenthesizeExpressionIfNeeded(rightSide);
			leftSide = ConvertToElementReferenceIfNeeded(rightSide, leftSide);
			leftSide = ParenthesizeExpressionIfNeeded(leftSide);
			return new RelationalOperation(leftSide, relationalOperator, rightSide);
		}
		void ProcessRelationalOperation(Instruction instruction) {
			// The stack holds the right operand on top, so it is popped first.
			Expression rightSide = _DataFlowStack.Pop();
			Expression leftSide = _DataFlowStack.Pop();
			// A boolean compared with the primitive "0" is pushed as the reversed condition of the
			// boolean, skipping comparison building entirely.
			if(rightSide is PrimitiveExpression && rightSide.Name == "0" && IsBooleanExpression(leftSide)) {
				_DataFlowStack.Push(OptimizeHelper.ReverseConditionUnsimplified(leftSide));
				return;
			}
			rightSide = ParenthesizeExpressionIfNeeded(rightSide);
			leftSide = ParenthesizeExpressionIfNeeded(leftSide, true);
			RelationalOperator relationalOperator = GetRelationalOperator(rightSide, instruction.InstructionType);
			Expression relationalOperation = CreateExpressionFromRelationalOperation(leftSide, rightSide, relationalOperator);
			// The comparison is typed as System.Boolean so later branch handling treats it as a
			// condition.
			PushExpression(relationalOperation, GetCoreType(STR_SystemBoolean));
		}
		bool IsNullExpression(Expression expression) {
			var primitive = expression as PrimitiveExpression;
			if(primitive == null) return false;
			// Both the Null primitive type and a null value are required.
			return primitive.PrimitiveType == PrimitiveType.Null && primitive.PrimitiveValue == null;
		}
		bool IsZeroExpression(Expression expression) {
			var primitive = expression as PrimitiveExpression;
			if(primitive == null || primitive.PrimitiveType != PrimitiveType.Int32) return false;
			// Only an Int32 primitive counts; Equals(0) on a boxed value also checks the type, so
			// a zero of another numeric type returns false.
			return primitive.PrimitiveValue != null && primitive.PrimitiveValue.Equals(0);
		}
		void AddLabel(Instruction instruction) {
			AddLabel(_InstructionLabels[instruction]);
		}
		void AddSwitchBlockLabel(LabelInfo labelInfo) {
			int index = _Result.Count;
			// Steps back over trailing try-block labels so the switch label is inserted before
			// them rather than inside the try region.
			while(true) {
				ExceptionBlockLabel exceptionLabel2 = _Result[index - 1] as ExceptionBlockLabel;
				if(exceptionLabel2 == null || exceptionLabel2.ExceptionBlockInfo.Type != ExceptionBlockType.Try) break;
				index--;
			}
			Label label = new SwitchBlockLabel() {
				IsDefault = labelInfo.IsSwitchDefault
			};
			label.Name = labelInfo.Name;
			// Inserts at the found position when it moved back, otherwise appends.
			if(index < _Result.Count) {
				_Result.Insert(index, label);
				return;
			}
			AddStatement(label);
		}
		void AddLabel(LabelInfo labelInfo) {
			if(labelInfo.IsSwitch) {
				AddSwitchBlockLabel(labelInfo);
				return;
			}
			ExceptionBlockLabel exceptionLabel = null;
			// When the last result entry is a try-block label, it takes this label's name instead
			// of a new label being added, so jumps to this instruction land at the start of the
			// try.
			if(_Result.Count > 0) {
				exceptionLabel = _Result[_Result.Count - 1] as ExceptionBlockLabel;
				exceptionLabel = (exceptionLabel != null && exceptionLabel.ExceptionBlockInfo.Type == ExceptionBlockType.Try) ? exceptionLabel : null;
			}
			if(exceptionLabel != null) {
				exceptionLabel.Name = labelInfo.Name;
				return;
			}
			Label label = new Label();
			label.Name = labelInfo.Name;
			AddStatement(label);
		}
		Goto GetGotoStatement(Instruction instruction) {
			string label = _BranchLabels[instruction];
			return new Goto() { Label = label };
		}
		LeaveGoto GetLeaveStatement(Instruction instruction) {
			string label = _BranchLabels[instruction];
			return new LeaveGoto() { Label = label };
		}
		void AddStatement(LanguageElement statement) {
			_Result.Add(statement);
		}
		/// <summary>
		/// Expressions are only put into _Result as branch values, so each one is counted for
		/// folding into a conditional expression later.
		/// </summary>
		void AddExpression(Expression expression) {
			_Result.Add(expression);
			_CountOfConditionalBranchesInResult++;
		}
		/// <summary>
		/// Returns true when the instruction right after this one carries the goto's label, meaning
		/// the jump goes nowhere.
		/// </summary>
		bool NextInstructionIsGotoTarget(Instruction instruction, Goto gotoStatement) {
			int index = _Instructions.IndexOf(instruction);
			Instruction nextInstruction = _Instructions[index + 1];
			LabelInfo labelInfo;
			if(!_InstructionLabels.TryGetValue(nextInstruction, out labelInfo)) return false;
			if(labelInfo == null) return false;
			return gotoStatement.Label == labelInfo.Name;
		}
		void ProcessUnconditionalGoto(Instruction instruction) {
			// With earlier branch values recorded, the stack top is offered to
			// PopConditionalExpression to be folded with them; the folded result, or the original
			// expression if none, is pushed back.
			if(_CountOfConditionalBranchesInResult > 0 && _DataFlowStack.Count > 0) {
				Expression exp = _DataFlowStack.Pop();
				var conditionalExp = exp != null ? PopConditionalExpression(exp, GetExpressionTypeInfo(exp)) : null;
				_DataFlowStack.Push(conditionalExp ?? exp);
			}
			Goto gotoStatement = GetGotoStatement(instruction);
			// An empty stack means no value flows across this jump, so the branch-value count is
			// reset.
			if(_DataFlowStack.Count == 0) {
				_CountOfConditionalBranchesInResult = 0;
			} else {
				// A value left on the stack is moved into _Result as a branch value unless the
				// jump targets the next instruction, in which case it stays on the stack.
				if(!NextInstructionIsGotoTarget(instruction, gotoStatement)) {
					AddExpression(_DataFlowStack.Pop());
				}
			}
			_Result.Add(gotoStatement);
		}
		bool IsValueType(ITypeInfo type) {
			// Pointer wrappers are stripped first, and an unresolved type counts as not a value
			// type.
			type = GetTypeWithoutPointer(type);
			if(type == null) return false;
			return type.IsValueType;
		}
		Expression GetIfConditionExpression(RelationalOperator relationalOperator) {
			// brtrue/brfalse test a single value, so the popped value is compared with integer 0
			// for value types or null for reference types; when its type is unknown it is used as
			// the condition unchanged.
			Expression firstExpression = PopExpression(null);
			ITypeInfo firstTypeInfo = GetExpressionTypeInfo(firstExpression);
			if(firstTypeInfo == null) return firstExpression;
			Expression secondExpression;
			if(IsValueType(firstTypeInfo))
				secondExpression = GetPrimitiveExpression(0, PrimitiveType.Int32);
			else
				secondExpression = GetPrimitiveExpression(null, PrimitiveType.Null);
			return CreateExpressionFromRelationalOperation(firstExpression, secondExpression, relationalOperator);
		}
		void ProcessBrBoolean(Instruction instruction) {
			// brfalse means "value == 0 or null" and brtrue means "value != 0 or null"; for a
			// boolean the comparison collapses to "!x" or "x" in
			// CreateExpressionFromRelationalOperation.
			RelationalOperator relationalOperator = instruction.InstructionType == InstructionType.Brfalse || instruction.InstructionType == InstructionType.Brfalse_S ? RelationalOperator.Equal : RelationalOperator.NotEqual;
			Expression leftExpression = GetIfConditionExpression(relationalOperator);
			AddExpressionTypeInfo(leftExpression, GetCoreType(STR_SystemBoolean));
			Goto gotoStatement = GetGotoStatement(instruction);
			LanguageElementCollection nodes = new LanguageElementCollection();
			nodes.Add(gotoStatement);
			// The branch becomes "if (condition) goto label" with the goto as the only node.
			If gotoCommand = new If(leftExpression, nodes);
			AddStatement(gotoCommand);
		}
		LogicalOperator GetLogicalOperator(Instruction instruction) {
			switch(instruction.InstructionType) {
				case InstructionType.And:
					return LogicalOperator.LogicalAnd;
				case InstructionType.Or:
					return LogicalOperator.LogicalOr;
				case InstructionType.Xor:
					return LogicalOperator.LogicalExclusiveOr;
				default:
					return LogicalOperator.Undefined;
			}
		}
		/// <summary>
		/// Overflow-checked and unsigned forms map to the same operator, so checked arithmetic and
		/// signedness are not represented.
		/// </summary>
		BinaryOperatorType GetBinaryOperator(Instruction instruction) {
			switch(instruction.InstructionType) {
				case InstructionType.Add:
				case InstructionType.Add_Ovf:
				case InstructionType.Add_Ovf_Un:
					return BinaryOperatorType.Add;
				case InstructionType.And:
					return BinaryOperatorType.BitwiseAnd;
				case InstructionType.Div:
				case InstructionType.Div_Un:
					return BinaryOperatorType.Divide;
				case InstructionType.Mul:
				case InstructionType.Mul_Ovf:
				case InstructionType.Mul_Ovf_Un:
					return BinaryOperatorType.Multiply;
				case InstructionType.Or:
					return BinaryOperatorType.BitwiseOr;
				case InstructionType.Rem:
				case InstructionType.Rem_Un:
					return BinaryOperatorType.Modulus;
				case InstructionType.Shl:
					return BinaryOperatorType.LeftShift;
				case InstructionType.Shr:
				case InstructionType.Shr_Un:
					return BinaryOperatorType.RightShift;
				case InstructionType.Sub:
				case InstructionType.Sub_Ovf:
				case InstructionType.Sub_Ovf_Un:
					return BinaryOperatorType.Subtract;
				case InstructionType.Xor:
					return BinaryOperatorType.BitwiseXor;
				default:
					return BinaryOperatorType.None;
			}
		}
		void ProcessLogicalOperation(Instruction instruction) {
			Expression leftSide, rightSide;
			GetLeftAndRightSides(out rightSide, out leftSide);
			LogicalOperator logicalOperator = GetLogicalOperator(instruction);
			LogicalOperation subtractOperatorExpression = new LogicalOperation(leftSide, logicalOperator, rightSide);
			PushExpression(subtractOperatorExpression, GetExpressionTypeInfo(leftSide));
		}
		/// <summary>
		/// Pops the right operand first, then the left, and each is converted using the other
		/// side's type recorded before parenthesizing.
		/// </summary>
		void GetLeftAndRightSides(out Expression right, out Expression left) {
			right = PopExpression(null);
			ITypeInfo rightType = GetExpressionTypeInfo(right);
			right = ParenthesizeExpressionIfNeeded(right);
			left = PopExpression(null);
			ITypeInfo leftType = GetExpressionTypeInfo(left);
			left = ParenthesizeExpressionIfNeeded(left);
			right = ConvertToElementReferenceIfNeeded(leftType, right);
			left = ConvertToElementReferenceIfNeeded(rightType, left);
		}
		void ProcessBinaryOperatorExpression(Instruction instruction) {
			Expression leftSide, rightSide;
			// The out parameters are passed in swapped order, so leftSide receives the right
			// operand and rightSide the left one; the constructor below therefore gets them in
			// source order.
			GetLeftAndRightSides(out leftSide, out rightSide);
			BinaryOperatorType binaryOperatorType = GetBinaryOperator(instruction);
			BinaryOperatorExpression subtractOperatorExpression = new BinaryOperatorExpression(rightSide, binaryOperatorType, leftSide);
			PushExpression(subtractOperatorExpression, GetExpressionTypeInfo(rightSide));
		}
		/// <summary>
		/// For instance methods argument 0 is "this", so indexes shift down by one: instance
		/// ldarg.1 gives parameter 0 and ldarg.0 gives -1, while static ldarg.1 gives 1. Other
		/// instructions also return -1.
		/// </summary>
		int GetParameterIndex(Instruction instruction) {
			int offset = -1;
			if(_MethodInfo.IsStatic)
				offset = 0;
			switch(instruction.InstructionType) {
				case InstructionType.Ldarg:
				case InstructionType.Ldarg_S:
				case InstructionType.Ldarga:
				case InstructionType.Ldarga_S:
				case InstructionType.Starg:
				case InstructionType.Starg_S:
					return Convert.ToInt32(instruction.Argument) + offset;
				case InstructionType.Ldarg_0:
					return 0 + offset;
				case InstructionType.Ldarg_1:
					return 1 + offset;
				case InstructionType.Ldarg_2:
					return 2 + offset;
				case InstructionType.Ldarg_3:
					return 3 + offset;
					default: return -1;
			}
		}
		/// <summary>
		/// Visual Basic uses "Me"; every other language falls back to "this".
		/// </summary>
		string GetThisExpressionName() {
			switch(_LanguageID) {
				case ParserLanguageID.CSharp:
					return "this";
				case ParserLanguageID.VisualBasic:
					return "Me";
				default:
					return "this";
			}
		}
	}
}
