using System.Text;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The signature text of a declaration, which tells overloads apart: the name, then for a
	/// method or delegate (and an indexer) the parameter types in parentheses, each after its
	/// direction (ref, out, params): Add(int, ref string).
	/// </summary>
	public static partial class SignatureBuilder
	{
		public static string GetSignature(IElement element)
		{
			if (element == null)
				return string.Empty;
			IWithParameters withParameters = element as IWithParameters;
			IParameterElementCollection parameters = withParameters == null ? null : withParameters.Parameters;
			bool showParameters = element is IMethodElement || element is IDelegateElement || (parameters != null && parameters.Count > 0);
			if (!showParameters)
				return element.Name;
			StringBuilder result = new StringBuilder(element.Name);
			result.Append('(');
			int count = parameters == null ? 0 : parameters.Count;
			for (int i = 0; i < count; i++)
			{
				if (i > 0)
					result.Append(", ");
				AppendParameter(result, parameters[i]);
			}
			result.Append(')');
			return result.ToString();
		}

		static void AppendParameter(StringBuilder result, IParameterElement parameter)
		{
			if (parameter == null)
				return;
			switch (parameter.Direction)
			{
				case ArgumentDirection.Ref:
					result.Append("ref ");
					break;
				case ArgumentDirection.Out:
					result.Append("out ");
					break;
				case ArgumentDirection.ParamArray:
					result.Append("params ");
					break;
				case ArgumentDirection.ArgList:
					result.Append("__arglist");
					return;
			}
			result.Append(TypeText(parameter.Type));
		}
		/// <summary>A type as written (List&lt;int&gt;, int[]); a type of the light model by its name.</summary>
		internal static string TypeText(ITypeReferenceExpression type)
		{
			if (type == null)
				return string.Empty;
			TypeReferenceExpression reference = type as TypeReferenceExpression;
			return reference != null ? reference.ToString() : type.Name;
		}
	}
}
