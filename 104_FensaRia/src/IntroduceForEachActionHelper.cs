/*
 * Decides whether a foreach loop may be rewritten as a ForEach call with a delegate. IsAvailable
 * runs its checks in order and rejects at the first failure. A Visual Basic loop must fit a
 * single-call shape, and the collection must be a List<T> or a one-dimensional array.
 * AreFlowBreakStatementsExist must report no flow break statements, the loop must not use out or
 * ref parameters of the enclosing method, and the resolved System.Array must offer a generic
 * ForEach.
 */
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
	partial class IntroduceForEachActionHelper : ContentAvailabilityHelperBase {
		/// <summary>
		/// Full name with the generic arity suffix, compared exactly, so only List&lt;T&gt; itself
		/// matches and types derived from it do not.
		/// </summary>
		const string STR_SystemGenericList = "System.Collections.Generic.List`1";
		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
			IForEachStatement forEach = element as IForEachStatement;
			if(forEach == null)
				return false;
			if(ParserServices.LanguageService.IsInVisualBasic(forEach))
				if(!ShouldUseOptimizedExpression(forEach))
					return false;
			if(!IsValidForEachExpression(forEach.Expression))
				return false;
			if(AreFlowBreakStatementsExist(forEach))
				return false;
			if(HasOutOrRefParameterReferences(forEach))
				return false;
			if(IsCompactFrameworkUsed())
				return false;
			return true;
		}
		/// <summary>
		/// Out and ref parameters cannot be used inside a lambda or anonymous method, so any
		/// reference to one within the loop blocks the rewrite. A reference counts if the loop
		/// parents it or its name starts inside the loop's first range.
		/// </summary>
		bool HasOutOrRefParameterReferences(IForEachStatement forEach) {
			if(forEach == null)
				return false;
			IMethodElement method = forEach.ParentMember as IMethodElement;
			if(method == null)
				return false;
			foreach(IParameterElement param in method.Parameters) {
				if(param.Direction == ArgumentDirection.Out || param.Direction == ArgumentDirection.Ref) {
					NodeList refs = param.FindAllReferences(method);
					foreach(IElement reference in refs) {
						if(reference.IsParentedBy(forEach))
							return true;
						TextRange foreachRange = forEach.FirstRange;
						if(foreachRange.Contains(reference.FirstNameRange.Start))
							return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Treated as the Compact Framework when System.Array resolves but has no generic ForEach
		/// method; if System.Array does not resolve, this returns false.
		/// </summary>
		bool IsCompactFrameworkUsed() {
			TypeReferenceExpression typeRef = new TypeReferenceExpression("System.Array");
			ITypeElement arrayType = ParserServices.SourceTreeResolver.Resolve(typeRef) as ITypeElement;
			return arrayType != null && arrayType.FindMember("ForEach`1", ElementFilters.Method, false) == null;
		}
		bool IsValidForEachExpression(IExpression expression) {
			if(expression == null)
				return false;
			IElement resolved = expression.Resolve(ParserServices.SourceTreeResolver);
			if(resolved == null)
				return false;
			if(resolved.FullName == STR_SystemGenericList)
				return true;
			if(resolved is ITypeReferenceExpression) {
				ITypeReferenceExpression typeRef = (ITypeReferenceExpression)resolved;
				// Rank 1 means a single-dimension array such as int[]; int[,] has rank 2 and is
				// rejected.
				if(typeRef.IsArrayType && typeRef.Rank == 1)
					return true;
			}
			return false;
			
		}
		bool SignatureMatchDelegate(IMethodCallStatement methodCall) {
			if(methodCall == null)
				return false;
			IMethodElement method = methodCall.GetDeclaration(false) as IMethodElement;
			if(method == null)
				return false;
			if(method.Parameters.Count != 1)
				return false;
			return method.MethodType == MethodTypeEnum.Void;
		}
		/// <summary>
		/// For Visual Basic the body must be exactly one call statement whose only argument has the
		/// same name as the loop's first child element, and the called method must be void with one
		/// parameter, as in a loop whose body is just Print(x).
		/// </summary>
		bool ShouldUseOptimizedExpression(IForEachStatement forEach) {
			if(forEach == null)
				return false;
			if(forEach.CodeChildren.Count != 1)
				return false;
			IMethodCallStatement methodCall = forEach.CodeChildren[0] as IMethodCallStatement;
			if(methodCall == null)
				return false;
			if(methodCall.Arguments.Count != 1)
				return false;
			IExpression expr = methodCall.Arguments[0];
			if(expr == null)
				return false;
			if(forEach.Children.Count > 0 && expr.Name != forEach.Children[0].Name)
				return false;
			return SignatureMatchDelegate(methodCall);
		}
	}
}
