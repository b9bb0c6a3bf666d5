using DevExpress.CodeRush.StructuralParser;

namespace Refactor_IntroduceParameterObject {
	public partial class Utils {
		/// <summary>
		/// The type that declares each of the methods, one entry per method; a method
		/// outside any type adds none, so the caller's count tells it apart.
		/// </summary>
		static IElementCollection CollectParentTypes(IElementCollection methods) {
			IElementCollection result = new IElementCollection();
			foreach (IElement method in methods) {
				ITypeElement parentType = method == null ? null : method.ParentType;
				if (parentType != null)
					result.Add(parentType);
			}
			return result;
		}
	}
}
