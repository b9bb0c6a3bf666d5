/*
 * Finds lambdas of both element kinds, LambdaExpression and LambdaFunctionExpression, that the
 * content service flags for redundant parameter types. It then marks the type of each of their
 * parameters as dead code. Parameters with no type are skipped, and suppression is checked for
 * each parameter rather than for the whole lambda.
 */
using System.Collections.Generic;
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class RedundantLambdaParameterExplicitTypeSpecificationSearcher : BaseCodeIssueSearcher {
		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection list = new IElementCollection();
			if (scope == null)
				return list;
			IEnumerator<IElement> enumerator = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.LambdaExpression, LanguageElementType.LambdaFunctionExpression)).GetEnumerator();
			while (enumerator.MoveNext()) {
				ILambdaExpression lambdaExpression = enumerator.Current as ILambdaExpression;
				if (lambdaExpression != null && ParserServices.ContentService.IsAvailable("Lambda parameter has redundant type specification", lambdaExpression, false)) {
					list.Add(lambdaExpression);
				}
			}
			return list;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach (ILambdaExpression element in GetIssueElements(ea.Scope)) {
				// Every typed parameter of an accepted lambda is reported. The parameters are not
				// tested one by one for redundancy.
				foreach (IParameterElement parameter in element.Parameters) {
					if (parameter.Type == null)
						continue;
					if (ea.IsSuppressed(parameter))
						continue;
					// Only the type's first name range is marked, not the parameter name.
					ea.AddDeadCode(parameter.Type.FirstNameRange, "Lambda parameter has redundant type specification");
				}
			}
		}
	}
}
