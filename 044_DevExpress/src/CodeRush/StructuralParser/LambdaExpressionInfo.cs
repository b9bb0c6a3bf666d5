/*
 * Records one activation of a lambda: the source expression, the activated expression and the
 * parameter types it was activated with, plus a return type that is set later through ReturnType.
 * IsEqualParameters lets a cache pick, among several stored activations, the one whose parameter
 * types match a requested list.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DevExpress.CodeRush.StructuralParser {
	public class LambdaExpressionInfo {
		#region Private Variables
		private IAnonymousMethodExpression _SourceExpression;
		private IAnonymousMethodExpression _ActivatedExpression;
		private ITypeReferenceExpressionCollection _ActivationParameters;
		private IElement _ReturnType;
		#endregion
		public LambdaExpressionInfo(IAnonymousMethodExpression sourceExpression, IAnonymousMethodExpression activatedExpression, ITypeReferenceExpressionCollection activationParameters) {
			_SourceExpression = sourceExpression;
			_ActivatedExpression = activatedExpression;
			_ActivationParameters = activationParameters;
		}
		/// <summary>
		/// lambdaExpression is only checked for null. The match rests on parameter types alone,
		/// compared by position through TypeComparer with the given resolver. Stored (int, string)
		/// against requested (int, string) is true, while against (int) it fails at the count
		/// check.
		/// </summary>
		public bool IsEqualParameters(ISourceTreeResolver resolver, IAnonymousMethodExpression lambdaExpression, ITypeReferenceExpressionCollection parameterTypes) {
			if(lambdaExpression == null)
				return false;
			var activationParameters = _ActivationParameters;
			// With no stored parameter list, only a null or empty requested list matches.
			if(activationParameters == null) {
				if((parameterTypes == null) || (parameterTypes.Count == 0))
					return true;
				else
					return false;
			}
			var parametersCount = activationParameters.Count;
			if(parametersCount != parameterTypes.Count)
				return false;
			for(var i = 0; i < parametersCount; i++) {
				var parameter1 = activationParameters[i];
				if(!TypeComparer.TypesAreEqual(resolver, parameter1, parameterTypes[i]))
					return false;
			}
			return true;
		}
		#region Public Properties
		public IAnonymousMethodExpression ActivatedExpression{
			get { return _ActivatedExpression; }
		}
		public IElement ReturnType {
			get { return _ReturnType;}
			set { _ReturnType = value;}
		}
#endregion
	}
}
