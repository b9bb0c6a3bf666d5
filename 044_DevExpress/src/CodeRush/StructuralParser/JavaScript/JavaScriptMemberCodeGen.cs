namespace DevExpress.CodeRush.StructuralParser.JavaScript
{
	/// <summary>
	/// Writes JavaScript's members: functions (with their parameters and body), variables and
	/// parameters. JavaScript declares no types, so none is written; the kinds it doesn't have
	/// (properties, events, delegates, generics, ...) can't be written.
	/// </summary>
	public class JavaScriptMemberCodeGen : MemberCodeGenBase
	{
		public JavaScriptMemberCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		/// <summary>var name (a for loop's initializers share one var, written by the loop).</summary>
		void WriteDeclaration(Variable var)
		{
			For loop = var.Parent as For;
			if (loop == null || loop.Initializers.Count == 0 || loop.Initializers[0] == var)
				Code.Write(var is Const ? "const " : "var ");
			Code.Write(var.Name);
		}
		/// <summary>The semicolon after a declaration that stands as a statement.</summary>
		void EndDeclaration(Variable var)
		{
			if (!(var.Parent is For))
				Code.Write(";");
		}

		protected override void GenerateVariable(Variable var)
		{
			WriteDeclaration(var);
			EndDeclaration(var);
		}
		protected override void GenerateInitializedVariable(InitializedVariable var)
		{
			WriteDeclaration(var);
			if (var.Expression != null)
			{
				Code.Write(" = ");
				CodeGen.GenerateElement(var.Expression);
			}
			EndDeclaration(var);
		}
		protected override void GenerateImplicitVariable(ImplicitVariable var)
		{
			GenerateInitializedVariable(var);
		}
		protected override void GenerateConst(Const var)
		{
			GenerateInitializedVariable(var);
		}
		protected override void GenerateVolatile(Volatile var)
		{
			throw JavaScriptCodegen.NotInJavaScript(var);
		}
		protected override void GenerateInitializedVolatile(InitializedVolatile var)
		{
			throw JavaScriptCodegen.NotInJavaScript(var);
		}
		protected override void GenerateConstVolatile(ConstVolatile var)
		{
			throw JavaScriptCodegen.NotInJavaScript(var);
		}
		protected override void GenerateQueryIdent(QueryIdent expression)
		{
			throw JavaScriptCodegen.NotInJavaScript(expression);
		}
		protected override void GenerateParameter(Param param)
		{
			Code.Write(param.Name);
		}
		protected override void GenerateExtensionMethodParam(ExtensionMethodParam param)
		{
			throw JavaScriptCodegen.NotInJavaScript(param);
		}
		protected override void GenerateLambdaImplicitlyTypedParam(LambdaImplicitlyTypedParam param)
		{
			Code.Write(param.Name);
		}
		protected override void GenerateMethodPrototype(MethodPrototype method)
		{
			throw JavaScriptCodegen.NotInJavaScript(method);
		}
		/// <summary>function name(parameters) { statements }</summary>
		protected override void GenerateMethod(Method method)
		{
			Code.Write("function ");
			Code.Write(method.Name);
			GenerateParameters(method.Parameters);
			Code.WriteLine();
			Code.Write("{");
			Code.WriteLine();
			Code.IncreaseIndent();
			GenerateElementCollection(method.Nodes, string.Empty, true);
			Code.DecreaseIndent();
			if (method.NodeCount > 0)
				Code.WriteLine();
			Code.Write("}");
		}
		protected override void GenerateProperty(Property property)
		{
			throw JavaScriptCodegen.NotInJavaScript(property);
		}
		protected override void GenerateEvent(Event member)
		{
			throw JavaScriptCodegen.NotInJavaScript(member);
		}
		protected override void GenerateDelegate(DelegateDefinition member)
		{
			throw JavaScriptCodegen.NotInJavaScript(member);
		}
		protected override void GenerateEnumElement(EnumElement element)
		{
			throw JavaScriptCodegen.NotInJavaScript(element);
		}
		public override void GenerateGenericModifier(GenericModifier generic)
		{
			throw JavaScriptCodegen.NotInJavaScript(generic);
		}
		public override void GenerateTypeParameters(GenericModifier generic)
		{
			throw JavaScriptCodegen.NotInJavaScript(generic);
		}
		public override void GenerateTypeParameter(TypeParameter parameter)
		{
			throw JavaScriptCodegen.NotInJavaScript(parameter);
		}
		public override void GenerateTypeParameterConstraints(GenericModifier generic, bool addLastNewLine)
		{
			throw JavaScriptCodegen.NotInJavaScript(generic);
		}
		public override void GenerateTypeParameterConstraints(TypeParameterCollection collection, bool addLastNewLine)
		{
			throw new System.NotSupportedException("JavaScript has no type parameters.");
		}
		public override void GenerateTypeParameterConstraint(TypeParameterConstraint constraint)
		{
			throw JavaScriptCodegen.NotInJavaScript(constraint);
		}
	}
}
