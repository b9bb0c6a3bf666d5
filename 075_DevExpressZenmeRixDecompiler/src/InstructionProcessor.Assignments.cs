/*
 * Rebuilds source-level expressions and assignment statements from a stream of stack-based
 * instructions. Operands travel through _DataFlowStack: PushExpression records a type before
 * pushing, and PopExpression runs each popped value through literal-to-enum/bool/char conversion
 * and through ternary, logical and null-coalescing recovery over the tail of _Result. Stores to
 * locals and arguments pop their right side, may be folded into increments, decrements or compound
 * expressions that stay on the stack, and otherwise become Assignment statements in _Result. Nodes
 * are compared by the declaration _Cache maps them to, not by identity, and _TypesCache holds the
 * type recorded for each node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.ZenmeRix.MetaData;
namespace DevExpress.ZenmeRix.Decompiler {
	public partial class InstructionProcessor {
		#region [DataFlow Utils]
		/// <summary>
		/// Strips one address-of or dereference wrapper so the underlying operand can be matched by
		/// declaration, e.g. &amp;x gives x and *p gives p; anything else is returned unchanged.
		/// </summary>
		private Expression ExtractExpressionFromLeftSide(Expression leftSide) {
			if(leftSide.ElementType == LanguageElementType.AddressOfExpression) {
				return ((AddressOfExpression)leftSide).Expression;
			}
			UnaryOperatorExpression uo = leftSide as UnaryOperatorExpression;
			if(uo != null && uo.UnaryOperator == UnaryOperatorType.Dereference) {
				return uo.Expression;
			}
			return leftSide;
		}
		/// <summary>
		/// Moves the elements from start to end inclusive out of list and returns them in order,
		/// e.g. start 3 and end 5 move three elements. A null list or a negative or reversed range
		/// returns Empty and leaves list untouched.
		/// </summary>
		private LanguageElementCollection ExtractRange(LanguageElementCollection list, int start, int end) {
			if(list == null || start < 0 || end < 0 || start > end) {
				return LanguageElementCollection.Empty;
			}
			LanguageElementCollection extractRange = new LanguageElementCollection();
			for(int i = start; i <= end; i++) {
				extractRange.Add(list[i]);
			}
			list.RemoveRange(start, extractRange.Count);
			return extractRange;
		}
		/// <summary>
		/// Fallback when no test was found before the Goto; it needs at least two conditional
		/// branches still counted. Both expressions go back on the stack, the tail of _Result after
		/// index is cut out and trueLabel is appended so it is the last element again, letting the
		/// first PopExpression rebuild the inner value. The finally block puts the cut tail back
		/// even if popping throws, and the second pop yields the returned expression.
		/// </summary>
		private Expression TryPopFalseExpression(int index, Expression trueExpression, Expression falseExpression, Label trueLabel, ITypeInfo type) {
			if(_CountOfConditionalBranchesInResult < 2)
				return null;
			_DataFlowStack.Push(trueExpression);
			_DataFlowStack.Push(falseExpression);
			LanguageElementCollection rangeListForSwap = ExtractRange(_Result, index + 1, _Result.Count - 1);
			// The expression being re-pushed is dropped from the saved tail so it is not emitted
			// twice when the tail is restored.
			rangeListForSwap.Remove(falseExpression);
			try {
				_Result.Add(trueLabel);
				Expression newTrueExpr = PopExpression(type);
				_Result.Add(newTrueExpr);
			} finally {
				_Result.AddRange(rangeListForSwap);
			}
			return PopExpression(type);
		}
		/// <summary>
		/// Matches, reading backwards from the end of _Result: an end label, an optional
		/// Assignment, a label, a Goto to the end label and an expression; earlier elements are
		/// handed to GetCondition. Here falseExpression holds what GetCondition returns, and it is
		/// the first operand of both the logical fold and the ConditionalExpression, while the
		/// expression found before the Goto is the last. Null-coalescing recovery is tried before
		/// any of this.
		/// </summary>
		private Expression PopConditionalExpression(Expression expression, ITypeInfo type) {
			Expression trueExpression = expression;
			Expression checkNull = PopNullCoalescingExpression(trueExpression);
			if(checkNull != null)
				return checkNull;
			int i = _Result.Count - 1;
			// Without the optional assignment the index passed to GetCondition is i - 4, so fewer
			// than five elements cannot match.
			if(i < 4)
				return null;
			Label endLabel = (_Result[i] as Label);
			if(endLabel == null)
				return null;
			i--;
			List<LanguageElement> decompileGoto = new List<LanguageElement>();
			Assignment assignment = (_Result[i] as Assignment);
			// If the assignment targets a different declaration than trueExpression it is kept for
			// GetCondition, but only when CheckTrueExpressionRefs accepts it; if it targets the
			// same declaration, its assigned value becomes the true value.
			if(assignment != null) {
				Expression exprFromNestedCondition = ExtractExpressionFromLeftSide(assignment.LeftSide);
				object declFromNestedCondtion = _Cache.GetDeclaration(trueExpression);
				object declFromResult = _Cache.GetDeclaration(exprFromNestedCondition);
				if(declFromNestedCondtion != declFromResult) {
					if(!CheckTrueExpressionRefs(trueExpression, declFromResult))
						return null;
					decompileGoto.Add(assignment);
				} else {
					trueExpression = assignment.Expression;
				}
				i--;
			}
			Label gotoEndLabel = _Result[i] as Label;
			if(gotoEndLabel == null)
				return null;
			i--;
			Goto gotoKeyword = (_Result[i] as Goto);
			if(gotoKeyword == null || gotoKeyword.Label != endLabel.Name)
				return null;
			i--;
			Expression condition = (_Result[i] as Expression);
			if(condition == null)
				return null;
			i--;
			Expression falseExpression = GetCondition(i, gotoKeyword, gotoEndLabel, decompileGoto);
			// No test could be recovered, so the match is retried through TryPopFalseExpression
			// from the current index.
			if(falseExpression == null)
				return TryPopFalseExpression(i, trueExpression, condition, endLabel, type);
			// One recovered branch is consumed; TryPopFalseExpression relies on this count being
			// at least two.
			_CountOfConditionalBranchesInResult--;
			if(trueExpression is PrimitiveExpression && IsBooleanExpression(condition)) {
				LogicalOperator op = LogicalOperator.Unknown;
				// A constant false or 0 on the true side folds into an And with the other operand
				// reversed. A constant true or 1 folds into an Or. Any other constant falls
				// through to a ternary.
				if(trueExpression.Name == "false" || trueExpression.Name == "0") {
					falseExpression = OptimizeHelper.ReverseCondition(falseExpression, this);
					op = LogicalOperator.And;
				} else if(trueExpression.Name == "true" || trueExpression.Name == "1") {
					op = LogicalOperator.Or;
				}
				if(op != LogicalOperator.Unknown) {
					// Example: with a constant true on the true side, c ? true : x becomes c || x;
					// with false or 0, it becomes !c && x. Only parentheses are simplified and the
					// absorption rule is off.
					return LogicalExpressionSimplifier.Simplify(OptimizeHelper.CreateLogicalOperation(falseExpression, op, condition),
						this, new SimplifierOptions() { OnlyParens = true, EnableAbsorptionRule = false });
				}
			}
			// A type recorded for the true value overrides the requested one, so the other value
			// is converted to match it, e.g. an enum member.
			if(_TypesCache.ContainsKey(trueExpression))
				type = _TypesCache[trueExpression];
			return new ConditionalExpression(falseExpression, trueExpression, ConvertToElementReferenceIfNeeded(type, condition));
		}
		/// <summary>
		/// References and calls count as boolean only when their recorded type is Boolean;
		/// otherwise only relational, logical and logical-inversion nodes count, so a literal such
		/// as true returns false here.
		/// </summary>
		internal bool IsBooleanExpression(Expression expression) {
			if(expression is ElementReferenceExpression || expression is MethodCallExpression) {
				ITypeInfo info = GetExpressionTypeInfo(expression);
				if(info == null)
					return false;
				return IsBoolean(info);
			}
			return expression is RelationalOperation || expression is LogicalOperation || expression is LogicalInversion;
		}
		/// <summary>
		/// Recognizes a stack top of the form s + X, where X has a name ending in
		/// OffsetToStringData, s is typed String and X is typed Int32, pops it and returns s alone.
		/// Any other top is left on the stack and null is returned.
		/// </summary>
		private Expression InlineOffsetToStringDataIfNeed() {
			BinaryOperatorExpression binaryExpression = _DataFlowStack.Count > 0 ? _DataFlowStack.Peek() as BinaryOperatorExpression : null;
			if(binaryExpression == null || binaryExpression.BinaryOperator != BinaryOperatorType.Add)
				return null;
			Expression left = binaryExpression.LeftSide;
			Expression right = binaryExpression.RightSide;
			if(left == null || right == null || !right.Name.EndsWith("OffsetToStringData"))
				return null;
			ITypeInfo leftTypeInfo = _TypesCache[left];
			ITypeInfo rightTypeInfo = _TypesCache[right];
			if(!IsString(leftTypeInfo) || !IsInt32(rightTypeInfo))
				return null;
			_DataFlowStack.Pop();
			return binaryExpression.LeftSide;
		}
		/// <summary>
		/// The type is recorded first so later pops and GetExpressionTypeInfo calls on this node
		/// find it.
		/// </summary>
		private void PushExpression(Expression expression, ITypeInfo type) {
			AddExpressionTypeInfo(expression, type);
			_DataFlowStack.Push(expression);
		}
		/// <summary>
		/// Order matters: the string-data pattern is tried first and returned without conversion;
		/// otherwise the top is popped, a literal is converted by type, and ternary then
		/// short-circuit recovery are attempted before returning the plain value.
		/// </summary>
		private Expression PopExpression(ITypeInfo type) {
			Expression offsetExpr = InlineOffsetToStringDataIfNeed();
			if(offsetExpr != null)
				return offsetExpr;
			Expression expression = ConvertToElementReferenceIfNeeded(type, _DataFlowStack.Pop());
			if(expression == null)
				return null;
			Expression result = PopConditionalExpression(expression, type);
			if(result != null)
				return result;
			Expression shortCircuit = PopShortCircuitExpression(expression, type);
			if(shortCircuit != null)
				return shortCircuit;
			return expression;
		}
		#endregion
		/// <summary>
		/// Builds a fresh reference node on every call; mapping it to the Variable in _Cache lets
		/// separate references to the same local compare equal through GetDeclaration.
		/// </summary>
		private ElementReferenceExpression GetLocalVariableReference(int index) {
			Variable localVariable = _Variables[index];
			ElementReferenceExpression result = new ElementReferenceExpression(localVariable.Name);
			ITypeInfo info = _Cache.GetDeclaration(localVariable.MemberTypeReference) as ITypeInfo;
			AddExpressionTypeInfo(result, info);
			_Cache.Add(result, localVariable);
			return result;
		}
		/// <summary>
		/// Replaces an integer literal with Type.Member for the first public const field of the
		/// enum whose value, widened to long, matches, e.g. 2 with fields A = 1 and B = 2 gives
		/// EnumType.B. Values that match no field stay numeric literals.
		/// </summary>
		private Expression GetEnumElement(ITypeInfo enumType, PrimitiveExpression valueExpression) {
			if(enumType == null || valueExpression == null)
				return valueExpression;
			IFieldInfo[] fields = enumType.Fields;
			if(fields == null || fields.Length == 0)
				return valueExpression;
			try {
				// Convert.ToInt64 throws for values it cannot convert or that overflow long; the
				// catch below then keeps the original literal.
				long value = Convert.ToInt64(valueExpression.PrimitiveValue);
				foreach(IFieldInfo fieldInfo in fields) {
					if(fieldInfo != null && fieldInfo.Visibility == Visibility.Public &&
						fieldInfo.IsConst && Convert.ToInt64(fieldInfo.Value) == value) {
						Expression typeReference = GetTypeReference(enumType);
						_Cache.Add(typeReference, enumType);
						Expression fieldReference = new QualifiedElementReference(typeReference, fieldInfo.Name, SourceRange.Empty);
						_Cache.Add(fieldReference, fieldInfo);
						AddExpressionTypeInfo(fieldReference, enumType);
						return fieldReference;
					}
				}
			} catch {
				return valueExpression;
			}
			return valueExpression;
		}
		/// <summary>
		/// A by-ref type is reduced to its BaseType, so checks on ref parameters see the referenced
		/// type.
		/// </summary>
		private ITypeInfo GetTypeWithoutPointer(ITypeInfo type) {
			if(type == null || !type.IsByRef)
				return type;
			return type.BaseType;
		}
		private bool IsBoolean(ITypeInfo type) {
			type = GetTypeWithoutPointer(type);
			return type != null && type.IsValueType && type.FullName == STR_SystemBoolean;
		}
		private bool IsString(ITypeInfo type) {
			type = GetTypeWithoutPointer(type);
			return type != null && type.FullName == STR_SystemString;
		}
		private bool IsInt32(ITypeInfo type) {
			type = GetTypeWithoutPointer(type);
			return type != null && type.IsValueType && type.FullName == STR_SystemInt32;
		}
		/// <summary>
		/// Zero becomes false and any other value true, e.g. 5 gives true; a value Convert.ToInt64
		/// rejects keeps the original literal.
		/// </summary>
		private Expression GetBooleanElement(PrimitiveExpression valueExpression) {
			if(valueExpression == null)
				return valueExpression;
			try {
				long value = Convert.ToInt64(valueExpression.PrimitiveValue);
				string name = string.Empty;
				object primitiveValue = null;
				if(value == 0) {
					primitiveValue = false;
					name = "false";
				} else {
					primitiveValue = true;
					name = "true";
				}
				PrimitiveExpression result = new PrimitiveExpression(name) {
					PrimitiveType = PrimitiveType.Bool,
					PrimitiveValue = primitiveValue
				};
				AddExpressionTypeInfo(result, GetCoreType(STR_SystemBoolean));
				return result;
			} catch {
				return valueExpression;
			}
		}
		/// <summary>
		/// Resolves the recorded type of typeExpression, usually an assignment target, and converts
		/// targetExpression by it; with no type expression the target is returned as is.
		/// </summary>
		private Expression ConvertToElementReferenceIfNeeded(Expression typeExpression, Expression targetExpression) {
			if(typeExpression == null)
				return targetExpression;
			ITypeInfo type = GetExpressionTypeInfo(typeExpression);
			return ConvertToElementReferenceIfNeeded(type, targetExpression);
		}
		private bool IsChar(ITypeInfo type) {
			type = GetTypeWithoutPointer(type);
			return type != null && type.IsValueType && type.FullName == "System.Char";
		}
		/// <summary>
		/// Values above ushort.MaxValue stay numeric. Printable values below 127 become a quoted
		/// char, e.g. 65 gives 'A'; control characters and values from 127 up become a hex escape
		/// with PrimitiveValue null, e.g. 10 gives '\x000A' and 233 gives '\x00E9'. Negative values
		/// make Convert.ToChar throw, so the original literal is kept.
		/// </summary>
		private Expression GeCharLiteral(PrimitiveExpression primitiveExpression) {
			if(primitiveExpression == null)
				return null;
			try {
				long value = Convert.ToInt64(primitiveExpression.PrimitiveValue);
				if(value > ushort.MaxValue)
					return primitiveExpression;
				char c = Convert.ToChar(value);
				string name = string.Empty;
				object primitiveValue = c;
				if(!char.IsControl(c) && value < 127) {
					name = string.Format("'{0}'", c);
				} else {
					name = string.Format("'\\x{0:X4}'", value);
					primitiveValue = null;
				}
				PrimitiveExpression charExpression = new PrimitiveExpression(name) { PrimitiveType = PrimitiveType.Char, PrimitiveValue = primitiveValue };
				AddExpressionTypeInfo(charExpression, GetCoreType("System.Char"));
				return charExpression;
			} catch {
				return primitiveExpression;
			}
		}
		/// <summary>
		/// Only primitive literals are converted, and the enum check runs before the Boolean and
		/// Char checks.
		/// </summary>
		private Expression ConvertToElementReferenceIfNeeded(ITypeInfo type, Expression targetExpression) {
			if(type == null)
				return targetExpression;
			PrimitiveExpression primitive = targetExpression as PrimitiveExpression;
			if(primitive == null)
				return targetExpression;
			if(type != null && type.IsEnum) {
				return GetEnumElement(type, primitive);
			}
			if(IsBoolean(type)) {
				return GetBooleanElement(primitive);
			}
			if(IsChar(type)) {
				return GeCharLiteral(primitive);
			}
			return primitive;
		}
		private UnaryOperatorExpression CreateIncrementOrDecrement(Expression leftSide, Expression expression) {
			return CreateIncrementOrDecrement(leftSide, expression, true);
		}
		/// <summary>
		/// Recognizes x = x + 1 or x = x - 1 where both x nodes resolve to the same non-null
		/// declaration in _Cache, e.g. i = i + 1 gives i++, or ++i when postOperator is false.
		/// Visual Basic output always gets null.
		/// </summary>
		private UnaryOperatorExpression CreateIncrementOrDecrement(Expression leftSide, Expression expression, bool postOperator) {
			if(_LanguageID == ParserLanguageID.VisualBasic)
				return null;
			if(leftSide == null)
				return null;
			BinaryOperatorExpression be = expression as BinaryOperatorExpression;
			if(be == null || (be.BinaryOperator != BinaryOperatorType.Add && be.BinaryOperator != BinaryOperatorType.Subtract))
				return null;
			Expression subLeft = be.LeftSide;
			if(subLeft == null)
				return null;
			object realExpressionFromExpression = _Cache.GetDeclaration(leftSide);
			object realExpressionFromBinaryExpression = _Cache.GetDeclaration(subLeft);
			if(realExpressionFromExpression == null || realExpressionFromBinaryExpression == null ||
				realExpressionFromExpression != realExpressionFromBinaryExpression)
				return null;
			PrimitiveExpression pe = be.RightSide as PrimitiveExpression;
			// Equals(1) compares against a boxed Int32, so a literal stored as another numeric
			// type, such as a long 1, does not match.
			if(pe == null || pe.PrimitiveValue == null || !pe.PrimitiveValue.Equals(1))
				return null;
			UnaryOperatorExpression result = null;
			if(be.BinaryOperator == BinaryOperatorType.Add) {
				result = new UnaryIncrement(leftSide, postOperator);
			} else {
				result = new UnaryDecrement(leftSide, postOperator);
			}
			return result;
		}
		/// <summary>
		/// Turns &amp;x back into x when x is a reference whose recorded type is a value type; any
		/// other left side is returned unchanged.
		/// </summary>
		private Expression RemoveAdressOfIfNeeded(Expression leftSide) {
			AddressOfExpression addressOf = leftSide as AddressOfExpression;
			if(addressOf == null)
				return leftSide;
			ElementReferenceExpression element = addressOf.Expression as ElementReferenceExpression;
			if(element == null)
				return leftSide;
			ITypeInfo typeInfo = GetExpressionTypeInfo(element);
			if(typeInfo == null || !typeInfo.IsValueType)
				return leftSide;
			return element;
		}
		/// <summary>
		/// A stackalloc assigned to a typed target gets a cast to that target's type, except when
		/// the type's Name is System.Byte.
		/// </summary>
		private Expression AddTypeCastForStackAlloc(Expression leftSide, Expression rightSide) {
			if(leftSide == null || rightSide == null)
				return rightSide;
			ArrayCreateExpression array = rightSide as ArrayCreateExpression;
			if(array == null || !array.IsStackAlloc)
				return rightSide;
			ITypeInfo castTypeInfo = GetExpressionTypeInfo(leftSide);
			if(castTypeInfo == null)
				return rightSide;
			if(castTypeInfo.Name == "System.Byte")
				return rightSide;
			return CreateTypeCastExpression(castTypeInfo, rightSide);
		}
		/// <summary>
		/// First converts a literal right side by the target's type. A nested assignment such as j
		/// = j + 1 is replaced by ++j, so a = (j = j + 1) becomes a = ++j. If the whole store is x
		/// = x ± 1 it becomes a statement holding x++ or x--; otherwise the address-of is stripped,
		/// a stackalloc cast is added and an Assignment is built.
		/// </summary>
		private Statement CreateAssigment(Expression leftSide, Expression rightSide) {
			rightSide = ConvertToElementReferenceIfNeeded(leftSide, rightSide);
			UnaryOperatorExpression unary = null;
			if(rightSide is AssignmentExpression) {
				BinaryOperatorExpression be = (BinaryOperatorExpression)(AssignmentExpression)rightSide;
				ElementReferenceExpression left = be.LeftSide as ElementReferenceExpression;
				BinaryOperatorExpression right = be.RightSide as BinaryOperatorExpression;
				unary = CreateIncrementOrDecrement(left, right, false);
				if(unary != null) {
					rightSide = unary;
				}
			}
			unary = CreateIncrementOrDecrement(leftSide, rightSide);
			if(unary != null) {
				Statement statement = new Statement() { SourceExpression = unary };
				statement.AddDetailNode(unary);
				return statement;
			}
			leftSide = RemoveAdressOfIfNeeded(leftSide);
			rightSide = AddTypeCastForStackAlloc(leftSide, rightSide);
			Assignment result = Assignment.FromAssignmentExpression(new AssignmentExpression(leftSide, "=", rightSide));
			// Both sides are reparented to the new Assignment.
			leftSide.SetParent(result);
			rightSide.SetParent(result);
			return result;
		}
		/// <summary>
		/// Applies when _Result ends with a Goto to the last label followed by two labels and the
		/// stack holds two values. The top value goes to the true label and the one beneath it to
		/// the other label, and the tail is rewritten as: x = value beneath; goto T; F: x = top
		/// value; T:.
		/// </summary>
		private bool TryProcessConditionlAssigment(Expression leftSide) {
			if(_DataFlowStack.Count < 2)
				return false;
			int i = _Result.Count;
			if(i < 3)
				return false;
			Label trueLabel = _Result[i - 1] as Label;
			if(trueLabel == null)
				return false;
			Label falseLabel = _Result[i - 2] as Label;
			if(falseLabel == null)
				return false;
			Goto gotoTrueLabel = _Result[i - 3] as Goto;
			if(gotoTrueLabel == null || gotoTrueLabel.Label != trueLabel.Name)
				return false;
			_Result.Remove(trueLabel);
			_Result.Remove(falseLabel);
			_Result.Remove(gotoTrueLabel);
			Expression trueExpression = _DataFlowStack.Pop();
			trueExpression = ConvertToElementReferenceIfNeeded(leftSide, trueExpression);
			Expression falseExpression = _DataFlowStack.Pop();
			falseExpression = ConvertToElementReferenceIfNeeded(leftSide, falseExpression);
			_Result.Add(CreateAssigment(leftSide, falseExpression));
			_Result.Add(gotoTrueLabel);
			_Result.Add(falseLabel);
			_Result.Add(CreateAssigment(leftSide, trueExpression));
			_Result.Add(trueLabel);
			return true;
		}
		/// <summary>
		/// Stores into a parameter: the right side is popped with the parameter's recorded type,
		/// and the store may turn into an expression left on the stack instead of a statement.
		/// </summary>
		private void ProcessArgumentAssigment(Instruction instruction) {
			ElementReferenceExpression leftSide = GetParameterReference(instruction) as ElementReferenceExpression;
			if(leftSide == null)
				return;
			ITypeInfo type = _TypesCache[leftSide];
			Expression rightSide = PopExpression(type);
			if(CheckDupInstruction(instruction, leftSide, type, rightSide))
				return;
			Statement result = CreateAssigment(leftSide, rightSide);
			if(result == null)
				return;
			if(TryConvertAssignmentToUnaryOpExpression(result))
				return;
			AddStatement(result);
		}
		/// <summary>
		/// When the statement is x++ or x-- and the stack top resolves to the same declaration as
		/// x, the top is replaced by the unary expression so it is used as a value, e.g. a pushed i
		/// followed by i++ becomes an i++ operand.
		/// </summary>
		private bool TryConvertAssignmentToUnaryOpExpression(Statement assignment) {
			if(assignment == null)
				return false;
			UnaryOperatorExpression uop = assignment.SourceExpression as UnaryOperatorExpression;
			if(uop != null && uop.IsPostOperator && _DataFlowStack.Count > 0) {
				object realExpression = _Cache.GetDeclaration(uop.Expression);
				Expression peek = _DataFlowStack.Peek();
				if(peek != null && realExpression != null && _Cache.GetDeclaration(peek) == realExpression) {
					_DataFlowStack.Pop();
					_DataFlowStack.Push(uop);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns true if the previous instruction is a Dup, or if the one before it is, in which
		/// case possiblyPostOperator is set. prevInstructionType gets the directly previous
		/// instruction's type, or Unknown for the first instruction.
		/// </summary>
		private bool PrevInstructionWasDup(Instruction currentInstruction, 
			out InstructionType prevInstructionType, out bool possiblyPostOperator) {
			possiblyPostOperator = false;
			prevInstructionType = InstructionType.Unknown;
			int i = _Instructions.IndexOf(currentInstruction) - 1;
			if(i < 0)
				return false;
			prevInstructionType = _Instructions[i].InstructionType;
			if(prevInstructionType == InstructionType.Dup)
				return true;
			i--;
			if(i < 0 || _Instructions[i].InstructionType != InstructionType.Dup)
				return false;
			possiblyPostOperator = true;
			return true;
		}
		/// <summary>
		/// With a Dup just before and a stack top that resolves to the same declaration as the
		/// right side, the top is replaced by a PlusAssign expression built from both sides.
		/// Otherwise, if the right side is a binary operation whose left operand's declaration
		/// differs from the top's and the top equals the right side, an add or subtract becomes an
		/// increment or decrement pushed in place of the top, post-form when the Dup was two
		/// instructions back.
		/// </summary>
		private bool CheckDupInstruction(Instruction instruction, ElementReferenceExpression leftSide, 
			ITypeInfo type, Expression rightSide) {
			bool possiblyPostOperator;
			InstructionType prevInstructionType;
			if(!PrevInstructionWasDup(instruction, out prevInstructionType, out possiblyPostOperator) || 
				_DataFlowStack.Count == 0)
				return false;
			Expression lastOnStack = _DataFlowStack.Peek();
			if(!possiblyPostOperator && _Cache.GetDeclaration(lastOnStack) ==
				_Cache.GetDeclaration(rightSide)) {
				_DataFlowStack.Pop();
				Expression assigmentExpression = CSharpOperatorHelper.GetBinaryOperator(leftSide, OperatorType.PlusAssign, rightSide);
				AddExpressionTypeInfo(assigmentExpression, type);
				_DataFlowStack.Push(assigmentExpression);
				return true;
			}
			BinaryOperatorExpression binaryOperator = rightSide as BinaryOperatorExpression;
			if(binaryOperator != null && _Cache.GetDeclaration(lastOnStack) != _Cache.GetDeclaration(binaryOperator.LeftSide)) {
				if(OptimizeHelper.IsEqual(lastOnStack, rightSide)) {
					_DataFlowStack.Pop();
					BinaryOperatorType op = binaryOperator.BinaryOperator;
					if(op == BinaryOperatorType.Add || op == BinaryOperatorType.Subtract) {
						UnaryOperatorExpression unary = CreateIncrementOrDecrement(leftSide, rightSide, possiblyPostOperator);
						if(unary != null) {
							PushExpression(unary, type);
							return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Stores into a local: an instruction that carries a label first tries the
		/// conditional-assignment rewrite. A store of a reference with the same name as the local,
		/// e.g. x = x, emits nothing.
		/// </summary>
		private void ProcessLocalAssignment(Instruction instruction) {
			int index = GetLocalVariableIndex(instruction);
			if(index == -1)
				return;
			ElementReferenceExpression leftSide = GetLocalVariableReference(index);
			if(_InstructionLabels.ContainsKey(instruction) && TryProcessConditionlAssigment(leftSide)) {
				return;
			}
			ITypeInfo type = GetExpressionTypeInfo(leftSide);
			Expression rightSide = PopExpression(type);
			if(CheckDupInstruction(instruction, leftSide, type, rightSide))
				return;
			if(rightSide is ElementReferenceExpression && rightSide.Name == leftSide.Name)
				return;
			Statement result = CreateAssigment(leftSide, rightSide);
			if(result == null)
				return;
			if(TryConvertAssignmentToUnaryOpExpression(result))
				return;
			AddStatement(result);
		}
		/// <summary>
		/// Pushes the anonymous-method expression that TryProcessAnonymousMethodExpression builds
		/// for the local, or else a fresh reference, whose type GetLocalVariableReference has
		/// already recorded.
		/// </summary>
		private void ProcessLocalReference(Instruction instruction) {
			int index = GetLocalVariableIndex(instruction);
			if(index == -1)
				return;
			Expression anonymousExpression = TryProcessAnonymousMethodExpression(_Variables[index]);
			if(anonymousExpression == null)
				anonymousExpression = GetLocalVariableReference(index);
			_DataFlowStack.Push(anonymousExpression);
		}
		/// <summary>
		/// Returns null when the field's parent type cannot be resolved or the resolved member is
		/// not a field.
		/// </summary>
		private IFieldInfo GetFieldByFieldRef(IMemberRefInfo fieldRef) {
			ITypeInfo memberRefParentType = GetMemberRefParentType(fieldRef);
			if(memberRefParentType == null)
				return null;
			return MemberRefHelper.GetMemberByMemberRef(fieldRef, memberRefParentType) as IFieldInfo;
		}
	}
}
