/*
 * Flags a method whose params parameter is not an array of rank one, such as params int x or
 * params int[,] x, and points the issue at that parameter's name.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class ParamsParameterMustBeASingleDimensionalArraySearcher : BaseMethodsCodeIssueSearcher {
		/// <summary>
		/// Holds the range found by the last MethodHasIssue call for GetIssueRange to return;
		/// CleanUp empties it.
		/// </summary>
		TextRange _IssueRange;
		protected override bool MethodIsAppropriate(IMethodElement method) {
			return method.Parameters.Count > 0;
		}
		protected override bool MethodHasIssue(IMethodElement method) {
			_IssueRange = TextRange.Empty;
			foreach(IParameterElement parameter in method.Parameters) {
				if(parameter.IsParamArray) {
					ITypeReferenceExpression parameterType = parameter.Type;
					// A params parameter with no type reference is passed over and not flagged.
					if(parameterType != null) {
						if(!parameterType.IsArrayType || parameterType.Rank != 1) {
							_IssueRange = parameter.FirstNameRange;
							break;
						}
					}
				}
			}
			return !_IssueRange.IsEmpty;
		}
		protected override TextRange GetIssueRange(IElement element) {
			return _IssueRange;
		}
		protected override string IssueMessage {
			get { return "The params parameter must be a single dimensional array"; }
		}
		protected override void CleanUp() {
			_IssueRange = TextRange.Empty;
		}
	}
}
