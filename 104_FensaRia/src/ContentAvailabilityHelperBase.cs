/*
 * Base class for availability checks: each derived helper overrides IsAvailable(resolveResult,
 * element), and the protected helpers here answer common questions about code elements. Lookups
 * prefer the mappings in a supplied ScopeResolveResult and otherwise ask the element to resolve
 * itself, so callers may pass null for the result. The single-argument IsAvailable passes null for
 * the result.
 */
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
	public partial class ContentAvailabilityHelperBase {
		const string STR_InitializeComponent = "InitializeComponent";
		internal ContentAvailabilityHelperBase() {
		}
		/// <summary>
		/// Finds the parameter that receives reference as an argument of parentMethodCall by
		/// position: with three arguments and three parameters, a reference at argument index 1
		/// yields Parameters[1]. When resolveResult is given, the method comes only from its
		/// mapping, with no fallback to GetDeclaration. It returns null when the argument and
		/// parameter counts differ or the reference is not one of the arguments.
		/// </summary>
		IParameterElement GetCorrespondingParameter(ScopeResolveResult resolveResult, IElement reference, IElement parentMethodCall) {
			if(reference == null)
				return null;
			if(!(parentMethodCall is IWithArguments) || !(parentMethodCall is IWithSource))
				return null;
			IMethodElement method = null;
			if(resolveResult != null) {
				ReferenceDeclarationMapping mapping = resolveResult.GetReferenceDeclarationMapping();
				if(mapping != null) {
					IMethodReferenceExpression methodRef = (parentMethodCall as IWithSource).Source as IMethodReferenceExpression;
					if(methodRef != null)
						method = mapping[methodRef] as IMethodElement;
				}
			} else method = parentMethodCall.GetDeclaration(false) as IMethodElement;
			if(method == null)
				return null;
			IParameterElementCollection pars = method.Parameters;
			IExpressionCollection args = (parentMethodCall as IWithArguments).Args;
			if(args == null || args.Count == 0 || pars == null || pars.Count == 0 || args.Count != pars.Count)
				return null;
			int idx = args.IndexOf(reference as IExpression);
			if(idx == -1)
				return null;
			return pars[idx];
		}
		protected bool HasAttributes(IHasAttributes hasAttributes)
		{
			if(hasAttributes == null)
				return false;
			IAttributeElementCollection attributes = hasAttributes.Attributes;
			if(attributes == null)
				return false;
			return attributes.Count > 0;
		}
		protected bool HasCode(IElement element)
		{
			return HasCode(element, true);
		}
		/// <summary>
		/// Returns true at the first child that is not a throw statement; with ignoreThrow false
		/// any child counts. A body holding only throw statements therefore has code only when
		/// ignoreThrow is false. A null or empty body returns false.
		/// </summary>
		protected bool HasCode(IElement element, bool ignoreThrow)
		{
			if(element == null)
				return false;
			IElementCollection children = element.CodeChildren;
			if(children == null || children.Count == 0)
				return false;
			foreach(object child in children) {
				if(!(child is IThrowStatement))
					return true;
				if(!ignoreThrow)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Uses the resolve result's mapping when present and returns its entry even if that entry
		/// is null; only without a mapping does it resolve the element directly.
		/// </summary>
		protected IElement GetElementDeclaration(ScopeResolveResult resolveResult, IElement element) {
			if(element == null)
				return null;
			if(resolveResult != null) {
				ReferenceDeclarationMapping mapping = resolveResult.GetReferenceDeclarationMapping();
				if(mapping != null)
					return mapping[element];
			}
			return element.GetDeclaration(false);
		}
		/// <summary>
		/// Same lookup order as GetElementDeclaration: the references mapping wins, and
		/// FindAllReferences runs only when there is no mapping.
		/// </summary>
		protected IElementCollection GetElementReferences(ScopeResolveResult resolveResult, IElement element) {
			if(element == null)
				return null;
			if(resolveResult != null) {
				DeclarationReferencesMapping mapping = resolveResult.GetDeclarationReferencesMapping();
				if(mapping != null)
					return mapping[element];
			}
			return element.FindAllReferences();
		}
		protected bool IsCaseSensitive(IElement element) {
			if(element == null)
				return false;
			IProjectElement project = element.Project;
			if(project == null)
				return false;
			return project.IsCaseSensitive(element);
		}
		/// <summary>
		/// Compares the name with InitializeComponent, ignoring case unless the project is case
		/// sensitive; an element with no project is compared ignoring case.
		/// </summary>
		protected bool IsInitializeComponent(IElement declaration) {
			if(declaration == null)
				return false;
			return string.Compare(declaration.Name, STR_InitializeComponent, !IsCaseSensitive(declaration)) == 0;
		}
		/// <summary>
		/// True when the parameter matched by position is out or ref. IsVBByRefArgument below
		/// accepts ref only.
		/// </summary>
		protected bool IsVBByRefOrOutArgument(ScopeResolveResult resolveResult, IElement reference, IElement parentMethodCall) {
			IParameterElement param = GetCorrespondingParameter(resolveResult, reference, parentMethodCall);
			if(param == null)
				return false;
			return param.Direction == ArgumentDirection.Out || param.Direction == ArgumentDirection.Ref;
		}
		protected bool IsVBByRefArgument(ScopeResolveResult resolveResult, IElement reference, IElement parentMethodCall) {
			IParameterElement param = GetCorrespondingParameter(resolveResult, reference, parentMethodCall);
			if(param == null)
				return false;
			return param.Direction == ArgumentDirection.Ref;
		}
		public bool IsAvailable(IElement element)
		{
			return IsAvailable(null, element);
		}
		/// <summary>
		/// Derived helpers override this; the base answers false for every element.
		/// </summary>
		public virtual bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
			return false;
		}
	}
}
