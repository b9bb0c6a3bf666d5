/*
 * Filters declarations by checking that each argument's ref or out marking matches the direction
 * of the parameter at the same position. Apply passes an element's parameters and the stored
 * arguments to CompareParamDirections, which walks the parameters in order and may stop early with
 * a verdict.
 */
namespace DevExpress.CodeRush.StructuralParser
{
	public class ParamsDirectionFilter : ElementFilterBase
	{
		private IExpressionCollection _Arguments;

		public ParamsDirectionFilter(IExpressionCollection arguments)
		{
			_Arguments = arguments;
		}

		ArgumentDirection GetParamDirection(IParameterElement param)
		{
			if (param == null)
				return ArgumentDirection.In;
			return param.Direction;
		}

		ArgumentDirection GetExpressionDirection(IExpression expression)
		{
			// Null arguments and arguments without a direction marking count as In, so plain
			// values match by-value parameters.
			if (expression == null)
				return ArgumentDirection.In;
			if (!(expression is IArgumentDirectionExpression))
				return ArgumentDirection.In;
			IArgumentDirectionExpression method = (expression as IArgumentDirectionExpression);
			return method.Direction;
		}

		bool CompareParamDirections(IParameterElementCollection parameters, IExpressionCollection arguments)
		{
			if (SignatureHelper.IsParameterListEmpty(parameters))
				return true;
			for (int i = 0; i < parameters.Count; i++)
			{
				IParameterElement param = parameters[i];
				if (param.IsParamArray || param.IsArgList)
					return true;
				// Running out of arguments passes only if the first unmatched parameter is
				// optional; later parameters are not examined.
				if (arguments == null || arguments.Count <= i)
					return param.IsOptional;
				ArgumentDirection paramDirection = GetParamDirection(param);
				ArgumentDirection expressionDirection = GetExpressionDirection(arguments[i]);
				// A plain argument reaching an optional parameter accepts the whole list at once,
				// without checking the remaining positions.
				if (expressionDirection != ArgumentDirection.Out && expressionDirection != ArgumentDirection.Ref)
					if (param.IsOptional)
						return true;
				if (expressionDirection != paramDirection)
					return false;
			}
			return true;
		}

		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;
			if (!(element is IWithParameters))
				return false;
			IWithParameters methodDeclaration = (IWithParameters)element;
			return CompareParamDirections(methodDeclaration.Parameters, _Arguments);
		}
	}
}
