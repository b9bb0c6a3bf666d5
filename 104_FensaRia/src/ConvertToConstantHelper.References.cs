using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
	public partial class ConvertToConstantHelper {
		/// <summary>True when a reference writes to the variable, which a constant can't take.</summary>
		bool HasReferenceWithInvalidParent(ScopeResolveResult resolveResult, IBaseVariable variable) {
			IElementCollection references = GetElementReferences(resolveResult, variable);
			if(references == null)
				return false;
			foreach(IElement reference in references)
				if(IsWrittenReference(resolveResult, reference))
					return true;
			return false;
		}
	}
}
