/*
 * Turns a method's IL instructions, one at a time, into syntax nodes by simulating the evaluation
 * stack with expression nodes. ProcessInstruction dispatches on the opcode: loads and pure
 * operations push an expression, with its inferred StackItemType, onto dataFlowStack and return
 * null, while stores, void calls, returns, throws and branches pop their operands and return a
 * finished statement or branch condition. Locals are created as var_N from the local signature at
 * construction; further temporaries are appended when a stack value has to be spilled, and
 * GetLocalDeclarations emits all typed ones afterwards. Extra output leaves through AdditionalNode
 * and Initializer rather than the return value. enclosingBlocks must be started and ended in
 * nested order, and SaveStackState/RestoreStackState snapshot the stack so the same state can be
 * reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.CompilerServices;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.MethodBody;
using DevExpress.CodeRush.Metadata.Signatures;
using DevExpress.CodeRush.Metadata.Signatures.Types;
using DevExpress.CodeRush.Decompiler.Optimize.Instructions;
using DevExpress.CodeRush.Decompiler.Syntax;
using DevExpress.CodeAnalysis.Editing;
using Microsoft.CodeAnalysis;
namespace DevExpress.CodeRush.Decompiler.Optimize {
	class OptimizeContext {
		/// <summary>
		/// Simulated IL evaluation stack; each item pairs a syntax node with a type that may be
		/// null (literals and ldnull push no type), and RestoreStackState replaces the whole
		/// instance.
		/// </summary>
		Stack<IStackItem> dataFlowStack;
		/// <summary>
		/// Item1 is the name, Item2 the type and Item3 the IL slot address. Signature locals sit at
		/// their slot index, and spilled temporaries are appended after them. A null type marks an
		/// entry that GetLocalDeclarations skips. Entries are never removed, so list positions stay
		/// valid and the Count-based var_N names stay unique.
		/// </summary>
		List<Tuple<string, StackItemType, int>> localVariables;
		/// <summary>
		/// Memo for GetLabel, so one label block always gets the same generated name.
		/// </summary>
		Dictionary<ILabelBlock, string> labels;
		/// <summary>
		/// Innermost block on top; only ProcessUnconditionalGoto reads it, and only its top entry.
		/// </summary>
		Stack<IBlock> enclosingBlocks = new Stack<IBlock>();
		public OptimizeContext(MethodDefinitionInfo definitionInfo, SyntaxBuilder builder) {
			Method = definitionInfo;
			Builder = builder;
			dataFlowStack = new Stack<IStackItem>();
			labels = new Dictionary<ILabelBlock, string>();
			// Must run after Method is set, because MethodBody, Reader and Assembly are all read
			// through Method.
			CreateLocalVariables();
		}
		/// <summary>
		/// The list is created before the early returns, so a method with no locals, or with a nil
		/// signature blob, still gets an empty list. Each signature local i is named var_i and
		/// records address i, so list position equals the IL slot.
		/// </summary>
		void CreateLocalVariables() {
			localVariables = new List<Tuple<string, StackItemType, int>>();
			if(MethodBody.LocalSignature.IsNil)
				return;
			StandaloneSignature localVariablesSignature = Reader.GetStandaloneSignature(MethodBody.LocalSignature);
			if(localVariablesSignature.Signature.IsNil)
				return;
			var signature = SignatureParser.GetLocalVariablesSignature(Assembly, localVariablesSignature);
			for(int i = 0; i < signature.VariableTypes.Length; i++) {
				AddLocalVariable(CreateType(signature.VariableTypes[i], Assembly), i);
			}
		}
		/// <summary>
		/// The name comes from the current count. With three signature locals, the first temporary
		/// is var_3. The defaults, a null type and address -1, mean the entry gets no declaration
		/// unless a type is passed.
		/// </summary>
		public string AddLocalVariable(StackItemType variableType = null, int address = -1) {
			string name = "var_" + localVariables.Count;
			localVariables.Add(new Tuple<string, StackItemType, int>(name, variableType, address));
			return name;
		}
		/// <summary>
		/// Maps the ldloc, stloc and ldloca forms to a slot index. Indices 0 to 3 come from the
		/// opcode itself, and the other forms read the index from the argument. Any opcode not
		/// listed throws a plain Exception.
		/// </summary>
		int GetLocalVariableIndex(Instruction instruction) {
			switch(instruction.TypeCode) {
				case InstructionTypeCode.Ldloc_0:
				case InstructionTypeCode.Stloc_0:
					return 0;
				case InstructionTypeCode.Ldloc_1:
				case InstructionTypeCode.Stloc_1:
					return 1;
				case InstructionTypeCode.Ldloc_2:
				case InstructionTypeCode.Stloc_2:
					return 2;
				case InstructionTypeCode.Ldloc_3:
				case InstructionTypeCode.Stloc_3:
					return 3;
				case InstructionTypeCode.Ldloc_S:
				case InstructionTypeCode.Stloc_S:
				case InstructionTypeCode.Ldloca_S:
					// The short form holds an unsigned one-byte index.
					return (byte)Convert.ToInt32(instruction.Argument);
				case InstructionTypeCode.Ldloc:
				case InstructionTypeCode.Stloc:
					// The argument is unboxed as ushort, so it must be boxed as exactly that type;
					// any other boxed type makes the cast throw InvalidCastException.
					return (ushort)instruction.Argument;
			}
			throw new Exception();
		}
		/// <summary>
		/// Builds a type expression for a metadata handle in the context of the current method,
		/// passing no type definition.
		/// </summary>
		public SyntaxNode BuildType(Handle handle) {
			return Builder.TypeExpressionBuilder.Build(handle, Assembly, Method.Definition, (TypeDefinitionInfo)null);
		}
		/// <summary>
		/// Falls back to object when building the type throws, so a declaration or cast always gets
		/// some type expression.
		/// </summary>
		SyntaxNode BuildType(StackItemType type) {
			try {
				return type.Build(Builder.TypeExpressionBuilder);
			} catch {
				return CodeGenerator.TypeExpression(SpecialType.System_Object);
			}
		}
		/// <summary>
		/// Used for result types the code fixes itself: Boolean for comparison results and Int32
		/// for array Length.
		/// </summary>
		StackItemType CreatePrimitiveType(SignatureTypeCode typeCode) {
			ITypeSignature type;
			PrimitiveTypeSig.Parse(typeCode, Assembly, out type);
			return CreateType(type);
		}
		StackItemType CreateType(ITypeSignature type) {
			return CreateType(type, Assembly);
		}
		/// <summary>
		/// Every StackItemType made here carries the current method and declaring type, so later
		/// Build calls on it see that context.
		/// </summary>
		StackItemType CreateType(ITypeSignature type, IAssemblyItem assembly) {
			return new StackItemType(type, assembly) {
				Method = Method.Definition,
				DeclaringType = DeclaringType
			};
		}
		/// <summary>
		/// Pops the stored value and converts it to the local's recorded type. For example, a bool
		/// local receiving literal 1 gets "var_0 = true". Returns null when the popped item has no
		/// node.
		/// </summary>
		public SyntaxNode GenerateLocalAssignment(Instruction instruction) {
			int index = GetLocalVariableIndex(instruction);
			StackItemType type;
			string name = GetLocalVariableName(index, out type);
			SyntaxNode left = CodeGenerator.IdentifierName(name);
			SyntaxNode right = Pop(type);
			if(right == null)
				return null;
			return GenerateAssignmentStatement(left, right);
		}
		/// <summary>
		/// An address-of target such as &amp;var_0 is reduced to var_0 before the assignment is
		/// built. This is how stores through ldloca, initobj, stobj and out-style patterns become
		/// plain assignments. The builder then gets a chance to compress the statement.
		/// </summary>
		SyntaxNode GenerateAssignmentStatement(SyntaxNode left, SyntaxNode right) {
			left = RemoveAddressOfIfNeeded(left);
			SyntaxNode declarationExpression = CodeGenerator.AssignmentStatement(left, right);
			SyntaxNode statement = CodeGenerator.ExpressionStatement(declarationExpression);
			return Builder.CompressAssignment(statement);
		}
		/// <summary>
		/// IL argument 0 is the receiver in instance methods, so the offset of -1 shifts every
		/// index to declared-parameter numbering. In an instance method, ldarg.1 gives 0 (the first
		/// declared parameter) and ldarg.0 gives -1. In a static method, ldarg.0 gives 0. Opcodes
		/// not listed also give -1.
		/// </summary>
		int GetParameterIndex(Instruction instruction) {
			int offset;
			var method = Method;
			offset = method.IsStatic ? 0 : -1;
			switch(instruction.TypeCode) {
				case InstructionTypeCode.Ldarg:
				case InstructionTypeCode.Starg:
				case InstructionTypeCode.Ldarg_S:
				case InstructionTypeCode.Starg_S:
				case InstructionTypeCode.Ldarga:
				case InstructionTypeCode.Ldarga_S:
					return Convert.ToInt32(instruction.Argument) + offset;
				case InstructionTypeCode.Ldarg_0:
					return 0 + offset;
				case InstructionTypeCode.Ldarg_1:
					return 1 + offset;
				case InstructionTypeCode.Ldarg_2:
					return 2 + offset;
				case InstructionTypeCode.Ldarg_3:
					return 3 + offset;
				}
			return -1;
		}
		/// <summary>
		/// An index of -1 is rendered as "this" with a null type; any other index is looked up by
		/// position among the declared parameters.
		/// </summary>
		SyntaxNode GetParameterReference(Instruction instruction, out StackItemType type) {
			int index = GetParameterIndex(instruction);
			if(index == -1) {
				type = null;
				return CodeGenerator.ThisExpression();
			}
			string name = GetParameterName(index, out type);
			return CodeGenerator.IdentifierName(name);
		}
		/// <summary>
		/// ldarga goes through here too, so the address of a parameter is pushed as the plain
		/// parameter name, with no address-of wrapper.
		/// </summary>
		public void PushParameterReference(Instruction instruction) {
			StackItemType type;
			SyntaxNode node = GetParameterReference(instruction, out type);
			Push(node, type);
		}
		/// <summary>
		/// Converts the popped value to the parameter's type. For example, literal 0 passed to a
		/// bool parameter becomes false, and an int literal passed to an enum parameter becomes an
		/// enum member. For out parameters, &amp;x is reduced to x so the argument reads "out x".
		/// The popped item is mutated through UpdateNode and then wrapped.
		/// </summary>
		IArgumentStackItem PopArgument(ParameterInfo paramInfo) {
			StackItemType type;
			var item = PopItem(out type);
			var node = ConvertLiteralExpression(item.Node, type, CreateType(paramInfo.Signature.Type));
			var refKind = paramInfo.GetRefKind();
			if(refKind == RefKind.Out) {
				node = RemoveAddressOfIfNeeded(node);
			}
			item.UpdateNode(node);
			return new ArgumentStackItem(item, refKind, paramInfo.Name, paramInfo.IsParamArray);
		}
		/// <summary>
		/// Arguments come off the stack last one first, so they are matched to parameters last one
		/// first and then reversed into declaration order. Example: for f(a, b) the stack
		/// holds a, b with b on top; the pops give b, a, and reversing gives a, b.
		/// </summary>
		IEnumerable<IArgumentStackItem> GetArguments(BaseMethodInfo methodInfo) {
			var result = new List<IArgumentStackItem>();
			foreach(ParameterInfo param in Enumerable.Reverse(methodInfo.GetParameters())) {
				var item = PopArgument(param);
				if(item != null)
					result.Add(item);
			}
			result.Reverse();
			return result;
		}
		bool IsThisExpression(SyntaxNode node) {
			return ExpressionBuilder.IsThisExpression(node);
		}
		/// <summary>
		/// Chooses the call receiver. A static method's receiver is its declaring type expression,
		/// after optionally popping and discarding a stack value. An instance receiver is popped or
		/// only peeked. A "this" receiver becomes "base" when the target is virtual or abstract and
		/// declared in a type other than the current method's type. A cast is added when the
		/// receiver's type needs one to reach the method, and any address-of is stripped, so a
		/// receiver &amp;s becomes s.
		/// </summary>
		SyntaxNode GetSource(Instruction instruction, BaseMethodInfo methodInfo, bool popStatic, bool popInstance) {
			StackItemType type = null;
			if(methodInfo.IsStatic) {
				if(popStatic)
					Pop(out type);
				return methodInfo.GetDeclaringType(Builder, Method.Definition, DeclaringType);
			}
			// Peeking leaves the receiver on the stack. With ldftn, that object then stays below
			// the method reference and is popped as the delegate constructor's first argument.
			SyntaxNode source = popInstance ? Pop(out type) : dataFlowStack.Peek().Node;
			if(IsThisExpression(source)) {
				if(methodInfo.Attributes.HasFlag(MethodAttributes.Virtual) || methodInfo.Attributes.HasFlag(MethodAttributes.Abstract)) {
					if(Method.Definition.GetDeclaringType() != methodInfo.MethodDefinition.GetDeclaringType()) {
						source = CodeGenerator.BaseExpression();
					}
				}
			}
			if(type != null) {
				if(type.NeedCastToInvoke(methodInfo)) {
					source = CodeGenerator.ConvertExpression(methodInfo.GetDeclaringType(Builder, Method.Definition, DeclaringType), source);
				}
			}
			return RemoveAddressOfIfNeeded(source);
		}
		/// <summary>
		/// &amp;(x) becomes x: parentheses around the operand are removed together with the
		/// address-of.
		/// </summary>
		SyntaxNode RemoveAddressOfIfNeeded(SyntaxNode node) {
			SyntaxNode operand;
			if(ExpressionBuilder.IsAddressOfExpression(node, out operand)) {
				return ExpressionBuilder.RemoveParenthesizedExpressions(operand);
			}
			return node;
		}
		/// <summary>
		/// A void call becomes a statement immediately. A call with a result is pushed instead and
		/// null is returned, so it only appears once something consumes it, for example a store or
		/// a pop, which GenerateExpressionStatement turns into a statement.
		/// </summary>
		SyntaxNode GenerateInvocation(SyntaxNode source, IEnumerable<SyntaxNode> arguments, StackItemType returnType) {
			var invocationExpression = CodeGenerator.InvocationExpression(source, arguments);
			if(returnType.IsVoid) {
				return CodeGenerator.ExpressionStatement(invocationExpression);
			}
			Push(invocationExpression, returnType);
			return null;
		}
		/// <summary>
		/// A non-void return value is converted to the declared return type. For example, literal 0
		/// returned from a bool method becomes "return false".
		/// </summary>
		internal SyntaxNode GenerateReturn() {
			var returnType = MethodSignature.ReturnType;
			SyntaxNode expression = returnType.TypeCode == SignatureTypeCode.Void ? null : Pop(CreateType(returnType));
			return CodeGenerator.ReturnStatement(expression);
		}
		IEnumerable<SyntaxNode> GetTypeArguments(BaseMethodInfo methodInfo) {
			var result = new List<SyntaxNode>();
			foreach(var arg in methodInfo.TypeArguments) {
				SyntaxNode typeExpression = Builder.TypeExpressionBuilder.Build(arg, Assembly, Method.Definition, Method.DeclaringType);
				result.Add(typeExpression);
			}
			return result;
		}
		/// <summary>
		/// For an indexed property, the result is source[args] and the named identifier is not
		/// used. Otherwise it is source.Name, with a navigation annotation pointing at the property
		/// definition.
		/// </summary>
		SyntaxNode GeneratePropertyReference(PropertyDefinition property, IAssemblyItem assembly, bool isIndexed, SyntaxNode source, IEnumerable<SyntaxNode> arguments) {
			string name = assembly.Reader.GetString(property.Name);
			SyntaxNode identifier = DevExpress.CodeRush.Decompiler.Syntax.SyntaxExt.WithNavAnnotation(CodeGenerator.IdentifierName(name), assembly, property);
			if(!isIndexed) {
				return CodeGenerator.MemberAccessExpression(source, identifier);
			} else {
				return CodeGenerator.ElementAccessExpression(source, arguments);
			}
		}
		SyntaxNode GeneratePropertyAssignment(SyntaxNode propertyReference, SyntaxNode value) {
			return GenerateAssignmentStatement(propertyReference, value);
		}
		/// <summary>
		/// Recognizes this(...) or base(...) chaining: a constructor reached through call or
		/// callvirt rather than newobj, where the receiver left on the stack after the arguments
		/// were popped is "this".
		/// </summary>
		bool IsConstructorInitializer(Instruction instruction, bool isConstructorCall) {
			return isConstructorCall && instruction.TypeCode != InstructionTypeCode.Newobj && dataFlowStack.Count > 0 && ExpressionBuilder.IsThisExpression(dataFlowStack.Peek().Node);
		}
		void PushConversionOperator(BaseMethodInfo methodInfo, SyntaxNode expression) {
			if(methodInfo.IsExplicitOperator) {
				expression = CreateTypeCastExpression(methodInfo.GetReturnType(Method.Definition, DeclaringType), expression);
			}
			Push(expression);
		}
		/// <summary>
		/// Matching the event's adder handle produces an add-handler statement on source.EventName.
		/// Any other accessor, meaning the remover here, produces a remove-handler statement.
		/// </summary>
		SyntaxNode GenerateEventHandlerAddOrRemove(BaseMethodInfo methodInfo, EventDefinition @event, SyntaxNode argument, SyntaxNode source) {
			string name = methodInfo.Assembly.Reader.GetString(@event.Name);
			SyntaxNode eventIdentifier = CodeGenerator.MemberAccessExpression(source, name);
			SyntaxNode handler = argument;
			if(@event.GetAccessors().Adder == methodInfo.MethodHandle) {
				return CodeGenerator.AddHandlerStatement(eventIdentifier, handler);
			} else
				return CodeGenerator.RemoveHandlerStatement(eventIdentifier, handler);
		}
		/// <summary>
		/// Pops and discards the "this" receiver. If the declaring types have the same full name,
		/// the result is a this(...) initializer. Otherwise it is base(...), but null when there
		/// are no arguments, since a parameterless base call adds nothing to the output.
		/// </summary>
		SyntaxNode GenerateConstructorInitializer(BaseMethodInfo methodInfo, IEnumerable<SyntaxNode> arguments) {
			StackItemType type;
			Pop(out type);
			if(Method.DeclaringType.FullName == methodInfo.DeclaringType.FullName) {
				return CodeGenerator.ThisConstructorInitializer(arguments);
			} else {
				if(arguments.Count() == 0)
					return null;
				return CodeGenerator.BaseConstructorInitializer(arguments);
			}
		}
		/// <summary>
		/// Rebuilds "new T[n]" as "new T[] { ... }" from a field's raw data. This handles the
		/// pattern newarr, dup, ldtoken field, call, in which the call has already popped both
		/// arguments and the duplicated array is on top. Every guard that fails returns without
		/// changing the stack; the call itself emits nothing either way. The method is unsafe
		/// because BlobReader is built over a raw pointer into the section data.
		/// </summary>
		unsafe void GetArrayInitializer(IStackItem array, IStackItem field) {
			if(!array.Type.IsArray)
				return;
			if(!(field.Declaration is FieldDefinition))
				return;
			var dup = dataFlowStack.Peek();
			// Only the node that dup pushed counts, so the top item must be the same node as the
			// popped array argument.
			if(!ReferenceEquals(dup.Node, array.Node))
				return;
			SyntaxNode type;
			SyntaxNode lengthExpr;
			if(!ExpressionBuilder.IsArrayCreationExpression(dup.Node, out type, out lengthExpr))
				return;
			if(!ExpressionBuilder.IsLiteralExpression(lengthExpr))
				return;
			// The length must be a literal that converts to int. For example, "new int[3]" yields
			// 3 and three values are read in sequence.
			int length;
			try {
				length = Convert.ToInt32(ExpressionBuilder.GetLiteralExpressionValue(lengthExpr));
			} catch {
				return;
			}
			// The field's relative virtual address locates its initial data inside the PE image.
			// ldtoken pushes fields with Declaration set so this cast succeeds.
			var data = Assembly.PEReader.GetSectionData(((FieldDefinition)field.Declaration).GetRelativeVirtualAddress());
			var reader = new BlobReader(data.Pointer, data.Length);
			var items = new List<SyntaxNode>();
			var itemType = array.Type.ArrayType;
			for(int i = 0; i < length; i++) {
				var item = CodeGenerator.LiteralExpression(SignatureParser.ReadValue(itemType, ref reader, Assembly));
				items.Add(item);
			}
			var initializer = CodeGenerator.ArrayInitializerExpression(items);
			dup.UpdateNode(CodeGenerator.ArrayCreation(type, null, initializer));
		}
		/// <summary>
		/// Returns null on an empty stack, where Peek would throw.
		/// </summary>
		SyntaxNode PeekNode() {
			return dataFlowStack.Count == 0 ? null : dataFlowStack.Peek().Node;
		}
		/// <summary>
		/// Removes every existing annotation of the same kind first, so the node ends up with
		/// exactly one annotation of that kind.
		/// </summary>
		SyntaxNode WithNewAnnotation(SyntaxNode node, SyntaxAnnotation annotation) {
			return node.WithoutAnnotations(annotation.Kind).WithAdditionalAnnotations(annotation);
		}
		SyntaxToken WithNewAnnotation(SyntaxToken token, SyntaxAnnotation annotation) {
			return token.WithoutAnnotations(annotation.Kind).WithAdditionalAnnotations(annotation);
		}
		/// <summary>
		/// Matches on kind and then on equal Data, so different annotation instances carrying the
		/// same data count as present.
		/// </summary>
		bool HasAnnotation(SyntaxNode node, SyntaxAnnotation annotation) { 
			foreach(var a in node.GetAnnotations(annotation.Kind)) {
				if(a.Data.Equals(annotation.Data))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Checks the node itself first and then its descendants in DescendantNodes order. Only the
		/// first matching descendant is re-annotated, and the node is returned unchanged when none
		/// matches.
		/// </summary>
		SyntaxNode ReplaceAnnotationRecursive(SyntaxNode node, SyntaxAnnotation oldAnnotation, SyntaxAnnotation newAnnotation) {
			if(HasAnnotation(node, oldAnnotation))
				return WithNewAnnotation(node, newAnnotation);
			foreach(var child in node.DescendantNodes()) {
				if(HasAnnotation(child, oldAnnotation)) {
					return node.ReplaceNode(child, WithNewAnnotation(child, newAnnotation));
				}
			}
			return node;
		}
		/// <summary>
		/// With wrap set, each value becomes an Argument carrying its ref kind, a parameter-name
		/// annotation and, for a params parameter, a params marker. Without wrap, the raw
		/// expressions are used, for indexers and delegate invocations. The projection is lazy, so
		/// each enumeration builds new nodes.
		/// </summary>
		IEnumerable<SyntaxNode> GetArgumentNodes(IEnumerable<IArgumentStackItem> arguments, bool wrap) {
			return arguments.Select(argumentItem => {
				if(wrap) {
					var argument = CodeGenerator.Argument(argumentItem.RefKind, argumentItem.Node);
					argument = argument.WithAdditionalAnnotations(Annotations.ParameterNameAnnotation(argumentItem.ParameterName));
					if(argumentItem.IsParamArray) {
						argument = argument.WithAdditionalAnnotations(Annotations.ParameterArrayAnnotation());
					}
					return argument;
				}
				return argumentItem.Node;
			});
		}
		/// <summary>
		/// All arguments are popped before the receiver, matching IL, where the receiver lies below
		/// the arguments. The checks run in a fixed order, and each branch that pushes a value or
		/// stores Initializer returns null. Only real statements are returned: assignments, void
		/// calls, setters and event handler changes.
		/// </summary>
		SyntaxNode GenerateInvocation(Instruction instruction) {
			BaseMethodInfo methodInfo = BaseMethodInfo.Build((Handle)instruction.Argument, Assembly, Reader);
			IEnumerable<IArgumentStackItem> arguments = GetArguments(methodInfo);
			int argumentCount = arguments.Count();
			// A delegate constructor's arguments are the target object and the method reference.
			// Only the reference is pushed, because PushMethodReference already built it as
			// receiver.Method.
			if(methodInfo.IsDelegateConstructor) {
				Push(arguments.Last());
				return null;
			}
			if(IsConstructorInitializer(instruction, methodInfo.IsConstructor)) {
				Initializer = GenerateConstructorInitializer(methodInfo, GetArgumentNodes(arguments, true));
				return null;
			}
			// A user-defined binary operator with two arguments is rendered as the operator
			// expression instead of a call.
			if(argumentCount == 2 && methodInfo.IsBinaryOperator) {
				PushBinaryExpression(methodInfo, arguments.First(), arguments.Last());
				return null;
			}
			bool isObjectCreation = instruction.TypeCode == InstructionTypeCode.Newobj;
			// Covers newobj and constructors invoked with call. Nullable constructions collapse to
			// their single argument. Other types become "new T(args)", with the type's navigation
			// annotation swapped for the constructor's annotation.
			if(isObjectCreation || methodInfo.IsConstructor) {
				if(!methodInfo.DeclaringType.IsNullable) {
					SyntaxNode declaringType = ReplaceAnnotationRecursive(methodInfo.GetDeclaringType(Builder, Method.Definition, DeclaringType), methodInfo.DeclaringTypeNavAnnotation, methodInfo.NavAnnotation);
					var args = GetArgumentNodes(arguments, true).ToList();
					var objectCreation = CodeGenerator.ObjectCreationExpression(declaringType, args);
					// A constructor invoked by call on an address, as in ldloca then call .ctor,
					// initializes that local in place. So "var_0 = new T(args)" is returned
					// instead of pushing a value.
					if(methodInfo.IsConstructor && !isObjectCreation) {
						var peek = PeekNode();
						if(ExpressionBuilder.IsAddressOfExpression(peek)) {
							return CreateAssigment(Pop(), objectCreation);
						}
					}
					Push(objectCreation, CreateType(SignatureParser.GetTypeSigByHandle(methodInfo.DeclaringTypeHandle, methodInfo.DeclaringTypeAssembly), methodInfo.DeclaringTypeAssembly));
					return null;
				} else {
					var argumentItem = arguments.Single();
					var peek = PeekNode();
					if(ExpressionBuilder.IsAddressOfExpression(peek)) {
						return CreateAssigment(Pop(), argumentItem.Node);
					}
					Push(argumentItem);
					return null;
				}
			}
			// The receiver is popped only here, after the constructor paths, which never take a
			// receiver from the stack.
			SyntaxNode source = GetSource(instruction, methodInfo, false, true);
			if(methodInfo.IsDelegateInvoke) {
				return GenerateInvocation(source, GetArgumentNodes(arguments, false), methodInfo.GetReturnType(Method.Definition, DeclaringType));
			}
			if(argumentCount == 1 && methodInfo.IsConversionOperator) {
				PushConversionOperator(methodInfo, arguments.First().Node);
				return null;
			}
			if(argumentCount == 1 && methodInfo.IsTypeOfOperator) {
				Push(CodeGenerator.TypeOfExpression(arguments.First().Node));
				return null;
			}
			// Two arguments, the array and a field token, go to GetArrayInitializer, which may
			// rewrite the array still on the stack.
			if(argumentCount == 2 && methodInfo.IsArrayInitializer) {
				GetArrayInitializer(arguments.First(), arguments.Last());
				return null;
			}
			PropertyDefinition property;
			// A getter is pushed as a property reference, and becomes an indexer when it has
			// arguments. For a setter, the last node is the assigned value and the rest are index
			// arguments. For source[i] = v the nodes are (i, v): nodesCount is 2, which is greater
			// than 1, so the result is indexed. A plain setter has one node and gives source.Name
			// = v.
			if(methodInfo.TryGetAssociatedProperty(out property)) {
				PropertyAccessors accessors = property.GetAccessors();
				IEnumerable<SyntaxNode> nodes = GetArgumentNodes(arguments, false);
				int nodesCount = nodes.Count();
				if(accessors.Getter == methodInfo.MethodHandle) {
					SyntaxNode reference = GeneratePropertyReference(property, methodInfo.Assembly, nodesCount > 0, source, nodes);
					Push(reference, methodInfo.GetReturnType(Method.Definition, DeclaringType));
					return null;
				}
				else if(accessors.Setter == methodInfo.MethodHandle) {
					SyntaxNode reference = GeneratePropertyReference(property, methodInfo.Assembly, nodesCount > 1, source, nodes.Take(nodesCount - 1));
					return GeneratePropertyAssignment(reference, nodes.Last());
				}
			}
			EventDefinition @event;
			// The handler is taken as the first argument.
			if(methodInfo.TryGetAssociatedEvent(out @event)) {
				return GenerateEventHandlerAddOrRemove(methodInfo, @event, arguments.First().Node, source);
			}
			// Methods with an instantiation get explicit type arguments as a generic name.
			SyntaxNode methodName = methodInfo.IsMethodSpec ? 
				CodeGenerator.GenericName(methodInfo.Name, GetTypeArguments(methodInfo)).WithNavAnnotation(methodInfo.Name, methodInfo) : 
				CodeGenerator.IdentifierName(methodInfo.Name).WithNavAnnotation(methodInfo);
			// Extension methods are shown in instance form. The first argument, in parentheses,
			// replaces the static type receiver and is dropped from the argument list: Ext.M(x, y)
			// becomes (x).M(y).
			if(methodInfo.IsExtensionMethod) {
				source = Builder.CodeGenerator.ParenthesizedExpression(arguments.First().Node);
				arguments = arguments.Skip(1);
			}
			var invocation = CodeGenerator.MemberAccessExpression(source, methodName);
			return GenerateInvocation(invocation, GetArgumentNodes(arguments, true), methodInfo.GetReturnType(Method.Definition, DeclaringType));
		}
		SyntaxNode GetLocalVariableReference(Instruction instruction, out StackItemType type) {
			int index = GetLocalVariableIndex(instruction);
			string name = GetLocalVariableName(index, out type);
			return CodeGenerator.IdentifierName(name);
		}
		void ProcessLocalVariableReference(Instruction instruction) {
			StackItemType type;
			SyntaxNode node = GetLocalVariableReference(instruction, out type);
			Push(node, type);
		}
		public void Push(SyntaxNode node) {
			Push(node, null);
		}
		public void Push(SyntaxNode node, StackItemType type) {
			Push(new StackItem(node, type));
		}
		/// <summary>
		/// Every push lands here; the item is stored as is, without a copy, so later UpdateNode
		/// calls on it stay visible on the stack.
		/// </summary>
		public void Push(IStackItem item) {
			dataFlowStack.Push(item);
		}
		/// <summary>
		/// Rewrites a value to fit the type it is used as. A null context returns the node
		/// unchanged. An int literal in a bool context becomes true or false (non-zero gives true),
		/// and a literal in an enum context becomes an enum member access. Conditional and
		/// parenthesized expressions are converted branch by branch. An enum-typed value used where
		/// neither an enum nor object is expected gets an explicit cast, such as (int)e.
		/// </summary>
		public SyntaxNode ConvertLiteralExpression(SyntaxNode node, StackItemType nodeType, StackItemType contexType) {
			if(contexType == null)
				return node;
			SyntaxNode condition, trueExpression, falseExpression, operand;
			if(ExpressionBuilder.IsLiteralExpression(node)) {
				if(contexType.IsBoolean) {
					object value = ExpressionBuilder.GetLiteralExpressionValue(node);
					if(value is int) {
						if((int)value != 0)
							return CodeGenerator.TrueLiteralExpression();
						else
							return CodeGenerator.FalseLiteralExpression();
					}
				}
				EnumResolvingResult resolvingResult;
				if(contexType.IsEnum(out resolvingResult)) {
					return ExpressionBuilder.EnumElementAccess(ExpressionBuilder.GetLiteralExpressionValue(node), resolvingResult, DeclaringType.NamespaceName);
				}
			}
			if(ExpressionBuilder.IsConditionalExpression(node, out condition, out trueExpression, out falseExpression)) {
				// Parentheses are stripped from the true branch before it is converted, but the
				// false branch is passed as it is.
				return CodeGenerator.ConditionalExpression(condition, 
					ConvertLiteralExpression(ExpressionBuilder.RemoveParenthesizedExpressions(trueExpression), nodeType, contexType), 
					ConvertLiteralExpression(falseExpression, nodeType, contexType));
			}
			if(ExpressionBuilder.IsParenthesizedExpression(node, out operand)) {
				return CodeGenerator.ParenthesizedExpression(ConvertLiteralExpression(operand, nodeType, contexType));
			}
			if(nodeType != null && nodeType.IsEnum() && !contexType.IsEnum() && !contexType.IsObject) {
				return CreateTypeCastExpression(contexType, node);
			}
			return node;
		}
		/// <summary>
		/// Pops and converts to the expected type. For example, with a bool context, literal 0
		/// comes back as false.
		/// </summary>
		public SyntaxNode Pop(StackItemType type) {
			StackItemType stackItemType;
			return ConvertLiteralExpression(Pop(out stackItemType), stackItemType, type);
		}
		public SyntaxNode Pop() {
			StackItemType stackItemType;
			var item = PopItem(out stackItemType);
			return item == null ? null : item.Node;
		}
		public SyntaxNode Pop(out StackItemType type) {
			var item = PopItem(out type);
			return item == null ? null : item.Node;
		}
		/// <summary>
		/// Stack&lt;T&gt;.Pop throws on an empty stack. A popped ConditionStackItem, while
		/// AdditionalNode is set, is spilled into a new local. AdditionalNode gets an if branch
		/// assigning TrueNode and an else branch assigning FalseNode, and the local's identifier is
		/// returned in place of the condition. Without AdditionalNode, the item is returned as it
		/// is.
		/// </summary>
		public IStackItem PopItem(out StackItemType type) {
			var item = dataFlowStack.Pop();
			type = item.Type;
			var conditionStack = item as ConditionStackItem;
			if(conditionStack != null && AdditionalNode != null) {
				string variableName = AddLocalVariable(conditionStack.Type);
				SyntaxNode identifier = CodeGenerator.IdentifierName(variableName);
				var statement = AdditionalNode;
				statement = Builder.AddIfStatement(statement, GenerateAssignmentStatement(identifier, conditionStack.TrueNode));
				statement = Builder.AddElseStatement(statement, GenerateAssignmentStatement(identifier, conditionStack.FalseNode));
				AdditionalNode = statement;
				return new StackItem(identifier, type);
			}
			return item;
		}
		/// <summary>
		/// Walks the sequence to the given position and returns default(T) when the index is out of
		/// range; a negative index never matches and so also gives the default.
		/// </summary>
		T GetElementByIndex<T>(IEnumerable<T> parameters, int index) {
			int counter = 0;
			foreach(T param in parameters) {
				if(counter++ == index)
					return param;
			}
			return default(T);
		}
		/// <summary>
		/// The index is a declared-parameter index, after the receiver offset. The type comes from
		/// the signature's parameter list and the name from Method.Parameters, both taken at the
		/// same position.
		/// </summary>
		string GetParameterName(int index, out StackItemType type) {
			IEnumerable<IParameterSignature> parameterTypes = ((IHasParamsSignature)MethodSignature).Params;
			IParameterSignature parameterTypeSignature = GetElementByIndex(parameterTypes, index);
			type = CreateType(parameterTypeSignature.Type);
			IEnumerable<Parameter> paramList = Method.Parameters;
			var param = GetElementByIndex(paramList, index);
			return Reader.GetString(param.Name);
		}
		/// <summary>
		/// Keeps the slot and name but clears the type and address, so positions and the names of
		/// later locals stay valid while GetLocalDeclarations skips this one. Returns the address
		/// the local had before.
		/// </summary>
		public string RemoveLocalVariable(Instruction instruction, out int address) {
			int index = GetLocalVariableIndex(instruction);
			var item = localVariables[index];
			address = item.Item3;
			localVariables[index] = new Tuple<string, StackItemType, int>(item.Item1, null, -1);
			return item.Item1;
		}
		public string GetLocalVariableName(Instruction instruction) {
			int index = GetLocalVariableIndex(instruction);
			return localVariables[index].Item1;
		}
		string GetLocalVariableName(int index, out StackItemType type) {
			var variable = localVariables[index];
			type = variable.Item2;
			return variable.Item1;
		}
		/// <summary>
		/// Ldc_I4 must carry a boxed int for the unboxing cast. Ldc_I4_S goes through Convert, so a
		/// boxed sbyte such as -1 gives -1. The short fixed forms need no argument, and any other
		/// opcode throws.
		/// </summary>
		int GetIntValue(Instruction instruction) {
			switch(instruction.TypeCode) {
				case InstructionTypeCode.Ldc_I4:
					return (int)instruction.Argument;
				case InstructionTypeCode.Ldc_I4_0:
					return 0;
				case InstructionTypeCode.Ldc_I4_1:
					return 1;
				case InstructionTypeCode.Ldc_I4_2:
					return 2;
				case InstructionTypeCode.Ldc_I4_3:
					return 3;
				case InstructionTypeCode.Ldc_I4_4:
					return 4;
				case InstructionTypeCode.Ldc_I4_5:
					return 5;
				case InstructionTypeCode.Ldc_I4_6:
					return 6;
				case InstructionTypeCode.Ldc_I4_7:
					return 7;
				case InstructionTypeCode.Ldc_I4_8:
					return 8;
				case InstructionTypeCode.Ldc_I4_M1:
					return -1;
				case InstructionTypeCode.Ldc_I4_S:
					return Convert.ToInt32(instruction.Argument);
				default:
					throw new Exception();
			}
		}
		/// <summary>
		/// The literal is pushed with no type, so the consumer's context decides its final form,
		/// for example true or an enum member.
		/// </summary>
		void PushLiteralExpression(object value, SignatureTypeCode type) {
			SyntaxNode node = CodeGenerator.LiteralExpression(value);
			Push(node);
		}
		/// <summary>
		/// (x as T) == null becomes !(x is T). Otherwise value types use value equality and
		/// everything else uses reference equality.
		/// </summary>
		SyntaxNode EqualsExpression(SyntaxNode left, SyntaxNode right, bool isValueType) {
			SyntaxNode type = null;
			SyntaxNode expression = null;
			if(ExpressionBuilder.IsTryCastExpression(left, out expression, out type) && ExpressionBuilder.IsNullLiteralExpression(right)) {
				return CodeGenerator.LogicalNotExpression(CodeGenerator.IsTypeExpression(expression, type));
			}
			if(isValueType)
				return CodeGenerator.ValueEqualsExpression(left, right);
			return  CodeGenerator.ReferenceEqualsExpression(left, right);
		}
		/// <summary>
		/// (x as T) != null becomes "x is T"; otherwise this mirrors EqualsExpression.
		/// </summary>
		SyntaxNode NotEqualsExpression(SyntaxNode left, SyntaxNode right, bool isValueType) {
			SyntaxNode type = null;
			SyntaxNode expression = null;
			if(ExpressionBuilder.IsTryCastExpression(left, out expression, out type) && ExpressionBuilder.IsNullLiteralExpression(right)) {
				return CodeGenerator.IsTypeExpression(expression, type);
			}
			if(isValueType)
				return CodeGenerator.ValueNotEqualsExpression(left, right);
			return CodeGenerator.ReferenceNotEqualsExpression(left, right);
		}
		/// <summary>
		/// Unsigned and short forms map to the same kind. brfalse maps to Equal and brtrue to
		/// NotEqual, because ProcessBrBoolean compares the operand with zero or null. Opcodes not
		/// listed give None.
		/// </summary>
		BinaryOperatorKind GetOperatorKind(InstructionTypeCode typeCode) {
			switch(typeCode) {
				case InstructionTypeCode.Ceq:
				case InstructionTypeCode.Brfalse:
				case InstructionTypeCode.Brfalse_S:
				case InstructionTypeCode.Beq:
				case InstructionTypeCode.Beq_S:
					return BinaryOperatorKind.Equal;
				case InstructionTypeCode.Cgt:
				case InstructionTypeCode.Cgt_Un:
				case InstructionTypeCode.Bgt:
				case InstructionTypeCode.Bgt_S:
				case InstructionTypeCode.Bgt_Un:
				case InstructionTypeCode.Bgt_Un_S:
					return BinaryOperatorKind.GreaterThan;
				case InstructionTypeCode.Brtrue:
				case InstructionTypeCode.Brtrue_S:
				case InstructionTypeCode.Bne_Un:
				case InstructionTypeCode.Bne_Un_S:
					return BinaryOperatorKind.NotEqual;
				case InstructionTypeCode.Clt:
				case InstructionTypeCode.Clt_Un:
				case InstructionTypeCode.Blt:
				case InstructionTypeCode.Blt_S:
				case InstructionTypeCode.Blt_Un:
				case InstructionTypeCode.Blt_Un_S:
					return BinaryOperatorKind.LessThan;
				case InstructionTypeCode.Ble:
				case InstructionTypeCode.Ble_S:
				case InstructionTypeCode.Ble_Un:
				case InstructionTypeCode.Ble_Un_S:
					return BinaryOperatorKind.LessThanOrEqual;
				case InstructionTypeCode.Bge:
				case InstructionTypeCode.Bge_S:
				case InstructionTypeCode.Bge_Un:
				case InstructionTypeCode.Bge_Un_S:
					return BinaryOperatorKind.GreaterThanOrEqual;
			}
			return BinaryOperatorKind.None;
		}
		/// <summary>
		/// Handles two patterns before the general mapping. "x &gt; null", which cgt.un produces
		/// for a non-null test, becomes x != null, and "x &gt; false" becomes x alone. Kinds with
		/// no case return null, which PushBinaryExpression uses as the signal to build an
		/// arithmetic expression instead.
		/// </summary>
		SyntaxNode GenerateRelationalOperation(SyntaxNode left, SyntaxNode right, BinaryOperatorKind operatorKind, bool isValueType) {
			if(operatorKind == BinaryOperatorKind.GreaterThan) {
				if(ExpressionBuilder.IsNullLiteralExpression(right)) {
					return NotEqualsExpression(left, right, isValueType);
				} else if(ExpressionBuilder.IsFalseLiteralExpression(right)) {
					return left;
				}
			}
			switch(operatorKind) {
				case BinaryOperatorKind.GreaterThan:
					return CodeGenerator.GreaterThanExpression(left, right);
				case BinaryOperatorKind.Equal:
					return EqualsExpression(left, right, isValueType);
				case BinaryOperatorKind.LessThan:
					return CodeGenerator.LessThanExpression(left, right);
				case BinaryOperatorKind.LessThanOrEqual:
					return CodeGenerator.LessThanOrEqualExpression(left, right);
				case BinaryOperatorKind.GreaterThanOrEqual:
					return CodeGenerator.GreaterThanOrEqualExpression(left, right);
				case BinaryOperatorKind.NotEqual:
					return NotEqualsExpression(left, right, isValueType);
			}
			return null;
		}
		/// <summary>
		/// A compare-and-branch pushes the comparison typed as Boolean, and ProcessBrBoolean pops
		/// it at once. The operand is bool and the opcode is not brfalse, so the comparison itself
		/// is returned as the branch condition. For example, blt a, b yields a &lt; b.
		/// </summary>
		SyntaxNode ProcessConditionalBreak(Instruction instruction) {
			PushRelationalOperation(instruction);
			return ProcessBrBoolean(instruction);
		}
		/// <summary>
		/// Returns the condition under which the branch is taken. A bool operand is returned as it
		/// is, or negated for brfalse. Any other operand is compared with 0 for value types or with
		/// null otherwise: brtrue on a reference gives x != null, and brfalse on an int gives i ==
		/// 0. The 0 is first converted to the operand's type, so an enum operand is compared with
		/// an enum member.
		/// </summary>
		SyntaxNode ProcessBrBoolean(Instruction instruction) {
			bool inverse = instruction.TypeCode == InstructionTypeCode.Brfalse || instruction.TypeCode == InstructionTypeCode.Brfalse_S;
			StackItemType left;
			SyntaxNode leftOperand = Pop(out left);
			if(left != null && left.IsBoolean) {
				if(!inverse)
					return leftOperand;
				return CodeGenerator.LogicalNotExpression(leftOperand);
			}
			bool isValueType = left != null && left.IsValueType;
			SyntaxNode rightOperand = isValueType ? CodeGenerator.LiteralExpression(0) : CodeGenerator.NullLiteralExpression();
			rightOperand = ConvertLiteralExpression(rightOperand, null, left);
			return GenerateRelationalOperation(leftOperand, rightOperand, GetOperatorKind(instruction.TypeCode), isValueType);
		}
		public void StartEnclosingBlock(IBlock block) {
			enclosingBlocks.Push(block);
		}
		/// <summary>
		/// Accepts the same block instance or a block with the same start and end. Any other block
		/// throws, so starts and ends must be strictly nested.
		/// </summary>
		public void EndEnclosingBlock(IBlock block) {
			IBlock topBlock = enclosingBlocks.Peek();
			if(ReferenceEquals(topBlock, block) || (topBlock.Start == block.Start && topBlock.End == block.End)) {
				enclosingBlocks.Pop();
				return;
			}
			throw new InvalidOperationException();
		}
		/// <summary>
		/// Looks only at the innermost block; Peek throws when no block has been started.
		/// </summary>
		bool TryGetEnclosingBlock<T>(out T block) {
			IBlock topBlock = enclosingBlocks.Peek();
			if(!(topBlock is T)) {
				block = default(T);
				return false;
			}
			block = (T)topBlock;
			return true;
		}
		/// <summary>
		/// The target is the address after the instruction plus the signed offset. A br.s at 0x10
		/// of size 2 with offset -8 targets 0x0A. br.s carries an sbyte offset and br an int
		/// offset. Only a jump to the start of the innermost while loop's first condition block
		/// becomes "continue"; every other jump throws.
		/// </summary>
		SyntaxNode ProcessUnconditionalGoto(Instruction instruction) {
			int targetAddress = instruction.Address + instruction.Size;
			targetAddress += instruction.TypeCode == InstructionTypeCode.Br_S ? (sbyte)instruction.Argument : (int)instruction.Argument;
			IWhileLoopBlock parentBlock;
			if(TryGetEnclosingBlock<IWhileLoopBlock>(out parentBlock)) {
				if(targetAddress == parentBlock.ConditionBlocks.First().Start) {
					return Builder.CodeGenerator.ContinueWhileStatement();
				}
			}
			throw new Exception();
		}
		/// <summary>
		/// The out parameters are declared as (right, left), so the local named left gets the top
		/// of the stack. Passing (right, left) restores source order: for a &lt; b, a was pushed
		/// first and becomes the left operand. The value-type flag comes from a's type, and the
		/// result is pushed typed as Boolean.
		/// </summary>
		void PushRelationalOperation(Instruction instruction) {
			SyntaxNode left;
			SyntaxNode right;
			StackItemType type;
			GetLeftAndRightSides(out left, out right, out type);
			var expression = GenerateRelationalOperation(right, left, GetOperatorKind(instruction.TypeCode), type != null && type.IsValueType);
			Push(expression, CreatePrimitiveType(SignatureTypeCode.Boolean));
		}
		/// <summary>
		/// A static field's owner is its type expression, while an instance field pops its object
		/// from the stack. In a constructor, a backing field is shown as the auto-implemented
		/// property whose getter reads that field, and the first such property found wins.
		/// Otherwise the result is owner.Field, annotated with the field's definition handle.
		/// </summary>
		SyntaxNode GenerateFieldAccessExpression(FieldDefinitionInfo fieldInfo, Handle handle) {
			SyntaxNode declaringType;
			if(fieldInfo.IsStatic()) {
				declaringType = Builder.TypeExpressionBuilder.Build(fieldInfo.DeclaringType);
			} else {
				StackItemType type;
				declaringType = Pop(out type);
			}
			if(Method.IsConstructor && fieldInfo.IsBackingField()) {
				MetadataReader reader = fieldInfo.Assembly.Reader;
				foreach(var propertyHandle in fieldInfo.DeclaringType.Definition.GetProperties()) {
					PropertyDefinition prop = reader.GetPropertyDefinition(propertyHandle);
					MethodDefinitionHandle getterHandle = prop.GetAccessors().Getter;
					if(!getterHandle.IsNil && Extensions.IsAutoImplementedPropertyGetter(new MethodDefinitionInfo(reader.GetMethodDefinition(getterHandle), getterHandle, fieldInfo.Assembly, fieldInfo.DeclaringType), fieldInfo.Name)) {
						return GeneratePropertyReference(prop, fieldInfo.Assembly, false, declaringType, null);
					}
				}
			}
			var fieldIdentifier = CodeGenerator.IdentifierName(fieldInfo.Name).WithNavAnnotation(fieldInfo);
			return CodeGenerator.MemberAccessExpression(declaringType, fieldIdentifier).WithAdditionalAnnotations(Annotations.DefinitionHandleAnnotation(handle));
		}
		SyntaxNode GenerateFieldAccessExpression(Instruction instruction, out StackItemType type) {
			FieldDefinitionInfo fieldInfo = Extensions.GetFieldDefinitionInfoFromArgument(instruction, Assembly);
			type = CreateType(fieldInfo.Type, fieldInfo.Assembly);
			return GenerateFieldAccessExpression(fieldInfo, (Handle)instruction.Argument);
		}
		void PushFieldAccessExpression(Instruction instruction) {
			StackItemType type;
			SyntaxNode node = GenerateFieldAccessExpression(instruction, out type);
			Push(node, type);
		}
		/// <summary>
		/// The value is popped before the object, matching stfld, which leaves the value on top. It
		/// is converted to the field's type, so a bool field assigned 1 gets true.
		/// </summary>
		SyntaxNode GenerateFieldAssignment(Instruction instruction) {
			FieldDefinitionInfo fieldInfo = Extensions.GetFieldDefinitionInfoFromArgument(instruction, Assembly);
			SyntaxNode value = Pop(CreateType(fieldInfo.Type, fieldInfo.Assembly));
			SyntaxNode fieldAccessExpr = GenerateFieldAccessExpression(fieldInfo, (Handle)instruction.Argument);
			return GenerateAssignmentStatement(fieldAccessExpr, value);
		}
		/// <summary>
		/// For pop: only a discarded invocation becomes a statement. Any other discarded value is
		/// dropped, and an empty stack gives null.
		/// </summary>
		SyntaxNode GenerateExpressionStatement() {
			StackItemType type;
			var node = dataFlowStack.Count > 0 ? Pop(out type) : null;
			if(node == null)
				return null;
			if(ExpressionBuilder.IsInvocationExpression(node)) {
				return CodeGenerator.ExpressionStatement(node);
			}
			return null;
		}
		/// <summary>
		/// x &lt;&lt; (n &amp; 31) becomes x &lt;&lt; n, since C# already masks an int shift count
		/// to its low five bits. The literal must equal a boxed int 31; any other mask is kept.
		/// </summary>
		SyntaxNode GetShiftExpressionRight(SyntaxNode node) {
			if(ExpressionBuilder.IsBitwiseAndExpression(node)) {
				SyntaxNode left = ExpressionBuilder.GetBinaryExpressionLeft(node);
				left = ExpressionBuilder.RemoveParenthesizedExpressions(left);
				SyntaxNode right = ExpressionBuilder.GetBinaryExpressionRight(node);
				right = ExpressionBuilder.RemoveParenthesizedExpressions(right);
				if(ExpressionBuilder.IsLiteralExpression(right) && ExpressionBuilder.GetLiteralExpressionValue(right).Equals(31)) {
					return left;
				}
			}
			return node;
		}
		/// <summary>
		/// PushBinaryExpression reaches this method only when GenerateRelationalOperation returns
		/// null, which is for the arithmetic and bitwise kinds; any kind without a case throws.
		/// </summary>
		SyntaxNode GenerateBinaryExpression(BinaryOperatorKind operatorKind, SyntaxNode left, SyntaxNode right) {
			switch(operatorKind) {
				case BinaryOperatorKind.Add:
					return CodeGenerator.AddExpression(left, right);
				case BinaryOperatorKind.BitwiseAnd:
					return CodeGenerator.BitwiseAndExpression(left, right);
				case BinaryOperatorKind.Subtract:
					return CodeGenerator.SubtractExpression(left, right);
				case BinaryOperatorKind.Multiply:
					return CodeGenerator.MultiplyExpression(left, right);
				case BinaryOperatorKind.Divide:
					return CodeGenerator.DivideExpression(left, right);
				case BinaryOperatorKind.BitwiseOr:
					return CodeGenerator.BitwiseOrExpression(left, right);
				case BinaryOperatorKind.ExclusiveOr:
					return CodeGenerator.ExclusiveOrExpression(left, right);
				case BinaryOperatorKind.LeftShift:
					return CodeGenerator.LeftShiftExpression(left, right);
				case BinaryOperatorKind.RightShift:
					return CodeGenerator.RightShiftExpression(left, right);
				case BinaryOperatorKind.Modulo:
					return CodeGenerator.ModuloExpression(left, right);
				case BinaryOperatorKind.Equal:
					return CodeGenerator.ValueEqualsExpression(left, right);
				case BinaryOperatorKind.NotEqual:
					return CodeGenerator.ValueNotEqualsExpression(left, right);
				case BinaryOperatorKind.LessThan:
				case BinaryOperatorKind.LessThanOrEqual:
					return CodeGenerator.LessThanExpression(left, right);
				case BinaryOperatorKind.GreaterThan:
					return CodeGenerator.GreaterThanExpression(left, right);
				case BinaryOperatorKind.GreaterThanOrEqual:
					return CodeGenerator.GreaterThanOrEqualExpression(left, right);
			}
			throw new Exception();
		}
		/// <summary>
		/// Overflow-checked and unsigned opcodes map to the same operator as the plain forms; any
		/// other opcode throws.
		/// </summary>
		SyntaxNode GenerateBinaryExpression(Instruction instruction, SyntaxNode left, SyntaxNode right) {
			switch(instruction.TypeCode) {
				case InstructionTypeCode.Add:
				case InstructionTypeCode.Add_Ovf:
				case InstructionTypeCode.Add_Ovf_Un:
					return CodeGenerator.AddExpression(left, right);
				case InstructionTypeCode.And:
					return CodeGenerator.BitwiseAndExpression(left, right);
				case InstructionTypeCode.Sub:
				case InstructionTypeCode.Sub_Ovf:
				case InstructionTypeCode.Sub_Ovf_Un:
					return CodeGenerator.SubtractExpression(left, right);
				case InstructionTypeCode.Mul:
				case InstructionTypeCode.Mul_Ovf:
				case InstructionTypeCode.Mul_Ovf_Un:
					return CodeGenerator.MultiplyExpression(left, right);
				case InstructionTypeCode.Div:
				case InstructionTypeCode.Div_Un:
					return CodeGenerator.DivideExpression(left, right);
				case InstructionTypeCode.Or:
					return CodeGenerator.BitwiseOrExpression(left, right);
				case InstructionTypeCode.Xor:
					return CodeGenerator.ExclusiveOrExpression(left, right);
				case InstructionTypeCode.Shl:
					right = GetShiftExpressionRight(right);
					return CodeGenerator.LeftShiftExpression(left, right);
				case InstructionTypeCode.Shr:
				case InstructionTypeCode.Shr_Un:
					right = GetShiftExpressionRight(right);
					return CodeGenerator.RightShiftExpression(left, right);
				case InstructionTypeCode.Rem:
				case InstructionTypeCode.Rem_Un:
					return CodeGenerator.ModuloExpression(left, right);
			}
			throw new Exception();
		}
		void GetLeftAndRightSides(out SyntaxNode right, out SyntaxNode left) {
			StackItemType type;
			GetLeftAndRightSides(out right, out left, out type);
		}
		/// <summary>
		/// Pops the top (right) operand and then the lower (left) one, and converts each literal in
		/// the context of the other side's type. For example, e == 2 with e an enum turns 2 into an
		/// enum member, and b == 0 with b a bool turns 0 into false. The type returned is the lower
		/// operand's type.
		/// </summary>
		void GetLeftAndRightSides(out SyntaxNode right, out SyntaxNode left, out StackItemType type) {
			StackItemType rightType;
			right = Pop(out rightType);
			StackItemType leftType;
			left = Pop(out leftType);
			right = ConvertLiteralExpression(right, rightType, leftType);
			left = ConvertLiteralExpression(left, leftType, rightType);
			type = leftType;
		}
		/// <summary>
		/// The operands are already in source order from GetArguments. A relational operator is
		/// tried first and an arithmetic one second, and the result is typed by the operator
		/// method's return type.
		/// </summary>
		void PushBinaryExpression(BaseMethodInfo methodInfo, IStackItem left, IStackItem right) {
			var kind = methodInfo.OperatorKind;
			var leftExpr = left.Node;
			var rightExpr = right.Node;
			var expression = GenerateRelationalOperation(leftExpr, rightExpr, kind, left.Type.IsValueType);
			if(expression == null) {
				expression = GenerateBinaryExpression(kind, leftExpr, rightExpr);
			}
			Push(expression, methodInfo.GetReturnType(Method.Definition, DeclaringType));
		}
		/// <summary>
		/// The result takes the left operand's type. For example, flags | 4 on an enum stays
		/// enum-typed, with 4 converted to a member.
		/// </summary>
		void PushBinaryExpression(Instruction instruction) {
			SyntaxNode right;
			SyntaxNode left;
			StackItemType type;
			GetLeftAndRightSides(out right, out left, out type);
			SyntaxNode expression = GenerateBinaryExpression(instruction, left, right);
			Push(expression, type);
		}
		/// <summary>
		/// Pops the index and then the array. If the array is a creation expression and the same
		/// node is still below it, as left by newarr then dup, the creation is spilled into a
		/// local: AdditionalNode becomes "var_k = new T[n]" and the array item is renamed var_k.
		/// StoreStackItem pushes the item again, and the Pop that follows removes that extra copy.
		/// That leaves one copy on the stack reading var_k, and the element access uses var_k too.
		/// </summary>
		SyntaxNode GenerateArrayElementAccessExpression(out StackItemType arrayType) {
			arrayType = null;
			StackItemType tmp;
			SyntaxNode indexValue = Pop(out tmp);
			StackItemType type;
			SyntaxNode array = Pop(out type);
			if(ExpressionBuilder.IsArrayCreationExpression(array)) {
				var peek = dataFlowStack.Peek();
				if(ReferenceEquals(peek.Node, array)) {
					AdditionalNode = StoreStackItem(peek);
					array = Pop();
				}
			}
			// The pushed result type is the array's element type.
			arrayType = new StackItemType(type.ArrayType, Assembly);
			return CodeGenerator.ElementAccessExpression(array, new[] { indexValue });
		}
		void PushArrayElementAccessExpression() {
			StackItemType type = null;
			Push(GenerateArrayElementAccessExpression(out type), type);
		}
		/// <summary>
		/// The value comes off first, then the index and the array, matching stelem's operand order
		/// (array, index, value).
		/// </summary>
		SyntaxNode GenerateArrayElementAssigment(Instruction instruction) {
			StackItemType type;
			SyntaxNode value = Pop(out type);
			StackItemType tmp = null;
			SyntaxNode arrayExpr = GenerateArrayElementAccessExpression(out tmp);
			return GenerateAssignmentStatement(arrayExpr, value);
		}
		/// <summary>
		/// Pops the length and pushes "new T[length]" typed as a single-dimensional array of the
		/// element type.
		/// </summary>
		void PushArrayCreateExpression(Instruction instruction) {
			var arrayTypeSignature = SignatureParser.GetTypeSigByHandle((Handle) instruction.Argument, Assembly);
			SyntaxNode type = Builder.TypeExpressionBuilder.Build(arrayTypeSignature, Assembly, Method);
			StackItemType tmp;
			SyntaxNode length = Pop(out tmp);
			var expression = CodeGenerator.ArrayCreation(type, length, null);
			Push(expression, CreateType(new SZArraySig(arrayTypeSignature), Assembly));
		}
		SyntaxNode GenerateThrowStatement() {
			StackItemType type;
			SyntaxNode expression = Pop(out type);
			return CodeGenerator.ThrowStatement(expression);
		}
		SyntaxNode CreateAssigment(SyntaxNode left, SyntaxNode right) {
			return GenerateAssignmentStatement(left, right);
		}
		/// <summary>
		/// stobj leaves the value on top and the address below it; GenerateAssignmentStatement then
		/// strips the address-of from the target.
		/// </summary>
		SyntaxNode GenerateObjectAssigment() {
			StackItemType type;
			SyntaxNode value = Pop(out type);
			SyntaxNode target  = Pop(out type);
			return CreateAssigment(target, value);
		}
		/// <summary>
		/// The value is converted to the parameter's type. For the receiver slot the type is null,
		/// so no conversion happens.
		/// </summary>
		SyntaxNode GenerateArgumentAssigment(Instruction instruction) {
			StackItemType type;
			SyntaxNode parameter = GetParameterReference(instruction, out type);
			SyntaxNode value = Pop(type);
			return CreateAssigment(parameter, value);
		}
		/// <summary>
		/// Returns null when either the type or the expression is missing.
		/// </summary>
		SyntaxNode CreateTypeCastExpression(StackItemType type, SyntaxNode expression) {
			if(type == null || expression == null)
				return null;
			return CodeGenerator.ConvertExpression(BuildType(type), expression);
		}
		/// <summary>
		/// castclass and unbox.any become an explicit cast (T)x, and isinst becomes "x as T". The
		/// result is typed as the target type either way, and an unresolvable type throws.
		/// </summary>
		void PushCastExpression(Instruction instruction) {
			ITypeSignature typeSignature = SignatureParser.GetTypeSigByHandle((Handle)instruction.Argument, Assembly);
			if(typeSignature == null)
				throw new Exception();
			StackItemType tmp;
			SyntaxNode expression = Pop(out tmp);
			SyntaxNode castExpression = instruction.TypeCode == InstructionTypeCode.Castclass || instruction.TypeCode == InstructionTypeCode.Unbox_Any ? CreateTypeCastExpression(CreateType(typeSignature), expression) : CodeGenerator.TryCastExpression(expression, BuildType(CreateType(typeSignature)));
			Push(castExpression, CreateType(typeSignature));
		}
		/// <summary>
		/// A field token is pushed as a field access with Declaration set to the field definition,
		/// which GetArrayInitializer relies on to read the field's data. Any other token is pushed
		/// as a type expression.
		/// </summary>
		void PushElementByHandle(Instruction instruction) {
			Handle handle = (Handle) instruction.Argument;
			if(handle.Kind == HandleKind.FieldDefinition) {
				FieldDefinition fieldDef = Assembly.Reader.GetFieldDefinition((FieldDefinitionHandle)handle);
				StackItem node = new StackItem(GenerateFieldAccessExpression(new FieldDefinitionInfo(fieldDef, Assembly), handle), null) {
					Declaration = fieldDef
				};
				Push(node);
			} else
				Push(Builder.TypeExpressionBuilder.Build((Handle)instruction.Argument, Assembly, Method.Definition, Method.DeclaringType));
		}
		/// <summary>
		/// Both opcodes pop a static receiver and pop an instance receiver; any other opcode gives
		/// null.
		/// </summary>
		SyntaxNode GetSourceForMethodRef(BaseMethodInfo methodInfo, Instruction instruction) {
			switch(instruction.TypeCode) {
				case InstructionTypeCode.Ldftn: {
						SyntaxNode source = GetSource(instruction, methodInfo, true, true);
						if(source == null)
							return null;
						return source;
					}
				case InstructionTypeCode.Ldvirtftn: {
						SyntaxNode source = GetSource(instruction, methodInfo, true, true);
						return source;
					}
			}
			return null;
		}
		/// <summary>
		/// Builds receiver.Method as a method reference expression. For ldftn, an instance receiver
		/// is only peeked, so it stays on the stack for the delegate constructor. The definition
		/// handle annotation is added only when the method belongs to the current assembly, because
		/// a metadata handle only has meaning for its own reader.
		/// </summary>
		void PushMethodReference(Instruction instruction) {
			BaseMethodInfo methodInfo = BaseMethodInfo.Build((Handle)instruction.Argument, Assembly, Assembly.Reader);
			if(methodInfo == null)
				return;
			SyntaxNode source = GetSource(instruction, methodInfo, instruction.TypeCode == InstructionTypeCode.Ldvirtftn, false);
			if(source == null)
				return;
			var identifier = CodeGenerator.MemberAccessExpression(source, methodInfo.Name);
			var expression = ExpressionBuilder.MethodReferenceExpression(identifier);
			var annotation = Annotations.MethodReferenceAnnotation();
			expression = expression.WithAdditionalAnnotations(annotation);
			if(ReferenceEquals(methodInfo.Assembly, Assembly)) {
				annotation = Annotations.DefinitionHandleAnnotation(methodInfo.MethodHandle);
				expression = expression.WithAdditionalAnnotations(annotation);
			}
			Push(expression);
		}
		/// <summary>
		/// ldlen becomes array.Length, typed as Int32.
		/// </summary>
		void PushArrayLength() {
			StackItemType tmp;
			SyntaxNode array = Pop(out tmp);
			Push(CodeGenerator.MemberAccessExpression(array, "Length"), CreatePrimitiveType(SignatureTypeCode.Int32));
		}
		/// <summary>
		/// Negation keeps the operand's type.
		/// </summary>
		void PushNegation() {
			StackItemType type;
			SyntaxNode expression = Pop(out type);
			var negateExpression = CodeGenerator.NegateExpression(expression);
			Push(negateExpression, type);
		}
		/// <summary>
		/// Bitwise complement keeps the operand's type.
		/// </summary>
		void PushBitwiseNot() {
			StackItemType type;
			SyntaxNode expression = Pop(out type);
			var negateExpression = CodeGenerator.BitwiseNotExpression(expression);
			Push(negateExpression, type);
		}
		/// <summary>
		/// ldloca pushes &amp;local, typed as a pointer to the local's type. The address-of is
		/// stripped later when the value is used as a receiver, an out argument or an assignment
		/// target.
		/// </summary>
		void PushAdressOfExpression(Instruction instruction) {
			StackItemType local;
			SyntaxNode identifier = GetLocalVariableReference(instruction, out local);
			ITypeSignature refType;
			TypeWithModsSig.Parse(SignatureTypeCode.Pointer, local.Type, Method.Definition, out refType);
			Push(CodeGenerator.AddressOfExpression(identifier), CreateType(refType));
		}
		/// <summary>
		/// initobj pops an address, so &amp;x = default(T) is reduced to x = default(T).
		/// </summary>
		SyntaxNode GenerateValueTypeInitialization(Instruction instruction) {
			SyntaxNode type = Builder.TypeExpressionBuilder.Build((Handle)instruction.Argument, Assembly, Method.Definition, Method.DeclaringType);
			SyntaxNode defaultExpression = CodeGenerator.DefaultExpression(type);
			StackItemType stored;
			SyntaxNode expression = Pop(out stored);
			return GenerateAssignmentStatement(expression, defaultExpression);
		}
		/// <summary>
		/// Spills a value into a new local typed like the item. The item object itself is renamed,
		/// so every stack slot that holds it now reads the local. The item is pushed again, and the
		/// returned statement assigns the original expression.
		/// </summary>
		SyntaxNode StoreStackItem(IStackItem item) {
			string name = AddLocalVariable(item.Type);
			SyntaxNode currentNode = CodeGenerator.IdentifierName(name);
			SyntaxNode value = item.Node;
			item.UpdateNode(currentNode);
			Push(item);
			return GenerateAssignmentStatement(currentNode, value);
		}
		/// <summary>
		/// The address-of is ignored for the check. An identifier or array creation is duplicated
		/// by pushing the same item again, with no statement. Any other expression is spilled
		/// first: dup on a.b gives "var_5 = a.b" and two stack entries both reading var_5. Either
		/// way the same item object ends up twice on the stack.
		/// </summary>
		SyntaxNode DuplicateTopStackItem() {
			var item = dataFlowStack.Peek();
			var node = item.Node;
			node = RemoveAddressOfIfNeeded(node);
			if(string.IsNullOrEmpty(ExpressionBuilder.GetIdentifierName(node)) && !ExpressionBuilder.IsArrayCreationExpression(node)) {
				return StoreStackItem(item);
			}
			Push(item);
			return null;
		}
		/// <summary>
		/// Boxing emits no expression of its own. The value is converted as if used as the boxed
		/// type, so an int literal boxed as an enum becomes an enum member, and the original type
		/// is kept.
		/// </summary>
		void PushBoxingExpression(Instruction instruction) {
			ITypeSignature typeSignature = SignatureParser.GetTypeSigByHandle((Handle)instruction.Argument, Assembly);
			StackItemType type;
			SyntaxNode expression = Pop(out type);
			expression = ConvertLiteralExpression(expression, type, CreateType(typeSignature));
			Push(expression, type);
		}
		/// <summary>
		/// A pointer-typed value becomes *p, typed by its element type; any other value passes
		/// through unchanged.
		/// </summary>
		SyntaxNode GetPointerDereferenceIfNeeded(Instruction instruction, out StackItemType type) {
			SyntaxNode target = Pop(out type);
			if(type.IsPointer) {
				type = new StackItemType(type.ArrayType, Assembly);
				return CodeGenerator.PointerIndirectionExpression(target);
			}
			return target;
		}
		void PushValue(Instruction instruction) {
			StackItemType type;
			SyntaxNode node = GetPointerDereferenceIfNeeded(instruction, out type);
			Push(node, type);
		}
		/// <summary>
		/// stind leaves the value on top and the target below it, so the value is popped first.
		/// </summary>
		SyntaxNode GenerateValueAssignment(Instruction instruction) {
			StackItemType type;
			SyntaxNode right = Pop(out type);
			SyntaxNode left = GetPointerDereferenceIfNeeded(instruction, out type);
			return CreateAssigment(left, right);
		}
		/// <summary>
		/// ldelema is rendered the same as ldelem, as a[i]; the address is left implicit.
		/// </summary>
		void PushArrayElementAdress() {
			PushArrayElementAccessExpression();
		}
		/// <summary>
		/// Returns a statement or branch condition, or null when the instruction only changes the
		/// stack or emits nothing. Several opcodes are deliberate no-ops here, and any opcode
		/// without a case throws with the instruction in the message.
		/// </summary>
		public SyntaxNode ProcessInstruction(Instruction instruction) {
			switch(instruction.TypeCode) {
				case InstructionTypeCode.Ldc_I4:
				case InstructionTypeCode.Ldc_I4_0:
				case InstructionTypeCode.Ldc_I4_1:
				case InstructionTypeCode.Ldc_I4_2:
				case InstructionTypeCode.Ldc_I4_3:
				case InstructionTypeCode.Ldc_I4_4:
				case InstructionTypeCode.Ldc_I4_5:
				case InstructionTypeCode.Ldc_I4_6:
				case InstructionTypeCode.Ldc_I4_7:
				case InstructionTypeCode.Ldc_I4_8:
				case InstructionTypeCode.Ldc_I4_M1:
				case InstructionTypeCode.Ldc_I4_S:
					PushLiteralExpression(GetIntValue(instruction), SignatureTypeCode.Int32);
					return null;
				case InstructionTypeCode.Ldc_I8:
					PushLiteralExpression(instruction.Argument, SignatureTypeCode.Int64);
					return null;
				case InstructionTypeCode.Ldc_R8:
					PushLiteralExpression(instruction.Argument, SignatureTypeCode.Double);
					return null;
				case InstructionTypeCode.Ldc_R4:
					PushLiteralExpression(instruction.Argument, SignatureTypeCode.Single);
					return null;
				case InstructionTypeCode.Ldstr:
					PushLiteralExpression(Reader.GetUserString((UserStringHandle)instruction.Argument), SignatureTypeCode.String);
					return null;
				case InstructionTypeCode.Ldnull:
					var nullExpression = CodeGenerator.NullLiteralExpression();
					Push(nullExpression);
					return null;
				case InstructionTypeCode.Stloc_0:
				case InstructionTypeCode.Stloc_1:
				case InstructionTypeCode.Stloc_2:
				case InstructionTypeCode.Stloc_3:
				case InstructionTypeCode.Stloc_S:
				case InstructionTypeCode.Stloc:
					return GenerateLocalAssignment(instruction);
				case InstructionTypeCode.Starg_S:
				case InstructionTypeCode.Starg:
					return GenerateArgumentAssigment(instruction);
				case InstructionTypeCode.Ldloc_0:
				case InstructionTypeCode.Ldloc_1:
				case InstructionTypeCode.Ldloc_2:
				case InstructionTypeCode.Ldloc_3:
				case InstructionTypeCode.Ldloc_S:
				case InstructionTypeCode.Ldloc:
					ProcessLocalVariableReference(instruction);
					return null;
				case InstructionTypeCode.Ret:
					return GenerateReturn();
				case InstructionTypeCode.Ldfld:
				case InstructionTypeCode.Ldflda:
				case InstructionTypeCode.Ldsfld:
				case InstructionTypeCode.Ldsflda:
					PushFieldAccessExpression(instruction);
					return null;
				case InstructionTypeCode.Stfld:
				case InstructionTypeCode.Stsfld:
					return GenerateFieldAssignment(instruction);
				case InstructionTypeCode.Ceq:
				case InstructionTypeCode.Cgt:
				case InstructionTypeCode.Cgt_Un:
				case InstructionTypeCode.Clt:
				case InstructionTypeCode.Clt_Un:
					PushRelationalOperation(instruction);
					return null;
				case InstructionTypeCode.Br:
				case InstructionTypeCode.Br_S:
					return ProcessUnconditionalGoto(instruction);
				case InstructionTypeCode.Brfalse:
				case InstructionTypeCode.Brfalse_S:
				case InstructionTypeCode.Brtrue:
				case InstructionTypeCode.Brtrue_S:
					return ProcessBrBoolean(instruction);
				case InstructionTypeCode.Beq:
				case InstructionTypeCode.Beq_S:
				case InstructionTypeCode.Bne_Un:
				case InstructionTypeCode.Bne_Un_S:
				case InstructionTypeCode.Bge:
				case InstructionTypeCode.Bge_S:
				case InstructionTypeCode.Bge_Un:
				case InstructionTypeCode.Bge_Un_S:
				case InstructionTypeCode.Bgt:
				case InstructionTypeCode.Bgt_S:
				case InstructionTypeCode.Bgt_Un:
				case InstructionTypeCode.Bgt_Un_S:
				case InstructionTypeCode.Ble:
				case InstructionTypeCode.Ble_S:
				case InstructionTypeCode.Ble_Un:
				case InstructionTypeCode.Ble_Un_S:
				case InstructionTypeCode.Blt:
				case InstructionTypeCode.Blt_S:
				case InstructionTypeCode.Blt_Un:
				case InstructionTypeCode.Blt_Un_S:
					return ProcessConditionalBreak(instruction);
				case InstructionTypeCode.Add:
				case InstructionTypeCode.Sub:
				case InstructionTypeCode.Mul:
				case InstructionTypeCode.Div:
				case InstructionTypeCode.Div_Un:
				case InstructionTypeCode.Rem:
				case InstructionTypeCode.Rem_Un:
				case InstructionTypeCode.And:
				case InstructionTypeCode.Or:
				case InstructionTypeCode.Xor:
				case InstructionTypeCode.Shl:
				case InstructionTypeCode.Shr:
				case InstructionTypeCode.Shr_Un:
				case InstructionTypeCode.Add_Ovf:
				case InstructionTypeCode.Add_Ovf_Un:
				case InstructionTypeCode.Mul_Ovf:
				case InstructionTypeCode.Mul_Ovf_Un:
				case InstructionTypeCode.Sub_Ovf:
				case InstructionTypeCode.Sub_Ovf_Un:
					PushBinaryExpression(instruction);
					return null;
				case InstructionTypeCode.Ldarg_0:
				case InstructionTypeCode.Ldarg_1:
				case InstructionTypeCode.Ldarg_2:
				case InstructionTypeCode.Ldarg_3:
				case InstructionTypeCode.Ldarg_S:
				case InstructionTypeCode.Ldarg:
				case InstructionTypeCode.Ldarga:
				case InstructionTypeCode.Ldarga_S:
					PushParameterReference(instruction);
					return null;
				case InstructionTypeCode.Call:
				case InstructionTypeCode.Callvirt:
				case InstructionTypeCode.Newobj:
					return GenerateInvocation(instruction);
				case InstructionTypeCode.Ldftn:
				case InstructionTypeCode.Ldvirtftn:
					PushMethodReference(instruction);
					return null;
				case InstructionTypeCode.Newarr:
					PushArrayCreateExpression(instruction);
					return null;
				case InstructionTypeCode.Stelem_I:
				case InstructionTypeCode.Stelem_I4:
				case InstructionTypeCode.Stelem_I1:
				case InstructionTypeCode.Stelem_I2:
				case InstructionTypeCode.Stelem_I8:
				case InstructionTypeCode.Stelem_R4:
				case InstructionTypeCode.Stelem_R8:
				case InstructionTypeCode.Stelem_Ref:
				case InstructionTypeCode.Stelem_Any:
					return GenerateArrayElementAssigment(instruction);
				case InstructionTypeCode.Ldelem_I:
				case InstructionTypeCode.Ldelem_I1:
				case InstructionTypeCode.Ldelem_I2:
				case InstructionTypeCode.Ldelem_I4:
				case InstructionTypeCode.Ldelem_I8:
				case InstructionTypeCode.Ldelem_R4:
				case InstructionTypeCode.Ldelem_R8:
				case InstructionTypeCode.Ldelem_Ref:
				case InstructionTypeCode.Ldelem_U1:
				case InstructionTypeCode.Ldelem_U2:
				case InstructionTypeCode.Ldelem_U4:
				case InstructionTypeCode.Ldelem_Any:
					PushArrayElementAccessExpression();
					return null;
				case InstructionTypeCode.Castclass:
				case InstructionTypeCode.Isinst:
					PushCastExpression(instruction);
					return null;
				case InstructionTypeCode.Throw:
					return GenerateThrowStatement();
				case InstructionTypeCode.Pop:
					return GenerateExpressionStatement();
				case InstructionTypeCode.Ldlen:
					PushArrayLength();
					return null;
				case InstructionTypeCode.Ldloca_S:
				case InstructionTypeCode.Ldloca:
					PushAdressOfExpression(instruction);
					return null;
				case InstructionTypeCode.Dup:
					return DuplicateTopStackItem();
				case InstructionTypeCode.Nop:
					return null;
				// Numeric conversions emit no cast; the operand and its type stay on the stack
				// unchanged.
				case InstructionTypeCode.Conv_I1:
				case InstructionTypeCode.Conv_I2:
				case InstructionTypeCode.Conv_I4:
				case InstructionTypeCode.Conv_I8:
				case InstructionTypeCode.Conv_R4:
				case InstructionTypeCode.Conv_R8:
				case InstructionTypeCode.Conv_U4:
				case InstructionTypeCode.Conv_U8:
				case InstructionTypeCode.Conv_R_Un:
				case InstructionTypeCode.Conv_U2:
				case InstructionTypeCode.Conv_U1:
				case InstructionTypeCode.Conv_I:
				case InstructionTypeCode.Conv_U:
					return null;
				case InstructionTypeCode.Ldtoken:
					PushElementByHandle(instruction);
					return null;
				// These opcodes emit nothing and leave the stack unchanged.
				case InstructionTypeCode.Endfinally:
				case InstructionTypeCode.Endfilter:
				case InstructionTypeCode.Leave:
				case InstructionTypeCode.Leave_S:
					return null;
				case InstructionTypeCode.Box:
					PushBoxingExpression(instruction);
					return null;
				// Prefix opcodes emit nothing and leave the stack unchanged.
				case InstructionTypeCode.Constrained:
					return null;
				case InstructionTypeCode.Ldind_I:
				case InstructionTypeCode.Ldind_I1:
				case InstructionTypeCode.Ldind_I2:
				case InstructionTypeCode.Ldind_I4:
				case InstructionTypeCode.Ldind_I8:
				case InstructionTypeCode.Ldind_R4:
				case InstructionTypeCode.Ldind_R8:
				case InstructionTypeCode.Ldind_U1:
				case InstructionTypeCode.Ldind_U2:
				case InstructionTypeCode.Ldind_U4:
				case InstructionTypeCode.Ldind_Ref:
					PushValue(instruction);
					return null;
				case InstructionTypeCode.Stind_Ref:
				case InstructionTypeCode.Stind_I1:
				case InstructionTypeCode.Stind_I2:
				case InstructionTypeCode.Stind_I4:
				case InstructionTypeCode.Stind_I8:
				case InstructionTypeCode.Stind_R4:
				case InstructionTypeCode.Stind_R8:
				case InstructionTypeCode.Stind_I:
					return GenerateValueAssignment(instruction);
				case InstructionTypeCode.Neg:
					PushNegation();
					return null;
				case InstructionTypeCode.Not:
					PushBitwiseNot();
					return null;
				case InstructionTypeCode.Ldelema:
					PushArrayElementAdress();
					return null;
				case InstructionTypeCode.Rethrow:
					return CodeGenerator.ThrowStatement(null);
				case InstructionTypeCode.Stobj:
					return GenerateObjectAssigment();
				case InstructionTypeCode.Initobj:
					return GenerateValueTypeInitialization(instruction);
				// ldobj leaves its address expression on the stack as the value.
				case InstructionTypeCode.Ldobj:
					return null;
				case InstructionTypeCode.Unbox_Any:
					PushCastExpression(instruction);
					return null;
				case InstructionTypeCode.Volatile:
				case InstructionTypeCode.Readonly:
					return null;
				default:
					throw new Exception(String.Format("Unsupported instruction: {0}.", instruction));
			}
		}
		/// <summary>
		/// Yields lazily, one declaration without an initializer per local that has both a name and
		/// a type. Each declaration is annotated with the local's address, which is -1 for
		/// temporaries.
		/// </summary>
		public IEnumerable<SyntaxNode> GetLocalDeclarations() {
			foreach(var variable in localVariables) {
				if(string.IsNullOrEmpty(variable.Item1) || variable.Item2 == null)
					continue;
				string name = variable.Item1;
				StackItemType type = variable.Item2;
				int addr = variable.Item3;
				yield return CodeGenerator.LocalDeclarationStatement(BuildType(type), name, null, false).WithAnnotations(name, new[] { Annotations.LocalVariableAddressAnnotation(addr) });
			}
		}
		/// <summary>
		/// Names are Label1, Label2 and so on, in the order labels are first requested; asking
		/// again for the same block returns its existing name.
		/// </summary>
		public string GetLabel(ILabelBlock label) {
			if(labels.ContainsKey(label))
				return labels[label];
			int index = labels.Count();
			string name = string.Format("Label{0}", index + 1);
			labels.Add(label, name);
			return name;
		}
		/// <summary>
		/// Enumerating a Stack yields the top first. Reversing gives bottom to top, and pushing in
		/// that order rebuilds the same order, so the copy's Peek returns the same item. The items
		/// are shared references, so an UpdateNode after saving also shows in the saved state.
		/// </summary>
		public Stack<IStackItem> SaveStackState() {
			var state = new Stack<IStackItem>();
			foreach(var item in dataFlowStack.Reverse()) {//note: save reversed to restore
				state.Push(item);
			}
			return state;
		}
		/// <summary>
		/// Builds a new stack in the same order as the snapshot and leaves the snapshot untouched,
		/// so the same state can be restored more than once.
		/// </summary>
		public void RestoreStackState(Stack<IStackItem> stack) {
			dataFlowStack = new Stack<IStackItem>();
			foreach(var item in stack.Reverse()) {//note: restore reversed
				dataFlowStack.Push(item);
			}
		}
		public SyntaxNode InlineTempVariables(SyntaxNode node, IEnumerable<SyntaxNode> tempVariables) {
			return Builder.InlineTempVariables(node, tempVariables);
		}
		public SyntaxNode ReplaceIdentifiers(SyntaxNode node, SyntaxNode oldIdentifier, SyntaxNode newIdentifier) {
			return Builder.ReplaceIdentifiers(node, oldIdentifier, newIdentifier);
		}
		/// <summary>
		/// Set to a spill assignment by array element access and extended with if/else assignments
		/// by PopItem; nothing here clears it.
		/// </summary>
		internal SyntaxNode AdditionalNode {
			get;
			set;
		}
		MethodDefinitionInfo Method {
			get;
		}
		TypeDefinitionInfo DeclaringType {
			get {
				return Method.DeclaringType;
			}
		}
		MethodBodyBlock MethodBody {
			get {
				return Method.BodyBlock;
			}
		}
		public IAssemblyItem Assembly {
			get {
				return Method.Assembly;
			}
		}
		IMethodSignature MethodSignature {
			get {
				return Method.Signature;
			}
		}
		internal MetadataReader Reader {
			get {
				return Assembly.Reader;
			}
		}
		public DevExpress.CodeAnalysis.Editing.CRSyntaxGenerator CodeGenerator {
			get {
				return Builder.CodeGenerator;
			}
		}
		public ExpressionSyntaxBuilder ExpressionBuilder {
			get {
				return Builder.ExpressionBuilder;
			}
		}
		public SyntaxBuilder Builder {
			get;
		}
		/// <summary>
		/// Set when a this(...) or base(...) call is met in a constructor; it stays null when the
		/// base call has no arguments.
		/// </summary>
		public SyntaxNode Initializer { 
			get; 
			private set;
		}
	}
}
