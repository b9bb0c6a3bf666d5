using System.Collections;

namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>Writes members as Visual Basic: fields, methods, properties, events, delegates, parameters, type parameters.</summary>
	public class VBMemberCodeGen : MemberCodeGenBase
	{
		public VBMemberCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		#region Variables
		/// <summary>"Dim" for a local or a field without modifiers, else the modifiers alone.</summary>
		void WriteVariableStart(BaseVariable var, string keyword)
		{
			VBCodeGen.WriteAttributes(this, var);
			string modifiers = VBCodeGen.GetModifiers(var);
			if (keyword != null)
				modifiers += keyword + " ";
			else if (modifiers.Length == 0 || (var.IsLocal && var.IsStatic))
				modifiers = (var.IsLocal && var.IsStatic ? "Static " : "Dim ") + (var.IsLocal ? string.Empty : modifiers);
			Write(modifiers);
			Write(var.Name);
			VBCodeGen.WriteAsClause(this, var.MemberTypeReference);
		}
		protected override void GenerateVariable(Variable var)
		{
			WriteVariableStart(var, null);
		}
		protected override void GenerateInitializedVariable(InitializedVariable var)
		{
			WriteVariableStart(var, null);
			WriteInitializer(var.Expression);
		}
		void WriteInitializer(Expression expression)
		{
			if (expression == null)
				return;
			Write(" = ");
			CodeGen.GenerateElement(expression);
		}
		/// <summary>Dim name = value: the type is inferred.</summary>
		protected override void GenerateImplicitVariable(ImplicitVariable var)
		{
			WriteVariableStart(var, null);
			WriteInitializer(var.Expression);
		}
		protected override void GenerateConst(Const var)
		{
			WriteVariableStart(var, "Const");
			WriteInitializer(var.Expression);
		}
		protected override void GenerateVolatile(Volatile var)
		{
			GenerateVariable(var);
		}
		protected override void GenerateInitializedVolatile(InitializedVolatile var)
		{
			GenerateInitializedVariable(var);
		}
		protected override void GenerateConstVolatile(ConstVolatile var)
		{
			GenerateConst(var);
		}
		/// <summary>A range variable of a query: name = expression, or name In collection.</summary>
		protected override void GenerateQueryIdent(QueryIdent expression)
		{
			Write(expression.Name);
			VBCodeGen.WriteAsClause(this, expression.MemberTypeReference);
			if (expression.IterationExpression != null)
			{
				Write(" In ");
				CodeGen.GenerateElement(expression.IterationExpression);
			}
			else
				WriteInitializer(expression.Expression);
		}
		#endregion

		#region Parameters
		protected override void GenerateParameter(Param param)
		{
			VBCodeGen.WriteAttributes(this, param);
			if (param.IsOptional)
				Write("Optional ");
			if (param.IsParamArray)
				Write("ParamArray ");
			else
				Write(param.IsReferenceParam || param.IsOutParam ? "ByRef " : "ByVal ");
			Write(param.Name);
			VBCodeGen.WriteAsClause(this, param.MemberTypeReference);
			WriteInitializer(param.DefaultValueExpression);
		}
		/// <summary>Visual Basic marks the extension method, not its first parameter.</summary>
		protected override void GenerateExtensionMethodParam(ExtensionMethodParam param)
		{
			GenerateParameter(param);
		}
		protected override void GenerateLambdaImplicitlyTypedParam(LambdaImplicitlyTypedParam param)
		{
			Write(param.Name);
		}
		#endregion

		#region Methods, properties, events
		void WriteImplementsAndHandles(Member member)
		{
			if (member.HandlesExpressions.Count > 0)
			{
				Write(" Handles ");
				GenerateElementCollection(member.HandlesExpressions, ", ");
			}
			if (member.ImplementsExpressions.Count > 0)
			{
				Write(" Implements ");
				GenerateElementCollection(member.ImplementsExpressions, ", ");
			}
		}
		/// <summary>The method's first line: modifiers, Sub or Function, name, type parameters, parameters, type.</summary>
		void WriteMethodHeader(Method method, string keyword)
		{
			VBCodeGen.WriteAttributes(this, method);
			Write(VBCodeGen.GetModifiers(method));
			if (method.IsClassOperator && (method.IsImplicitCast || method.IsExplicitCast))
				Write(method.IsImplicitCast ? "Widening " : "Narrowing ");
			if (method.IsExtern)
			{
				Write("Declare " + keyword + " " + method.Name + " Lib \"" + method.Lib + "\"");
				if (!string.IsNullOrEmpty(method.Alias))
					Write(" Alias \"" + method.Alias + "\"");
			}
			else
			{
				Write(keyword + " " + (method.IsConstructor ? "New" : method.Name));
				VBCodeGen.WriteTypeParameters(this, method);
			}
			GenerateParameters(method.Parameters);
			if (keyword != "Sub")
				VBCodeGen.WriteAsClause(this, method.MemberTypeReference);
			WriteImplementsAndHandles(method);
		}
		static string GetMethodKeyword(Method method)
		{
			if (method.IsClassOperator)
				return "Operator";
			bool isFunction = method.MethodType == MethodTypeEnum.Function || (method.MethodType != MethodTypeEnum.Constructor && method.MemberTypeReference != null && !string.Equals(method.MemberType, "Void", System.StringComparison.OrdinalIgnoreCase) && method.MemberType != "System.Void");
			return isFunction ? "Function" : "Sub";
		}
		/// <summary>A method without a body (in an interface, MustOverride, Declare): its first line alone.</summary>
		protected override void GenerateMethodPrototype(MethodPrototype method)
		{
			WriteMethodHeader(method, GetMethodKeyword(method));
		}
		protected override void GenerateMethod(Method method)
		{
			string keyword = GetMethodKeyword(method);
			WriteMethodHeader(method, keyword);
			if (method.IsExtern || method.IsAbstract || method.Parent is Interface)
				return;
			VBCodeGen.WriteBody(this, method.Nodes);
			Write("End " + keyword);
		}
		protected override void GenerateProperty(Property property)
		{
			VBCodeGen.WriteAttributes(this, property);
			string modifiers = VBCodeGen.GetModifiers(property);
			if (property.IsWriteOnly)
				modifiers += "WriteOnly ";
			Write(modifiers + "Property " + property.Name);
			if (property.ParameterCount > 0 || property.GenerateParens)
				GenerateParameters(property.Parameters);
			VBCodeGen.WriteAsClause(this, property.MemberTypeReference);
			WriteImplementsAndHandles(property);
			// An auto-implemented property is written without its accessors.
			bool hasAccessors = !property.IsAutoImplemented && (property.HasGetter || property.HasSetter);
			if (!hasAccessors)
			{
				WriteInitializer(property.Initializer);
				return;
			}
			VBCodeGen.WriteBody(this, property.Nodes);
			Write("End Property");
		}
		protected override void GenerateEvent(Event member)
		{
			VBCodeGen.WriteAttributes(this, member);
			bool custom = member.Adder != null || member.Remover != null;
			Write(VBCodeGen.GetModifiers(member) + (custom ? "Custom " : string.Empty) + "Event " + member.Name);
			if (member.ParameterCount > 0)
				GenerateParameters(member.Parameters);
			VBCodeGen.WriteAsClause(this, member.MemberTypeReference);
			WriteImplementsAndHandles(member);
			if (!custom)
				return;
			VBCodeGen.WriteBody(this, member.Nodes);
			Write("End Event");
		}
		protected override void GenerateDelegate(DelegateDefinition member)
		{
			VBCodeGen.WriteAttributes(this, member);
			bool isFunction = member.MemberTypeReference != null && member.MemberType != "Void";
			Write(VBCodeGen.GetModifiers(member) + "Delegate " + (isFunction ? "Function " : "Sub ") + member.Name);
			VBCodeGen.WriteTypeParameters(this, member);
			GenerateParameters(member.Parameters);
			if (isFunction)
				VBCodeGen.WriteAsClause(this, member.MemberTypeReference);
		}
		protected override void GenerateEnumElement(EnumElement element)
		{
			VBCodeGen.WriteAttributes(this, element);
			Write(element.Name);
			WriteInitializer(element.ValueExpression);
		}
		#endregion

		#region Type parameters
		public override void GenerateGenericModifier(GenericModifier generic)
		{
			GenerateTypeParameters(generic);
		}
		/// <summary>(Of T, U As Class)</summary>
		public override void GenerateTypeParameters(GenericModifier generic)
		{
			if (generic == null || generic.TypeParameters.Count == 0)
				return;
			Write("(Of ");
			GenerateTypeParameterCollection(generic.TypeParameters);
			Write(")");
		}
		/// <summary>T, In T, Out T, T As IComparable, T As {Class, New}.</summary>
		public override void GenerateTypeParameter(TypeParameter parameter)
		{
			if (parameter.Direction == TypeParameterDirection.In)
				Write("In ");
			else if (parameter.Direction == TypeParameterDirection.Out)
				Write("Out ");
			Write(parameter.Name);
			TypeParameterConstraintCollection constraints = parameter.Constraints;
			if (constraints.Count == 0)
				return;
			Write(" As ");
			if (constraints.Count > 1)
				Write("{");
			GenerateTypeParameterConstraintCollection(constraints);
			if (constraints.Count > 1)
				Write("}");
		}
		/// <summary>Visual Basic writes the constraints in the type parameter list, not after the declaration.</summary>
		public override void GenerateTypeParameterConstraints(GenericModifier generic, bool addLastNewLine)
		{
		}
		public override void GenerateTypeParameterConstraints(TypeParameterCollection collection, bool addLastNewLine)
		{
		}
		public override void GenerateTypeParameterConstraint(TypeParameterConstraint constraint)
		{
			if (constraint is ClassTypeParameterConstraint)
				Write("Class");
			else if (constraint is StructTypeParameterConstraint)
				Write("Structure");
			else if (constraint is NewTypeParameterConstraint)
				Write("New");
			else if (constraint is NamedTypeParameterConstraint)
				CodeGen.GenerateElement(((NamedTypeParameterConstraint)constraint).TypeReference);
			else
				Write(constraint.Name);
		}
		#endregion
	}
}
