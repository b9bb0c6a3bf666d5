/*
 * Turns a method's IL instruction list into syntax-tree nodes by simulating the evaluation stack:
 * each instruction pushes an expression onto _DataFlowStack, pops operands to build a larger one,
 * or emits a statement through AddStatement. ProcessControlFlow makes one pass first, turning
 * every branch's relative byte offset into a target instruction and giving it a generated label
 * name. Those names go into _InstructionLabels, keyed by target, and _BranchLabels, keyed by
 * branch. ProcessInstruction emits a label only for targets already in _InstructionLabels, so that
 * pass must run before instructions are translated. Unrecognized opcodes are collected rather than
 * rejected. The remaining helpers map exception handler kinds to block kinds and find instructions
 * by byte offset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.ZenmeRix.Decompiler
{
    public partial class InstructionProcessor
    {
        void ProcessInstruction(Instruction instruction)
        {
            // Any label is added before the instruction is translated, so it lands ahead of
            // whatever statement this instruction produces and a goto to it reaches that
            // statement.
            AddExceptionBlockLabelIfNeeded(instruction);
            if (_InstructionLabels.ContainsKey(instruction))
            {
                AddLabel(instruction);
            }
            switch (instruction.InstructionType)
            {
                // One handler covers every int32 constant form, so it has to read the value from
                // the opcode itself (M1, 0 to 8) or from the argument (S and the long form).
                case InstructionType.Ldc_I4_S:
                case InstructionType.Ldc_I4_M1:
                case InstructionType.Ldc_I4_0:
                case InstructionType.Ldc_I4_1:
                case InstructionType.Ldc_I4_2:
                case InstructionType.Ldc_I4_3:
                case InstructionType.Ldc_I4_4:
                case InstructionType.Ldc_I4_5:
                case InstructionType.Ldc_I4_6:
                case InstructionType.Ldc_I4_7:
                case InstructionType.Ldc_I4_8:
                case InstructionType.Ldc_I4:
                    ProcessIntPrimitive(instruction);
                    break;
                case InstructionType.Ldc_I8:
                    // The unboxing cast needs Argument to hold a boxed value of exactly this type;
                    // a boxed int here would throw InvalidCastException. The same holds for the
                    // double, float and string cases below.
                    _DataFlowStack.Push(GetPrimitiveExpression((long)instruction.Argument, PrimitiveType.Int64));
                    break;
                case InstructionType.Ldc_R8:
                    _DataFlowStack.Push(GetPrimitiveExpression((double)instruction.Argument, PrimitiveType.Double));
                    break;
                case InstructionType.Ldc_R4:
                    _DataFlowStack.Push(GetPrimitiveExpression((float)instruction.Argument, PrimitiveType.Single));
                    break;
                case InstructionType.Ldstr:
                    _DataFlowStack.Push(GetPrimitiveExpression((string)instruction.Argument, PrimitiveType.String));
                    break;
                case InstructionType.Ldnull:
                    _DataFlowStack.Push(GetPrimitiveExpression(null, PrimitiveType.Null));
                    break;
                // The short, _S and long store forms differ only in how the local index is
                // encoded, so they share one handler.
                case InstructionType.Stloc_0:
                case InstructionType.Stloc_1:
                case InstructionType.Stloc_2:
                case InstructionType.Stloc_3:
                case InstructionType.Stloc_S:
                case InstructionType.Stloc:
                    ProcessLocalAssignment(instruction);
                    break;
                case InstructionType.Starg_S:
                case InstructionType.Starg:
                    ProcessArgumentAssigment(instruction);
                    break;
                case InstructionType.Ldloc_0:
                case InstructionType.Ldloc_1:
                case InstructionType.Ldloc_2:
                case InstructionType.Ldloc_3:
                case InstructionType.Ldloc_S:
                case InstructionType.Ldloc:
                    ProcessLocalReference(instruction);
                    break;
                case InstructionType.Ret:
                    ProcessReturn(instruction);
                    break;
                case InstructionType.Ldfld:
                case InstructionType.Ldflda:
                case InstructionType.Ldsfld:
                case InstructionType.Ldsflda:
                    ProcessFieldReference(instruction);
                    break;
                case InstructionType.Stfld:
                case InstructionType.Stsfld:
                    ProcessFieldAssignment(instruction);
                    break;
                // Comparisons push a boolean-valued expression rather than branching; a later
                // Brtrue or Brfalse, or a store, consumes it.
                case InstructionType.Ceq:
                case InstructionType.Cgt:
                case InstructionType.Cgt_Un:
                case InstructionType.Clt:
                case InstructionType.Clt_Un:
                    ProcessRelationalOperation(instruction);
                    break;
                case InstructionType.Br_S:
                case InstructionType.Br:
                    ProcessUnconditionalGoto(instruction);
                    break;
                // These test a single popped value. The two-operand compare-and-branch forms are
                // handled separately below.
                case InstructionType.Brfalse:
                case InstructionType.Brtrue:
                case InstructionType.Brfalse_S:
                case InstructionType.Brtrue_S:
                    ProcessBrBoolean(instruction);
                    break;
                // The short and long forms of each two-operand branch differ only in offset width,
                // which GetGotoTarget already resolved, so one handler serves both.
                case InstructionType.Beq_S:
                case InstructionType.Bge_S:
                case InstructionType.Bge_Un_S:
                case InstructionType.Bgt_S:
                case InstructionType.Bgt_Un_S:
                case InstructionType.Ble_S:
                case InstructionType.Ble_Un_S:
                case InstructionType.Blt_S:
                case InstructionType.Blt_Un_S:
                case InstructionType.Bne_Un_S:
                case InstructionType.Beq:
                case InstructionType.Bge:
                case InstructionType.Bge_Un:
                case InstructionType.Bgt:
                case InstructionType.Bgt_Un:
                case InstructionType.Ble:
                case InstructionType.Ble_Un:
                case InstructionType.Blt:
                case InstructionType.Blt_Un:
                case InstructionType.Bne_Un:
                    ProcessConditionalBreak(instruction);
                    break;
                case InstructionType.Add:
                case InstructionType.Sub:
                case InstructionType.Mul:
                case InstructionType.Div:
                case InstructionType.Div_Un:
                case InstructionType.Rem:
                case InstructionType.Rem_Un:
                case InstructionType.Shl:
                case InstructionType.Shr:
                case InstructionType.Shr_Un:
                case InstructionType.Add_Ovf:
                case InstructionType.Add_Ovf_Un:
                case InstructionType.Mul_Ovf:
                case InstructionType.Mul_Ovf_Un:
                case InstructionType.Sub_Ovf:
                case InstructionType.Sub_Ovf_Un:
                    ProcessBinaryOperatorExpression(instruction);
                    break;
                // Bitwise And, Or and Xor go to their own handler, apart from the arithmetic
                // operators above.
                case InstructionType.And:
                case InstructionType.Or:
                case InstructionType.Xor:
                    ProcessLogicalOperation(instruction);
                    break;
                case InstructionType.Ldarg_S:
                case InstructionType.Ldarg_0:
                case InstructionType.Ldarg_1:
                case InstructionType.Ldarg_2:
                case InstructionType.Ldarg_3:
                case InstructionType.Ldarga_S:
                case InstructionType.Ldarg:
                case InstructionType.Ldarga:
                    ProcessParameterReference(instruction);
                    break;
                case InstructionType.Call:
                case InstructionType.Callvirt:
                // Newobj sits with the calls because a constructor invocation pops its arguments
                // and pushes a result, just as a call with a return value does.
                case InstructionType.Newobj:
                    ProcessMethodCall(instruction);
                    break;
                case InstructionType.Ldftn:
                case InstructionType.Ldvirtftn:
                    ProcessMethodReference(instruction);
                    break;
                case InstructionType.Newarr:
                    ProcessArrayCreateExpression(instruction);
                    break;
                case InstructionType.Stelem_Any:
                case InstructionType.Stelem_I:
                case InstructionType.Stelem_I1:
                case InstructionType.Stelem_I2:
                case InstructionType.Stelem_I4:
                case InstructionType.Stelem_I8:
                case InstructionType.Stelem_R4:
                case InstructionType.Stelem_R8:
                case InstructionType.Stelem_Ref:
                    ProcessArrayElementAssigment(instruction);
                    break;
                case InstructionType.Ldelem_Any:
                case InstructionType.Ldelem_I:
                case InstructionType.Ldelem_I1:
                case InstructionType.Ldelem_I2:
                case InstructionType.Ldelem_I4:
                case InstructionType.Ldelem_I8:
                case InstructionType.Ldelem_R4:
                case InstructionType.Ldelem_R8:
                case InstructionType.Ldelem_Ref:
                case InstructionType.Ldelem_U1:
                case InstructionType.Ldelem_U2:
                case InstructionType.Ldelem_U4:
                    // The element type in the opcode is not passed on. Any typed element load
                    // yields the same element-access expression.
                    ProcessGetArrayElement();
                    break;
                case InstructionType.Castclass:
                case InstructionType.Isinst:
                    ProcessTypeCastExpression(instruction);
                    break;
                // The switch targets were resolved earlier by AddSwitchBranches and stored in
                // instruction.Data, which this handler depends on.
                case InstructionType.Switch:
                    ProcessInlineSwitch(instruction);
                    break;
                case InstructionType.Throw:
                    ProcessThrow();
                    break;
                case InstructionType.Pop:
                    ProcessExpressionToStatement();
                    break;
                case InstructionType.Ldlen:
                    ProcessArrayLength();
                    break;
                case InstructionType.Ldloca_S:
                case InstructionType.Ldloca:
                    ProcessAdressOfExpression(instruction);
                    break;
                case InstructionType.Dup:
                    DuplicateTopStackItem();
                    break;
                // Only the overflow-checked conversions become casts. The plain Conv_* forms
                // further down leave the operand expression untouched.
                case InstructionType.Conv_Ovf_I1_Un:
                case InstructionType.Conv_Ovf_I2_Un:
                case InstructionType.Conv_Ovf_I4_Un:
                case InstructionType.Conv_Ovf_I8_Un:
                case InstructionType.Conv_Ovf_U1_Un:
                case InstructionType.Conv_Ovf_U2_Un:
                case InstructionType.Conv_Ovf_U4_Un:
                case InstructionType.Conv_Ovf_U8_Un:
                case InstructionType.Conv_Ovf_I_Un:
                case InstructionType.Conv_Ovf_U_Un:
                case InstructionType.Conv_Ovf_I1:
                case InstructionType.Conv_Ovf_U1:
                case InstructionType.Conv_Ovf_I2:
                case InstructionType.Conv_Ovf_U2:
                case InstructionType.Conv_Ovf_I4:
                case InstructionType.Conv_Ovf_U4:
                case InstructionType.Conv_Ovf_I8:
                case InstructionType.Conv_Ovf_U8:
                    ProcessTypeCastExpression(instruction);
                    break;
                case InstructionType.Arglist:
                    ProcessArgList();
                    break;
                case InstructionType.Ldtoken:
                    ProcessLdToken(instruction);
                    break;
                case InstructionType.Leave_S:
                case InstructionType.Leave:
                    ProcessLeave(instruction);
                    break;
                case InstructionType.Box:
                    ProcessBoxingOperation(instruction);
                    break;
                case InstructionType.Ldind_I1:
                case InstructionType.Ldind_U1:
                case InstructionType.Ldind_I2:
                case InstructionType.Ldind_U2:
                case InstructionType.Ldind_I4:
                case InstructionType.Ldind_U4:
                case InstructionType.Ldind_I8:
                case InstructionType.Ldind_I:
                case InstructionType.Ldind_R4:
                case InstructionType.Ldind_R8:
                case InstructionType.Ldind_Ref:
                    // Indirect loads read through the address on top of the stack, so the result
                    // is a dereference of that expression.
                    ProcessGetUnsafeArrayElement(instruction);
                    break;
                case InstructionType.Stind_Ref:
                case InstructionType.Stind_I1:
                case InstructionType.Stind_I2:
                case InstructionType.Stind_I4:
                case InstructionType.Stind_I8:
                case InstructionType.Stind_R4:
                case InstructionType.Stind_R8:
                case InstructionType.Stind_I:
                    ProcessSetUnsafeArrayElement(instruction);
                    break;
                case InstructionType.Neg:
                    ProcessNegation();
                    break;
                case InstructionType.Not:
                    ProcessBitwiseInversion();
                    break;
                case InstructionType.Ldelema:
                    ProcessGetArrayElementAdress();
                    break;
                case InstructionType.Rethrow:
                    ProcessRethrow();
                    break;
                case InstructionType.Stobj:
                    ProcessValueTypeAssignment();
                    break;
                case InstructionType.Initobj:
                    ProcessValueTypeInitialization(instruction);
                    break;
                case InstructionType.Localloc:
                    ProcessUnmanagedArrayCreation();
                    break;
                case InstructionType.Unbox_Any:
                    ProcessUnboxAny(instruction);
                    break;
                case InstructionType.Mkrefany:
                    ProcessMakeref();
                    break;
                case InstructionType.Sizeof:
                    ProcessSizeOf(instruction);
                    break;
                // These emit nothing and leave the stack as it was. An unchecked conversion or
                // Ldobj keeps its operand expression as the value, and prefixes such as Volatile,
                // Constrained and Readonly, together with Nop and Endfinally, have no source form
                // of their own.
                case InstructionType.Nop:
                case InstructionType.Conv_I1:
                case InstructionType.Conv_I2:
                case InstructionType.Conv_I4:
                case InstructionType.Conv_I8:
                case InstructionType.Conv_R4:
                case InstructionType.Conv_R8:
                case InstructionType.Conv_U4:
                case InstructionType.Conv_U8:
                case InstructionType.Ldobj:
                case InstructionType.Conv_R_Un:
                case InstructionType.Conv_U2:
                case InstructionType.Conv_U1:
                case InstructionType.Conv_I:
                case InstructionType.Conv_Ovf_I:
                case InstructionType.Conv_Ovf_U:
                case InstructionType.Endfinally:
                case InstructionType.Conv_U:
                case InstructionType.Volatile:
                case InstructionType.Constrained:
                case InstructionType.Refanytype:
                case InstructionType.Readonly:
                    break;
                default:
                    // An unknown opcode leaves the stack untouched, so later pops may see the
                    // wrong operands. The collected list lets the caller notice this.
                    _UnhandledInstructions.Add(instruction);
                    break;
            }
        }

        /// <summary>
        /// Rethrow has no stack operand, so it becomes a bare throw statement and nothing is
        /// popped.
        /// </summary>
        void ProcessRethrow()
        {
            AddStatement(new Throw());
        }

        /// <summary>
        /// The element-access expression is built the same way as for Ldelem, consuming the array
        /// and index, and is then wrapped in address-of. For example, a[i] becomes &amp;a[i].
        /// </summary>
        void ProcessGetArrayElementAdress()
        {
            ProcessGetArrayElement();
            Expression exp = _DataFlowStack.Pop();
            _DataFlowStack.Push(new AddressOfExpression(exp));
        }

        /// <summary>
        /// Stind pushes the address first and the value last, so the value must be popped before
        /// the target. Reversing the two pops would assign the pointer to the value.
        /// </summary>
        void ProcessSetUnsafeArrayElement(Instruction instruction)
        {
            Expression value = PopExpression(null);
            Expression target = GetPointerDereferenceIfNeeded(instruction);
            AddStatement(CreateAssigment(target, value));
        }

        /// <summary>
        /// True only when _Cache resolves the expression to a parameter declaration marked as out;
        /// null input or any other declaration gives false.
        /// </summary>
        bool IsOutParameterReference(Expression reference)
        {
            if (reference == null)
                return false;
            IParameterInfo pi = _Cache.GetDeclaration(reference) as IParameterInfo;
            if (pi == null)
                return false;
            return pi.IsOut;
        }

        /// <summary>
        /// Pops the address and turns it into an assignable or readable target. An out parameter is
        /// returned as is, because C# reads and writes it without explicit dereference syntax.
        /// </summary>
        Expression GetPointerDereferenceIfNeeded(Instruction instruction)
        {
            Expression pointer = _DataFlowStack.Pop();
            if (IsOutParameterReference(pointer))
            {
                return pointer;
            }
            Expression expressionToDereference = pointer;
            // Parentheses keep precedence correct when the pointer is a compound expression: p + 4
            // becomes *(p + 4) rather than *p + 4. Element and this references are single
            // operands, so they need none.
            if (!(expressionToDereference is ElementReferenceExpression) && !(expressionToDereference is ThisReferenceExpression))
            {
                expressionToDereference = new ParenthesizedExpression(pointer);
            }
            UnaryOperatorExpression uo = new UnaryOperatorExpression(expressionToDereference);
            uo.UnaryOperator = UnaryOperatorType.Dereference;
            // The type taken from the instruction is attached only when it is found, so the
            // dereference may carry no type information.
            ITypeInfo t = GetTypeFromInstruction(instruction);
            if (t != null)
            {
                AddExpressionTypeInfo(uo, t);
            }
            return uo;
        }

        void ProcessGetUnsafeArrayElement(Instruction instruction)
        {
            Expression target = GetPointerDereferenceIfNeeded(instruction);
            _DataFlowStack.Push(target);
        }

        /// <summary>
        /// A type token becomes a reference to that type. Any other metadata item is shown as a
        /// reference to System.RuntimeMethodHandle. If the argument is not metadata info, nothing
        /// is pushed.
        /// </summary>
        void ProcessLdToken(Instruction instruction)
        {
            IMetaDataInfo mt = instruction.Argument as IMetaDataInfo;
            if (mt == null)
                return;
            TypeReferenceExpression tr = null;
            ITypeInfo l = mt as ITypeInfo;
            if (l == null)
            {
                tr = new TypeReferenceExpression(typeof(RuntimeMethodHandle).FullName);
            }
            else
            {
                tr = GetTypeReference(l);
            }
            _DataFlowStack.Push(tr);
        }

        /// <summary>
        /// Branch, conditional branch and break count as control flow. A null instruction gives
        /// false, which AddSwitchBranches relies on when the switch is the last instruction.
        /// </summary>
        bool IsControlFlowInstruction(Instruction instruction)
        {
            return (instruction != null && (instruction.ControlFlow == ControlFlowType.Branch ||
                instruction.ControlFlow == ControlFlowType.Cond_Branch || instruction.ControlFlow == ControlFlowType.Break));
        }

        /// <summary>
        /// The offset counts bytes from the end of the branch instruction, as IL branch offsets do,
        /// and the result is the instruction that starts exactly there. It throws when no
        /// instruction boundary matches.
        /// </summary>
        Instruction GetGotoTarget(Instruction branchInstruction, List<Instruction> allInstructions, int offset)
        {
            int index = allInstructions.IndexOf(branchInstruction);
            if (offset >= 0)
            {
                // Going forward, sizes of the instructions after the branch are summed until they
                // reach the offset. For offset 5 with following sizes 2 and 3, the sums are 0, 2
                // and 5, so the instruction at index + 3 is returned. Offset 0 gives the
                // instruction right after the branch.
                int nodeOffset = 0;
                int i = index + 1;
                for (; i < allInstructions.Count; i++)
                {
                    if (nodeOffset == offset)
                        break;
                    nodeOffset = nodeOffset + allInstructions[i].InstructionSize;
                }
                if (nodeOffset != offset)
                {
                    throw new InvalidOperationException("Branch destination is out of method");
                }
                return allInstructions[i];
            }
            else
            {
                // Going backward, the branch's own size is subtracted first, because the offset is
                // measured from its end. For a 2-byte branch, offset -2 returns the branch itself.
                // With a 3-byte instruction before it, offset -5 returns that instruction.
                int nodeOffset = 0;
                int i = index;
                for (; i >= 0; i--)
                {
                    nodeOffset = nodeOffset - allInstructions[i].InstructionSize;
                    if (nodeOffset == offset)
                        break;
                }
                if (nodeOffset != offset)
                {
                    throw new InvalidOperationException("Branch destination is out of method");
                }
                return allInstructions[i];
            }
        }

        /// <summary>
        /// Produces Label_0, Label_1 and so on. Each call advances _LabelsIndex, so every call
        /// returns a new name.
        /// </summary>
        string CreateNewLabel()
        {
            string s = "Label_" + _LabelsIndex.ToString();
            _LabelsIndex++;
            return s;
        }

        /// <summary>
        /// Each target instruction has one LabelInfo, shared by every branch that jumps to it.
        /// Switch flags are only set, never cleared, so a later ordinary branch to a switch target
        /// keeps it marked as a switch label.
        /// </summary>
        void AddLabelInfo(Instruction branchInstruction, Instruction gotoTarget, bool isSwitch, bool isSwitchDefault)
        {
            LabelInfo info = null;
            if (_InstructionLabels.ContainsKey(gotoTarget))
            {
                info = _InstructionLabels[gotoTarget];
                if (isSwitch)
                {
                    info.IsSwitch = isSwitch;
                    info.IsSwitchDefault = isSwitchDefault;
                }
            }
            else
            {
                info = new LabelInfo(CreateNewLabel(), isSwitch);
                info.IsSwitchDefault = isSwitchDefault;
                _InstructionLabels.Add(gotoTarget, info);
            }
            // Each branch keeps a single label name. A switch calls this once per case, so its
            // entry ends up with the name of its last target.
            if (_BranchLabels.ContainsKey(branchInstruction))
            {
                _BranchLabels[branchInstruction] = info.Name;
            }
            else
            {
                _BranchLabels.Add(branchInstruction, info.Name);
            }
        }

        bool IsSwitch(Instruction instruction)
        {
            return (instruction != null && instruction.InstructionType == InstructionType.Switch);
        }

        /// <summary>
        /// The switch argument is a list of byte offsets, each measured from the end of the switch
        /// instruction. All of them are resolved to instructions, labeled, and stored in
        /// instruction.Data for ProcessInlineSwitch. If the argument is not a List&lt;int&gt;,
        /// nothing is recorded.
        /// </summary>
        void AddSwitchBranches(Instruction instruction, List<Instruction> allInstructions)
        {
            List<int> indexes = instruction.Argument as List<int>;
            if (indexes == null)
                return;
            int index = allInstructions.IndexOf(instruction);
            // Execution falls through to the instruction after the switch when no case matches. If
            // that instruction is a branch, its target is treated as the default case, and the
            // label for a matching case target is flagged IsSwitchDefault.
            Instruction elseBlockStart = index < allInstructions.Count - 1 ? allInstructions[index + 1] : null;
            Instruction defaultStart = IsControlFlowInstruction(elseBlockStart) ? GetGotoTarget(elseBlockStart, allInstructions, Convert.ToInt32(elseBlockStart.Argument)) : null;
            List<Instruction> targets = new List<Instruction>();
            for (int i = 0; i < indexes.Count; i++)
            {
                Instruction target = GetGotoTarget(instruction, allInstructions, indexes[i]);
                targets.Add(target);
                AddLabelInfo(instruction, target, true, target == defaultStart);
            }
            instruction.Data = targets;
        }

        /// <summary>
        /// This runs as a single pass over the whole list. Switch instructions skip the generic
        /// path because their argument is a list, which Convert.ToInt32 cannot convert and would
        /// throw InvalidCastException on.
        /// </summary>
        void ProcessControlFlow(List<Instruction> allInstructions)
        {
            for (int i = 0; i < allInstructions.Count; i++)
            {
                Instruction instruction = allInstructions[i];
                if (IsSwitch(instruction))
                {
                    AddSwitchBranches(instruction, allInstructions);
                    continue;
                }
                if (IsControlFlowInstruction(instruction))
                {
                    Instruction gotoTarget = GetGotoTarget(instruction, allInstructions, Convert.ToInt32(instruction.Argument));
                    AddLabelInfo(instruction, gotoTarget, false, false);
                }
            }
        }

        /// <summary>
        /// The lookup tries the assembly named by STR_Mscorlib first, then the whole scope, so a
        /// same-named type elsewhere is used only as a fallback. The result may be null.
        /// </summary>
        ITypeInfo GetCoreType(string typeName)
        {
            ITypeInfo t = _Scope.FindType(typeName, STR_Mscorlib);
            if (t == null)
                t = _Scope.FindType(typeName);
            return t;
        }

        /// <summary>
        /// Typed, fault and filter clauses all become Catch blocks and finally clauses become
        /// Finally; any other handler kind falls back to Try.
        /// </summary>
        ExceptionBlockType ToExceptionBlock(ExceptionHandlerType type)
        {
            switch (type)
            {
                case ExceptionHandlerType.TypedExceptionClause:
                case ExceptionHandlerType.FaultClause:
                case ExceptionHandlerType.ExceptionFilterAndHanlderClause:
                    return ExceptionBlockType.Catch;
                case ExceptionHandlerType.FinallyClause:
                    return ExceptionBlockType.Finally;
                default:
                    return ExceptionBlockType.Try;
            }
        }

        /// <summary>
        /// nodeStart is a byte offset from the method start. With sizes 1, 5 and 2, the
        /// instructions start at 0, 1 and 6. An offset that falls inside an instruction, or beyond
        /// the last one, returns null.
        /// </summary>
        Instruction GetNodeByOffset(uint nodeStart, List<Instruction> instructions)
        {
            int start = 0;
            foreach (Instruction instruction in instructions)
            {
                if (start == nodeStart)
                    return instruction;
                start = start + instruction.InstructionSize;
            }
            return null;
        }

        /// <summary>
        /// Both end markers, for a single handler block and for a whole try region, count as block
        /// ends.
        /// </summary>
        bool IsEndExceptionBlock(ExceptionBlockInfo info)
        {
            return info.Type == ExceptionBlockType.EndBlock || info.Type == ExceptionBlockType.EndTry;
        }

        /// <summary>
        /// Bounds are compared inclusively, so two blocks with identical ranges each count as
        /// nested by the other.
        /// </summary>
        bool IsNestedBy(ExceptionBlockInfo info1, ExceptionBlockInfo info2)
        {
            return info1.BlockStart >= info2.BlockStart && info1.BlockEnd <= info2.BlockEnd;
        }
    }
}
