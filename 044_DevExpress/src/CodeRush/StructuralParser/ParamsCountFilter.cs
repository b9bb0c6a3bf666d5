/*
 * Filters candidate declarations for a call by checking that the call's argument count fits the
 * declaration's parameter list. Apply accepts only elements that expose parameters and hands their
 * list, with the arguments captured at construction, to CompareParametersCount. That method
 * derives the required count from the tally of optional parameters and treats a trailing params
 * array as open-ended.
 */
using EnvDTE;
namespace DevExpress.CodeRush.StructuralParser
{
	public class ParamsCountFilter : ElementFilterBase
	{
		private IExpressionCollection _Arguments;

		public ParamsCountFilter(IExpressionCollection arguments)
		{
			_Arguments = arguments;
		}

		/// <summary>
		/// Only the last parameter is checked, since C# allows a params array only at the end of a
		/// parameter list.
		/// </summary>
		bool HasParamsArray(IParameterElementCollection parameters)
		{
			if (parameters == null || parameters.Count == 0)
				return false;
			return parameters[parameters.Count - 1].IsParamArray;
		}

		bool HasOptionalParameters(IParameterElementCollection parameters, out int optionalParamsCount)
		{
			optionalParamsCount = 0;
			if (parameters == null || parameters.Count == 0)
				return false;
			for (int i = 0; i < parameters.Count; i++)
			{
				IParameterElement param = parameters[i];
				if (param == null)
					continue;
				if (param.IsOptional || SignatureHelper.IsOptionalComParameter(param))
					optionalParamsCount++;
			}
			return optionalParamsCount > 0;
		}

		bool CompareParametersCount(IParameterElementCollection parameters, IExpressionCollection arguments)
		{
			if (SignatureHelper.IsParameterListEmpty(parameters))
			{
				if (arguments == null || arguments.Count == 0)
					return true;
			}
			if (parameters == null || arguments == null)
				return false;
			if (parameters.Count == 0)
				return false;

			int optionaParametersCount;
			bool hasParamsArray = HasParamsArray(parameters);
			bool hasOptionalParams = HasOptionalParameters(parameters, out optionaParametersCount);
			int paramsCount = parameters.Count;
			int argumentsCount = arguments.Count;
			// This is the required count: for three parameters with one optional, it is 2, so the
			// non-params branch accepts 2 or 3 arguments.
			int canonicParameterCount = hasOptionalParams ? paramsCount - optionaParametersCount : paramsCount;
			if (hasParamsArray)
				return arguments.Count >= canonicParameterCount - 1;
			else
				return argumentsCount < canonicParameterCount ? false : argumentsCount > paramsCount ? false : true;
		}

		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;
			if (!(element is IWithParameters))
				return false;
			IWithParameters methodDeclaration = (IWithParameters)element;
			return CompareParametersCount(methodDeclaration.Parameters, _Arguments);
		}
	}
}
