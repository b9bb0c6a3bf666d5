using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Writes members: variables and constants, methods, properties, events, delegates, enum
	/// values, parameters, and the generic parts of a declaration (type parameters, constraints).
	/// </summary>
	public abstract class MemberCodeGenBase : LanguageElementCodeGenBase
	{
		protected MemberCodeGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			if (element is ConstVolatile)
				GenerateConstVolatile((ConstVolatile)element);
			else if (element is Const)
				GenerateConst((Const)element);
			else if (element is InitializedVolatile)
				GenerateInitializedVolatile((InitializedVolatile)element);
			else if (element is QueryIdent)
				GenerateQueryIdent((QueryIdent)element);
			else if (element is ImplicitVariable)
				GenerateImplicitVariable((ImplicitVariable)element);
			else if (element is InitializedVariable)
				GenerateInitializedVariable((InitializedVariable)element);
			else if (element is Volatile)
				GenerateVolatile((Volatile)element);
			else if (element is Variable)
				GenerateVariable((Variable)element);
			else if (element is ExtensionMethodParam)
				GenerateExtensionMethodParam((ExtensionMethodParam)element);
			else if (element is LambdaImplicitlyTypedParam)
				GenerateLambdaImplicitlyTypedParam((LambdaImplicitlyTypedParam)element);
			else if (element is Param)
				GenerateParameter((Param)element);
			else if (element is MethodPrototype)
				GenerateMethodPrototype((MethodPrototype)element);
			else if (element is Method)
				GenerateMethod((Method)element);
			else if (element is Property)
				GenerateProperty((Property)element);
			else if (element is Event)
				GenerateEvent((Event)element);
			else if (element is DelegateDefinition)
				GenerateDelegate((DelegateDefinition)element);
			else if (element is EnumElement)
				GenerateEnumElement((EnumElement)element);
			else if (element is GenericModifier)
				GenerateGenericModifier((GenericModifier)element);
			else if (element is TypeParameterConstraint)
				GenerateTypeParameterConstraint((TypeParameterConstraint)element);
			else if (element is TypeParameter)
				GenerateTypeParameter((TypeParameter)element);
			else
				return false;
			return true;
		}

		protected abstract void GenerateVariable(Variable var);
		protected abstract void GenerateInitializedVariable(InitializedVariable var);
		protected abstract void GenerateImplicitVariable(ImplicitVariable var);
		protected abstract void GenerateConst(Const var);
		protected abstract void GenerateVolatile(Volatile var);
		protected abstract void GenerateInitializedVolatile(InitializedVolatile var);
		protected abstract void GenerateConstVolatile(ConstVolatile var);
		protected abstract void GenerateQueryIdent(QueryIdent expression);
		protected abstract void GenerateParameter(Param param);
		protected abstract void GenerateExtensionMethodParam(ExtensionMethodParam param);
		protected abstract void GenerateLambdaImplicitlyTypedParam(LambdaImplicitlyTypedParam param);
		protected abstract void GenerateMethodPrototype(MethodPrototype method);
		protected abstract void GenerateMethod(Method method);
		protected abstract void GenerateProperty(Property property);
		protected abstract void GenerateEvent(Event member);
		protected abstract void GenerateDelegate(DelegateDefinition member);
		protected abstract void GenerateEnumElement(EnumElement element);

		/// <summary>The generic part of a declaration where it stands on its own.</summary>
		public abstract void GenerateGenericModifier(GenericModifier generic);
		/// <summary>The type parameter list (&lt;T, U&gt; in C#).</summary>
		public abstract void GenerateTypeParameters(GenericModifier generic);
		public abstract void GenerateTypeParameter(TypeParameter parameter);
		/// <summary>The constraint clauses of the type parameters; addLastNewLine ends the last one with a line break.</summary>
		public abstract void GenerateTypeParameterConstraints(GenericModifier generic, bool addLastNewLine);
		public abstract void GenerateTypeParameterConstraints(TypeParameterCollection collection, bool addLastNewLine);
		public abstract void GenerateTypeParameterConstraint(TypeParameterConstraint constraint);

		/// <summary>The type parameters separated by commas.</summary>
		public void GenerateTypeParameterCollection(TypeParameterCollection parameters)
		{
			GenerateElementCollection(parameters, ", ");
		}
		/// <summary>The constraints separated by commas.</summary>
		public void GenerateTypeParameterConstraintCollection(ICollection constraints)
		{
			GenerateElementCollection(constraints, ", ");
		}
	}
}
