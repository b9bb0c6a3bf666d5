/*
 * Decides whether an explicit delegate creation with one argument, such as new
 * EventHandler(OnClick), can be reduced to the bare method. IsAvailable rejects contexts where the
 * delegate type is still needed: AddressOf arguments, implicitly typed variables, a method
 * reference built on the creation, and assignments whose left side resolves to a non-delegate
 * type. It also rejects InitializeComponent bodies, nested enclosing types declared in source, and
 * arguments to parameters typed System.Delegate. Declarations come from the resolve result's
 * mapping when one is given and from the source tree resolver otherwise.
 */
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
	public class RemoveRedundantDelegateCreationHelper : ContentAvailabilityHelperBase {
		const string STR_SystemDelegate = "System.Delegate";
		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
			IObjectCreationExpression objectCreation = element as IObjectCreationExpression;
			if(objectCreation == null)
				return false;
			if(objectCreation.Arguments == null || objectCreation.Arguments.Count != 1)
				return false;
			IExpression parExpr = objectCreation.Arguments[0];
			if(parExpr is IAddressOfExpression)
				return false;
			// With an implicitly typed variable the creation supplies the variable's type, so
			// removing it would leave nothing to infer the type from.
			if(objectCreation.Parent is IImplicitVariable)
				return false;
			if(objectCreation.Parent is IMethodReferenceExpression)
				return false;
			IAssignmentStatement assignmentStatement = objectCreation.Parent as IAssignmentStatement;
			if(assignmentStatement != null) {
				ITypeElement declaration = assignmentStatement.LeftSide.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
				if(declaration != null && !declaration.Is(STR_SystemDelegate))
					return false;
			}
			ITypeReferenceExpression typeRef = objectCreation.ObjectType;
			if(typeRef == null)
				return false;
			IMethodElement parentMethod = objectCreation.ParentMethod;
			if(IsInitializeComponent(parentMethod))
				return false;
			ReferenceDeclarationMapping mapping = null;
			if(resolveResult != null)
				mapping = resolveResult.GetReferenceDeclarationMapping();
			// The object type must resolve to a delegate declaration; creating any other type is
			// not a delegate creation.
			if(!(GetDeclaration(mapping, typeRef) is IDelegateElement))
				return false;
			ITypeReferenceExpression enclosing = typeRef.Source as ITypeReferenceExpression;
			if(enclosing != null) {
				ITypeElement enclosingType = GetDeclaration(mapping, enclosing) as ITypeElement;
				// For a qualified type such as Outer.Handler, an enclosing type that is nested and
				// declared in source, not in a referenced assembly, rejects the rewrite.
				if(enclosingType != null && !enclosingType.InReferencedAssembly && enclosingType.IsNestedType)
					return false;
			}
			if(IsDelegateParameter(mapping, objectCreation))
				return false;
			return true;
		}
		/// <summary>
		/// A method group has no conversion to System.Delegate itself, so a creation passed to such
		/// a parameter must stay; the match uses the exact full name. The argument index picks the
		/// parameter: in Foo(a, new D(M)) the index is 1, which needs at least two parameters.
		/// Fewer parameters or an unresolved method give false.
		/// </summary>
		bool IsDelegateParameter(ReferenceDeclarationMapping mapping, IObjectCreationExpression expr) {
			if(expr == null)
				return false;
			IElement parent = expr.Parent;
			if(!(parent is IMethodCallStatement || parent is IMethodCallExpression))
				return false;
			IElement methodRef = ((IWithSource)parent).Source;
			if(methodRef == null)
				return false;
			IMethodElement method = null;
			if(mapping != null)
				method = mapping[methodRef] as IMethodElement;
			else method = methodRef.GetDeclaration(false) as IMethodElement;
			if(method == null)
				return false;
			int idx = GetExpressionArgumentIndex(expr, parent);
			if(idx < 0)
				return false;
			IParameterElementCollection pars = method.Parameters;
			if(pars == null)
				return false;
			if(pars.Count <= idx)
				return false;
			IParameterElement par = pars[idx];
			if(par == null || par.Type == null)
				return false;
			ITypeElement parenteratType = par.Type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			return parenteratType != null && parenteratType.FullName == STR_SystemDelegate;
		}
		int GetExpressionArgumentIndex(IObjectCreationExpression expr, IElement parent) {
			int ret = -1;
			if(expr == null || parent == null)
				return ret;
			if(parent is IMethodCallStatement) {
				ret = (parent as IMethodCallStatement).Arguments.IndexOf(expr);
			} else if(parent is IMethodCallExpression) {
				ret = (parent as IMethodCallExpression).Arguments.IndexOf(expr);
			}
			return ret;
		}
		/// <summary>
		/// Takes the mapping's entry when a mapping exists, else the first declaration the resolver
		/// finds. If that declaration is a member but not a type, and the resolver says the element
		/// is used as a type reference, it is replaced by the type resolved from the element's
		/// name.
		/// </summary>
		IElement GetDeclaration(ReferenceDeclarationMapping mapping, IElement element) {
			IElement declaration = null;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			if(mapping != null)
				declaration = mapping[element];
			else
				declaration = resolver.FindFirstElementDeclaration(element);
			if(ElementFilters.IsMember(declaration) && resolver.IsTypeReference(declaration, element) && !(declaration is ITypeElement))
				declaration = resolver.ResolveType(element, element.Name);
			return declaration;
		}
	}
}
