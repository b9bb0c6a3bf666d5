using System.Text;

namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SignatureBuilder
	{
		/// <summary>
		/// The member's key in an assembly's XML documentation file: a kind prefix (T:, M:, P:, F:, E:), the full name of
		/// its type, its name (#ctor for a constructor, `n after a generic type and ``n after a generic method), then
		/// the parameter types in parentheses, by full name: M:System.String.IndexOf(System.Char,System.Int32).
		/// A ref or out parameter's type ends with @, an array's with [], a type parameter is `n (of the type) or
		/// ``n (of the method).
		/// </summary>
		public static string GetSignatureForXmlDocumentation(IMemberElement member)
		{
			if (member == null)
				return string.Empty;
			ITypeElement type = member as ITypeElement;
			if (type != null)
				return "T:" + TypeName(type);
			StringBuilder result = new StringBuilder();
			if (member is IMethodElement)
				result.Append("M:");
			else if (member is IPropertyElement)
				result.Append("P:");
			else if (member is IEventElement)
				result.Append("E:");
			else
				result.Append("F:");
			if (member.ParentType != null)
				result.Append(TypeName(member.ParentType)).Append('.');
			IMethodElement method = member as IMethodElement;
			if (method != null && method.IsConstructor)
				result.Append(method.IsStatic ? "#cctor" : "#ctor");
			else
				result.Append(member.Name);
			if (method != null && method.IsGeneric && method.TypeParameters != null)
				result.Append("``").Append(method.TypeParameters.Count);
			IWithParameters withParameters = member as IWithParameters;
			IParameterElementCollection parameters = withParameters == null ? null : withParameters.Parameters;
			if (parameters == null || parameters.Count == 0)
				return result.ToString();
			result.Append('(');
			for (int i = 0; i < parameters.Count; i++)
			{
				if (i > 0)
					result.Append(',');
				result.Append(TypeId(parameters[i].Type, member));
				if (parameters[i].Direction == ArgumentDirection.Ref || parameters[i].Direction == ArgumentDirection.Out)
					result.Append('@');
			}
			return result.Append(')').ToString();
		}
		static string TypeName(ITypeElement type)
		{
			string name = type.FullName;
			if (type.IsGeneric && type.TypeParameters != null && type.TypeParameters.Count > 0)
				name += "`" + type.TypeParameters.Count;
			return name;
		}
		static string TypeId(ITypeReferenceExpression type, IMemberElement member)
		{
			if (type == null)
				return string.Empty;
			if (type.IsArrayType && type.BaseType != null)
				return TypeId(type.BaseType, member) + (type.Rank > 1 ? "[" + new string(',', type.Rank - 1).Replace(",", "0:,") + "0:]" : "[]");
			if (type.IsPointerType && type.BaseType != null)
				return TypeId(type.BaseType, member) + "*";
			IGenericElement method = member as IGenericElement;
			int index = method != null && method.TypeParameters != null ? IndexOf(method.TypeParameters, type.Name) : -1;
			if (index >= 0)
				return "``" + index;
			ITypeElement parentType = member.ParentType;
			index = parentType != null && parentType.TypeParameters != null ? IndexOf(parentType.TypeParameters, type.Name) : -1;
			if (index >= 0)
				return "`" + index;
			ITypeElement declaration = ParserServices.SourceTreeResolver == null ? null : type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			StringBuilder result = new StringBuilder(declaration != null ? declaration.FullName : type.FullName);
			if (type.TypeArguments != null && type.TypeArguments.Count > 0)
			{
				result.Append('{');
				for (int i = 0; i < type.TypeArguments.Count; i++)
					result.Append(i > 0 ? "," : string.Empty).Append(TypeId(type.TypeArguments[i], member));
				result.Append('}');
			}
			return result.ToString();
		}
		static int IndexOf(ITypeParameterCollection parameters, string name)
		{
			for (int i = 0; i < parameters.Count; i++)
				if (parameters[i] != null && parameters[i].Name == name)
					return i;
			return -1;
		}
	}
}
