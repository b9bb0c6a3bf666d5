using DevExpress.CodeRush.StructuralParser;

namespace Refactor_IntroduceUsing {
	// The plug-in's own lookups.
	public partial class IntroduceUsingPlugIn {
		/// <summary>The initialized local the element is, or the one it stands in (its type, name or initializer).</summary>
		private InitializedVariable GetActiveVariable(LanguageElement element) {
			if (element == null)
				return null;
			return element as InitializedVariable ?? element.GetParentStatementOrVariable() as InitializedVariable;
		}
		/// <summary>
		/// Whether the reference is (part of) what a return statement hands out: the object leaves the
		/// member, so a using block must not dispose it.
		/// </summary>
		private bool IsUsedInReturn(IElement reference) {
			return reference != null && reference.GetParent(LanguageElementType.Return) != null;
		}
	}
}
