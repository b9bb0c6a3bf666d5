using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// Writes C# members: fields, locals and constants (a declaration of several variables is
	/// written from its first one), methods, constructors, operators, properties, indexers, events,
	/// delegates, enum members, parameters, type parameters and their constraints.
	/// </summary>
	public class CSharpMemberCodeGen : MemberCodeGenBase
	{
		public CSharpMemberCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		#region Variables
		/// <summary>
		/// The first variable of a declaration writes the attributes, modifiers and type; the
		/// ones that follow it are written here, after a comma, and left out of the list they
		/// stand in. A declaration that is a statement or a field ends with a semicolon.
		/// </summary>
		void GenerateBaseVariable(BaseVariable var, Expression value)
		{
			if (var.PreviousVariable == null)
			{
				CodeGenHelper.WriteAttributes(CodeGen, var);
				CodeGenHelper.WriteModifiers(Code, var);
				if (var is Const || var.IsConst)
				{
					Code.Write("const");
					Code.Write(" ");
				}
				if (var is ImplicitVariable)
					Code.Write("var");
				else
					CodeGenHelper.WriteMemberType(CodeGen, var, null);
				Code.Write(" ");
			}
			CodeGenHelper.WriteName(Code, var.Name);
			if (value != null)
			{
				Code.Write(" ");
				Code.Write("=");
				Code.Write(" ");
				CodeGen.GenerateElement(value);
			}
			BaseVariable next = var.NextVariable;
			if (next != null)
			{
				Code.Write(",");
				Code.Write(" ");
				AddSkiped(next);
				CodeGen.GenerateElement(next);
			}
			else if (!FirstOf(var).IsDetailNode)
				Code.Write(";");
		}
		static BaseVariable FirstOf(BaseVariable var)
		{
			while (var.PreviousVariable != null)
				var = var.PreviousVariable;
			return var;
		}

		protected override void GenerateVariable(Variable var)
		{
			GenerateBaseVariable(var, null);
		}
		protected override void GenerateInitializedVariable(InitializedVariable var)
		{
			GenerateBaseVariable(var, var.Expression);
		}
		protected override void GenerateImplicitVariable(ImplicitVariable var)
		{
			GenerateBaseVariable(var, var.Expression);
		}
		protected override void GenerateConst(Const var)
		{
			GenerateBaseVariable(var, var.Value);
		}
		protected override void GenerateVolatile(Volatile var)
		{
			Code.Write("volatile");
			Code.Write(" ");
			GenerateBaseVariable(var, null);
		}
		protected override void GenerateInitializedVolatile(InitializedVolatile var)
		{
			Code.Write("volatile");
			Code.Write(" ");
			GenerateBaseVariable(var, var.Expression);
		}
		protected override void GenerateConstVolatile(ConstVolatile var)
		{
			GenerateBaseVariable(var, var.Value);
		}
		/// <summary>A range variable of a query: "[type] name" (in a let clause "name = value").</summary>
		protected override void GenerateQueryIdent(QueryIdent expression)
		{
			if (expression.MemberTypeReference != null)
			{
				CodeGen.GenerateElement(expression.MemberTypeReference);
				Code.Write(" ");
			}
			CodeGenHelper.WriteName(Code, expression.Name);
			if (expression.Expression != null)
			{
				Code.Write(" ");
				Code.Write("=");
				Code.Write(" ");
				CodeGen.GenerateElement(expression.Expression);
			}
		}
		#endregion

		#region Parameters
		protected override void GenerateParameter(Param param)
		{
			CodeGenHelper.WriteAttributes(CodeGen, param);
			switch (param.Direction)
			{
				case ArgumentDirection.Ref:
					Code.Write("ref");
					Code.Write(" ");
					break;
				case ArgumentDirection.Out:
					Code.Write("out");
					Code.Write(" ");
					break;
				case ArgumentDirection.ParamArray:
					Code.Write("params");
					Code.Write(" ");
					break;
				case ArgumentDirection.ArgList:
					Code.Write("__arglist");
					return;
			}
			if (param.MemberTypeReference != null || !string.IsNullOrEmpty(param.MemberType))
			{
				CodeGenHelper.WriteMemberType(CodeGen, param, null);
				Code.Write(" ");
			}
			CodeGenHelper.WriteName(Code, param.Name);
			if (param.DefaultValueExpression != null)
			{
				Code.Write(" ");
				Code.Write("=");
				Code.Write(" ");
				CodeGen.GenerateElement(param.DefaultValueExpression);
			}
		}
		protected override void GenerateExtensionMethodParam(ExtensionMethodParam param)
		{
			Code.Write("this");
			Code.Write(" ");
			GenerateParameter(param);
		}
		protected override void GenerateLambdaImplicitlyTypedParam(LambdaImplicitlyTypedParam param)
		{
			GenerateParameter(param);
		}
		#endregion

		#region Methods
		protected override void GenerateMethodPrototype(MethodPrototype method)
		{
			GenerateMethod(method);
		}
		/// <summary>A method without a body (abstract, extern, in an interface) ends with a semicolon.</summary>
		static bool HasBody(Method method)
		{
			if (method is MethodPrototype)
				return false;
			if (method.Parent is Interface)
				return false;
			if (method.IsAbstract || method.IsExtern)
				return method.NodeCount > 0;
			return true;
		}
		/// <summary>The C# token of the binary operator a method overloads, named by its metadata name (op_Equality: ==); else the method's name.</summary>
		static string GetOperatorToken(Method method)
		{
			OperatorType op = method.OverloadsOperator != OperatorType.None ? method.OverloadsOperator : CSharpOperatorHelper.GetOperatorTypeByMethodName(method.Name);
			BinaryOperatorExpression binary = op == OperatorType.None ? null : CSharpOperatorHelper.GetBinaryOperator(null, op, null);
			return binary == null ? method.Name : TokensHelper.GetOperatorText(binary);
		}
		protected override void GenerateMethod(Method method)
		{
			CodeGenHelper.WriteAttributes(CodeGen, method);
			CodeGenHelper.WriteModifiers(Code, method);
			// A method built as an operator's overload (IsClassOperator, OverloadsOperator) is an operator, whatever its kind says.
			switch (method.IsClassOperator && method.OverloadsOperator != OperatorType.None && method.MethodType != MethodTypeEnum.Conversion ? MethodTypeEnum.Operator : method.MethodType)
			{
				case MethodTypeEnum.Constructor:
					CodeGenHelper.WriteName(Code, method.Name);
					break;
				case MethodTypeEnum.Destructor:
				case MethodTypeEnum.Finalizer:
					Code.Write("~" + method.Name.TrimStart('~'));
					break;
				case MethodTypeEnum.Conversion:
					Code.Write(method.IsImplicitCast ? "implicit" : "explicit");
					Code.Write(" ");
					Code.Write("operator");
					Code.Write(" ");
					CodeGenHelper.WriteMemberType(CodeGen, method, "object");
					break;
				case MethodTypeEnum.Operator:
					CodeGenHelper.WriteMemberType(CodeGen, method, "void");
					Code.Write(" ");
					Code.Write(method.Name.StartsWith("operator") ? method.Name : "operator " + GetOperatorToken(method));
					break;
				default:
					// A void method typed by the framework's name (a delegate's return type read from an assembly) is C#'s void.
					if (method.MethodType == MethodTypeEnum.Void && method.MemberType == "System.Void")
						Code.Write("void");
					else
						CodeGenHelper.WriteMemberType(CodeGen, method, method.MethodType == MethodTypeEnum.Void ? "void" : "object");
					Code.Write(" ");
					GenerateQualifiedName(method);
					CodeGenHelper.WriteTypeParameters(CodeGen, method);
					break;
			}
			CodeGenHelper.WriteParameters(this, method.Parameters, "(", ")");
			if (method.Initializer != null)
				CodeGen.GenerateElement(method.Initializer);
			CodeGenHelper.WriteConstraints(CodeGen, method);
			if (HasBody(method))
				CodeGenHelper.WriteBody(this, method);
			else
				Code.Write(";");
		}
		/// <summary>The name, after the interface it implements explicitly (IList.Count).</summary>
		void GenerateQualifiedName(Member member)
		{
			if (member.NameQualifier != null)
			{
				CodeGen.GenerateElement(member.NameQualifier);
				Code.Write(".");
			}
			CodeGenHelper.WriteName(Code, member.Name);
		}
		#endregion

		#region Properties and events
		protected override void GenerateProperty(Property property)
		{
			CodeGenHelper.WriteAttributes(CodeGen, property);
			CodeGenHelper.WriteModifiers(Code, property);
			CodeGenHelper.WriteMemberType(CodeGen, property, "object");
			Code.Write(" ");
			if (property.IsIndexed)
			{
				if (property.NameQualifier != null)
				{
					CodeGen.GenerateElement(property.NameQualifier);
					Code.Write(".");
				}
				else if (property.Name != null && property.Name.LastIndexOf('.') > 0)
					Code.Write(property.Name.Substring(0, property.Name.LastIndexOf('.') + 1));	// an explicit implementation's interface
				Code.Write("this");
				CodeGenHelper.WriteParameters(this, property.Parameters, "[", "]");
			}
			else
				GenerateQualifiedName(property);
			GenerateAccessors(property);
			if (property.Initializer != null)
			{
				Code.Write(" ");
				Code.Write("=");
				Code.Write(" ");
				CodeGen.GenerateElement(property.Initializer);
				Code.Write(";");
			}
		}
		/// <summary>The accessors in braces, each on a line of its own.</summary>
		void GenerateAccessors(Member member)
		{
			Code.Write(" ");
			Code.WriteLine();
			Code.Write("{ ");
			Code.WriteLine();
			Code.IncreaseIndent();
			GenerateElementCollection(member.Nodes, " ", true);
			Code.DecreaseIndent();
			Code.Write(" ");
			Code.WriteLine();
			Code.Write("}");
		}
		/// <summary>A field-like event ("event EventHandler Changed;"), or one with add and remove accessors.</summary>
		protected override void GenerateEvent(Event member)
		{
			CodeGenHelper.WriteAttributes(CodeGen, member);
			CodeGenHelper.WriteModifiers(Code, member);
			Code.Write("event");
			Code.Write(" ");
			CodeGenHelper.WriteMemberType(CodeGen, member, "EventHandler");
			Code.Write(" ");
			GenerateQualifiedName(member);
			if (member.Adder == null && member.Remover == null)
				Code.Write(";");
			else
				GenerateAccessors(member);
		}
		#endregion

		#region Delegates and enum members
		protected override void GenerateDelegate(DelegateDefinition member)
		{
			CodeGenHelper.WriteAttributes(CodeGen, member);
			CodeGenHelper.WriteModifiers(Code, member);
			Code.Write("delegate");
			Code.Write(" ");
			CodeGenHelper.WriteType(CodeGen, member.MemberTypeReference, member.MemberType, "void");
			Code.Write(" ");
			CodeGenHelper.WriteName(Code, member.Name);
			CodeGenHelper.WriteTypeParameters(CodeGen, member);
			CodeGenHelper.WriteParameters(this, member.Parameters, "(", ")");
			CodeGenHelper.WriteConstraints(CodeGen, member);
			Code.Write(";");
		}
		/// <summary>"Name = value", with a comma after every member but the last (comments between members aside), and after the last where it had one.</summary>
		protected override void GenerateEnumElement(EnumElement element)
		{
			CodeGenHelper.WriteAttributes(CodeGen, element);
			CodeGenHelper.WriteName(Code, element.Name);
			if (element.ValueExpression != null)
			{
				Code.Write(" ");
				Code.Write("=");
				Code.Write(" ");
				CodeGen.GenerateElement(element.ValueExpression);
			}
			LanguageElement next = element.NextSibling;
			while (next != null && !(next is EnumElement))
				next = next.NextSibling;
			if (next != null || element.HasComma)
				Code.Write(",");
		}
		#endregion

		#region Generics
		public override void GenerateGenericModifier(GenericModifier generic)
		{
			GenerateTypeParameters(generic);
		}
		public override void GenerateTypeParameters(GenericModifier generic)
		{
			Code.Write("<");
			GenerateTypeParameterCollection(generic.TypeParameters);
			Code.Write(">");
		}
		public override void GenerateTypeParameter(TypeParameter parameter)
		{
			if (parameter.Direction == TypeParameterDirection.In)
			{
				Code.Write("in");
				Code.Write(" ");
			}
			else if (parameter.Direction == TypeParameterDirection.Out)
			{
				Code.Write("out");
				Code.Write(" ");
			}
			CodeGenHelper.WriteName(Code, parameter.Name);
		}
		public override void GenerateTypeParameterConstraints(GenericModifier generic, bool addLastNewLine)
		{
			GenerateTypeParameterConstraints(generic.TypeParameters, addLastNewLine);
		}
		/// <summary>One "where T : constraints" line, indented below the declaration, per type parameter that has constraints.</summary>
		public override void GenerateTypeParameterConstraints(TypeParameterCollection collection, bool addLastNewLine)
		{
			bool written = false;
			Code.IncreaseIndent();
			foreach (TypeParameter parameter in collection)
			{
				if (parameter.Constraints.Count == 0)
					continue;
				Code.WriteLine();
				Code.Write("where");
				Code.Write(" ");
				CodeGenHelper.WriteName(Code, parameter.Name);
				Code.Write(" ");
				Code.Write(":");
				Code.Write(" ");
				GenerateTypeParameterConstraintCollection(parameter.Constraints);
				written = true;
			}
			Code.DecreaseIndent();
			if (written && addLastNewLine)
				Code.WriteLine();
		}
		public override void GenerateTypeParameterConstraint(TypeParameterConstraint constraint)
		{
			NamedTypeParameterConstraint named = constraint as NamedTypeParameterConstraint;
			if (named != null)
				CodeGen.GenerateElement(named.TypeReference);
			else if (constraint is ClassTypeParameterConstraint)
				Code.Write("class");
			else if (constraint is StructTypeParameterConstraint)
				Code.Write("struct");
			else if (constraint is NewTypeParameterConstraint)
			{
				Code.Write("new");
				Code.Write("(");
				Code.Write(")");
			}
			else
				Code.Write(constraint.Name);
		}
		#endregion
	}
}
